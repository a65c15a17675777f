/*
 * Request type derived from FDFSRequest whose only constructor is private.
 */
using Et.File.Common;

namespace Et.File.Client
{
    public class GET_METADATA : FDFSRequest
    {
        private GET_METADATA()
        {
        }
    }
}
