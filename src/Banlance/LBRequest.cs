using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Sockets;

namespace Et.Banlance
{
    class LBRequest
    {
        public string timestamp = string.Empty;
        public string md5 = string.Empty;
        public byte version = 0;
        public byte encry = 0;
        public byte requestTpye = 0;
        public string uid = defaultUid;
        private static readonly string defaultUid = "YOUR_DEFAULT_UID";
        /// <summary>
        /// 平衡消息头
        /// </summary>
        public static readonly string startFlag = "LB";
        /// <summary>
        /// Declared total request length sent in bytes 3-4; it is fixed at 78 regardless of the
        /// actual uid length.
        /// </summary>
        public Int16 Total
        {
            get { return 78; }
        }
        /// <summary>
        /// 请求数据
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            int offset = 0;
            // Buffer size is summed from the live string lengths (the uid by its UTF-8 bytes) rather
            // than taken from the fixed slots, so timestamp must be 10 bytes and md5 32 bytes or the
            // slot offsets below go past the array.
            int len = startFlag.Length + 1 + 2+ 1 + 1 + timestamp.Length + md5.Length + Encoding.UTF8.GetByteCount(uid);
            byte[] bytes = new byte[len];
            //0-1
            byte[] temp = Encoding.UTF8.GetBytes(startFlag);
            offset = temp.Length;
            Array.Copy(temp, 0, bytes, 0, temp.Length);
            //2
            bytes[offset] = this.version;
            offset++;
            //3-4
            temp = BitConverter.GetBytes(Total);
            // BitConverter yields host byte order; reversing puts the length in big-endian on a
            // little-endian host, e.g. 78 becomes 0x00 0x4E.
            Array.Reverse(temp);
            Array.Copy(temp, 0, bytes, offset, temp.Length);
            offset += 2;
            //5
            bytes[offset] = this.encry;
            offset++;
            //6
            bytes[offset] = this.requestTpye;
            offset++;
            //7-16
            temp = Encoding.UTF8.GetBytes(timestamp);
            Array.Copy(temp, 0, bytes, offset, temp.Length);
            // Offset advances by the fixed slot width, not by the encoded length, so a shorter
            // timestamp leaves zero padding.
            offset += 10;
            //17-48
            temp = Encoding.UTF8.GetBytes(md5);
            Array.Copy(temp, 0, bytes, offset, temp.Length);
            offset += 32;
            //49-...
            temp = Encoding.UTF8.GetBytes(uid);
            Array.Copy(temp, 0, bytes, offset, temp.Length);
            return bytes;
        }

        /// <summary>
        /// Sends one request and parses whatever the first read returns; returns null on a connect,
        /// null-argument or read failure, such as no reply within 5 seconds.
        /// </summary>
        public LBResponse DoRequest(string server, int port)
        {
            LBResponse resp = null;
            TcpClient tcpClient = null;
            try
            {
                byte[] bindata = this.GetBytes();
                tcpClient = new TcpClient(server, port);
                tcpClient.ReceiveTimeout = 5000;
                NetworkStream stream = tcpClient.GetStream();
                if (bindata != null)
                    stream.Write(bindata, 0, bindata.Length);
                else
                    return resp;
                bindata = new byte[256];
                // A single Read of at most 256 bytes; a reply split across TCP segments is only
                // partly captured.
                int readCount = stream.Read(bindata, 0, bindata.Length);
                byte[] read = new byte[readCount];
                Array.Copy(bindata, 0, read, 0, readCount);
                resp = new LBResponse();
                resp.InitBytes(read);
                stream.Close();
                tcpClient.Close();
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("ArgumentNullException: {0}", e);
                resp = null;
            }
            catch (SocketException e)
            {
                Console.WriteLine("SocketException: {0}", e);
                resp = null;
            }
            catch (IOException e)
            {
                Console.WriteLine("IOException: {0}", e);
                resp = null;
            }
            finally
            {
                if (tcpClient != null)
                    tcpClient.Close();
            }
            return resp;
        }
    }
}
