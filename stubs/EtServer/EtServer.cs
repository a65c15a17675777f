// Stand-in for the instant-messaging service's servers, so that the SDK's calls run here: the
// HTTP API at every Sdk URI, the file server (POST /upload, GET /<file id>) and the balance server
// on TCP. It is not the real service: it keeps its users, buddies, groups, messages and files in
// memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Pairs = System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>>>;

namespace Et.Stubs
{
    /// <summary>
    /// 服务器替身
    /// </summary>
    public class EtServer
    {
        #region 字段

        private class User
        {
            public string RealName;
            public string PlatformTags;
            public List<string> Buddies = new List<string>();
        }

        private class Group
        {
            public string Name;
            public string Owner;
            public List<string> Members = new List<string>();
        }

        private class ApiException : Exception
        {
            public int Code;

            public ApiException(int code, string message)
                : base(message)
            {
                Code = code;
            }
        }

        /// <summary>
        /// 负载平衡响应的有效时间(秒)
        /// </summary>
        private const int BalanceTimeout = 3600;

        private readonly string httpAddress;
        private readonly string balanceAddress;
        private readonly Dictionary<string, string> apps;
        private HttpListener http;
        private TcpListener balance;

        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Group> groups = new Dictionary<string, Group>();
        private readonly Dictionary<string, List<string>> published = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private int lastGroup;
        private int lastFile;

        #endregion

        #region 启动与停止

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="httpAddress">HTTP 地址 host:port</param>
        /// <param name="balanceAddress">负载平衡服务器地址 host:port, or null for none</param>
        /// <param name="apps">app key 与 secret key</param>
        public EtServer(string httpAddress, string balanceAddress, Dictionary<string, string> apps)
        {
            this.httpAddress = httpAddress;
            this.balanceAddress = balanceAddress;
            this.apps = apps;
        }

        public void Start()
        {
            http = new HttpListener();
            http.Prefixes.Add(string.Format("http://{0}/", httpAddress));
            http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            if (balanceAddress != null)
            {
                string[] hostPort = balanceAddress.Split(':');
                balance = new TcpListener(IPAddress.Parse(hostPort[0]), int.Parse(hostPort[1]));
                balance.Start();
                new Thread(Balance) { IsBackground = true }.Start();
            }
        }

        public void Stop()
        {
            http.Close();
            if (balance != null)
            {
                balance.Stop();
            }
        }

        /// <summary>
        /// EtServer.exe --http HOST:PORT --balance HOST:PORT --app KEY:SECRET [--app KEY:SECRET ...]
        /// </summary>
        public static void Main(string[] args)
        {
            string httpAddress = null, balanceAddress = null;
            Dictionary<string, string> apps = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--http")
                {
                    httpAddress = args[i + 1];
                }
                else if (args[i] == "--balance")
                {
                    balanceAddress = args[i + 1];
                }
                else if (args[i] == "--app")
                {
                    string[] app = args[i + 1].Split(new[] { ':' }, 2);
                    apps[app[0]] = app[1];
                }
            }
            new EtServer(httpAddress, balanceAddress, apps).Start();
            Console.WriteLine("EtServer: HTTP on {0}, balance server on {1}", httpAddress, balanceAddress);
            Thread.Sleep(Timeout.Infinite);
        }

        #endregion

        #region HTTP

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            byte[] reply;
            if (context.Request.HttpMethod == "GET")
            {
                if (!files.TryGetValue(path.Substring(1), out reply))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
            }
            else
            {
                Dictionary<string, object> answer;
                try
                {
                    answer = path == "/upload"
                        ? Upload(context.Request.ContentType, body.ToArray())
                        : Api(path, HttpUtility.ParseQueryString(Encoding.ASCII.GetString(body.ToArray())));
                }
                catch (Exception e)
                {
                    ApiException refused = e as ApiException;
                    answer = Result(refused == null ? 400 : refused.Code);
                    answer["msg"] = e.Message;
                }
                reply = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            }
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        private static Dictionary<string, object> Result(int code)
        {
            return new Dictionary<string, object> { { "code", code } };
        }

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "");
        }

        private static string Md5(string text)
        {
            return Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).ToLower();
        }

        #endregion

        #region 负载平衡

        private void Balance()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = balance.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        byte[] request = new byte[256];
                        byte[] reply = BalanceReply(request, stream.Read(request, 0, request.Length));
                        stream.Write(reply, 0, reply.Length);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 负载平衡响应: a request that is all printable text is a compatible-mode query and gets
        /// the HTTP address as text. Otherwise its printable start is the header, followed by
        /// version, length (2), flags, type, timestamp (10), MD5(token + timestamp) (32) and the
        /// token, zero-padded; the reply is "LB", version, length (2), flags, type, timeout (4)
        /// and the address, empty when the signature or the type is wrong.
        /// </summary>
        private byte[] BalanceReply(byte[] request, int count)
        {
            int header = 0;
            while (header < count && request[header] >= 0x20 && request[header] < 0x7f)
            {
                header++;
            }
            if (header == count)
            {
                return Encoding.UTF8.GetBytes(httpAddress);
            }
            byte type = request[header + 4];
            int pos = header + 5;
            string timestamp = Encoding.UTF8.GetString(request, pos, 10).TrimEnd('\0');
            string signature = Encoding.UTF8.GetString(request, pos + 10, 32);
            string token = Encoding.UTF8.GetString(request, pos + 42, count - pos - 42).TrimEnd('\0');
            bool valid = type >= 1 && type <= 6 && signature == Md5(token + timestamp);

            byte[] address = Encoding.UTF8.GetBytes(valid ? httpAddress : string.Empty);
            byte[] reply = new byte[11 + address.Length];
            reply[0] = (byte)'L';
            reply[1] = (byte)'B';
            reply[2] = request[header];
            reply[3] = (byte)(reply.Length >> 8);
            reply[4] = (byte)reply.Length;
            reply[5] = request[header + 3];
            reply[6] = type;
            byte[] timeout = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(valid ? BalanceTimeout : 0));
            Array.Copy(timeout, 0, reply, 7, 4);
            Array.Copy(address, 0, reply, 11, address.Length);
            return reply;
        }

        #endregion

        #region 文件

        /// <summary>
        /// 保存 multipart 表单中的文件
        /// </summary>
        private Dictionary<string, object> Upload(string contentType, byte[] body)
        {
            string boundary = "\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9) + "--";
            // Latin-1 maps each byte to one character, so text positions are byte positions.
            string text = Encoding.GetEncoding(28591).GetString(body);
            int start = text.IndexOf("\r\n\r\n") + 4;
            int end = text.LastIndexOf(boundary);
            string header = Encoding.UTF8.GetString(body, 0, start);
            int name = header.IndexOf("filename=\"") + 10;
            string fileId = string.Format("group1/M00/00/00/{0}_{1}", ++lastFile, header.Substring(name, header.IndexOf('"', name) - name));
            byte[] content = new byte[end - start];
            Array.Copy(body, start, content, 0, content.Length);
            files[fileId] = content;

            Dictionary<string, object> answer = Result(0);
            answer["fileid"] = fileId;
            answer["size"] = content.Length;
            answer["md5"] = Hex(MD5.Create().ComputeHash(content));
            return answer;
        }

        #endregion

        #region API

        private Dictionary<string, object> Api(string path, NameValueCollection form)
        {
            string key = form["key"] ?? string.Empty;
            string secret;
            long timestamp;
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            if (!apps.TryGetValue(key, out secret)
                || form["sign"] != Md5(key + secret + form["timestamp"])
                || !long.TryParse(form["timestamp"], out timestamp) || Math.Abs(now - timestamp) > 300)
            {
                throw new ApiException(401, "key, sign or timestamp refused");
            }
            Pairs pairs = ReadPairs(Encoding.UTF8.GetString(Convert.FromBase64String(form["data"])));
            Dictionary<string, object> answer = Result(0);
            Group group;
            switch (path)
            {
                case "/api/user/regist":
                    List<string> registered = new List<string>();
                    foreach (Pairs user in Split(pairs, "username"))
                    {
                        users[One(user, "username")] = new User { RealName = One(user, "realname"), PlatformTags = One(user, "platformtags") };
                        registered.Add(One(user, "username"));
                    }
                    answer["registered"] = registered;
                    break;
                case "/api/user/status":
                    answer["registered"] = users.ContainsKey(One(pairs, "username"));
                    break;
                case "/api/buddy/add":
                case "/api/buddy/delete":
                    string userName = One(pairs, "username"), buddyName = One(pairs, "friendname");
                    User owner = Known(userName), buddy = Known(buddyName);
                    owner.Buddies.Remove(buddyName);
                    buddy.Buddies.Remove(userName);
                    if (path == "/api/buddy/add")
                    {
                        owner.Buddies.Add(buddyName);
                        buddy.Buddies.Add(userName);
                    }
                    answer["notified"] = One(pairs, "actived") == "1";
                    break;
                case "/api/buddy/list":
                    answer["buddies"] = Known(One(pairs, "username")).Buddies;
                    break;
                case "/api/group/create":
                    Known(One(pairs, "username"));
                    group = new Group { Name = One(pairs, "groupname"), Owner = One(pairs, "username") };
                    AddMembers(group, new[] { group.Owner }.Concat(All(pairs, "members")));
                    string topic = string.Format("group{0}", ++lastGroup);
                    groups[topic] = group;
                    answer["topic"] = topic;
                    break;
                case "/api/group/list":
                    string member = One(pairs, "username");
                    Known(member);
                    answer["groups"] = groups.Where(g => g.Value.Members.Contains(member))
                        .Select(g => new Dictionary<string, string> { { "topic", g.Key }, { "name", g.Value.Name } }).ToList();
                    break;
                case "/api/group/delete":
                    Owned(pairs);
                    groups.Remove(One(pairs, "topic"));
                    break;
                case "/api/group/member/add":
                    group = Find(pairs);
                    AddMembers(group, All(pairs, "usernames"));
                    answer["members"] = group.Members;
                    break;
                case "/api/group/member/delete":
                    group = Owned(pairs);
                    group.Members.RemoveAll(All(pairs, "usernames").Contains);
                    answer["members"] = group.Members;
                    break;
                case "/api/group/member/list":
                    answer["members"] = Find(pairs).Members;
                    break;
                case "/api/group/quit":
                    if (!Find(pairs).Members.Remove(One(pairs, "username")))
                    {
                        throw new ApiException(404, "no such member");
                    }
                    break;
                case "/api/message/publish":
                    List<Pairs> messages = Split(pairs, "message");
                    List<string> topics = messages.Select(m => One(m, "topic")).ToList();
                    if (topics.Any(t => t != key && !groups.ContainsKey(t) && !users.ContainsKey(t)))
                    {
                        throw new ApiException(404, "no such topic");
                    }
                    for (int i = 0; i < messages.Count; i++)
                    {
                        if (!published.ContainsKey(topics[i]))
                        {
                            published[topics[i]] = new List<string>();
                        }
                        published[topics[i]].Add(One(messages[i], "message"));
                    }
                    answer["published"] = messages.Count;
                    answer["topics"] = topics;
                    break;
                default:
                    throw new ApiException(404, "no such path");
            }
            return answer;
        }

        /// <summary>
        /// 按顺序读出 JSON 中的字段; a value belongs to the field named last before it, so nested
        /// objects and arrays come out flat, in order.
        /// </summary>
        private static Pairs ReadPairs(string json)
        {
            Pairs pairs = new Pairs();
            JsonTextReader reader = new JsonTextReader(new StringReader(json));
            reader.DateParseHandling = DateParseHandling.None;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    pairs.Add(new KeyValuePair<string, List<string>>((string)reader.Value, new List<string>()));
                }
                else if (reader.Value != null && pairs.Count > 0)
                {
                    pairs[pairs.Count - 1].Value.Add(Convert.ToString(reader.Value));
                }
            }
            return pairs;
        }

        /// <summary>
        /// 每个 start 字段开始一条新记录; fields before the first one are left out.
        /// </summary>
        private static List<Pairs> Split(Pairs pairs, string start)
        {
            List<Pairs> records = new List<Pairs>();
            foreach (KeyValuePair<string, List<string>> pair in pairs)
            {
                if (pair.Key == start)
                {
                    records.Add(new Pairs());
                }
                if (records.Count > 0)
                {
                    records[records.Count - 1].Add(pair);
                }
            }
            return records;
        }

        private static List<string> All(Pairs pairs, string name)
        {
            return pairs.Where(p => p.Key == name).SelectMany(p => p.Value).ToList();
        }

        private static string One(Pairs pairs, string name)
        {
            return All(pairs, name).FirstOrDefault() ?? string.Empty;
        }

        private User Known(string name)
        {
            User user;
            if (!users.TryGetValue(name, out user))
            {
                throw new ApiException(404, "no such user");
            }
            return user;
        }

        private Group Find(Pairs pairs)
        {
            Group group;
            if (!groups.TryGetValue(One(pairs, "topic"), out group))
            {
                throw new ApiException(404, "no such group");
            }
            return group;
        }

        private Group Owned(Pairs pairs)
        {
            Group group = Find(pairs);
            if (group.Owner != One(pairs, "username"))
            {
                throw new ApiException(403, "not the group's owner");
            }
            return group;
        }

        private void AddMembers(Group group, IEnumerable<string> names)
        {
            List<string> added = names.ToList();
            added.ForEach(name => Known(name));
            group.Members.AddRange(added.Except(group.Members).ToList());
        }

        #endregion
    }
}
