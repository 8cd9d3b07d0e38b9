/*
 * Decides whether an image file is larger than the configured maximum side length, and turns such
 * a file into a compressed PDF copy in a new folder under the temp files folder. PDF files are
 * never flagged for scaling. ScaleFile loads the source through BreakingFileManager and saves it
 * as a PDF with the same base name.
 */
using System;
using System.Drawing;
using System.IO;
using ZonalOCR.Common;
using ZonalOCR.IO;
using ZonalOCR.Properties;

namespace ZonalOCR.Helpers
{
    public class DownscaleImageHelper
    {
        public static bool NeedScale(string filename)
        {
            if (FileExtensionHelper.IsPdfFile(filename))
            {
                return false;
            }

            bool needScale = false;
            // The bitmap is loaded only to read its size. It is disposed at once, which releases
            // the file lock that Image.FromFile holds.
            using (Bitmap bitmap = (Bitmap)Image.FromFile(filename))
            {
                needScale = bitmap.Width > Settings.Default.MaxDocSideSize || bitmap.Height > Settings.Default.MaxDocSideSize;
            }

            return needScale;
        }

        public static string ScaleFile(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            // Replace swaps the extension text for .pdf in the name, so scan.png becomes scan.pdf.
            string outputFileName = fi.Name.Replace(fi.Extension, FileExtensionHelper.pdfExtension);
            // Each call gets its own GUID folder, so outputs for source files with the same name
            // do not collide.
            string outputDirectory = Path.Combine(CommonParameters.Instance.TempFilesFolder, Guid.NewGuid().ToString().Replace("-", ""));
            if (!Directory.Exists(outputDirectory))
            {
                Directory.CreateDirectory(outputDirectory);
            }

            string tempFilePath = Path.Combine(outputDirectory, outputFileName);

            using (BreakingFileManager breakingFileManager = new BreakingFileManager(CommonParameters.Instance.License))
            {
                breakingFileManager.LoadFile(filename);
                breakingFileManager.SaveFile(filename, tempFilePath, true);
            }

            return tempFilePath;
        }
    }
}
