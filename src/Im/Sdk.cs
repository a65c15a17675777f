/*
 * Collects static strings for talking to an HTTP messaging API: request paths, field names, and
 * the JSON fragments and format patterns that callers join by concatenation to build request
 * bodies. GetSdkVersion reports an assembly's version, and the class keeps no instance state.
 */
using System;
using System.Web;

namespace Et.Im
{
    public class Sdk
    {
        /// <summary>
        /// 1:Android;2:ios;3:pc;4:weixin   [1;2;3;4]
        /// </summary>
        public static readonly string PlatformTags = "pc";

        public static readonly string ProtocolVersion = "";

        #region 接口地址

        /// <summary>
        /// Scheme prefix that callers join with a host and one of the paths below.
        /// </summary>
        public static readonly string Http = "http://";
        public static readonly string PublishUri = "/api/message/publish";
        /// <summary>
        /// 用户注册
        /// </summary>
        public static readonly string QueryUserUri = "/api/user/regist";
        /// <summary>
        /// Paths are relative and start with a slash, so they are appended directly after the host.
        /// </summary>
        public static readonly string QueryUserStatusUri = "/api/user/status";
        public static readonly string AddBuddyUri = "/api/buddy/add";
        public static readonly string DelBuddyUri = "/api/buddy/delete";
        public static readonly string GetFriendsUri = "/api/buddy/list";
        public static readonly string CreateGroupUri = "/api/group/create";
        public static readonly string GetAllGroupUri = "/api/group/list";
        public static readonly string DelGroupUri = "/api/group/delete";
        public static readonly string AddMemberUri = "/api/group/member/add";
        public static readonly string DelMemberUri = "/api/group/member/delete";
        public static readonly string GetMemberUri = "/api/group/member/list";
        public static readonly string QuitGroupUri = "/api/group/quit";

        #endregion

        #region JSON 片段

        /// <summary>
        /// BeginSq and DeviceJson hold the same opening brace as BeginBrace, and EndSq is a closing
        /// brace.
        /// </summary>
        public static readonly string BeginSq = "{";
        public static readonly string DeviceJson = "{";
        public static readonly string BeginBrace = "{";
        public static readonly string EndSq = "}";
        /// <summary>
        /// 每个对象之后的逗号由调用方去掉最后一个
        /// </summary>
        public static readonly string EndBrace = "},";
        /// <summary>
        /// Closes an array and adds the comma that separates it from the next field.
        /// </summary>
        public static readonly string EndSqAndComma = "],";
        public static readonly string Comma = ",";
        /// <summary>
        /// These open the array values of the msgs and members keys.
        /// </summary>
        public static readonly string msgMemsBeginSq = "\"msgs\":[";
        public static readonly string MemberBrace = "\"members\":[";
        /// <summary>
        /// {0} is the field name and {1} the value; for example, formatting with "key" and "abc"
        /// gives "key":"abc" followed by a comma, which must be dropped after the last field.
        /// JsonArray has no trailing comma.
        /// </summary>
        public static readonly string JsonBase = "\"{0}\":\"{1}\",";
        public static readonly string JsonArray = "\"{0}\":[\"{1}\"]";
        /// <summary>
        /// Writes the value unquoted, for numbers or booleans.
        /// </summary>
        public static readonly string JsonActivedNumber = "\"{0}\":{1},";
        /// <summary>
        /// The doubled braces are string.Format escapes, so this yields a devices array holding one
        /// object with a single {0}:{1} pair, then a comma.
        /// </summary>
        public static readonly string DevicesJson = "\"devices\":[{{\"{0}\":\"{1}\"}}],";
        public static readonly string AddMember = "\"{0}\",";
        /// <summary>
        /// {1} is inserted raw, so callers pass an already joined list, such as items built with
        /// AddMember.
        /// </summary>
        public static readonly string MemberInfo = "\"{0}\":[{1}],";

        #endregion

        #region 字段名

        public static readonly string key = "key";
        public static readonly string sign = "sign";
        public static readonly string timestamp = "timestamp";
        public static readonly string data = "data";
        public static readonly string Message = "message";
        public static readonly string Subject = "subject";
        public static readonly string Role = "role";
        /// <summary>
        /// Topic and topic hold the same value.
        /// </summary>
        public static readonly string Topic = "topic";
        public static readonly string topic = "topic";
        public static readonly string userName = "username";
        public static readonly string userNames = "usernames";
        public static readonly string friendName = "friendname";
        public static readonly string realname = "realname";
        public static readonly string groupName = "groupname";
        public static readonly string platformTags = "platformtags";
        public static readonly string Actived = "actived";

        #endregion

        /// <summary>
        /// 获取当前SDK的版本编号
        /// </summary>
        /// <returns></returns>
        public static System.Version GetSdkVersion()
        {
            // The version is read from the assembly that defines EtHttpContext.
            return typeof(EtHttpContext).Assembly.GetName().Version;
        }

        /// <summary>
        /// Every other member is static.
        /// </summary>
        public Sdk()
        {

        }
    }
}
