using System;

namespace Et.Networking.M2Mqtt.Exceptions
{
    using System;

    /// <summary>
    /// Exception for MQTT client
    /// </summary>
    public class MqttClientException : Exception
    {
        // error code indicating the error occurred
        private MqttClientErrorCode errorCode;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorCode">Error code</param>
        public MqttClientException(MqttClientErrorCode errorCode)
            : base()
        {
            // The base exception gets no message, so this code is the only detail a handler can
            // inspect.
            this.errorCode = errorCode;
        }

        /// <summary>
        /// Error code indicating the error occured
        /// </summary>
        public MqttClientErrorCode ErrorCode
        {
            get { return this.errorCode; }
            // Public setter: the code can be changed after construction, even after the exception
            // is thrown.
            set { this.errorCode = value; }
        }
    }
}
