namespace Et.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// Enumeration representing message flow direction 
    /// </summary>
    public enum MqttMsgFlow
    {
        /// <summary>
        /// Message to publish 
        /// </summary>
        ToPublish = 0,
        /// <summary>
        /// Message to acknowledge 
        /// </summary>
        ToAcknowledge = 1
    }
}
