/*
 * Builds requests to a load-balancing server and keeps the last reply for reuse. A server type is
 * mapped to a one-byte request code, and each request carries the uid, a timestamp and an MD5
 * digest of the two. The same request code and timestamp are sent back with the reply. Each
 * instance caches one response, so switching types always goes back to the network.
 */
using Et;
using Et.Utility;
using System.Net.Sockets;
using System.Web;

namespace Et.Banlance
{
    public class EtBanlanceService
    {
        private int port;
        private string server = string.Empty;
        private string uid = string.Empty;
        /// <summary>
        /// Holds only the most recent reply; it is reused while its request type matches and its
        /// session has not timed out.
        /// </summary>
        private LBResponse response = null;

        public EtBanlanceService(string serverIp, int port,string uid)
        {
            this.server = serverIp;
            this.port = port;
            this.uid = uid;
        }

        /// <summary>
        /// 返回对应的服务器类型
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        public static byte GetRequestTpye(ServerType tp)
        {
            // Any ServerType not listed in the switch keeps the code 0.
            byte ret = 0;
            switch (tp)
            {
                case ServerType.IM:
                    ret = 1;
                    break;
                case ServerType.IW:
                    ret = 6;
                    break;
                case ServerType.WS:
                    ret = 2;
                    break;
                case ServerType.VS:
                    ret = 3;
                    break;
                case ServerType.FS:
                    ret = 4;
                    break;
                case ServerType.FW:
                    ret = 5;
                    break;
            }
            return ret;
        }

        public LBResponse GetServerInfo(ServerType tp)
        {
            LBRequest req = new LBRequest();
            req.version = 1;
            req.encry = 0;
            req.requestTpye = GetRequestTpye(tp);
            req.uid = this.uid;
            req.timestamp = ClsTools.GetTimstamp();
            // The digest covers the uid followed directly by the timestamp.
            req.md5 = ClsTools.EncodeMD5(req.uid + req.timestamp);
            // A failed request yields null, so the next call tries again. Example: asking for IM
            // and then WS sends two requests, because the codes 1 and 2 differ.
            if (response == null || req.requestTpye != response.requestTpye || response.SessionTimeOut)
                response = req.DoRequest(server, port);
            return response;
        }
    }
}
