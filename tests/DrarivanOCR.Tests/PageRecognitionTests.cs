using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DataAccess.EntityModel;
using Drarivan.Forms;
using DrarivanOCR;
using Xunit;
using ZXing;
using ZXing.Common;

namespace DrarivanOCR.Tests
{
    // A page read against a template as ZonalOCR's FileProcessing.IdentifyPage does it (its own
    // class needs WPF): OCRManager.ProcessPage with the program's threshold and template content
    // excluded, through the SDK wrappers to the stand-in native workers.
    public class PageRecognitionTests
    {
        // ZonalOCR's default FormIdentificationConfidence.
        private const int Threshold = 80;
        private static readonly Rectangle TextZone = new Rectangle(150, 300, 520, 90);
        private static readonly Rectangle CodeZone = new Rectangle(150, 500, 520, 140);

        public PageRecognitionTests()
        {
            // FormFix deploys its TensorFlow copy under %TEMP%, which a Linux shell may not set.
            if (Environment.GetEnvironmentVariable("TEMP") == null)
                Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
        }

        private static Bitmap Blank()
        {
            var page = new Bitmap(850, 1100);
            page.SetResolution(100, 100);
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

        private static PageRecognitionResult Process(Bitmap page, Bitmap template)
        {
            LicenseKeychain license = LicenseKeychain.GetLicense();
            using (var components = new ComponentManager(license, new DebugOptions()))
            using (var ocr = new OCRManager(license, components))
            {
                return ocr.ProcessPage(page, template, Fields(), Threshold, true, false);
            }
        }

        [Fact]
        public void FilledFormIsIdentifiedAndItsZonesRead()
        {
            var writer = new BarcodeWriter { Format = BarcodeFormat.CODE_128, Options = new EncodingOptions { Width = 440, Height = 100, Margin = 10 } };
            using (Bitmap template = OrderForm())
            using (Bitmap page = OrderForm())
            using (Bitmap code = writer.Write("PX-7351"))
            {
                using (var g = Graphics.FromImage(page))
                using (var font = new Font("DejaVu Sans", 48, GraphicsUnit.Pixel))
                {
                    g.DrawString("HELLO 42", font, Brushes.Black, TextZone.X + 20, TextZone.Y + 12);
                    g.DrawImage(code, CodeZone.X + 20, CodeZone.Y + 20, code.Width, code.Height);
                }

                PageRecognitionResult result = Process(page, template);

                Assert.True(result.IsIdentified);
                Assert.InRange(result.IdentificationConfidence, Threshold, 100);
                Assert.Equal("HELLO 42", result.FieldsRecognitionResult.Single(f => f.FieldName == "Reference").ocrResult);
                Assert.Equal("PX-7351", result.FieldsRecognitionResult.Single(f => f.FieldName == "Parcel").ocrResult);
            }
        }

        [Fact]
        public void PageOfAnotherFormIsNotIdentified()
        {
            using (Bitmap template = OrderForm())
            using (Bitmap page = Receipt())
            {
                PageRecognitionResult result = Process(page, template);

                Assert.False(result.IsIdentified);
                Assert.InRange(result.IdentificationConfidence, 0, Threshold - 1);
                Assert.Empty(result.FieldsRecognitionResult);
            }
        }
    }
}
