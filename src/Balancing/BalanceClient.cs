/*
 * Asks a load-balancing server over TCP where a given type of server lives, and keeps the last
 * answer in _lastResponse so that repeated asks for the same type reuse it. Two paths share that
 * one cached response. QueryServer builds a binary BalanceRequest signed from the user id and a
 * timestamp. GetCachedServer acts only when the client is compatible; it sends a formatted text
 * query signed from an appkey and stores the raw reply string. ToTypeCode maps each ServerType to
 * the byte code that both paths compare with the cached response to decide whether to send again.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Et.Banlance;
using Et.Utility;
using Protocol;
using ResourceStrings;

namespace Balancing
{
    /// <summary>
    /// 负载平衡服务客户端
    /// </summary>
    internal class BalanceClient
    {
        /// <summary>
        /// Host name or IP address and port of the load-balancing server; every request opens a new
        /// TCP connection to them.
        /// </summary>
        private string _serverIp;
        private int _port;
        /// <summary>
        /// User id sent as the token by QueryServer; the two-argument constructor leaves it empty.
        /// </summary>
        private string _uid;
        /// <summary>
        /// Single response shared by QueryServer and GetCachedServer; a query for a different type
        /// code replaces it, so alternating between types costs a network round trip each time.
        /// </summary>
        private LBResponse _lastResponse;
        /// <summary>
        /// Selects the text-query path; when false, GetCachedServer sends nothing and just returns
        /// the cache.
        /// </summary>
        private bool _compatible;

        /// <summary>
        /// 最近一次从负载平衡服务器得到的响应
        /// </summary>
        /// <returns></returns>
        public LBResponse GetLastResponse()
        {
            return _lastResponse;
        }

        /// <summary>
        /// 是否兼容原始接口
        /// </summary>
        /// <returns></returns>
        public bool IsCompatible()
        {
            return _compatible;
        }

        private void SetCompatible(bool compatible)
        {
            _compatible = compatible;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serverIp">负载平衡服务器IP 或者域名</param>
        /// <param name="port">负载平衡服务器端口</param>
        /// <param name="uid">当前用户的ID</param>
        /// <param name="compatible">兼容连接负载平衡服务器，默认不兼容</param>
        public BalanceClient(string serverIp, int port, string uid, bool compatible = false)
        {
            // The empty defaults are replaced by the arguments just below, so the stored values
            // are exactly what was passed, null included.
            _serverIp = string.Empty;
            _uid = string.Empty;
            SetCompatible(compatible);
            _serverIp = serverIp;
            _port = port;
            _uid = uid;
        }

        /// <summary>
        /// 服务器类型对应的请求编号
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static byte ToTypeCode(ServerType type)
        {
            // Any ServerType not listed keeps code 0. The codes do not follow the case order: IW
            // gives 6, while WS, VS, FS and FW take 2 to 5.
            byte code = 0;
            switch (type)
            {
                case ServerType.IM:
                    code = 1;
                    break;
                case ServerType.IW:
                    code = 6;
                    break;
                case ServerType.WS:
                    code = 2;
                    break;
                case ServerType.VS:
                    code = 3;
                    break;
                case ServerType.FS:
                    code = 4;
                    break;
                case ServerType.FW:
                    code = 5;
                    break;
            }
            return code;
        }

        /// <summary>
        /// 向负载平衡服务器查询服务器信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public LBResponse QueryServer(ServerType type)
        {
            // Version 1 and zero flags are fixed for every call; only the type code, token,
            // timestamp and signature vary.
            BalanceRequest request = new BalanceRequest();
            request.Version = 1;
            request.Flags = 0;
            request.ServerTypeCode = ToTypeCode(type);
            // With no user id, a WS query uses the token from StringLookup.nZJv0RQ2WM(5226), the
            // same value BalanceRequest uses as its default. Other types send the empty or null
            // uid as is, and BuildPacket then substitutes that default before writing the packet.
            if (string.IsNullOrEmpty(_uid) && type == ServerType.WS)
            {
                request.Token = StringLookup.nZJv0RQ2WM(5226);
            }
            else
            {
                request.Token = _uid;
            }
            request.Timestamp = ClsTools.GetTimstamp();
            // The signature is ClsTools.EncodeMD5 applied to the token followed directly by the
            // timestamp string.
            request.Signature = ClsTools.EncodeMD5(request.Token + request.Timestamp);
            // A request goes out only when there is no cache, when the cache holds another type
            // code, or when SessionTimeOut reports expiry; otherwise the earlier response is
            // returned with no network traffic.
            if (_lastResponse == null || request.ServerTypeCode != _lastResponse.requestTpye || _lastResponse.SessionTimeOut)
            {
                // The 5000 ms timeout applies to both send and receive. A failed request returns
                // null, which clears the cache, so the next call sends again.
                _lastResponse = request.SendRequest(_serverIp, _port, 5000);
            }
            return _lastResponse;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serverIp">负载平衡服务器IP 或者域名</param>
        /// <param name="port">负载平衡服务器端口</param>
        [Obsolete("该构造函数兼容 版本2.3.0.0版本之前版本,2.4.0.0及以上版本请用  EtBanlanceService(string serverIp, int port, string uid)")]
        public BalanceClient(string serverIp, int port)
        {
            // This form always turns the compatible path on and never sets a uid, so QueryServer
            // tokens fall back to the default.
            _serverIp = string.Empty;
            _uid = string.Empty;
            SetCompatible(true);
            _serverIp = serverIp;
            _port = port;
        }

        /// <summary>
        /// 生成兼容接口的请求字符
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="type"></param>
        /// <param name="extra"></param>
        /// <returns></returns>
        private static string BuildQuery(string appkey, ServerType type, string extra = "")
        {
            // An unlisted ServerType leaves the name empty and still produces a query.
            string serverName = string.Empty;
            string timestamp, sign;
            switch (type)
            {
                case ServerType.IM:
                    serverName = StringLookup.nZJv0RQ2WM(5298);
                    break;
                case ServerType.IW:
                    serverName = StringLookup.nZJv0RQ2WM(5306);
                    break;
                case ServerType.WS:
                    serverName = StringLookup.nZJv0RQ2WM(5314);
                    break;
                case ServerType.VS:
                    serverName = StringLookup.nZJv0RQ2WM(5322);
                    break;
                case ServerType.FS:
                    serverName = StringLookup.nZJv0RQ2WM(5330);
                    break;
                case ServerType.FW:
                    serverName = StringLookup.nZJv0RQ2WM(5338);
                    break;
            }
            // The timestamp from this one call is used both in the signature and in the query
            // text.
            timestamp = ClsTools.GetTimstamp();
            sign = ClsTools.EncodeMD5(appkey + timestamp);
            // Format arguments in order: 0 server name, 1 timestamp, 2 signature, 3 appkey, 4
            // extra.
            return string.Format(StringLookup.nZJv0RQ2WM(5346), new object[] { serverName, timestamp, sign, appkey, extra });
        }

        /// <summary>
        /// 兼容方式得到负载平衡服务器上的信息，未过期时使用缓存
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public LBResponse GetCachedServer(string appkey, ServerType type)
        {
            // When the client is not compatible, nothing is sent and whatever QueryServer last
            // cached is returned, possibly null.
            if (IsCompatible())
            {
                try
                {
                    // An empty appkey returns null without touching the cache.
                    if (string.IsNullOrEmpty(appkey))
                    {
                        return null;
                    }
                    byte[] data = Encoding.UTF8.GetBytes(BuildQuery(appkey, type, ""));
                    // An empty LBResponse is created so that the check below can read its fields.
                    if (_lastResponse == null)
                    {
                        _lastResponse = new LBResponse();
                    }
                    // The query is sent again when the entry has expired, is for another type, or
                    // holds no data, for example after SendQuery returned an empty string because
                    // the connection failed.
                    if (_lastResponse.SessionTimeOut || _lastResponse.requestTpye != ToTypeCode(type) || string.IsNullOrEmpty(_lastResponse.data))
                    {
                        _lastResponse.data = SendQuery(_serverIp, _port, data, 5000);
                        _lastResponse.requestTpye = ToTypeCode(type);
                        _lastResponse.ActiveTime = DateTime.Now;
                        _lastResponse.timeout = 86400;
                    }
                }
                catch (Exception)
                {
                }
            }
            return _lastResponse;
        }

        /// <summary>
        /// 发送请求并读取返回的字符
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="data"></param>
        /// <param name="timeout">超时毫秒</param>
        /// <returns></returns>
        private static string SendQuery(string host, int port, byte[] data, int timeout = 5000)
        {
            // Returns an empty string on argument, socket or IO errors; other exception types
            // propagate, and GetCachedServer catches them.
            string result = string.Empty;
            TcpClient client = null;
            try
            {
                client = new TcpClient(host, port);
                client.SendTimeout = timeout;
                client.ReceiveTimeout = timeout;
                NetworkStream stream = client.GetStream();
                if (data != null)
                {
                    stream.Write(data, 0, data.Length);
                }
                // The reply comes from a single Read into a 256-byte buffer, so at most 256 bytes,
                // and only those available to that read, are decoded.
                data = new byte[256];
                int bytes = stream.Read(data, 0, data.Length);
                result = Encoding.UTF8.GetString(data, 0, bytes);
                stream.Close();
                client.Close();
            }
            catch (ArgumentNullException)
            {
                result = string.Empty;
            }
            catch (SocketException)
            {
                result = string.Empty;
            }
            catch (IOException)
            {
                result = string.Empty;
            }
            finally
            {
                // Closing here covers the exception paths; on success the client was already
                // closed above.
                if (client != null)
                    client.Close();
            }
            return result;
        }
    }
}
