/*
 * Declares a contract returning a Bitmap for a page number, with a binarize flag defaulting to
 * false.
 */
using System.Drawing;

namespace ZonalOCR.IO
{
    public interface IPageReader
    {
        Bitmap GetPageBitmap(int pageNumber, bool autoBinarizePdf = false);
    }
}
