// Stand-in for the maker's ImagXpress imaging SDK, which DrarivanOCR (BitmapConverter,
// ImageXpressLicenseExt) uses and the tree lacks. Only the called members; the imaging engine
// itself is not available here, so loading an image into it fails and the caller falls back.
using System;
using System.Drawing;

namespace Drarivan.ImagXpressSdk
{
    public enum EvaluationMode
    {
        Normal = 0,
        EnableEvaluationWatermark = 1
    }

    /// <summary>The licence calls of the SDK; the keys go to the engine, which is not here, so they are not kept.</summary>
    public class Licensing
    {
        public void SetSolutionName(string name) { }
        public void SetSolutionKey(long key1, long key2, long key3, long key4) { }
        public void SetOEMLicenseKey(string key) { }
        public EvaluationMode EvaluationMode { get; set; }
    }

    public class ImagXpress : IDisposable
    {
        public ImagXpress()
        {
            Licensing = new Licensing();
        }

        public Licensing Licensing { get; private set; }

        public void Dispose()
        {
        }
    }

    /// <summary>An image held by the ImagXpress engine.</summary>
    public class ImageX : IDisposable
    {
        private ImageX()
        {
        }

        public static ImageX FromBitmap(ImagXpress imagXpress, Bitmap bitmap)
        {
            if (imagXpress == null)
                throw new ArgumentNullException("imagXpress");
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            throw new NotSupportedException("The ImagXpress imaging engine is not available.");
        }

        public static ImageX FromByteArray(ImagXpress imagXpress, byte[] data)
        {
            if (imagXpress == null)
                throw new ArgumentNullException("imagXpress");
            if (data == null)
                throw new ArgumentNullException("data");
            throw new NotSupportedException("The ImagXpress imaging engine is not available.");
        }

        public Bitmap ToBitmap(bool useDpi)
        {
            throw new NotSupportedException("The ImagXpress imaging engine is not available.");
        }

        public void Dispose()
        {
        }
    }

    public class Processor : IDisposable
    {
        public Processor(ImagXpress imagXpress)
        {
        }

        public ImageX Image { get; set; }
        public bool EnableArea { get; set; }
        public bool EnableRegion { get; set; }

        public void AutoBinarize2()
        {
            throw new NotSupportedException("The ImagXpress imaging engine is not available.");
        }

        public void Dispose()
        {
        }
    }
}
