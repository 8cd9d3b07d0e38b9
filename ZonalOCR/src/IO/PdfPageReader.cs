/*
 * Renders one page of the loaded PDF to a bitmap at 200 dpi in both directions, with annotations,
 * and reduces it to black and white when autoBinarizePdf is set. The page comes from the document
 * that the base loader opened, so a LoadFile call must have succeeded first.
 */
using Drarivan.Forms;
using Drarivan.PdfXpressSdk;
using System.Drawing;

namespace ZonalOCR.IO
{
    public class PdfPageReader : PdfFileLoader, IPageReader
    {
        public PdfPageReader(LicenseKeychain license) : base(license)
        {
        }

        public Bitmap GetPageBitmap(int pageNumber, bool autoBinarizePdf = false)
        {
            RenderOptions renderOptions = null;
            try
            {
                renderOptions = new RenderOptions();
                renderOptions.ResolutionX = 200;
                renderOptions.ResolutionY = 200;
                renderOptions.RenderAnnotations = true;
                renderOptions.ReduceToBitonal = autoBinarizePdf;
                renderOptions.ProduceDibSection = false;

                return pdfDocument.RenderPageToBitmap(pageNumber, renderOptions);
            }
            finally
            {
                renderOptions = null;
            }
        }
    }
}
