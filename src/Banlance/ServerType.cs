namespace Et.Banlance
{
    /// <summary>
    /// 服务器类别
    /// </summary>
    public enum ServerType
    {
        /// <summary>消息推送服务器 http://ip:9988</summary>
        IM = 0x01,
        /// <summary>通信服务器 http://ip:9988 </summary>
        WS = 0x02,
        /// <summary>负载均衡服务器 HTTP://IP:9999 </summary>
        VS = 0x03,
        /// <summary>文件服务器 http://ip:9988 </summary>
        FS = 0x04,
        /// <summary>文件服务器 http://ip:9988 </summary>
        FW=0x05,
        /// <summary>推流服务器 http://ip:9988 </summary>
        IW=0x06
    }
}
