/*
 * Lists content types by name; Default comes first, so an unset field of this type holds Default.
 */
namespace Et.Http
{
    public enum UrlContentType
    {
        /// <summary>默认</summary>
        Default,
        /// <summary>application/x-www-form-urlencoded</summary>
        application_x_www_form_urlencoded,
        /// <summary>二进制文件流: multipart/form-data</summary>
        multipart_form_data,
        /// <summary>text/plain 通常用来发送文本</summary>
        text_plain
    }
}
