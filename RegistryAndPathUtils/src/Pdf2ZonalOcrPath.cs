/*
 * Builds the full path of the PDF conversion executable by joining the install folder resolved by
 * ZonalOcrPath with the fixed executable file name.
 */
using Microsoft.Win32;
using System.IO;

namespace RegistryAndPathUtils
{
    public class Pdf2ZonalOcrPath
    {
        public const string Pdf2ZonalOcrExeName = "Pdf2ZonalOcr.exe";

        private static string GetPdf2ZonalOcrLocation(string zonalOcrPath)
        {
            return Path.Combine(zonalOcrPath, Pdf2ZonalOcrExeName);
        }

        public static string GetPdf2ZonalOcrLocation()
        {
            return GetPdf2ZonalOcrLocation(ZonalOcrPath.GetZonalOcrInstallLocation());
        }
    }
}
