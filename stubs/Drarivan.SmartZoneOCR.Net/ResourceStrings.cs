// Stand-in for the string table of the SmartZone OCR wrapper (Drarivan.SmartZoneOCR.Net looks its texts and worker names
// up by number). The table itself is hidden in the maker's build and is not in the tree; it is not
// decoded or replaced here: GetString gives the entry of a "ResourceStrings" resource when the
// assembly carries one, else the number itself.
using System.Globalization;
using System.Resources;

namespace ErrorHandling
{
    internal static class ResourceStrings
    {
        private static readonly ResourceManager table = new ResourceManager("ResourceStrings", typeof(ResourceStrings).Assembly);

        internal static string GetString(int id)
        {
            string key = id.ToString(CultureInfo.InvariantCulture);
            try
            {
                return table.GetString(key) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }
}
