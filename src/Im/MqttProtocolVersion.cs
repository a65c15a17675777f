using System;


namespace Et.Im
{
    /// <summary>
    /// Protocol Version
    /// </summary>
    public enum MqttProtocolVersion
    {
        /// <summary>
        /// Version 3.1
        /// </summary>
        Version_3_1 = 0x03,

        /// <summary>
        /// Version 3.1.1
        /// </summary>
        Version_3_1_1 = 0x04
    }
}
