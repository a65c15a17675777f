namespace Et.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// State of message 
    /// </summary>
    public enum MqttMsgState
    {
        /// <summary>
        /// QoS 0, queued to publish
        /// </summary>
        QueuedQos0,
        /// <summary>
        /// QoS 1, queued to publish 
        /// </summary>
        QueuedQos1,
        /// <summary>
        /// QoS 2, queued to publish
        /// </summary>
        QueuedQos2,
        /// <summary>
        /// QoS 1, publish sent, wait for puback
        /// </summary>
        WaitForPuback,
        /// <summary>
        /// QoS 2, publish sent, wait for pubrec
        /// </summary>
        WaitForPubrec,
        /// <summary>
        /// QoS 2, pubrec received, wait for pubrel
        /// </summary>
        WaitForPubrel,
        /// <summary>
        /// QoS 2, pubrel sent, wait for pubcomp
        /// </summary>
        WaitForPubcomp,
        /// <summary>
        /// QoS 2, received pubrel, wait for pubcomp
        /// </summary>
        SendPubrec,
        /// <summary>
        /// QoS 2, received pubrec, send pubrel
        /// </summary>
        SendPubrel,
        /// <summary>
        /// QoS 2, pubrel received
        /// </summary>
        SendPubcomp,
        /// <summary>
        /// QoS 1, puback received
        /// </summary>
        SendPuback,
        /// <summary>
        /// Send SUBSCRIBE message
        /// </summary>
        SendSubscribe,
        /// <summary>
        /// Send UNSUBSCRIBE message
        /// </summary>
        SendUnsubscribe,
        /// <summary>
        /// SUBSCRIBE message sent, wait for SUBACK
        /// </summary>
        WaitForSuback,
        /// <summary>
        /// UNSUBSCRIBE message sent, wait for UNSUBACK
        /// </summary>
        WaitForUnsuback
    }
}
