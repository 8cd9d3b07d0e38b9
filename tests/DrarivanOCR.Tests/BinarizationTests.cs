using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.Forms;
using DrarivanOCR;
using Xunit;

namespace DrarivanOCR.Tests
{
    public class BinarizationTests
    {
        /// <summary>
        /// Made in memory without a resolution (Mono gives it 0 dpi, as BMP and TIFF files without one).
        /// </summary>
        private static Bitmap HalfDarkPage()
        {
            var bmp = new Bitmap(40, 10, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.FromArgb(230, 230, 220));
                g.FillRectangle(new SolidBrush(Color.FromArgb(30, 20, 40)), 0, 0, 20, 10);
            }
            return bmp;
        }

        [Fact]
        public void PageWithoutImagingEnginesIsBinarizedByTheLastFallback()
        {
            var converter = new BitmapConverter(new ComponentLicense(), new ComponentManager(LicenseKeychain.GetLicense(), new DebugOptions()));
            using (Bitmap page = HalfDarkPage())
            {
                bool isNew;
                using (Bitmap mono = converter.ConvertTo1BPPOrReturnCurrent(page, out isNew))
                {
                    Assert.True(isNew);
                    Assert.Equal(PixelFormat.Format1bppIndexed, mono.PixelFormat);
                    Assert.Equal(Color.Black.ToArgb(), mono.GetPixel(5, 5).ToArgb());

                    bool isNewAgain;
                    Assert.Same(mono, converter.ConvertTo1BPPOrReturnCurrent(mono, out isNewAgain));
                    Assert.False(isNewAgain);
                }
            }
        }
    }
}
