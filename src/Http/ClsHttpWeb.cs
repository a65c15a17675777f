/*
 * Static helpers for sending HTTP requests and returning the response body as UTF-8 text. Both
 * methods attach the same static CookieContainer, so cookies set by one response go out with later
 * requests. Request sends an optional in-memory body as GET or POST. FileUploader streams one file
 * as a multipart/form-data POST and reports progress through a callback after each chunk.
 */
using System;
using System.Collections;
using System.Text;
using System.Net;
using System.IO;
using Et.Http;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Et.Http
{
    /// <summary>
    /// Http访问高层封装类
    /// http协议请求
    /// </summary>
    public class ClsHttpWeb
    {
        /// <summary>
        /// Shared by every request made through this class.
        /// </summary>
        public static CookieContainer cookieContainer = new CookieContainer();
 
        /// <summary>
        /// Only Request takes this lock. It serializes getting and reading responses, but uploads
        /// do not wait on it.
        /// </summary>
        private static readonly object lockForGet = new object();

        /// <summary>
        ///  构建请求
        /// </summary>
        /// <param name="url"> 请求连接 </param>
        /// <param name="urlMethod"> post/get </param>
        /// <param name="data"> 数据 </param>
        /// <returns></returns>
        public static string Request( string url, UrlMethod urlMethod, UrlContentType urlContentType, byte[] data)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.CookieContainer = ClsHttpWeb.cookieContainer;
  
            // A timeout of 30,000 ms, or 30 seconds.
            req.Timeout = 30000;

            // Any value other than Get produces a POST.
            if (urlMethod == UrlMethod.Get)
            {
                req.Method = "GET";
            }
            else
            {
                req.Method = "POST";
            }

            // Default leaves ContentType unset.
            if (urlContentType == UrlContentType.Default)
            {
                req.ContentType = null;
            }
            else if (urlContentType == UrlContentType.application_x_www_form_urlencoded)
            {
                req.ContentType = "application/x-www-form-urlencoded";
            }
            else if (urlContentType == UrlContentType.multipart_form_data)
            {
                req.ContentType = "multipart/form-data";
            }
            else if (urlContentType == UrlContentType.text_plain)
            {
                req.ContentType = "text/plain";
            }
            
            // A body is written only when data has at least one byte. HttpWebRequest refuses a
            // body on GET, so callers must pass null or empty data with Get.
            if (data!=null&&data.Length>=1)
            {
                // ContentLength has to be set before GetRequestStream opens the stream.
                req.ContentLength = data.Length;
                Stream sendStream = req.GetRequestStream();
                sendStream.Write(data, 0, data.Length);
                sendStream.Close();
            }

            // The whole response is read and decoded as UTF-8, whatever charset the server
            // declares.
            lock (lockForGet)
            {
                var res = (HttpWebResponse) req.GetResponse();
                Stream s = res.GetResponseStream();

                using (var sr = new StreamReader(s, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="strFileToUpload"></param>
        /// <param name="strUrl"></param>
        /// <param name="retArg"></param>
        public static string FileUploader(string strFileToUpload, string strUrl, ParameterizedThreadStart retArg)
        {
            var strSessionId = "";

            // 上传进度条
            var paratmeter = new Hashtable();

            // 使用的 Url.
            var myUri = new Uri(strUrl);

            // 参数边界由时间戳生成，结尾会加上"--"
            var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");

            // The leading CRLF ends the file content, and the trailing "--" marks the last part.
            var endBoundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

            // 除了文件内容外(文件内容需要另行处理)的其余表单数据
            var strPostHeader = new StringBuilder();
            // The part header has the form "--boundary", then a Content-Disposition line with the
            // file name, then a Content-Type line, then a blank line that separates the headers
            // from the file bytes.
            strPostHeader.Append("--");
            strPostHeader.Append(boundary);
            strPostHeader.Append("\r\n");
            strPostHeader.Append(@"Content-Disposition: form-data; name=""");
            strPostHeader.Append(strSessionId);
            strPostHeader.Append(@"""; filename=""");
            strPostHeader.Append(Path.GetFileName(strFileToUpload));
            strPostHeader.Append(@"""");
            strPostHeader.Append("\r\n");
            strPostHeader.Append("Content-Type: ");
            strPostHeader.Append("application/octet-stream");
            strPostHeader.Append("\r\n");
            strPostHeader.Append("\r\n");
            var postHead = strPostHeader.ToString();
            // The header is encoded as UTF-8 bytes, and the byte count, not the string length,
            // goes into ContentLength.
            var postHeadbytes = Encoding.UTF8.GetBytes(postHead);

            // 根据uri创建HttpWebRequest对象
            var reqFileUpload = (HttpWebRequest)WebRequest.Create(myUri);
            reqFileUpload.CookieContainer = ClsHttpWeb.cookieContainer;
            reqFileUpload.ContentType = "multipart/form-data; boundary=" + boundary;
            reqFileUpload.Method = "POST";
            // With buffering off, the body is sent as it is written, so ContentLength must match
            // the bytes written exactly.
            reqFileUpload.AllowWriteStreamBuffering = false;


            // 打开待上传的文件
            var fileStream = new FileStream(strFileToUpload, FileMode.Open, FileAccess.Read);

            // For example, a 180-byte header, a 10,000-byte file and a 50-byte end boundary give a
            // ContentLength of 10,230.
            var lengthFile = postHeadbytes.Length + fileStream.Length + endBoundary.Length;
            reqFileUpload.ContentLength = lengthFile;

            // 获得请求流
            Stream stream = reqFileUpload.GetRequestStream();

            // 首先向服务器发送POST文件的表单头部数据
            stream.Write(postHeadbytes, 0, postHeadbytes.Length);

            // 定义每次读取的文件数据大小
            var buffer = new byte[Math.Min(4096, (int)fileStream.Length)];

            // 每次发送文件大小
            var bytesRead = 0;

            // 文件已经上传多少
            long fileUpload = 0;

            // SumSize is stored as a string and UploadSize as a number. The same Hashtable goes to
            // every callback. An empty file gives a zero-length buffer, so the loop never runs and
            // the callback is never invoked.
            paratmeter.Add("SumSize", fileStream.Length.ToString());
            paratmeter.Add("UploadSize", 0);

            // 下面是一个循环，该循环的作用是每次读取4K的文件数据，然后发送到服务器。
            // 实际上，这是一个模拟Http POST协议实现文件上传的过程。
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                stream.Write(buffer, 0, bytesRead);

                // With 4,096-byte chunks, a 10,000-byte file reports 4096, then 8192, then 10000.
                fileUpload += bytesRead;

                if (retArg != null)
                {
                    paratmeter["UploadSize"] = fileUpload;
                    retArg.Invoke(paratmeter);
                }
            }

            fileStream.Close();

            // 添加尾部的边界
            stream.Write(endBoundary, 0, endBoundary.Length);

            // 获取服务器端的响应
            var myResp = reqFileUpload.GetResponse();
            // The response is read to its end as UTF-8 and returned as the result.
            Stream respStream = myResp.GetResponseStream();

            var sr = new StreamReader(respStream, Encoding.UTF8);
            var strReturn = sr.ReadToEnd();

            fileStream.Close();
            stream.Close();
            respStream.Close();
            sr.Close();

            return strReturn;
        }

 
    }
}
