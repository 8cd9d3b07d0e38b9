/*
 * Declares a contract returning a Document for a begin and end page number.
 */
using Drarivan.PdfXpressSdk;

namespace ZonalOCR.IO
{
    public interface IFileSplitter
    {
        Document GetPages(int beginPage, int endPage);
    }
}
