// Stand-in for the maker's PdfXpress PDF SDK, which ZonalOCR (012: PDF loaders, splitters, page
// readers, the image previewer) uses and the tree lacks. Only the members the product calls. The
// SDK's engine can't be had, so the work is handed on to served packages: PDFsharp 6.2.4 opens,
// builds (new pages, images drawn over them, pages imported from another document) and saves the
// PDF; Docnet.Core 2.6.0 (pdfium) renders a page to a bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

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
    /// A PDF document, held by PDFsharp; an opened one keeps its bytes for pdfium to render.
    /// </summary>
    public class Document : IDisposable
    {
        private readonly PdfDocument pdf;
        private readonly byte[] data;

        /// <summary>A new, empty document.</summary>
        public Document(PdfXpress pdfXpress)
            : this(pdfXpress, new PdfDocument(), null)
        {
        }

        public Document(PdfXpress pdfXpress, string fileName)
            : this(pdfXpress, new OpenOptions(), File.ReadAllBytes(fileName))
        {
        }

        /// <summary>Opened for import, so its pages can be inserted into another document.</summary>
        public Document(PdfXpress pdfXpress, OpenOptions options, byte[] data)
            : this(pdfXpress, PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Import), (byte[])data.Clone())
        {
        }

        private Document(PdfXpress pdfXpress, PdfDocument pdf, byte[] data)
        {
            if (pdfXpress == null)
                throw new ArgumentNullException("pdfXpress");
            this.pdf = pdf;
            this.data = data;
        }

        public int PageCount
        {
            get { return pdf.PageCount; }
        }

        /// <summary>Page numbers are zero-based; -1 puts the new page first.</summary>
        public void CreatePage(int afterPageNumber, PageOptions options)
        {
            PdfPage page = pdf.InsertPage(afterPageNumber + 1);
            page.Width = XUnit.FromPoint(options.MediaWidth);
            page.Height = XUnit.FromPoint(options.MediaHeight);
        }

        /// <summary>x and y (points) are the image's lower left corner, from the page's lower left.</summary>
        public void AddImage(int pageNumber, double x, double y, double width, double height, ImageFitSettings fit, byte[] image)
        {
            PdfPage page = pdf.Pages[pageNumber];
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            using (XImage picture = XImage.FromStream(new MemoryStream(image)))
            {
                graphics.DrawImage(picture, x, page.Height.Point - y - height, width, height);
            }
        }

        public void InsertPages(InsertPagesOptions options)
        {
            int at = options.InsertAtPageNumber;
            foreach (var range in options.PageList)
            {
                pdf.Pages.InsertRange(at, options.SourceDocument.pdf, range.StartPageNumber, range.PageCount);
                at += range.PageCount;
            }
        }

        /// <summary>
        /// Renders with pdfium at the asked resolution (a PDF point is 1/72 inch) on white; the
        /// bitmap carries that resolution. A bitonal render is 1 bit per pixel.
        /// </summary>
        public Bitmap RenderPageToBitmap(int pageNumber, RenderOptions options)
        {
            using (IDocReader reader = DocLib.Instance.GetDocReader(data, new PageDimensions(options.ResolutionX / 72)))
            using (IPageReader pageReader = reader.GetPageReader(pageNumber))
            {
                byte[] bgra = pageReader.GetImage(new NaiveTransparencyRemover(255, 255, 255),
                    options.RenderAnnotations ? RenderFlags.RenderAnnotations : 0);
                int width = pageReader.GetPageWidth(), height = pageReader.GetPageHeight();
                var bitmap = new Bitmap(width, height, options.ReduceToBitonal ? PixelFormat.Format1bppIndexed : PixelFormat.Format32bppArgb);
                BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                var row = new byte[bits.Stride];
                for (int y = 0; y < height; y++)
                {
                    if (options.ReduceToBitonal)
                    {
                        // Palette entry 1 is white: a pixel lighter than mid grey sets its bit.
                        Array.Clear(row, 0, row.Length);
                        for (int x = 0, i = y * width * 4; x < width; x++, i += 4)
                            if (bgra[i] + bgra[i + 1] + bgra[i + 2] >= 384)
                                row[x >> 3] |= (byte)(0x80 >> (x & 7));
                    }
                    else
                    {
                        Buffer.BlockCopy(bgra, y * width * 4, row, 0, width * 4);
                    }
                    Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, row.Length);
                }
                bitmap.UnlockBits(bits);
                bitmap.SetResolution((float)options.ResolutionX, (float)options.ResolutionY);
                return bitmap;
            }
        }

        public void Save(SaveOptions options)
        {
            pdf.Options.CompressContentStreams = options.Compress;
            pdf.Save(options.Filename);
        }

        public void Dispose()
        {
            pdf.Dispose();
        }
    }
}
