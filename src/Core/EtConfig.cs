/*
 * Holds the app key, secret, balancer address, user id and compatible flag for a client, and
 * builds one BalanceClient from them in the constructor. GetServerInfoByType passes lookups to
 * that client. It uses the appkey-based cached text query when Compatible is set and the uid-based
 * binary query otherwise, and returns the response data. Changing Appkey after construction
 * affects the compatible path on the next call. Changing Uid does not reach the BalanceClient,
 * which keeps the uid it was built with.
 */
using Et.Banlance;
using Balancing;

namespace Core
{
    /// <summary>
    /// ETimServer 配置类
    /// </summary>
    public class EtConfig
    {
        /// <summary>
        /// Created once in the constructor; server, port and Compatible have private setters, so
        /// they stay matched with this client.
        /// </summary>
        private BalanceClient balanceClient;

        private string _Appkey;
        /// <summary>
        /// ETConfig配置对应的AppKey
        /// </summary>
        public string Appkey
        {
            get { return _Appkey; }
            set { _Appkey = value; }
        }

        private string _Secretkey;
        /// <summary>
        /// ETConfig配置对应的秘钥
        /// </summary>
        public string Secretkey
        {
            get { return _Secretkey; }
            set { _Secretkey = value; }
        }

        private string _BanlanceServer;
        /// <summary>
        /// 负载平衡服务器IP 或者域名
        /// </summary>
        public string BanlanceServer
        {
            get { return _BanlanceServer; }
            private set { _BanlanceServer = value; }
        }

        private int _BanlanceServerPort;
        /// <summary>
        /// 负载平衡服务器端口
        /// </summary>
        public int BanlanceServerPort
        {
            get { return _BanlanceServerPort; }
            private set { _BanlanceServerPort = value; }
        }

        private string _Uid;
        /// <summary>
        /// 当前用户的ID
        /// </summary>
        public string Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }

        private bool _Compatible;
        /// <summary>
        /// 兼容原始接口连接负载平衡服务器
        /// </summary>
        public bool Compatible
        {
            get { return _Compatible; }
            private set { _Compatible = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="secretkey"></param>
        /// <param name="banlanceServer"></param>
        /// <param name="banlanceServerPort"></param>
        /// <param name="uid"></param>
        /// <param name="compatible">兼容连接负载平衡服务器，默认不兼容</param>
        public EtConfig(string appkey, string secretkey, string banlanceServer, int banlanceServerPort, string uid, bool compatible = false)
        {

            // These empty defaults are all replaced by the arguments below.
            _Appkey = string.Empty;
            _BanlanceServer = string.Empty;
            _Uid = string.Empty;
            _Secretkey = string.Empty;

            _Appkey = appkey;
            _Secretkey = secretkey;
            _BanlanceServer = banlanceServer;
            _BanlanceServerPort = banlanceServerPort;
            _Uid = uid;
            _Compatible = compatible;

            // Gets the same compatible flag that is stored in Compatible, so the branch in
            // GetServerInfoByType matches the mode the client was built in.
            balanceClient = new BalanceClient(banlanceServer, banlanceServerPort, uid, compatible);
        }

        /// <summary>
        /// 得到负载平衡服务器上的信息
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        public string GetServerInfoByType(ServerType tp)
        {
            // Returns an empty string when there is no client or no response; a response whose
            // data is null returns null.
            if (balanceClient != null)
            {
                LBResponse lbr = null;
                if (this.Compatible)
                {
                    lbr = balanceClient.GetCachedServer(_Appkey, tp);
                }
                else
                {
                    lbr = balanceClient.QueryServer(tp);
                }
                if (lbr != null)
                {
                    return lbr.data;
                }
            }
            return string.Empty;
        }

    }
}
