/*
 * Picks the PDF or image class for splitting and for page reading from an extension. A
 * case-insensitive .pdf selects the PDF class; any other extension, including an empty or
 * unsupported one, selects the image class.
 */
using Drarivan.Forms;
using ZonalOCR.Helpers;

namespace ZonalOCR.IO
{
    public class FileFactory
    {
        public static IFileSplitter CreateFileSplitter(string ext, LicenseKeychain license)
        {
            if (FileExtensionHelper.IsPdfExtension(ext))
            {
                return new PdfFileSplitter(license);
            }
            return new ImageFileSplitter(license);
        }

        public static IPageReader CreatePageReader(string ext, LicenseKeychain license)
        {
            if (FileExtensionHelper.IsPdfExtension(ext))
            {
                return new PdfPageReader(license);
            }
            return new ImagePageReader();
        }
    }
}
