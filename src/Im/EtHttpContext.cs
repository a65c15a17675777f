/*
 * Builds signed HTTP POST calls to an IM server for messages, user registration, buddies and
 * groups, and returns the raw response text. The server address comes either from an EtConfig,
 * which is re-read for ServerType.WS on each access, or from a fixed string given to a
 * constructor. Each public operation follows the same steps. It checks the caller's credentials
 * and the address, builds a JSON body by appending Sdk text fragments around values passed through
 * EscapeJson, and Base64-encodes that body. It then signs appkey, secretkey and a timestamp with
 * MD5 and posts key, sign, timestamp and data through EtHttpRequest.PostRequest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Et.Http;
using Et.Model;
using Et.Utility;
using Et.Interface;
using Et.Banlance;
using Core;

namespace Et.Im
{
    /// <summary>
    /// API
    /// </summary>
    public class EtHttpContext : IWeb, IBaseWeb
    {

        #region 字段以及属性

        /// <summary>
        /// key
        /// </summary>
        private string appkey = string.Empty;

        /// <summary>
        /// secret key
        /// </summary>
        private string secretkey = string.Empty;

        /// <summary>
        /// 服务器地址
        /// </summary>
        private string serverip = string.Empty;

        /// <summary>
        /// Optional source of the server address. It is null when either string-based constructor
        /// is used, and serveradd then returns whatever is stored in serverip.
        /// </summary>
        private EtConfig config;

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string serveradd
        {
            // When a configuration is held, each read asks it again for the ServerType.WS entry
            // and overwrites serverip. A config-backed instance therefore follows later changes to
            // that entry. Without a configuration the stored value is returned unchanged.
            get
            {
                // Checking for null keeps instances built from a plain address string from
                // dereferencing a missing configuration.
                if (config != null)
                {
                    serverip = this.config.GetServerInfoByType(ServerType.WS);
                }
                return serverip;
            }
            // Private setter, so within this class only the constructors assign the address
            // through the property.
            private set
            {
                this.serverip = value;
            }
        }

        /// <summary>
        /// Set by the two string-based constructors; the config constructor leaves it empty.
        /// </summary>
        private string Uid = string.Empty;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="config">配置参数</param>
        public EtHttpContext(EtConfig config)
        {
            // The configuration is kept, so serveradd reads the address from it on every access.
            this.config = config;
            // config must not be null here: the call dereferences it and throws
            // NullReferenceException otherwise.
            serveradd = config.GetServerInfoByType(ServerType.WS);
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="serverIpAndPort"></param>
        /// <param name="uid"></param>
        public EtHttpContext(string serverIpAndPort, string uid)
        {
            // No configuration is kept on this path, so this address stays fixed for the object's
            // lifetime.
            this.serveradd = serverIpAndPort;
            this.Uid = uid;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="serverIpAndPort"></param>
        /// <param name="appkey"></param>
        /// <param name="secretkey"></param>
        /// <param name="uid"></param>
        public EtHttpContext(string serverIpAndPort, string appkey, string secretkey, string uid)
        {
            // The stored appkey and secretkey are read only by the parameterless
            // ValidateParameter. The public API methods take their own credentials on every call.
            this.serveradd = serverIpAndPort;
            this.appkey = appkey;
            this.secretkey = secretkey;
            this.Uid = uid;
        }

        #endregion

        #region 相关工具方法

        /// <summary>
        /// 封装签名
        /// </summary>
        private static string GetSign(string appkey, string secretkey, string timsamp)
        {
            // Plain concatenation with no separators. For example, appkey "k1", secretkey "s9" and
            // timestamp "1700" hash the text "k1s91700". The server has to rebuild the same
            // string, so the order of the three parts matters.
            string sign = appkey + secretkey + timsamp;

            // The digest comes from ClsTools.EncodeMD5, and its text form is whatever that helper
            // produces.
            return ClsTools.EncodeMD5(sign);
        }

        /// <summary>
        /// 转义 JSON 字符串值
        /// </summary>
        private static string EscapeJson(object value)
        {
            // Convert.ToString turns a null object into an empty string. A null field therefore
            // becomes an empty JSON string value, never the literal null.
            string text = Convert.ToString(value);
            if (string.IsNullOrEmpty(text))
            {
                // Empty input needs no escaping and is returned as is.
                return text;
            }
            // The initial capacity equals the input length, the minimum possible output size, and
            // escapes grow the buffer as needed.
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // A quote or backslash must be escaped, or it would end the string literal or
                // start an unintended escape. The five common control characters get their short
                // JSON forms.
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || c == '\u2028' || c == '\u2029')
                        {
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            // All other characters, including non-ASCII text, are copied
                            // unchanged.
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 接口参数检验
        /// </summary>
        /// <returns></returns>
        private bool ValidateParameter()
        {
            // Returns true when something is missing, so true means the check failed. This
            // overload checks the instance credentials rather than per-call ones.
            if (string.IsNullOrEmpty(this.appkey) || string.IsNullOrEmpty(this.secretkey) || string.IsNullOrEmpty(this.serveradd))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 接口参数检验
        /// </summary>
        /// <returns></returns>
        private bool ValidateParameter(string appkey, string secretkey)
        {
            // Same check against caller-supplied credentials, with true again meaning a required
            // value is empty. Reading serveradd here may query the configuration again.
            if (string.IsNullOrEmpty(appkey) || string.IsNullOrEmpty(secretkey) || string.IsNullOrEmpty(this.serveradd))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 接口实现

        /// <summary>
        /// 发布离线消息
        /// </summary>
        /// <param name="list">list</param>
        /// <returns></returns>
        public string PublishMessage(string appkey, string secretkey, List<PublishData> list)
        {
            // On failure no request is made and string.Empty is returned at once.
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The URL is Sdk.Http, then the server address, then the endpoint path, for example
            // prefix + "host:port" + path.
            string Uri = string.Format(Sdk.Http + "{0}" + Sdk.PublishUri, serveradd);
            // A null list still produces the enclosing structure, just with no message entries
            // inside it.
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(Sdk.msgMemsBeginSq);
            if (list != null)
            {
                string topicinner;
                foreach (PublishData Item in list)
                {
                    // An item with a null or empty topic is addressed to the appkey instead.
                    topicinner = string.IsNullOrEmpty(Item.Topic) ? appkey : Item.Topic;

                    json.Append(Sdk.BeginBrace);
                    json.Append(string.Format(Sdk.JsonBase, Sdk.Message, EscapeJson(Item.Message)));
                    json.Append(string.Format(Sdk.JsonBase, Sdk.Subject, EscapeJson(Item.Subject)));
                    json.Append(string.Format(Sdk.JsonBase, Sdk.Role, EscapeJson(Item.Role)));
                    // Topic is written with Sdk.JsonArray rather than JsonBase, so it takes the
                    // form that template defines instead of a plain string field.
                    json.Append(string.Format(Sdk.JsonArray, Sdk.Topic, EscapeJson(topicinner)));
                    json.Append(Sdk.EndBrace);
                }
            }

            // If the text ends with Sdk.Comma, its last character is dropped, so no separator is
            // left before the closing fragments.
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            // Appended in this order to close what BeginSq and msgMemsBeginSq opened.
            json.Append(Sdk.EndSqAndComma);
            json.Append(Sdk.EndSq);

            // The JSON text travels Base64-encoded in the data parameter, not as a raw request
            // body.
            string body = ClsTools.EncodeBase64(json.ToString());
            // One timestamp is read and used both in the signature and as the timestamp field.
            // Reading it twice could make the two values differ and the signature fail to match.
            string timsamp = ClsTools.GetTimstamp();

            // Every request carries the same four fields: key, sign, timestamp and data.
            // Dictionary.Add would throw if two of these Sdk names were equal.
            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            // The response string from EtHttpRequest.PostRequest is returned as is; nothing here
            // parses it.
            return EtHttpRequest.PostRequest(Uri, requestparameters);
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string Regist(string appkey, string secretkey, List<UserInfo> list)
        {
            // Empty credentials or server address return string.Empty without posting.
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to the Sdk.QueryUserUri path.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.QueryUserUri, serveradd);
            // The body starts from Sdk.DeviceJson rather than Sdk.BeginSq.
            StringBuilder json = new StringBuilder(Sdk.DeviceJson);
            // Unlike PublishMessage, the list is not null-checked, so a null list makes foreach
            // throw NullReferenceException. Each user adds a name, a platform-tag entry filled
            // from Sdk.PlatformTags, and NickName written under the Sdk.realname key.
            foreach (UserInfo item in list)
            {
                json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(item.UserName)));
                json.Append(string.Format(Sdk.DevicesJson, Sdk.platformTags, Sdk.PlatformTags));
                json.Append(string.Format(Sdk.JsonBase, Sdk.realname, EscapeJson(item.NickName)));
            }
            // Drops one trailing Sdk.Comma character left by the last appended field.
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            // Only EndSq closes this body, unlike PublishMessage, which also appends
            // EndSqAndComma.
            json.Append(Sdk.EndSq);
            string body = ClsTools.EncodeBase64(json.ToString());
            string timesamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timesamp));
            requestparameters.Add(Sdk.timestamp, timesamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 查询是否注册
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public string QueryUserStatus(string appkey, string secretkey, string userid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to the Sdk.QueryUserStatusUri path, with the user id sent under the
            // userName key.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.QueryUserStatusUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            // With a single field, this trim removes that field's trailing Sdk.Comma character, if
            // present, before closing.
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }
            json.Append(Sdk.EndSq);
            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);

            // Returns the server's response text unchanged.
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="friendid">friendid</param>
        /// <param name="userid">userid</param>
        /// <returns></returns>
        [Obsolete("使用 AddBuddy(string appkey, string secretkey, string userid, string friendid) 代替")]
        public string AddFriend(string appkey, string secretkey, string userid, string friendid)
        {
            // Forwards unchanged to the four-argument AddBuddy, so both names send the same
            // request.
            return AddBuddy(appkey, secretkey, userid, friendid);
        }

        /// <summary>
        /// 添加好友
        /// </summary>
        /// <param name="buddyid">buddyid</param>
        /// <param name="userid">userid</param>
        /// <returns></returns>
        public string AddBuddy(string appkey, string secretkey, string userid, string buddyid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // This overload omits the actived field entirely, unlike the overload that takes
            // notify.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.AddBuddyUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.friendName, EscapeJson(buddyid)));
            // The trim runs after both fields, so only the last separator is removed.
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 添加好友是否通知
        /// </summary>
        /// <param name="buddyid"></param>
        /// <param name="userid"></param>
        /// <param name="notify"></param>
        public string AddBuddy(string appkey, string secretkey, string userid, string buddyid, bool notify)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // notify true sends 1 and false sends 0, written as a number through
            // Sdk.JsonActivedNumber.
            int actived = notify ? 1 : 0;
            string url = string.Format(Sdk.Http + "{0}" + Sdk.AddBuddyUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.friendName, EscapeJson(buddyid)));
            // actived is appended last, so the following trim removes its trailing Sdk.Comma
            // character, if present.
            json.Append(string.Format(Sdk.JsonActivedNumber, Sdk.Actived, actived));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="friendid"></param>
        /// <returns></returns>
        [Obsolete("使用 DeleteBuddy(string appkey, string secretkey, string userid, string friendid) 代替")]
        public string DeleteFriend(string appkey, string secretkey, string userid, string friendid)
        {
            // Forwards unchanged to the four-argument DeleteBuddy.
            return this.DeleteBuddy(appkey, secretkey, userid, friendid);
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="buddyid"></param>
        /// <returns></returns>
        public string DeleteBuddy(string appkey, string secretkey, string userid, string buddyid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // Same body layout as the four-argument AddBuddy, but sent to Sdk.DelBuddyUri.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.DelBuddyUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.friendName, EscapeJson(buddyid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 删除好友，是否通知
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="buddyid"></param>
        /// <param name="notify"></param>
        public string DeleteBuddy(string appkey, string secretkey, string userid, string buddyid, bool notify)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // Same mapping as in AddBuddy: notify true gives 1 and false gives 0.
            int actived = notify ? 1 : 0;
            // Same layout as the notifying AddBuddy, posted to Sdk.DelBuddyUri.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.DelBuddyUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.friendName, EscapeJson(buddyid)));
            json.Append(string.Format(Sdk.JsonActivedNumber, Sdk.Actived, actived));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 获取所有好友
        /// </summary>
        [Obsolete("使用 GetBuddys(string appkey, string secretkey, string userid) 代替")]
        public string GetFriends(string appkey, string secretkey, string userid)
        {
            // Forwards unchanged to GetBuddys.
            return this.GetBuddys(appkey, secretkey, userid);
        }

        /// <summary>
        /// 获取所有好友
        /// </summary>
        public string GetBuddys(string appkey, string secretkey, string userid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.GetFriendsUri with only the user id in the body.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.GetFriendsUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);
            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 创建群
        /// </summary>
        /// <param name="groupname"></param>
        /// <param name="userid"></param>
        public string CreateGroup(string appkey, string secretkey, string userid, string groupname, List<string> userIdList)
        {
            // Empty credentials or server address return string.Empty before any JSON is built.
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            string url = string.Format(Sdk.Http + "{0}" + Sdk.CreateGroupUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.groupName, EscapeJson(groupname)));
            // MemberBrace opens the member collection. Members are built in a separate builder so
            // that only their own trailing separator is trimmed.
            json.Append(Sdk.MemberBrace);
            StringBuilder member = new StringBuilder();
            if (userIdList != null)
            {
                foreach (string Item in userIdList)
                {
                    // Each id is wrapped by Sdk.AddMember in list order. A null list leaves the
                    // collection empty.
                    member.Append(string.Format(Sdk.AddMember, EscapeJson(Item)));
                }
            }
            // Drops one trailing Sdk.Comma character from the member text, so the last member is
            // not followed by a separator.
            if (member.ToString().EndsWith(Sdk.Comma))
            {
                member.Remove(member.Length - 1, 1);
            }

            json.Append(member.ToString());
            // Appended in this order to close the member collection and then the body.
            json.Append(Sdk.EndSqAndComma);
            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 获取所有群
        /// </summary>
        public string GetGroups(string appkey, string secretkey, string userid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.GetAllGroupUri with only the user id in the body.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.GetAllGroupUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }
            json.Append(Sdk.EndSq);
            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 解散群
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="userid"></param>
        public string CancelGroup(string appkey, string secretkey, string topic, string userid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.DelGroupUri.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.DelGroupUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            // The group is identified by its topic, written before the requesting user's name.
            json.Append(string.Format(Sdk.JsonBase, Sdk.topic, EscapeJson(topic)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }
            json.Append(Sdk.EndSq);
            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 增加成员
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="userlists"></param>
        public string AddGroupMember(string appkey, string secretkey, string topic, List<string> userlists)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.AddMemberUri.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.AddMemberUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.topic, EscapeJson(topic)));
            StringBuilder member = new StringBuilder();
            if (userlists != null)
            {
                foreach (string Item in userlists)
                {
                    // Each id is quoted by hand and followed by Sdk.Comma. For ids a and b this
                    // builds "a","b", and the trim below turns it into "a","b".
                    member.Append('"' + EscapeJson(Item) + '"' + Sdk.Comma);
                }
            }
            if (member.ToString().EndsWith(Sdk.Comma))
            {
                member.Remove(member.Length - 1, 1);
            }
            // The joined ids go into Sdk.MemberInfo under the Sdk.userNames key. A null or empty
            // list leaves that slot empty.
            json.Append(string.Format(Sdk.MemberInfo, Sdk.userNames, member.ToString()));
            // This second trim applies to the whole body after MemberInfo, separately from the
            // member-list trim above.
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 删除成员
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="userid"></param>
        /// <param name="userlists"></param>
        public string DeleteGroupMember(string appkey, string secretkey, string topic, string userid, List<string> userlists)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.DelMemberUri, with members quoted and joined exactly as in
            // AddGroupMember.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.DelMemberUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.topic, EscapeJson(topic)));
            StringBuilder member = new StringBuilder();
            if (userlists != null)
            {
                foreach (string Item in userlists)
                {
                    member.Append('"' + EscapeJson(Item) + '"' + Sdk.Comma);
                }
            }
            if (member.ToString().EndsWith(Sdk.Comma))
            {
                member.Remove(member.Length - 1, 1);
            }
            json.Append(string.Format(Sdk.MemberInfo, Sdk.userNames, member.ToString()));
            // The operating user's name follows the member list, so the body trim below acts on
            // this field's trailing separator.
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 获取群成员
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="userid"></param>
        public string GetGroupMembers(string appkey, string secretkey, string topic, string userid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.GetMemberUri with the topic and the requesting user.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.GetMemberUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.topic, EscapeJson(topic)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        /// <summary>
        /// 退群
        /// </summary>
        /// <param name="topic">topic</param>
        /// <param name="userid">userid</param>
        [Obsolete("使用 LogoutGroup(string appkey, string secretkey, string topic, string userid) 代替")]
        public string UserQuitGroup(string appkey, string secretkey, string topic, string userid)
        {
            // Forwards unchanged to LogoutGroup.
            return this.LogoutGroup(appkey, secretkey, topic, userid);
        }

        /// <summary>
        /// 退群
        /// </summary>
        /// <param name="topic">topic</param>
        /// <param name="userid">userid</param>
        public string LogoutGroup(string appkey, string secretkey, string topic, string userid)
        {
            if (ValidateParameter(appkey, secretkey))
            {
                return string.Empty;
            }
            // The request goes to Sdk.QuitGroupUri, with the topic first and then the leaving
            // user's name.
            string url = string.Format(Sdk.Http + "{0}" + Sdk.QuitGroupUri, serveradd);
            StringBuilder json = new StringBuilder(Sdk.BeginSq);
            json.Append(string.Format(Sdk.JsonBase, Sdk.topic, EscapeJson(topic)));
            json.Append(string.Format(Sdk.JsonBase, Sdk.userName, EscapeJson(userid)));
            if (json.ToString().EndsWith(Sdk.Comma))
            {
                json.Remove(json.Length - 1, 1);
            }

            json.Append(Sdk.EndSq);

            string body = ClsTools.EncodeBase64(json.ToString());
            string timsamp = ClsTools.GetTimstamp();

            Dictionary<string, string> requestparameters = new Dictionary<string, string>();
            requestparameters.Add(Sdk.key, appkey);
            requestparameters.Add(Sdk.sign, GetSign(appkey, secretkey, timsamp));
            requestparameters.Add(Sdk.timestamp, timsamp);
            requestparameters.Add(Sdk.data, body);
            return EtHttpRequest.PostRequest(url, requestparameters);
        }

        #endregion
    }
}
