/*
 * Declares an FDFSRequest subtype whose only constructor is private and empty.
 */
using System.IO;

namespace Et.File.Client
{
    class QUERY_STORE_WITHOUT_GROUP_ALL:FDFSRequest
    {
        private QUERY_STORE_WITHOUT_GROUP_ALL()
        {

        }
    }
}
