/*
 * Classifies file paths by their extension, with a case-insensitive PDF test and a test against
 * the supported document and image extensions.
 */
using System;
using System.IO;
using System.Linq;

namespace ZonalOCR.Helpers
{
    public class FileExtensionHelper
    {
        public static bool IsPdfFile(string file)
        {
			string ext = Path.GetExtension(file);
            return IsPdfExtension(ext);
        }
        public static bool IsPdfExtension(string fileExtention)
        {
            return pdfExtension.Equals(fileExtention, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsSupportedExtension(string file)
        {
            // Lower-cased so that .PNG matches. A path without an extension gives an empty string,
            // which is not in the list.
            string fileExtension = System.IO.Path.GetExtension(file).ToLower();
            return supportedExtensions.Contains(fileExtension);
        }

        /// <summary>
        /// Used both as the PDF test value and as the suffix for output file names elsewhere.
        /// </summary>
        public static string pdfExtension = ".pdf";
        private static string[] supportedExtensions = { ".pdf", ".jpg", ".jpeg", ".tiff", ".tif", ".png", ".bmp" };
    }
}
