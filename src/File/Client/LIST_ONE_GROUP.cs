/*
 * Request type derived from FDFSRequest whose only constructor is private.
 */
using Et.File.Common;

namespace Et.File.Client
{
    public class LIST_ONE_GROUP : FDFSRequest
    {
        private LIST_ONE_GROUP()
        {
        }
    }
}
