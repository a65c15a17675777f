using System;
using System.Net;
using System.Text;

namespace Et.Banlance
{
    /// <summary>
    /// 负载平衡服务器的响应
    /// </summary>
    public class LBResponse
    {
        public byte requestTpye = 0;
        /// <summary>
        /// 服务器地址 host:port
        /// </summary>
        public string data = string.Empty;
        public DateTime ActiveTime = DateTime.Now;
        /// <summary>
        /// 有效时间(秒)
        /// </summary>
        public int timeout = 0;

        /// <summary>
        /// 是否已过期
        /// </summary>
        public bool SessionTimeOut
        {
            get { return DateTime.Now > ActiveTime.AddSeconds(timeout); }
        }

        /// <summary>
        /// 解析响应数据
        /// </summary>
        /// <param name="bytes">响应数据</param>
        public void InitBytes(byte[] bytes)
        {
            //0-1 LB, 2 version, 3-4 length, 5 flags
            //6
            requestTpye = bytes[6];
            //7-10
            timeout = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bytes, 7));
            //11-...
            data = Encoding.UTF8.GetString(bytes, 11, bytes.Length - 11);
            ActiveTime = DateTime.Now;
        }
    }
}
