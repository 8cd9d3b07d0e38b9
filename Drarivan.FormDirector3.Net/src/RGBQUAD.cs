/*
 * Defines a four-byte color entry whose sequential layout stores blue, green, red, then a reserved
 * byte.
 */
using System.Runtime.InteropServices;

namespace Drarivan.FormDirectorSdk
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct RGBQUAD
    {
        public byte rgbBlue;
        public byte rgbGreen;
        public byte rgbRed;
        public byte rgbReserved;
    }
}
