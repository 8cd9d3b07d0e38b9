/*
 * Loads an image into a GDI+ bitmap that sits over an in-memory copy of its bytes. The page count
 * comes from the frame count, so multi-page TIFFs are handled. A load failure is logged and
 * returned as false rather than thrown. Subclasses read the protected bitmap to select frames.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZonalOcrLogger;

namespace ZonalOCR.IO
{
    public class ImageFileLoader : IFileLoader
    {
        public int PageCount { get; set; }

        protected Bitmap bitmap;
        protected MemoryStream bitmapStream;

        public bool LoadFile(string filename)
        {
            Clear();
            byte[] bytes = File.ReadAllBytes(filename);
            return LoadFile(bytes);
        }

        public bool LoadFile(byte[] file)
        {
            try
            {
                Clear();
                // The stream must stay open while the bitmap lives, because GDI+ may read from it
                // later; it is disposed only in Clear.
                bitmapStream = new MemoryStream(file);
                bitmap = (Bitmap)Image.FromStream(bitmapStream);
                // A frame count of 0 is taken as one page.
                PageCount = bitmap.GetFrameCount(FrameDimension.Page) > 0 ? bitmap.GetFrameCount(FrameDimension.Page) : 1;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
            return true;
        }

        public void Clear()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
            }

            if (bitmapStream != null)
            {
                bitmapStream.Dispose();
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
