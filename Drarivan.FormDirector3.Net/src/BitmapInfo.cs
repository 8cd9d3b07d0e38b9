/*
 * Declares a struct of image bit depth, planes, stride, resolution, size and a raw buffer pointer,
 * laid out sequentially so field order matches native memory.
 */
using System;
using System.Runtime.InteropServices;

namespace Drarivan.FormDirectorSdk
{
    /// <summary>
    /// Stores information about the image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BitmapInfo
    {
        public int bpp;
        public int planes;
        public int stride;
        public float xres;
        public float yres;
        public int width;
        public int height;
        public int zeroColor;
        /// <summary>
        /// Only the pointer value is marshaled; the pixel data stays in the memory it points to.
        /// </summary>
        public IntPtr buf;
        public int nColors;
    }
}
