using System.Drawing;
using BarcodeReader;
using Xunit;
using ZXing;
using ZXing.Common;

namespace BarcodeReader.Tests
{
    public class ReadTests
    {
        private static Bitmap Draw(BarcodeFormat format, string text, int width, int height)
        {
            var writer = new ZXing.BarcodeWriter
            {
                Format = format,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 10 }
            };
            return writer.Write(text);
        }

        [Fact]
        public void ReadsACode128()
        {
            using (var bmp = Draw(BarcodeFormat.CODE_128, "INV-2024-0042", 400, 120))
            {
                Assert.Equal("INV-2024-0042", BarcodeReader.Read(bmp, BarcodeType.CODE_128));
            }
        }

        [Fact]
        public void AllScansEveryFormatAndTurnsTheImage()
        {
            using (var bmp = Draw(BarcodeFormat.CODE_128, "ROTATED-7", 400, 120))
            using (var turned = new Bitmap(bmp.Height, bmp.Width))
            {
                // Turned a quarter by hand: libgdiplus's RotateFlip crashes on this bitmap.
                for (var x = 0; x < bmp.Width; x++)
                    for (var y = 0; y < bmp.Height; y++)
                        turned.SetPixel(bmp.Height - 1 - y, x, bmp.GetPixel(x, y));
                Assert.Equal("ROTATED-7", BarcodeReader.Read(turned, BarcodeType.All));
            }
        }

        [Fact]
        public void AnImageWithoutTheChosenCodeGivesNull()
        {
            using (var bmp = Draw(BarcodeFormat.QR_CODE, "not a 1D code", 240, 240))
            {
                Assert.Null(BarcodeReader.Read(bmp, BarcodeType.CODE_128));
            }
        }
    }
}
