/*
 * Static helpers that hash text to lowercase hex, hash a file's contents to uppercase hex, convert
 * between text and Base64 using UTF-8, URL-encode strings, turn post data into ASCII bytes, build
 * random digit strings, and give the current Unix time in seconds.
 */
using System;
using System.Text;
using System.Web.UI;
using System.IO;
using System.Web.Security;
using HashAlgorithm = System.Security.Cryptography.HashAlgorithm;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI.WebControls;

namespace Et.Utility
{
    public class ClsTools
    {
        /// <summary>
        /// SHA1加密
        /// </summary>
        /// <param name="text">要加密的文本</param>
        /// <returns>加密后的信息</returns>
        public static string EncodeSHA1(string text)
        {
            // The library returns uppercase hex. Lowering it gives 40 lowercase characters for
            // SHA1.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(text, "SHA1").ToLower();
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="text">要加密的文本</param>
        /// <returns>加密后的信息</returns>
        public static string EncodeMD5(string text)
        {
            // The result is 32 lowercase hex characters.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(text, "MD5").ToLower();
        }

        /// <summary>
        /// 获取指定文件的MD5
        /// </summary>
        /// <param name="filePath">filePath 文件路径</param>
        /// <returns>文件的MD5</returns>
        public static string GetFileMD5(string filePath)
        {
            FileStream fs = null;
            // The result is 32 uppercase hex characters, unlike EncodeMD5's lowercase output. The
            // finally block closes the file even if hashing throws.
            try
            {
                //读取文件为数据流
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                //MD5实例  
                var md5 = new MD5CryptoServiceProvider();
                //流转换，MD5加密  
                byte[] bytes = md5.ComputeHash(fs);
                //MD5加密信息转换为字符  
                string resultStr = BitConverter.ToString(bytes);
                //去掉中横线后返回  
                return resultStr.Replace("-", "");
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
        }

        /// <summary>
        /// Base64加密
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string EncodeBase64(string source)
        {
            // A null source throws here, before the try, because the catch only covers
            // ToBase64String.
            var bytes = Encoding.UTF8.GetBytes(source);
            string result=String.Empty;
            try
            {
                result=Convert.ToBase64String(bytes);
            }
            catch
            {
                result = source;
            }
            return result;
        }

        /// <summary>
        /// Base64解密
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string DecodeBase64(string result)
        {
            string decode= String.Empty;
            // Invalid Base64 throws FormatException here, outside the try, so it reaches the
            // caller.
            byte[] bytes=Convert.FromBase64String(result);
            try
            {
                decode=Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                decode = result;
            }

            return decode;
        }

        /// <summary>
        /// 对URL进行编码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncodeUrl(string data)
        {

            // HttpUtility.UrlEncode writes spaces as '+' and percent-encodes the UTF-8 bytes of
            // other characters.
            return HttpUtility.UrlEncode(data,new UTF8Encoding());
        }


        /// <summary>
        /// 将字符串转为byte数组
        /// </summary>
        /// <param name="postData"></param>
        /// <returns></returns>
        public static byte[] EncodeData(string postData)
        {
            // Null or empty input returns null, which Request treats as no body. Non-ASCII
            // characters become '?' under ASCII encoding.
            if (string.IsNullOrEmpty(postData))
            {
                return null;
            }
            return Encoding.ASCII.GetBytes(postData);
        }
      
        /// <summary>
        /// RequestParameter 获取随机数
        /// </summary>
        /// <returns></returns>
        public static string GetRandString(int len)
        {
            StringBuilder sb=new StringBuilder();
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < len;i++ )
                {
                    // Each digit comes from 4 fresh bytes of the cryptographic generator, read as
                    // a UInt32 and taken modulo 10.
                    rng.GetBytes(buffer);
                    // Each of the len characters is a digit from 0 to 9, e.g. len 6 gives
                    // "305817"; len 0 or less gives an empty string.
                    sb.Append(BitConverter.ToUInt32(buffer, 0) % 10);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取当前时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimstamp()
        {
            // This counts whole seconds since 1970-01-01 UTC. Only Ticks are compared, and the
            // integer division drops any fraction, so 1.9 seconds past a whole second counts as
            // that second.
            long timstamp = (DateTime.Now.ToUniversalTime().Ticks - new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks) / TimeSpan.TicksPerSecond;
            return timstamp.ToString();
        }
    }
}
