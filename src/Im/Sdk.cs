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

        /// <summary>
        /// 获取当前SDK的版本编号
        /// </summary>
        /// <returns></returns>
        public static System.Version GetSdkVersion()
        {
            // The version is read from the assembly that defines EtContext, not from the assembly
            // of this class.
            return typeof(EtContext).Assembly.GetName().Version;
        }

        public Sdk()
        {

        }
    }
}
