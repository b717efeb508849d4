// The program's hidden string table. Its text is not part of these sources, so this file holds
// no table of values and decodes nothing: every id reads back as the placeholder "#" + id, which
// stays distinct per id, is never empty, and parses neither as a number nor as an address.
namespace ResourceStrings
{
    public static class StringTable
    {
        /// <summary>
        /// Any int is accepted, including negatives: -5 gives "#-5" and 42 gives "#42".
        /// </summary>
        public static string GetString(int id)
        {
            return "#" + id;
        }
    }
}
