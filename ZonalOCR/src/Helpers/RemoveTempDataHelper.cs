/*
 * Deletes the application's temporary files. It first removes the temp images, then every file in
 * the printer folder, and then only those scanner-folder files whose name starts with the scanner
 * prefix and ends in .tiff. The first exception stops the rest of the cleanup. It is logged rather
 * than thrown.
 */
using System;
using System.IO;
using System.Linq;
using DrarivanOCR;
using ZonalOCR.Common;

namespace ZonalOCR.Helpers
{
    public static class RemoveTempDataHelper
    {
        private const string scannerFilePrefix = "DEM";
        private const string scannerFileExt = ".tiff";
        public static void RemoveTempData()
        {
            try
            {
                TempFilesUtils.RemoveAllTempImages();

                if (Directory.Exists(CommonParameters.Instance.PrinterFilesFolder))
                {
                    var files = Directory.GetFiles(CommonParameters.Instance.PrinterFilesFolder);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }

                if (Directory.Exists(CommonParameters.Instance.ScannerFilesFolder))
                {
                    var files = Directory.GetFiles(CommonParameters.Instance.ScannerFilesFolder).ToList();

                    files.ForEach(file =>
                        {
                            // The prefix is tested on the bare file name and the extension on the
                            // full path. The EndsWith test is case-sensitive, so ".TIFF" files are
                            // kept.
                            if (Path.GetFileName(file).StartsWith(scannerFilePrefix) && file.EndsWith(scannerFileExt))
                            {
                                File.Delete(file);
                            }
                        });
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
        }
    }
}
