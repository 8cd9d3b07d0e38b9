using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DataAccess.EntityModel;
using Drarivan.Forms;
using DrarivanOCR;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using ZonalOCR.Common;
using ZonalOCR.DataAccess;
using ZonalOCR.Extensions;
using ZonalOCR.Helpers;
using ZonalOCR.IO;
using ZonalOCR.Models;
using ZonalOCR.ViewModels;
using ZXing;
using ZXing.Common;

namespace ZonalOCR.Tests
{
    // A page of a file read against a template as ZonalOCR's FileProcessing.IdentifyPage does it
    // (its own class needs WPF): the page and the template image read by ZonalOCR's page reader
    // (the template's page binarized), OCRManager.ProcessPage with the program's threshold and
    // template content excluded, through the SDK wrappers to the stand-in native workers. The
    // file's forms become its parts as FileProcessing records them, and a part is stored as a PDF
    // by StoreFileManager as the result view's automatic save does.
    public class FileRecognitionTests
    {
        // ZonalOCR's default FormIdentificationConfidence.
        private const int Threshold = 80;
        private static readonly Rectangle TextZone = new Rectangle(150, 300, 520, 90);
        private static readonly Rectangle CodeZone = new Rectangle(150, 500, 520, 140);

        public FileRecognitionTests()
        {
            // FormFix deploys its TensorFlow copy under %TEMP%, which a Linux shell may not set.
            if (Environment.GetEnvironmentVariable("TEMP") == null)
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
        }

        private static Bitmap Blank()
        {
            var page = new Bitmap(850, 1100);
            using (var g = Graphics.FromImage(page))
                g.Clear(Color.White);
            return page;
        }

        private static Bitmap OrderForm()
        {
            Bitmap page = Blank();
            using (var g = Graphics.FromImage(page))
            using (var pen = new Pen(Color.Black, 3))
            using (var font = new Font("DejaVu Sans", 40, GraphicsUnit.Pixel))
            {
                g.DrawRectangle(pen, 40, 40, 770, 1020);
                g.DrawString("ORDER FORM", font, Brushes.Black, 60, 80);
                g.DrawLine(pen, 40, 170, 810, 170);
                g.DrawString("Reference", font, Brushes.Black, 150, 240);
                g.DrawRectangle(pen, TextZone);
                g.DrawString("Parcel", font, Brushes.Black, 150, 440);
                g.DrawRectangle(pen, CodeZone);
                for (int y = 720; y < 1040; y += 80)
                    g.DrawLine(pen, 60, y, 790, y);
            }
            return page;
        }

        private static Bitmap Receipt()
        {
            Bitmap page = Blank();
            using (var g = Graphics.FromImage(page))
            using (var pen = new Pen(Color.Black, 3))
            using (var font = new Font("DejaVu Sans", 40, GraphicsUnit.Pixel))
            {
                g.DrawString("RECEIPT", font, Brushes.Black, 500, 960);
                for (int x = 100; x < 800; x += 140)
                    g.DrawLine(pen, x, 80, x, 880);
            }
            return page;
        }

        private static List<Field> Fields()
        {
            return new List<Field>
            {
                new Field { Name = "Reference", X = TextZone.X, Y = TextZone.Y, Width = TextZone.Width, Height = TextZone.Height,
                    FieldType = (int)ArgusOCRFieldElementType.OCR_FIELD, IsTemplateDropOut = true },
                new Field { Name = "Parcel", X = CodeZone.X, Y = CodeZone.Y, Width = CodeZone.Width, Height = CodeZone.Height,
                    FieldType = (int)ArgusOCRFieldElementType.OCR_FIELD_BARCODE, Type = (int)BarcodeReader.BarcodeType.CODE_128 }
            };
        }

        /// <summary>
        /// A multi-page TIFF as a scanner writes one: 8-bit grey, uncompressed, 100 dpi in its header
        /// (Mono can write only one page, and no resolution).
        /// </summary>
        private static byte[] Tiff(params Bitmap[] pages)
        {
            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            w.Write(0x002A4949u);
            w.Write(8u);
            foreach (Bitmap page in pages)
            {
                uint width = (uint)page.Width, height = (uint)page.Height;
                uint resolution = (uint)file.Position + 2 + 12 * 12 + 4, pixels = resolution + 8;
                var tags = new uint[,] { { 256, 4, width }, { 257, 4, height }, { 258, 3, 8 }, { 259, 3, 1 }, { 262, 3, 1 }, { 273, 4, pixels },
                    { 277, 3, 1 }, { 278, 4, height }, { 279, 4, width * height }, { 282, 5, resolution }, { 283, 5, resolution }, { 296, 3, 2 } };
                w.Write((ushort)12);
                for (int t = 0; t < 12; t++)
                {
                    w.Write((ushort)tags[t, 0]);
                    w.Write((ushort)tags[t, 1]);
                    w.Write(1u);
                    w.Write(tags[t, 2]);
                }
                w.Write(page == pages.Last() ? 0u : (pixels + width * height + 1) & ~1u);
                w.Write(100u);
                w.Write(1u);
                BitmapData bits = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                        w.Write(row[x * 4 + 1]);
                }
                page.UnlockBits(bits);
                if (file.Position % 2 == 1)
                    w.Write((byte)0);
            }
            return file.ToArray();
        }

        /// <summary>A PDF of the pages, each drawn over a letter page (8.5 x 11 inch) as a printer would.</summary>
        private static byte[] Pdf(params Bitmap[] pages)
        {
            using (var pdf = new PdfDocument())
            {
                foreach (Bitmap page in pages)
                {
                    PdfPage pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromPoint(612);
                    pdfPage.Height = XUnit.FromPoint(792);
                    var png = new MemoryStream();
                    page.Save(png, ImageFormat.Png);
                    using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                    using (XImage image = XImage.FromStream(png))
                        g.DrawImage(image, 0, 0, 612, 792);
                }
                var file = new MemoryStream();
                pdf.Save(file, false);
                return file.ToArray();
            }
        }

        private static Form Template(int id, string name, byte[] image, string extension, List<Field> fields)
        {
            var form = new Form { Id = id, Name = name };
            form.TemplateImages.Add(new TemplateImage { Image = image, ImageExtension = extension, ImageName = name + extension });
            fields.ForEach(form.Fields.Add);
            return form;
        }

        private static string Save(string name, byte[] content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + " " + name);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Page pageNumber of the file against the first page of the form's template image.
        /// </summary>
        private static PageProcessingResult Process(string file, int pageNumber, Form form)
        {
            LicenseKeychain license = CommonParameters.Instance.License;
            TemplateImage template = form.TemplateImages.First();
            using (var pages = new DocumentPageReader(license))
            using (var templates = new DocumentPageReader(license))
            using (var components = new ComponentManager(license, new DebugOptions()))
            using (var ocr = new OCRManager(license, components))
            {
                Assert.True(pages.LoadFile(file));
                Assert.True(templates.LoadFile(template.Image, template.ImageExtension));
                using (Bitmap page = pages.GetPageBitmap(pageNumber, false))
                using (Bitmap templatePage = templates.GetPageBitmap(0, true))
                {
                    List<Field> fields = form.Fields.Where(f => !f.ZoneIsNull() && f.PageNumber == 0).ToList();
                    PageRecognitionResult result = ocr.ProcessPage(page, templatePage, fields, Threshold, true, false);
                    result.IsIdentified = result.IdentificationConfidence >= Threshold;
                    return new PageProcessingResult { RecognitionResult = result, PageNumber = pageNumber, Form = form };
                }
            }
        }

        /// <summary>
        /// Records each form's pages as a part of the file, as FileProcessing does, and stores one
        /// part as the result view's automatic save does; returns the PDF written.
        /// </summary>
        private static string StorePart(string file, int part, params List<PageProcessingResult>[] forms)
        {
            var fileView = new FileView(false) { Name = Path.GetFileName(file), Path = file };
            var files = new ObservableCollection<FileView> { fileView };
            var pagesCount = forms.ToDictionary(pages => pages.First().Form, pages => 1);
            FileListHelper.AddIdentifiedParts(forms.Select(pages => IdentificationResult.GetIdentificationResult(pages, pagesCount)).ToList(), fileView, Threshold, files);
            FileView stored = fileView.Parts.ElementAt(part);
            Assert.True(stored.IsIdentified);
            using (var data = new DataService(new RegistrationMediator()))
            using (var store = new StoreFileManager(data, files, false, CommonParameters.Instance.License, new GeneralSettingsModel(), false))
            {
                store.LoadFile(stored);
                return Path.Combine(CommonParameters.Instance.TempFilesFolder, store.StoreFormResults(stored, stored.IdentificationResult.BestTemplate, false));
            }
        }

        private static bool IsDark(Bitmap page, int x, int y)
        {
            return page.GetPixel(x, y).GetBrightness() < 0.5;
        }

        [Fact]
        public void ScannedFormsAreIdentifiedTheirZonesReadAndAFormIsStoredAsPdf()
        {
            var writer = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 440, Height = 100, Margin = 10 } };
            Form order = Template(1, "Order", Tiff(OrderForm()), ".tif", Fields());
            Form receipt = Template(2, "Receipt", Tiff(Receipt()), ".tif", new List<Field>());
            string scan;
            using (Bitmap page = OrderForm())
            using (Bitmap code = writer.Write("PX-7351"))
            {
                using (var g = Graphics.FromImage(page))
                using (var font = new Font("DejaVu Sans", 48, GraphicsUnit.Pixel))
                {
                    g.DrawString("HELLO 42", font, Brushes.Black, TextZone.X + 20, TextZone.Y + 12);
                    g.DrawImage(code, CodeZone.X + 20, CodeZone.Y + 20, code.Width, code.Height);
                }
                scan = Save("scan.tif", Tiff(page, Receipt()));
            }

            PageProcessingResult filled = Process(scan, 0, order), notReceipt = Process(scan, 0, receipt), second = Process(scan, 1, receipt);

            Assert.True(filled.IsIdentified);
            Assert.InRange(filled.RecognitionResult.IdentificationConfidence, Threshold, 100);
            Assert.Equal("HELLO 42", filled.RecognitionResult.FieldsRecognitionResult.Single(f => f.FieldName == "Reference").ocrResult);
            Assert.Equal("PX-7351", filled.RecognitionResult.FieldsRecognitionResult.Single(f => f.FieldName == "Parcel").ocrResult);
            Assert.False(notReceipt.IsIdentified);
            Assert.InRange(notReceipt.RecognitionResult.IdentificationConfidence, 0, Threshold - 1);
            Assert.True(second.IsIdentified);

            // The receipt's part, rendered back at 200 dpi: its first line is there, the order form's frame is not.
            using (var stored = new DocumentPageReader(CommonParameters.Instance.License))
            {
                Assert.True(stored.LoadFile(StorePart(scan, 1, new List<PageProcessingResult> { filled, notReceipt }, new List<PageProcessingResult> { second })));
                Assert.Equal(1, stored.PageCount);
                using (Bitmap page = stored.GetPageBitmap(0))
                {
                    Assert.Equal(new Size(1700, 2200), page.Size);
                    Assert.True(IsDark(page, 200, 1000));
                    Assert.False(IsDark(page, 80, 1000));
                }
            }
        }

        [Fact]
        public void AScanWhoseHeaderGivesNoResolutionIsReadAndStoredAt96Dpi()
        {
            // Mono saves a JPEG as "no units, 1:1", whose frame reads 0 dpi there; Windows reads 96.
            Form receipt = Template(2, "Receipt", Tiff(Receipt()), ".tif", new List<Field>());
            var jpeg = new MemoryStream();
            using (Bitmap page = Receipt())
                page.Save(jpeg, ImageFormat.Jpeg);
            string scan = Save("scan.jpg", jpeg.ToArray());

            PageProcessingResult read = Process(scan, 0, receipt);

            Assert.True(read.IsIdentified);
            // Its 850 x 1100 pixels at 96 dpi are 637.5 x 825 points.
            using (PdfDocument stored = PdfReader.Open(StorePart(scan, 0, new List<PageProcessingResult> { read }), PdfDocumentOpenMode.Import))
                Assert.Equal(new XSize(637.5, 825), new XSize(stored.Pages[0].Width.Point, stored.Pages[0].Height.Point));
        }

        [Fact]
        public void PrintedFormsAreIdentifiedAndAFormWithTheUnknownPageAfterItIsSplitOut()
        {
            Form order = Template(1, "Order", Pdf(OrderForm()), ".pdf", new List<Field>());
            Form receipt = Template(2, "Receipt", Pdf(Receipt()), ".pdf", new List<Field>());
            string printed = Save("printed.pdf", Pdf(OrderForm(), Blank(), Receipt()));

            PageProcessingResult first = Process(printed, 0, order), unknown = Process(printed, 1, order), last = Process(printed, 2, receipt);

            Assert.True(first.IsIdentified);
            Assert.False(unknown.IsIdentified);
            Assert.True(last.IsIdentified);
            using (var stored = new PdfFileLoader(CommonParameters.Instance.License))
            {
                Assert.True(stored.LoadFile(StorePart(printed, 0, new List<PageProcessingResult> { first, unknown }, new List<PageProcessingResult> { last })));
                Assert.Equal(2, stored.PageCount);
            }
        }

        [Fact]
        public void APartWhoseFormExcludesTheFirstPageIsStoredWithItsOtherPagesOnly()
        {
            Form receipt = Template(2, "Receipt", Pdf(Receipt()), ".pdf", new List<Field>());
            Form order = Template(1, "Order", Pdf(OrderForm()), ".pdf", new List<Field>());
            order.ExcludeFirstPage = true;
            string printed = Save("printed.pdf", Pdf(Receipt(), OrderForm(), Blank()));

            PageProcessingResult first = Process(printed, 0, receipt), form = Process(printed, 1, order), unknown = Process(printed, 2, order);

            Assert.True(form.IsIdentified);
            Assert.False(unknown.IsIdentified);
            // The order form's part is pages 2 and 3 of the file; without its first page only the blank page is left.
            using (var stored = new DocumentPageReader(CommonParameters.Instance.License))
            {
                Assert.True(stored.LoadFile(StorePart(printed, 1, new List<PageProcessingResult> { first }, new List<PageProcessingResult> { form, unknown })));
                Assert.Equal(1, stored.PageCount);
                using (Bitmap page = stored.GetPageBitmap(0))
                    Assert.False(IsDark(page, 80, 1000));
            }
        }
    }
}
