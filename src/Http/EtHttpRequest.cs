/*
 * Builds a form body of key=value pairs joined by '&' from the dictionary and posts it through
 * ClsHttpWeb.Request, returning the server's answer as a string. Only the values go through
 * ClsTools.EncodeUrl; the keys go in as they are.
 */
using System.Collections.Generic;
using System.Text;
using Et.Utility;

namespace Et.Http
{
    /// <summary>
    /// API 请求
    /// </summary>
    public class EtHttpRequest
    {
        /// <summary>
        /// 以表单方式提交参数
        /// </summary>
        /// <param name="url">请求连接</param>
        /// <param name="parameters">表单字段</param>
        /// <returns>服务器的响应</returns>
        public static string PostRequest(string url, Dictionary<string, string> parameters)
        {
            StringBuilder form = new StringBuilder();
            foreach (KeyValuePair<string, string> item in parameters)
            {
                form.Append(string.Format("{0}={1}&", item.Key, ClsTools.EncodeUrl(item.Value)));
            }
            if (form.Length > 0)
            {
                // Every field appends a trailing '&', so the last one is dropped. An empty
                // dictionary skips this step and leaves the form empty.
                form.Remove(form.Length - 1, 1);
            }
            return ClsHttpWeb.Request(url, UrlMethod.Post, UrlContentType.application_x_www_form_urlencoded, ClsTools.EncodeData(form.ToString()));
        }
    }
}
