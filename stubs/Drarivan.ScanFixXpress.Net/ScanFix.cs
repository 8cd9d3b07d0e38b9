// Stand-in for the maker's ScanFix image clean-up SDK, which DrarivanOCR (BitmapConverter, through the
// Forms API ComponentManager) uses and the tree lacks. Only the called members; the clean-up
// engine is not available here, so loading an image fails and the caller falls back.
using System;
using System.Drawing;

namespace Drarivan.ScanFixXpressSdk
{
    public class ScanFix : IDisposable
    {
        public void FromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            throw new NotSupportedException("The ScanFix image clean-up engine is not available.");
        }

        public void Deskew()
        {
            throw new NotSupportedException("The ScanFix image clean-up engine is not available.");
        }

        public void AutoBinarize()
        {
            throw new NotSupportedException("The ScanFix image clean-up engine is not available.");
        }

        public Bitmap ToBitmap()
        {
            throw new NotSupportedException("The ScanFix image clean-up engine is not available.");
        }

        public void Dispose()
        {
        }
    }
}
