// Stand-in for the maker's PdfXpress PDF SDK, which ZonalOCR (012: PDF loaders, splitters, page
// readers, the image previewer) uses and the tree lacks. Only the members the product calls. The
// PDF engine itself (parsing, rendering, writing PDF) is not available here: a new empty document
// can be made and filled with pages, but opening, rendering and saving a PDF fail with
// NotSupportedException, which the callers report as a file that can't be opened.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Drarivan.PdfXpressSdk
{
    public enum EvaluationChoice { None, Evaluate }

    public enum ImageFitSettings { None, Stretch, Shrink, Grow, GravityLeft }

    /// <summary>The licence calls of the SDK; the keys go to the engine, which is not here, so they are not kept.</summary>
    public class Licensing
    {
        public void SetSolutionName(string name) { }
        public void SetSolutionKey(long key1, long key2, long key3, long key4) { }
        public void SetOEMLicenseKey(string key) { }
        public EvaluationChoice EvaluationMode { get; set; }
    }

    public class PdfXpress : IDisposable
    {
        public PdfXpress()
        {
            Licensing = new Licensing();
        }

        public Licensing Licensing { get; private set; }

        public void Initialize()
        {
        }

        public void Dispose()
        {
        }
    }

    public class OpenOptions
    {
        public string Password { get; set; }
    }

    public class SaveOptions
    {
        public string Filename { get; set; }
        public bool Overwrite { get; set; }
        public bool Compress { get; set; }
    }

    public class RenderOptions
    {
        public double ResolutionX { get; set; }
        public double ResolutionY { get; set; }
        public bool RenderAnnotations { get; set; }
        public bool ReduceToBitonal { get; set; }
        public bool ProduceDibSection { get; set; }
    }

    public class PageOptions
    {
        public double MediaWidth { get; set; }
        public double MediaHeight { get; set; }
    }

    public class PageRange
    {
        public int StartPageNumber { get; set; }
        public int PageCount { get; set; }
    }

    public class PageList : List<PageRange>
    {
    }

    public class InsertPagesOptions
    {
        public Document SourceDocument { get; set; }
        public PageList PageList { get; set; }
        public int InsertAtPageNumber { get; set; }
    }

    /// <summary>
    /// A PDF document. Only its page count is kept; the page content needs the engine.
    /// </summary>
    public class Document : IDisposable
    {
        private const string NoEngine = "The PdfXpress PDF engine is not available.";

        /// <summary>A new, empty document.</summary>
        public Document(PdfXpress pdfXpress)
        {
            if (pdfXpress == null)
                throw new ArgumentNullException("pdfXpress");
        }

        public Document(PdfXpress pdfXpress, string fileName)
            : this(pdfXpress)
        {
            throw new NotSupportedException(NoEngine);
        }

        public Document(PdfXpress pdfXpress, OpenOptions options, byte[] data)
            : this(pdfXpress)
        {
            throw new NotSupportedException(NoEngine);
        }

        public int PageCount { get; private set; }

        public void CreatePage(int afterPageNumber, PageOptions options)
        {
            PageCount++;
        }

        public void AddImage(int pageNumber, double x, double y, double width, double height, ImageFitSettings fit, byte[] image)
        {
            if (pageNumber < 0 || pageNumber >= PageCount)
                throw new ArgumentOutOfRangeException("pageNumber");
        }

        public void InsertPages(InsertPagesOptions options)
        {
            foreach (var range in options.PageList)
            {
                if (options.SourceDocument == null || range.StartPageNumber < 0
                    || range.StartPageNumber + range.PageCount > options.SourceDocument.PageCount)
                    throw new ArgumentOutOfRangeException("options");
                PageCount += range.PageCount;
            }
        }

        public Bitmap RenderPageToBitmap(int pageNumber, RenderOptions options)
        {
            throw new NotSupportedException(NoEngine);
        }

        public void Save(SaveOptions options)
        {
            throw new NotSupportedException(NoEngine);
        }

        public void Dispose()
        {
        }
    }
}
