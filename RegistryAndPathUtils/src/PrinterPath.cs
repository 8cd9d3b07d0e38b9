/*
 * Reports on the virtual printer: whether its registry key exists under CurrentConfig, and where
 * its working folder lives inside the shared data directory. IsPrinterWasInstalledBefore only
 * tests for the key's presence, so it disposes the opened key at once. GetWorkingPrinterLocation
 * relies on ZonalOcrPath.GetZonalOcrDataDir, which creates the parent folder first.
 */
using Microsoft.Win32;
using System;
using System.IO;
using ZonalOcrLogger;

namespace RegistryAndPathUtils
{
    public class PrinterPath
    {
        public const string ZonalOcrPrinterFolderName = "ZonalOCR Printer";
        public const string ZonalOcrPrinterRegKeyName = "sybeLix ZonalOCR Printer";

        public static RegistryKey GetZonalOcrPrinterRegistryKey()
        {
            try
            {
                // Resolves to Software\sybeLix ZonalOCR Printer; OpenSubKey also yields null when
                // this key is simply absent.
                var regPath = $@"Software\{ZonalOcrPrinterRegKeyName}";
                // Opened read-only from CurrentConfig, where the printer's installer keeps it; any
                // failure is logged and reported as null.
                return Microsoft.Win32.Registry.CurrentConfig.OpenSubKey(regPath, false);

            }
            catch (Exception ex)
            {
                Logger.Error("Exception in GetZonalOcrPrinterRegistryKey:", ex);
                return null;
            }
        }


        public static bool IsPrinterWasInstalledBefore()
        {
            var res = GetZonalOcrPrinterRegistryKey();
            if (res != null)
            {
                res.Dispose();
                return true;
            }
            return false;
        }

        public static string GetWorkingPrinterLocation()
        {
            var location = Path.Combine(ZonalOcrPath.GetZonalOcrDataDir(), ZonalOcrPrinterFolderName);
            // Creating the folder on demand means callers can write into the returned path
            // straight away.
            if (!Directory.Exists(location))
            {
                Directory.CreateDirectory(location);
            }
            return location;
        }

    }
}
