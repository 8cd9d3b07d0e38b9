/*
 * Decodes text from a bitmap with ZXing, using either one format-specific reader or ZXing's
 * auto-detecting reader. Read maps the caller's BarcodeType to a ZXing BarcodeFormat, then turns
 * that format into a dedicated Reader instance. When a dedicated reader exists, the bitmap is
 * binarized and decoded once. Otherwise the multi-format reader tries with rotation and extra
 * effort, then retries in pure-barcode mode. Either path yields the decoded text, or null when
 * nothing is found.
 */
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Aztec;
using ZXing.Datamatrix;
using ZXing.Maxicode;
using ZXing.OneD;
using ZXing.OneD.RSS;
using ZXing.OneD.RSS.Expanded;
using ZXing.PDF417;
using ZXing.QrCode;

namespace BarcodeReader
{
    /// <summary>
    /// These are the selectable symbologies; All, and any value without a case in the converter,
    /// has no ZXing format, which sends Read down the auto-detect path.
    /// </summary>
    public enum BarcodeType
    {
        All = 0,
        AZTEC = 10,
        CODABAR = 20,
        CODE_128 = 30,
        CODE_39 = 40,
        CODE_93 = 50,
        DATA_MATRIX = 60,
        EAN_13 = 70,
        EAN_8 = 80,
        ITF = 90,
        MAXICODE = 100,
        MSI = 105,
        PDF_417 = 110,
        QR_CODE = 120,
        RSS_14 = 130,
        RSS_EXPANDED = 140,
        UPC_A = 150,
        UPC_E = 160
    }

    public class ZxingBarcodeReader
    {
        /// <summary>
        /// Returns null for All or any unlisted value; GetZxingReader and Read treat that null as
        /// meaning no specific format was chosen.
        /// </summary>
        private static BarcodeFormat? ConvertBarcodeTypeToZxingFormat(BarcodeType barcodeType)
        {
            switch (barcodeType)
            {
                case BarcodeType.AZTEC: return BarcodeFormat.AZTEC;
                case BarcodeType.CODABAR: return BarcodeFormat.CODABAR;
                case BarcodeType.CODE_128: return BarcodeFormat.CODE_128;
                case BarcodeType.CODE_39: return BarcodeFormat.CODE_39;
                case BarcodeType.CODE_93: return BarcodeFormat.CODE_93;
                case BarcodeType.DATA_MATRIX: return BarcodeFormat.DATA_MATRIX;
                case BarcodeType.EAN_13: return BarcodeFormat.EAN_13;
                case BarcodeType.EAN_8: return BarcodeFormat.EAN_8;
                case BarcodeType.ITF: return BarcodeFormat.ITF;
                case BarcodeType.MAXICODE: return BarcodeFormat.MAXICODE;
                case BarcodeType.PDF_417: return BarcodeFormat.PDF_417;
                case BarcodeType.QR_CODE: return BarcodeFormat.QR_CODE;
                case BarcodeType.RSS_14: return BarcodeFormat.RSS_14;
                case BarcodeType.RSS_EXPANDED: return BarcodeFormat.RSS_EXPANDED;
                case BarcodeType.UPC_A: return BarcodeFormat.UPC_A;
                case BarcodeType.UPC_E: return BarcodeFormat.UPC_E;
                case BarcodeType.MSI: return BarcodeFormat.MSI;
                default: return null;
            }
        }

        /// <summary>
        /// Creates a fresh reader on every call, so no reader state is shared between reads; a null
        /// or unlisted format yields null.
        /// </summary>
        private static ZXing.Reader GetZxingReader(BarcodeFormat? barcodeFormat)
        {
            if (!barcodeFormat.HasValue)
            {
                return null;
            }

            switch (barcodeFormat.Value)
            {
                case BarcodeFormat.AZTEC: return new AztecReader();
                case BarcodeFormat.CODABAR: return new CodaBarReader();
                case BarcodeFormat.CODE_128: return new Code128Reader();
                // The Code 39 reader is built without check-digit verification and with extended
                // (full ASCII) mode enabled.
                case BarcodeFormat.CODE_39: return new Code39Reader(false, true);
                case BarcodeFormat.CODE_93: return new Code93Reader();
                case BarcodeFormat.DATA_MATRIX: return new DataMatrixReader();
                case BarcodeFormat.EAN_13: return new EAN13Reader();
                case BarcodeFormat.EAN_8: return new EAN8Reader();
                case BarcodeFormat.ITF: return new ITFReader();
                case BarcodeFormat.MAXICODE: return new MaxiCodeReader();
                case BarcodeFormat.PDF_417: return new PDF417Reader();
                case BarcodeFormat.QR_CODE: return new QRCodeReader();
                case BarcodeFormat.RSS_14: return new RSS14Reader();
                case BarcodeFormat.RSS_EXPANDED: return new RSSExpandedReader();
                case BarcodeFormat.UPC_A: return new UPCAReader();
                case BarcodeFormat.UPC_E: return new UPCEReader();
                case BarcodeFormat.MSI: return new MSIReader();              
                default: return null;
            }
        }

        /// <summary>
        /// Example: BarcodeType.EAN_13 maps to EAN_13, gets an EAN13Reader and is decoded once;
        /// BarcodeType.All maps to null, so the auto-detecting path runs and may decode up to two
        /// times.
        /// </summary>
        public static string Read(Bitmap fieldBmp, BarcodeType barcodeType)
        {
            BarcodeFormat? format = ConvertBarcodeTypeToZxingFormat(barcodeType);
            ZXing.Reader reader = GetZxingReader(format);
            Result result = null;
            if (reader == null)
            {
                // AutoRotate lets the multi-format reader also try rotated orientations of the
                // bitmap.
                ZXing.BarcodeReader barcodeReader = new ZXing.BarcodeReader
                {
                    AutoRotate = true
                };

                // Try to find with all possibilities
                barcodeReader.Options.TryHarder = true;
                if (format != null)
                {
                    // Try to find selected format
                    barcodeReader.Options.PossibleFormats = new List<BarcodeFormat>()
                    {
                        format.Value
                    };
                }
                // The first attempt treats the bitmap as an image that may hold the barcode
                // anywhere within it.
                result = barcodeReader.Decode(fieldBmp);
                if (result == null)
                {
                    // Retry assuming the image holds only the barcode
                    barcodeReader.Options.PureBarcode = true;
                    // The second attempt keeps TryHarder and AutoRotate and changes only
                    // PureBarcode, so it runs only when the first decode found nothing.
                    result = barcodeReader.Decode(fieldBmp);
                }
            }
            else
            {
                // Decode the selected format with a HybridBinarizer
                BinaryBitmap binaryBitmap = new BinaryBitmap(new ZXing.Common.HybridBinarizer(new BitmapLuminanceSource(fieldBmp)));
                // This makes a single attempt with no decode hints, rotation or retry, unlike the
                // auto-detect path.
                result = reader.decode(binaryBitmap);
            }        

            // Both paths converge here, and a null Result from either one becomes a null string.
            if (result != null)
            {
                return result.Text;
            }

            return null;
        }
    }
}
