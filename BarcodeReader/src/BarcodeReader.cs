/*
 * Wraps the ZXing-based reader so that any exception raised while decoding becomes a null result,
 * the same result callers get when nothing decodes.
 */
using System;
using System.Drawing;

namespace BarcodeReader
{
    public class BarcodeReader
    {
        public static string Read(Bitmap fieldBmp, BarcodeType barcodeType)
        {
            string result = null;
            try
            {
                result = ZxingBarcodeReader.Read(fieldBmp, barcodeType);
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }
    }
}
