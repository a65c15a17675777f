/*
 * A request type derived from FDFSRequest that has only a private constructor.
 */
namespace Et.File.Client
{
    public class LIST_ALL_GROUPS : FDFSRequest
    {
        private LIST_ALL_GROUPS()
        {
        }
    }
}
