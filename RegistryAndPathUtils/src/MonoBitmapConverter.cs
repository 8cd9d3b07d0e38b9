using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace RegistryAndPathUtils
{
    /// <summary>
    /// Converts a bitmap to 1 bit per pixel without any imaging SDK: the last resort of the OCR
    /// binarization, when neither ScanFix nor ImagXpress can do it.
    /// </summary>
    public static class MonoBitmapConverter
    {
        /// <summary>
        /// Returns a new Format1bppIndexed bitmap of the same size and resolution (where the source has
        /// one): pixels darker than the Otsu threshold of the image's luminance become black, the rest
        /// white.
        /// </summary>
        public static Bitmap CopyToMonoBpp(Bitmap bmp)
        {
            if (bmp == null)
            {
                throw new ArgumentNullException("bmp");
            }

            int width = bmp.Width;
            int height = bmp.Height;
            byte[] luminance = new byte[width * height];

            using (Bitmap rgb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(rgb))
                {
                    g.Clear(Color.White);
                    g.DrawImage(bmp, new Rectangle(0, 0, width, height));
                }

                BitmapData data = rgb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    byte[] row = new byte[data.Stride];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, data.Stride);
                        for (int x = 0; x < width; x++)
                        {
                            int b = row[x * 4], gr = row[x * 4 + 1], r = row[x * 4 + 2];
                            luminance[y * width + x] = (byte)((r * 299 + gr * 587 + b * 114) / 1000);
                        }
                    }
                }
                finally
                {
                    rgb.UnlockBits(data);
                }
            }

            int threshold = OtsuThreshold(luminance);

            Bitmap result = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
            if (bmp.HorizontalResolution > 0 && bmp.VerticalResolution > 0)
            {
                result.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            }
            BitmapData mono = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            try
            {
                byte[] row = new byte[mono.Stride];
                for (int y = 0; y < height; y++)
                {
                    Array.Clear(row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                    {
                        // Palette entry 1 is white in a new 1-bpp bitmap.
                        if (luminance[y * width + x] > threshold)
                        {
                            row[x >> 3] |= (byte)(0x80 >> (x & 7));
                        }
                    }
                    Marshal.Copy(row, 0, IntPtr.Add(mono.Scan0, y * mono.Stride), mono.Stride);
                }
            }
            finally
            {
                result.UnlockBits(mono);
            }
            return result;
        }

        // The level that best splits the histogram into two classes (largest between-class variance).
        private static int OtsuThreshold(byte[] values)
        {
            long[] histogram = new long[256];
            foreach (byte v in values)
            {
                histogram[v]++;
            }

            double total = values.Length;
            double sumAll = 0;
            for (int i = 0; i < 256; i++)
            {
                sumAll += i * (double)histogram[i];
            }

            double sumBelow = 0, countBelow = 0, bestVariance = -1;
            int best = 127;
            for (int t = 0; t < 256; t++)
            {
                countBelow += histogram[t];
                if (countBelow == 0)
                {
                    continue;
                }
                double countAbove = total - countBelow;
                if (countAbove == 0)
                {
                    break;
                }
                sumBelow += t * (double)histogram[t];
                double meanBelow = sumBelow / countBelow;
                double meanAbove = (sumAll - sumBelow) / countAbove;
                double variance = countBelow * countAbove * (meanBelow - meanAbove) * (meanBelow - meanAbove);
                if (variance > bestVariance)
                {
                    bestVariance = variance;
                    best = t;
                }
            }
            return best;
        }
    }
}
