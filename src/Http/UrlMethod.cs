/*
 * Two request methods; Post, declared first, is the zero default.
 */
namespace Et.Http
{
    public enum UrlMethod
    {
        /// <summary>POST</summary>
        Post,
        /// <summary>GET</summary>
        Get
    }
}
