/*
 * Serializes one load-balancing query into a binary packet, sends it over a new TCP connection and
 * decodes the reply into an LBResponse. The packet holds the protocol header string, one version
 * byte, a two-byte big-endian length, a flags byte and a server type byte. Then come zero-padded
 * slots of 10 bytes for the timestamp, 32 for the signature and 34 for the token. Callers fill the
 * public fields and then call SendRequest, which calls BuildPacket itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using Et.Banlance;
using ResourceStrings;

namespace Protocol
{
    /// <summary>
    /// 负载平衡请求数据
    /// </summary>
    internal class BalanceRequest
    {
        /// <summary>
        /// Fallback token, used by the constructor and again by BuildPacket whenever Token is null
        /// or empty at build time.
        /// </summary>
        private static readonly string DefaultToken = StringLookup.nZJv0RQ2WM(5226);

        public static readonly string ProtocolHeader = StringLookup.nZJv0RQ2WM(4020);
        /// <summary>
        /// 版本格式化
        /// </summary>
        public byte Version;
        /// <summary>
        /// 数据包长度
        /// </summary>
        public short PacketLength()
        {
            // Value written into the packet's length field; it is a fixed 78 and is not computed
            // from the fields.
            return 78;
        }

        /// <summary>
        /// 获取长度
        /// </summary>
        /// <param name="s">请求的字符</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        private int GetFieldLength(string s, int length)
        {
            // Returns the larger of the UTF-8 byte length and the field width, so a short value is
            // padded with zero bytes.
            if (Encoding.UTF8.GetByteCount(s) > length)
            {
                return Encoding.UTF8.GetByteCount(s);
            }
            else
            {
                return length;
            }
        }

        public byte Flags;

        public byte ServerTypeCode;
        /// <summary>
        /// 时间戳
        /// </summary>
        public string Timestamp;
        /// <summary>
        /// 密钥(MD5(key+Timestamp))
        /// </summary>
        public string Signature;
        /// <summary>
        /// appkey
        /// </summary>
        public string Token;


        /// <summary>
        /// 构造方法
        /// </summary>
        public BalanceRequest()
        {
            Timestamp = string.Empty;
            Signature = string.Empty;
            Token = DefaultToken;
        }

        /// <summary>
        /// 或得请求的序列化byte数组。
        /// </summary>
        /// <returns></returns>
        public byte[] BuildPacket()
        {
            byte[] temp = null;
            try
            {
                int pos = 0;
                //数据包的长度
                int count = ProtocolHeader.Length + sizeof(byte) + sizeof(short) + sizeof(byte) + sizeof(byte) + GetFieldLength(Timestamp, 10) + GetFieldLength(Signature, 32) + GetFieldLength(Token, 34);
                // The size is the header plus 5 bytes for version, length, flags and type code,
                // plus the three slot widths. When every value fits its slot, that is the header
                // length plus 5 + 10 + 32 + 34, so the header plus 81 bytes.
                temp = new byte[count];

                byte[] buffer = Encoding.UTF8.GetBytes(ProtocolHeader);
                // pos starts right after the header bytes.
                pos = buffer.Length;
                Array.Copy(buffer, 0, temp, 0, buffer.Length);
                temp[pos] = Version;
                pos++;
                // BitConverter gives bytes in machine order; on a little-endian machine the
                // reverse puts them in big-endian order, so 78 is written as 0x00, 0x4E.
                buffer = BitConverter.GetBytes(PacketLength());
                Array.Reverse(buffer);
                Array.Copy(buffer, 0, temp, pos, buffer.Length);
                pos += sizeof(short);
                temp[pos] = Flags;
                pos++;
                temp[pos] = ServerTypeCode;
                pos++;
                // Each string is copied into its slot, and pos then moves by the slot width, not
                // the string length, so shorter values leave zero bytes as padding; a 10-character
                // timestamp fills its slot exactly.
                buffer = Encoding.UTF8.GetBytes(Timestamp);
                Array.Copy(buffer, 0, temp, pos, buffer.Length);
                pos += 10;
                buffer = Encoding.UTF8.GetBytes(Signature);
                Array.Copy(buffer, 0, temp, pos, buffer.Length);
                pos += 32;
                // Token is checked again because a caller may have emptied it after construction;
                // this also overwrites the Token field itself.
                if (string.IsNullOrEmpty(Token))
                {
                    Token = DefaultToken;
                }
                buffer = Encoding.UTF8.GetBytes(Token);
                Array.Copy(buffer, 0, temp, pos, buffer.Length);
            }
            catch (Exception)
            {
                // Any failure while building gives null, and SendRequest then returns null after
                // opening the connection.
                temp = null;
            }
            return temp;
        }

        /// <summary>
        /// Builds the packet, connects with the given send and receive timeout in milliseconds,
        /// writes the packet and parses one reply. Returns null when the build fails or on
        /// argument, socket or IO errors; other exception types are not caught here.
        /// </summary>
        public LBResponse SendRequest(string host, int port, int timeout = 5000)
        {
            LBResponse response = null;
            TcpClient client = null;
            try
            {
                byte[] data = BuildPacket();
                client = new TcpClient(host, port);
                /// 设置超时毫秒
                client.SendTimeout = timeout;
                client.ReceiveTimeout = timeout;
                NetworkStream stream = client.GetStream();

                if (data != null)
                {
                    stream.Write(data, 0, data.Length);
                }
                else
                {
                    return response;
                }

                // The reply is read with a single Read of up to 256 bytes, and only the bytes
                // actually received are copied into tdata before parsing.
                data = new byte[256];
                int bytes = stream.Read(data, 0, data.Length);

                byte[] tdata = new byte[bytes];
                Array.Copy(data, 0, tdata, 0, bytes);

                response = new LBResponse();
                response.InitBytes(tdata);

                //关闭
                stream.Close();
                client.Close();


            }
            catch (ArgumentNullException e)
            {
                // Errors go to the console and reach the caller only as a null response.
                Console.WriteLine("ArgumentNullException: {0}", e);
                response = null;
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
                response = null;
            }
            catch (IOException e)
            {
                Console.WriteLine("IOException: {0}", e);
                response = null;
            }
            finally
            {
                // Closing in finally also covers the early return on a null packet and every
                // exception path.
                if (client != null)
                    client.Close();
            }
            return response;
        }
    }
}
