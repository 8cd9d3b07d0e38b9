/*
 * Turns a range of frames of a loaded image into pages of a new PdfXpress document. Each frame
 * becomes one page, sized from its pixels and resolution, with the frame embedded as a BMP that
 * fills the page. The constructor initializes and licenses the PdfXpress instance, and LoadFile
 * must have set the bitmap before GetPages runs.
 */
using System.Drawing.Imaging;
using System.IO;
using Drarivan.Forms;
using Drarivan.PdfXpressSdk;
using ZonalOCR.Extensions;
using ZonalOCR.Helpers;

namespace ZonalOCR.IO
{
    public class ImageFileSplitter : ImageFileLoader, IFileSplitter
    {
        private PdfXpress pdfXpress = new PdfXpress();


        public ImageFileSplitter(LicenseKeychain license)
        {
            InitPdfXpress(license.PdfXpress);
        }

        private void InitPdfXpress(ComponentLicense license)
        {
            pdfXpress.Initialize();
            pdfXpress.SetLicense(license);
        }

        public Document GetPages(int beginPage, int endPage)
        {
            LogHelper.Info(string.Format("GetPagesFromImage is started Begin {0} End {1}", beginPage, endPage));
            Document splittedDoc = new Document(pdfXpress);
            PageOptions pageOptions = new PageOptions();
            int currentPage = 0;
            // The range is zero-based and inclusive, so 0 to 2 gives three pages.
            for (int i = beginPage; i <= endPage; i++)
            {
                // Selecting a frame changes the Width, Height and resolution read below to that
                // frame's values.
                bitmap.SelectActiveFrame(FrameDimension.Page, i);
                // Converts pixels to PDF points at 72 per inch; 1700 px at 200 dpi gives 612
                // points. A frame that reads 0 dpi is 96 dpi, as Windows reads it.
                pageOptions.MediaHeight = 72f * (bitmap.Height / (bitmap.VerticalResolution > 0 ? bitmap.VerticalResolution : 96));
                pageOptions.MediaWidth = 72f * (bitmap.Width / (bitmap.HorizontalResolution > 0 ? bitmap.HorizontalResolution : 96));
                using (MemoryStream pageImageStream = new MemoryStream())
                {
                    pageImageStream.Seek(0, SeekOrigin.Begin);
                    bitmap.Save(pageImageStream, ImageFormat.Bmp);
                    // CreatePage receives one less than the index AddImage uses: -1 and then 0 for
                    // the first frame.
                    splittedDoc.CreatePage(currentPage - 1, pageOptions);
                    // The image is placed at the origin at full page size, with no fitting.
                    splittedDoc.AddImage(currentPage, 0, 0, pageOptions.MediaWidth, pageOptions.MediaHeight, ImageFitSettings.None, pageImageStream.ToArray());
                }
                currentPage++;
            }
            LogHelper.Info("GetPagesFromImage is finished");
            return splittedDoc;
        }
    }
}
