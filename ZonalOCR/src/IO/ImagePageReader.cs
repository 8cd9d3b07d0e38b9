using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZonalOCR.IO
{
    /// <summary>
    /// Returns a standalone copy of one frame so the caller can keep it after the loader is
    /// cleared.
    /// </summary>
    public class ImagePageReader : ImageFileLoader, IPageReader
    {
        public int CurrentPageIndex { get; set; }

        public Bitmap GetPageBitmap(int pageNumber, bool autoBinarizePdf = false)
        {
            // pageNumber is a zero-based frame index.
            bitmap.SelectActiveFrame(FrameDimension.Page, pageNumber);
            using (MemoryStream pageImageStream = new MemoryStream())
            {
                bitmap.Save(pageImageStream, ImageFormat.Bmp);
                // The copy keeps the frame's resolution, which the BMP round trip may drop; a frame
                // that reads 0 dpi is 96 dpi, as Windows reads it.
                Bitmap page = (Bitmap)Image.FromStream(pageImageStream);
                page.SetResolution(bitmap.HorizontalResolution > 0 ? bitmap.HorizontalResolution : 96, bitmap.VerticalResolution > 0 ? bitmap.VerticalResolution : 96);
                return page;
            }
        }
    }
}
