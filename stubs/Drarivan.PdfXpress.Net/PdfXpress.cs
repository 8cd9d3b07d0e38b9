// Stand-in for the maker's PdfXpress PDF SDK, which ZonalOCR (PDF loaders, splitters, page
// readers, the image previewer) uses and the tree lacks. Only the members the product calls. The
// SDK's engine can't be had, so the work is handed on to served packages: PDFsharp 6.2.4 opens,
// builds (new pages, images drawn over them, pages imported from another document) and saves the
// PDF; pdfium, the library that Docnet.Core 2.6.0 ships, renders a page to a bitmap, called
// directly with its annotations' appearances, since Docnet's own reader keeps a form-fill
// environment that pdfium reads again after Mono's garbage collector has moved it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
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
        /// bitmap carries that resolution. A bitonal render is 1 bit per pixel. Annotations are
        /// drawn from their appearances (FPDF_ANNOT), with no form-fill environment.
        /// </summary>
        public Bitmap RenderPageToBitmap(int pageNumber, RenderOptions options)
        {
            lock (Pdfium.Lock)
            {
                GCHandle pinned = GCHandle.Alloc(data, GCHandleType.Pinned);
                IntPtr document = Pdfium.FPDF_LoadMemDocument(pinned.AddrOfPinnedObject(), data.Length, null);
                IntPtr page = document == IntPtr.Zero ? IntPtr.Zero : Pdfium.FPDF_LoadPage(document, pageNumber);
                IntPtr rendered = IntPtr.Zero;
                try
                {
                    if (page == IntPtr.Zero)
                        throw new InvalidOperationException("pdfium can't open page " + pageNumber + " (error " + Pdfium.FPDF_GetLastError() + ").");
                    int width = (int)(Pdfium.FPDF_GetPageWidth(page) * options.ResolutionX / 72);
                    int height = (int)(Pdfium.FPDF_GetPageHeight(page) * options.ResolutionY / 72);
                    rendered = Pdfium.FPDFBitmap_Create(width, height, 1);
                    Pdfium.FPDFBitmap_FillRect(rendered, 0, 0, width, height, 0xFFFFFFFF);
                    Pdfium.FPDF_RenderPageBitmap(rendered, page, 0, 0, width, height, 0, options.RenderAnnotations ? Pdfium.FPDF_ANNOT : 0);
                    IntPtr buffer = Pdfium.FPDFBitmap_GetBuffer(rendered);
                    int stride = Pdfium.FPDFBitmap_GetStride(rendered);
                    var bitmap = new Bitmap(width, height, options.ReduceToBitonal ? PixelFormat.Format1bppIndexed : PixelFormat.Format32bppArgb);
                    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                    var bgra = new byte[width * 4];
                    var row = new byte[bits.Stride];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(buffer + y * stride, bgra, 0, bgra.Length);
                        if (options.ReduceToBitonal)
                        {
                            // Palette entry 1 is white: a pixel lighter than mid grey sets its bit.
                            Array.Clear(row, 0, row.Length);
                            for (int x = 0, i = 0; x < width; x++, i += 4)
                                if (bgra[i] + bgra[i + 1] + bgra[i + 2] >= 384)
                                    row[x >> 3] |= (byte)(0x80 >> (x & 7));
                        }
                        else
                        {
                            Buffer.BlockCopy(bgra, 0, row, 0, bgra.Length);
                        }
                        Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, row.Length);
                    }
                    bitmap.UnlockBits(bits);
                    bitmap.SetResolution((float)options.ResolutionX, (float)options.ResolutionY);
                    return bitmap;
                }
                finally
                {
                    if (rendered != IntPtr.Zero)
                        Pdfium.FPDFBitmap_Destroy(rendered);
                    if (page != IntPtr.Zero)
                        Pdfium.FPDF_ClosePage(page);
                    if (document != IntPtr.Zero)
                        Pdfium.FPDF_CloseDocument(document);
                    pinned.Free();
                }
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

    /// <summary>
    /// The few pdfium entry points a render needs: the pdfium that Docnet.Core ships, called
    /// directly. pdfium is not thread-safe, so every call is made under Lock.
    /// </summary>
    internal static class Pdfium
    {
        public const int FPDF_ANNOT = 0x01;
        public static readonly object Lock = new object();

        static Pdfium()
        {
            FPDF_InitLibrary();
        }

        [DllImport("pdfium")] private static extern void FPDF_InitLibrary();
        [DllImport("pdfium")] public static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
        [DllImport("pdfium")] public static extern uint FPDF_GetLastError();
        [DllImport("pdfium")] public static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);
        [DllImport("pdfium")] public static extern double FPDF_GetPageWidth(IntPtr page);
        [DllImport("pdfium")] public static extern double FPDF_GetPageHeight(IntPtr page);
        [DllImport("pdfium")] public static extern IntPtr FPDFBitmap_Create(int width, int height, int alpha);
        [DllImport("pdfium")] public static extern void FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, uint color);
        [DllImport("pdfium")] public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);
        [DllImport("pdfium")] public static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);
        [DllImport("pdfium")] public static extern int FPDFBitmap_GetStride(IntPtr bitmap);
        [DllImport("pdfium")] public static extern void FPDFBitmap_Destroy(IntPtr bitmap);
        [DllImport("pdfium")] public static extern void FPDF_ClosePage(IntPtr page);
        [DllImport("pdfium")] public static extern void FPDF_CloseDocument(IntPtr document);
    }
}
