// Stand-in for the code's hidden string table, compiled into the SDK. It decodes nothing: every
// number answers a printable placeholder made from the number alone (5226 gives "#5226"), the
// same each time, so the newer balance protocol runs with placeholder texts.
namespace ResourceStrings
{
    internal class StringLookup
    {
        public static string nZJv0RQ2WM(int id)
        {
            return string.Format("#{0}", id);
        }
    }
}
