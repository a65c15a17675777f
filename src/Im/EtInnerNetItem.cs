/*
 * Pairs an IP string with a Uid string, with no logic.
 */
namespace Et.Im
{
    /// <summary>
    /// 局域网连接列表
    /// </summary>
    public class EtInnerNetItem
    {
        public string Ip;
        public string Uid;
    }
}
