/*
 * Fixed-version wrappers over InstallHelper: they remove 2016 shortcuts, test whether the 5, 2014
 * or 2015 client or server is registered, and convert any of those three to 2016. The conversions
 * run the three source versions in order inside one try. An exception from one is logged and skips
 * the versions after it.
 */
using System;
using Microsoft.Win32;

namespace weldeRel.Install
{
    public static class InstallHelper2016
    {
        #region 2016 Convert Methods
        public static void Uninstall2016ClientShortcuts()
        {
            InstallHelper.UninstallClientShortcuts("2016");
        }

        public static void Uninstall2016ServerShortcuts()
        {
            InstallHelper.UninstallServerShortcuts("2016");
        }

        public static void ConvertClientInstallTo2016()
        {
            try
            {
                // Each call runs even when that version isn't installed; its registry and desktop
                // steps then do nothing, but Start Menu shortcuts are rewritten into the 2016
                // folder once that folder exists, and icons refresh every time.
                InstallHelper.ConvertClientInstallFromTo("5", "2016");
                InstallHelper.ConvertClientInstallFromTo("2014", "2016");
                InstallHelper.ConvertClientInstallFromTo("2015", "2016");
            }
            catch (Exception ex)
            {
                Util.DebugLogger.WriteExceptionWithComments(ex, "InstallHelper2016: Unable to update client shortcuts to 2016");
            }
        }

        public static void ConvertServerInstallTo2016()
        {
            try
            {
                // As for the client, the backup service check and the icon refresh also run once
                // for each source version.
                InstallHelper.ConvertServerFromTo("5", "2016");
                InstallHelper.ConvertServerFromTo("2014", "2016");
                InstallHelper.ConvertServerFromTo("2015", "2016");
            }
            catch (Exception ex)
            {
                Util.DebugLogger.WriteExceptionWithComments(ex, "InstallHelper2016: Unable to update server shortcuts to 2016");
            }
        }
        #endregion

        #region Server/Client is Installed Methods
        public static bool Is5ClientInstalled()
        {
            return InstallHelper.IsClientInstalled("5");
        }

        public static bool Is2014ClientInstalled()
        {
            return InstallHelper.IsClientInstalled("2014");
        }

        public static bool Is2015ClientInstalled()
        {
            return InstallHelper.IsClientInstalled("2015");
        }

        public static bool Is5ServerInstalled()
        {
            return InstallHelper.IsServerInstalled("5");
        }

        public static bool Is2014ServerInstalled()
        {
            return InstallHelper.IsServerInstalled("2014");
        }

        public static bool Is2015ServerInstalled()
        {
            return InstallHelper.IsServerInstalled("2015");
        }
        #endregion
    }
}
