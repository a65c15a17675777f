/*
 * Request type derived from FDFSRequest whose only constructor is private.
 */
using Et.File.Common;

namespace Et.File.Client
{
    public class QUERY_FETCH_ALL : FDFSRequest
    {
        private QUERY_FETCH_ALL()
        {
        }
    }
}
