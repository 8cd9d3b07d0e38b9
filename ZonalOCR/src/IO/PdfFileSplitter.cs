/*
 * Copies a page range of the loaded PDF into a new document by inserting it at the start of an
 * empty PdfXpress document. With begin 2 and end 4, the range starts at page 2 and spans 3 pages.
 * LoadFile must have opened pdfDocument first.
 */
using Drarivan.Forms;
using Drarivan.PdfXpressSdk;
using ZonalOCR.Extensions;
using ZonalOCR.Helpers;

namespace ZonalOCR.IO
{
    public class PdfFileSplitter : PdfFileLoader, IFileSplitter
    {
        public PdfFileSplitter(LicenseKeychain license) : base(license)
        {
        }

        public Document GetPages(int beginPage, int endPage)
        {
            Document splittedDoc = new Document(pdfXpress);
            InsertPagesOptions options = new InsertPagesOptions();
            options.SourceDocument = pdfDocument;
            PageList pageList = new PageList();
            PageRange pageRange = new PageRange();
            pageList.Add(pageRange);
            options.PageList = pageList;
            options.InsertAtPageNumber = 0;
            pageRange.StartPageNumber = beginPage;
            pageRange.PageCount = endPage - beginPage + 1;
            splittedDoc.InsertPages(options);
            return splittedDoc;
        }
    }
}
