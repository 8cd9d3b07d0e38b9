using System.Drawing;
using System.Drawing.Imaging;
using Drarivan.ImagXpressSdk;
using Drarivan.Forms;
using MonoBitmapConverter = RegistryAndPathUtils.MonoBitmapConverter;

namespace DrarivanOCR
{
    /// <summary>
    /// Класс конвертации в монохромный изображения при помощи библиотек аккусофт.
    /// </summary>
    public class BitmapConverter
    {
        /// <summary>
        /// The license is used only by the ImagXpress stage.
        /// </summary>
        private readonly ComponentLicense license;
        private ComponentManager componentManager;

        /// <summary>
        /// Конструктор конвертации входного изображения.
        /// </summary>
        /// <param name="license"></param>
        public BitmapConverter(ComponentLicense license, ComponentManager componentManager)
        {
            this.license = license;
            this.componentManager = componentManager;
        }

        /// <summary>
        /// Проверка пиксельного формата. .
        /// </summary>
        public bool Check1BPP(Bitmap bmp)
        {
            return bmp.PixelFormat == PixelFormat.Format1bppIndexed;
        }

        /// <summary>
        /// Метод, выполняющий конвертацию входного набора данных в монохромный. Выполняется сравнение при помощи стандартной библиотеки Работы с графикой.
        /// Конвертация в BPP 1 Формат бинаризации изображения.
        /// </summary>
        /// <param name="bmp">Входное изображение.</param>
        public Bitmap ConvertTo1BPPOrReturnCurrent(Bitmap bmp, out bool isNewCreated)
        {
            // An image already at 1bpp is returned as the same instance, with isNewCreated false.
            // The caller uses the flag to know whether it owns the returned bitmap.
            if (Check1BPP(bmp))
            {
                isNewCreated = false;
                return bmp;
            }
            isNewCreated = true;
            return ConvertImageTo1BPP(bmp);
        }
        /// <summary>
        /// Прямое конвертирование в монохром без проверки пиксельного формата.
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public Bitmap ConvertImageTo1BPP(Bitmap bmp)
        {
            // Three stages: ScanFix deskew and binarize, then ImagXpress AutoBinarize2, then
            // MonoBitmapConverter if either stage throws.
            try
            {
                var useScanFix = false;
                Bitmap result;
                // Each stage works on its own disposable copy, so the caller's bitmap is never
                // handed to the SDKs.
                using (var oldBmp = new Bitmap(bmp))
                {
                    useScanFix = TryConvertByScanFix(oldBmp, out result);
                }

                if (useScanFix)
                {
                    return result;
                }

                if (result != null)
                {
                    result.Dispose();
                }

                using (var oldBmp = new Bitmap(bmp))
                {
                    return ConvertImageTo1BPPUsingDrarivanTools(oldBmp);
                }
            }
            catch
            {
                // Catches any exception from either stage.
                return MonoBitmapConverter.CopyToMonoBpp(bmp);
            }
        }

        /// <summary>
        /// Вовлечение Аскуфтовской библиотеки для конвертации Bitmap в монохром.
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        private bool TryConvertByScanFix(Bitmap bmp, out Bitmap result)
        {
            Drarivan.ScanFixXpressSdk.ScanFix scanFix = null;
            try
            {
                // If acquisition throws, scanFix is still null when ReleaseScanFix runs in
                // finally.
                scanFix = componentManager.GetScanFix();
                scanFix.FromBitmap(bmp);
                // Deskew runs before binarization. Only the ScanFix stage straightens the image;
                // the ImagXpress stage does not.
                scanFix.Deskew();
                scanFix.AutoBinarize();

                result = scanFix.ToBitmap();
                return true;
            }
            catch (System.Exception)
            {
                result = null;
                return false;
            }
            finally
            {
                componentManager.ReleaseScanFix(scanFix);
            }
        }

        private Bitmap ConvertImageTo1BPPUsingDrarivanTools(Bitmap bmp)
        {
            // Create the ImagXpress and image objects.
            using (var imagXpress = new ImagXpress())
            {
                imagXpress.SetLicense(license);
                using (var currentImage = ImageX.FromBitmap(imagXpress, bmp))
                using (var implicitProc = new Drarivan.ImagXpressSdk.Processor(imagXpress))
                {
                    /* Setup up the processor..... these settings could 
                    have been done in the Runtime Settings dialog*/
                    implicitProc.Image = currentImage;
                    // Area and region are both off, so binarization covers the whole image.
                    implicitProc.EnableArea = false;
                    implicitProc.EnableRegion = false;
                    implicitProc.AutoBinarize2();

                    return currentImage.ToBitmap(true);
                }
            }
        }
    }
}
