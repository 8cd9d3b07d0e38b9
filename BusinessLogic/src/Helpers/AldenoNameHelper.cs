/*
 * Makes names usable by swapping disallowed characters for a hyphen. The set is either the
 * platform's invalid file name characters or a fixed set for names. The two constants hold
 * placeholder labels.
 */
using System.IO;
using System.Linq;

namespace BusinessLogic.Helpers
{
    public static class AldenoNameHelper
    {
        public const string NoCabinetName = "(No cabinet)";
        public const string NoDrawerName = "(No drawer)";

        public static string ReplaceInvalidChars(string name, char[] invalidChars)
        {
            // Null, blank or clean names come back unchanged; for example "a/b.c" with the fixed
            // set becomes "a-b-c".
            if (string.IsNullOrWhiteSpace(name) || invalidChars == null || !name.Intersect(invalidChars).Any())
            {
                return name;
            }
            foreach (var invalid in invalidChars)
            {
                name = name.Replace(invalid, '-');
            }
            return name;
        }
        public static string ReplaceInvalidFileNameChars(string filename)
        {
            return ReplaceInvalidChars(filename, Path.GetInvalidFileNameChars());
        }
        public static string ReplaceInvalidAldenoNameChars(string name)
        {
            return ReplaceInvalidChars(name, "/\\:\"<>|.?*".ToCharArray());
        }
    }
}
