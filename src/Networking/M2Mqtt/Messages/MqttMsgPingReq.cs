using Et.Networking.M2Mqtt;
using Et.Networking.M2Mqtt.Exceptions;

namespace Et.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// Class for PINGREQ message from client to broker
    /// </summary>
    public class MqttMsgPingReq : MqttMsgBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MqttMsgPingReq()
        {
            this.type = MQTT_MSG_PINGREQ_TYPE;
        }

        /// <summary>
        /// 获取ping行数请求协议的byte数组
        /// </summary>
        /// <param name="protocolVersion">协议版本</param>
        /// <returns></returns>
        public override byte[] GetBytes(byte protocolVersion)
        {
            // PINGREQ has a fixed header with 0 remaining length
            byte[] buffer = new byte[2];
            // The message is always two bytes: the type byte, then a remaining length of 0.
            int index = 0;

            // PINGREQ message doesn't have flags set and remaining length is 0
            if (protocolVersion == 4)
                buffer[index++] = (MQTT_MSG_PINGREQ_TYPE << MSG_TYPE_OFFSET) | MQTT_MSG_PINGREQ_FLAG_BITS;
            else
                buffer[index++] = (MQTT_MSG_PINGREQ_TYPE << MSG_TYPE_OFFSET);

            buffer[index++] = 0;

            return buffer;
        }

        /// <summary>
        /// 解析PING行数连接消息
        /// </summary>
        /// <param name="fixedHeaderFirstByte">第一个头部字节</param>
        /// <param name="protocolVersion">协议版本（相对于MqttInternalcs里面的版本）</param>
        /// <param name="channel">网络channel</param>
        /// <returns></returns>
        public static MqttMsgPingReq Parse(byte fixedHeaderFirstByte, byte protocolVersion, IMqttNetworkChannel channel)
        {
            MqttMsgPingReq msg = new MqttMsgPingReq();

            // [v.3.1.1] check flag bits
            if (protocolVersion == 4)
            {
                // At protocol level 4 the flag bits must match the fixed value; any other value is
                // rejected.
                if ((fixedHeaderFirstByte & MSG_FLAG_BITS_MASK) != MQTT_MSG_PINGREQ_FLAG_BITS)
                    throw new MqttClientException(MqttClientErrorCode.InvalidFlagBits);
            }

            // get remaining length and allocate enough bytes for it
            int remainingLength = MqttMsgBase.decodeRemainingLength(channel);

            // The remaining length is taken off the channel, and a PINGREQ has no body, so nothing
            // more is read.
            return msg;
        }

        /// <summary>
        /// Message trace
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // No fields are traced because PINGREQ carries none.
            return GetTraceString("MQTT_MSG_PINGREQ", null, null);
        }
    }
}
