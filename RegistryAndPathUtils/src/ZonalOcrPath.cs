/*
 * Resolves the application's folders. The install folder comes from the per-user uninstall entry
 * whose DisplayName equals the product folder name, or, when that lookup fails, from the executing
 * assembly's folder if the main executable sits there. A shared data folder lives under
 * CommonApplicationData and a temp subfolder under the system temp path; both are created whenever
 * they are missing. Callers of GetZonalOcrInstallLocation get either a path or null.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using ZonalOcrLogger;

namespace RegistryAndPathUtils
{
    public class ZonalOcrPath
    {
        public const string ZonalOcrFolderName = "sybeLix Zonal OCR";
        public const string ZonalOcrExeName = "ZonalOCR.exe";
        public const string TempFolderName = "ZonalOCR";

        public static string GetZonalOcrDataDir()
        {
            var location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ZonalOcrFolderName);
            if (!Directory.Exists(location))
            {
                Directory.CreateDirectory(location);
            }
            return location;
        }

        public static RegistryKey GetZonalOcrRegistryKey()
        {
            try
            {
                var regPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
                // Only the current user's uninstall entries are searched, and a match needs
                // DisplayName equal to ZonalOcrFolderName.
                return RegistryHelper.GetRegistryKey(Microsoft.Win32.Registry.CurrentUser, regPath, "DisplayName", ZonalOcrFolderName);

            }
            catch (Exception ex)
            {
                Logger.Error("Exception in GetZonalOcrRegistryKey:", ex);
                return null;
            }
        }

        public static string GetZonalOcrInstallLocation()
        {
            try
            {
                // This key should always be present because it is created by the installer.
                var key = GetZonalOcrRegistryKey();
                if (key == null) { throw new Exception("No ZOCR key"); }
                // A missing InstallLocation value makes ToString throw, which sends control to the
                // fallback below as well.
                return key.GetValue("InstallLocation").ToString();
            }
            catch
            {
                // This will kick-in when the key is not present i.e. when we don't have explicit installer.
                // Typical use cases: tests, dev builds.
                var dllLocation = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
                // The assembly's folder counts as the install folder only when the main executable
                // lies beside it; otherwise the result is null.
                if (File.Exists(Path.Combine(dllLocation, ZonalOcrExeName)))
                {
                    return dllLocation;
                }
                else
                {
                    return null;
                }
            }

        }

        public static string GetTempFolder()
        {
            var location = Path.Combine(Path.GetTempPath(), TempFolderName);
            if (!Directory.Exists(location))
            {
                Directory.CreateDirectory(location);
            }
            return location;
        }


    }
}
