/*
 * Names and removes the bitmap files ConvertFormResult writes into the zonal OCR temp folder,
 * either per identification result or by deleting the whole folder.
 */
using RegistryAndPathUtils;
using System;
using System.IO;

namespace DrarivanOCR
{
    public class TempFilesUtils
    {
        private const string fileNameFormat = "ZonalOCR_{0}.bmp";
        private const string dateFormat = "yyyy_MM_dd_hh_mm_ss_fff";

        public static string GetTempFileForProcessedImage()
        {
            // Each name embeds a new GUID with its four hyphens turned into underscores, so names
            // do not collide across calls.
            var fileName =  string.Format(fileNameFormat, Guid.NewGuid().ToString().Replace("-", "_"));
            return Path.Combine(ZonalOcrPath.GetTempFolder(), fileName);
        }

        /// <summary>
        /// Null results or lists at any level are skipped, and File.Exists is false for a null or
        /// missing path, so pages whose image was never saved or already deleted are passed over.
        /// </summary>
        public static void RemoveFileTempImages(IdentificationResult identificationResult)
        {
            if (identificationResult == null)
            {
                return;
            }

            if (identificationResult.FormIdentificationResults == null)
            {
                return;
            }

            foreach (var formIdentificationResult in identificationResult.FormIdentificationResults)
            {
                if (formIdentificationResult.PageProcessingResults != null)
                {
                    foreach (var pageProcessingResult in formIdentificationResult.PageProcessingResults)
                    {
                        if (pageProcessingResult.RecognitionResult != null &&
                            File.Exists(pageProcessingResult.RecognitionResult.processedImagePath))
                        {
                            File.Delete(pageProcessingResult.RecognitionResult.processedImagePath);
                        }
                    }
                }
            }
        }

        public static void RemoveAllTempImages()
        {
            // Deletes the folder itself and all its contents recursively; Directory.Delete throws
            // if the folder does not exist.
            Directory.Delete(ZonalOcrPath.GetTempFolder(), true);
        }
    }
}
