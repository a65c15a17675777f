using Et.Networking.M2Mqtt;
using Et.Networking.M2Mqtt.Exceptions;

namespace Et.Networking.M2Mqtt.Messages
{
    /// <summary>
    /// Class for UNSUBACK message from broker to client
    /// </summary>
    public class MqttMsgUnsuback : MqttMsgBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public MqttMsgUnsuback()
        {
            this.type = MQTT_MSG_UNSUBACK_TYPE;
        }

        /// <summary>
        /// 解析Unsubscribe响应消息
        /// </summary>
        /// <param name="fixedHeaderFirstByte">第一个头部字节</param>
        /// <param name="protocolVersion">协议版本。（相对于MqttInternalcs里面的版本）</param>
        /// <param name="channel">网络channel</param>
        /// <returns></returns>
        public static MqttMsgUnsuback Parse(byte fixedHeaderFirstByte, byte protocolVersion, IMqttNetworkChannel channel)
        {
            byte[] buffer;
            int index = 0;

            MqttMsgUnsuback msg = new MqttMsgUnsuback();

            // [v.3.1.1] check flag bits
            if (protocolVersion == 4)
            {
                // At protocol level 4 the flag bits must equal the fixed value; any other value is
                // rejected before the body is read.
                if ((fixedHeaderFirstByte & MSG_FLAG_BITS_MASK) != MQTT_MSG_UNSUBACK_FLAG_BITS)
                    throw new MqttClientException(MqttClientErrorCode.InvalidFlagBits);
            }

            // get remaining length and allocate enough bytes 
            int remainingLength = MqttMsgBase.decodeRemainingLength(channel);
            // The whole body is read in one call, and only its first two bytes are used here.
            buffer = new byte[remainingLength];

            // read all remaining length bytes
            channel.Receive(buffer);

            // message id
            msg.messageId = (ushort)((buffer[index++] << 8) & 0xFF00);
            msg.messageId |= buffer[index++];

            return msg;
        }

        /// <summary>
        /// Get message bytes from the message internal values
        /// </summary>
        /// <param name="protocolVersion">Protocol version</param>
        /// <returns>Message bytes</returns>
        public override byte[] GetBytes(byte protocolVersion)
        {
            int fixedHeaderSize = 0;    // fixed header byte size
            int varHeaderSize = 0;      // variable header byte size
            int payloadSize = 0;        // payload byte size
            int index = 0;

            // const UNSUBACK remaining length = 2 bytes
            // [v.3.1.1] fixed header flags are all reserved and MUST be set 

            // variable header byte size = Message Id field
            varHeaderSize += MQTT_MESSAGE_ID_SIZE;

            // compute fixed header size. too for MQTT 3.1
            fixedHeaderSize = 1;    // first byte header
            // Each further 128 of remaining length needs one more length byte. Here the length is
            // 2, so the loop runs once and the buffer is 4 bytes.
            int temp = varHeaderSize + payloadSize;
            do
            {
                fixedHeaderSize++;
                temp = temp / 128;
            } while (temp > 0);

            // allocate buffer for message
            byte[] buffer = new byte[fixedHeaderSize + varHeaderSize + payloadSize];

            // first fixed header byte
            if (protocolVersion == 4)
                buffer[index++] = (MQTT_MSG_UNSUBACK_TYPE << MSG_TYPE_OFFSET) | MQTT_MSG_UNSUBACK_FLAG_BITS;
            else
                buffer[index++] = (MQTT_MSG_UNSUBACK_TYPE << MSG_TYPE_OFFSET);

            // encode remaining length
            index = this.encodeRemainingLength(varHeaderSize + payloadSize, buffer, index);

            // variable header

            // message identifier
            buffer[index++] = (byte)((this.messageId >> 8) & 0xFF);
            buffer[index++] = (byte)(this.messageId & 0xFF);

            return buffer;
        }

        public override string ToString()
        {
            return GetTraceString("MQTT_MSG_UNSUBACK"
            , new object[] { "messageId" }, new object[] { messageId });
        }
    }
}
