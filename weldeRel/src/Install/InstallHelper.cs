/*
 * Renames an installed client or server from one version label to another on this machine, and
 * detects or removes what a given version left behind. A conversion rewrites the uninstall entry's
 * DisplayName and DisplayIcon and the matching Installer\Products ProductName. It then rebuilds
 * the machine-wide desktop and Start Menu shortcuts under the new label, also installs and starts
 * the backup service for a server, and ends by making Explorer refresh its icons. The
 * installed-checks and the registry rewrite both find their key through GetRegistryKey, which
 * matches a subkey by the exact text of one value.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Configuration.Install;
using System.ServiceProcess;

namespace weldeRel.Install
{
    public static class InstallHelper
    {
        #region W32 API Calls
        /// <summary>
        /// Shell notification import; RefreshDesktopIcons calls it with the association-changed
        /// event so Explorer reloads icons after shortcut and registry names change.
        /// </summary>
        [DllImport("Shell32.dll")]
        private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);
        #endregion
        #region Server Methods
        /// <summary>
        /// Converts a server install: for example, from "2015" to "2016" it looks for the uninstall
        /// entry "sybeLix 2015 Server", renames it "sybeLix 2016 Server", and writes the tray and
        /// uninstaller shortcuts into the "sybeLix 2016" Start Menu folder. Nothing here checks
        /// that the from version is installed. The registry step skips keys it can't find, and the
        /// Start Menu step still writes shortcuts when the new folder already exists.
        /// </summary>
        public static void ConvertServerFromTo(string from, string to)
        {
            // The icon path and every shortcut target are built from this one directory, whatever
            // the from version is.
            string serverDir = AldenoInstalls.Instance.Server.InstallDir;

            ChangeAddRemoveRegistry(String.Format("sybeLix {0} Server", from), String.Format("sybeLix {0} Server", to), Path.Combine(serverDir, "aldeno_blue.ico"));
            // The first of these two calls deletes the whole old Start Menu folder, so the second
            // finds no old folder and still writes its shortcut only because the new folder now
            // exists.
            ReplaceStartMenuShortcuts(from, to, String.Format("sybeLix {0} Server Tray", from), String.Format("sybeLix {0} Server Tray", to), Path.Combine(serverDir, "aldenoSystemTray.exe"));
            ReplaceStartMenuShortcuts(from, to, String.Format("sybeLix {0} Server Uninstall", from), String.Format("sybeLix {0} Server Uninstall", to), Path.Combine(serverDir, "aldenoServerUninstaller.exe"));

            // Runs on every conversion, but installs nothing when the backup service is already
            // registered.
            InstallBackupService(serverDir);

            RefreshDesktopIcons();
        }

        /// <summary>
        /// Converts a client install the same way as ConvertServerFromTo, with two desktop
        /// shortcuts and three Start Menu shortcuts, and logs once at the end; an exception from
        /// any step skips the rest, including the log line.
        /// </summary>
        public static void ConvertClientInstallFromTo(string from, string to)
        {
            string clientDir = AldenoInstalls.Instance.Client.InstallDir;

            ChangeAddRemoveRegistry(String.Format("sybeLix {0} Client", from), String.Format("sybeLix {0} Client", to), Path.Combine(clientDir, "aldeno_blue.ico"));

            // Desktop shortcuts are recreated only when the old one exists, so a version with no
            // desktop shortcut gets none under the new name.
            ReplaceDesktopShortcuts(String.Format("sybeLix {0}", from), String.Format("sybeLix {0}", to), Path.Combine(clientDir, "selnoTo.exe"));
            ReplaceDesktopShortcuts(String.Format("eFileScanner {0}", from), String.Format("eFileScanner {0}", to), Path.Combine(clientDir, @"eFileScanner\eFileScanner.exe"));

            // These three shortcuts share one folder: the first call deletes the old "sybeLix
            // {from}" folder and anything else in it, and the next two write into the new folder
            // it created.
            ReplaceStartMenuShortcuts(from, to, String.Format("sybeLix {0}", from), String.Format("sybeLix {0}", to), Path.Combine(clientDir, "selnoTo.exe"));
            ReplaceStartMenuShortcuts(from, to, String.Format("sybeLix {0} Client Uninstall", from), String.Format("sybeLix {0} Client Uninstall", to), Path.Combine(clientDir, "welteRen.exe"));
            ReplaceStartMenuShortcuts(from, to, String.Format("eFileScanner {0}", from), String.Format("eFileScanner {0}", to), Path.Combine(clientDir, @"eFileScanner\eFileScanner.exe"));

            RefreshDesktopIcons();

            Util.DebugLogger.WriteLine("InstallHelper", String.Format("Updated Shortcuts/StartMenu of client from {0} to {1}", from, to));
        }

        /// <summary>
        /// Removes a client version's shortcuts from the common desktop and from its Start Menu
        /// folder, then removes the folder if no files remain; missing items are skipped.
        /// </summary>
        public static void UninstallClientShortcuts(string version)
        {
            DeleteDesktopShortcut(String.Format("sybeLix {0}.lnk", version));
            DeleteDesktopShortcut(String.Format("eFileScanner {0}.lnk", version));
            DeleteStartMenuShortcut(String.Format("sybeLix {0} Client.lnk", version), String.Format("sybeLix {0}", version));
            DeleteStartMenuShortcut(String.Format("sybeLix {0} Client Uninstall.lnk", version), String.Format("sybeLix {0}", version));
            // Runs after the shortcut deletions so the folder is empty when only these shortcuts
            // were in it; server shortcuts in the same folder keep it in place.
            DeleteStartMenuDirectory(String.Format("sybeLix {0}", version));
        }

        /// <summary>
        /// Server counterpart of UninstallClientShortcuts, using the same "sybeLix {version}" Start
        /// Menu folder, which stays while client shortcuts remain in it.
        /// </summary>
        public static void UninstallServerShortcuts(string version)
        {
            DeleteStartMenuShortcut(String.Format("sybeLix {0} Server Tray.lnk", version), String.Format("sybeLix {0}", version));
            DeleteStartMenuShortcut(String.Format("sybeLix {0} Server Uninstall.lnk", version), String.Format("sybeLix {0}", version));
            DeleteStartMenuDirectory(String.Format("sybeLix {0}", version));
        }
        #endregion
        #region Client/Server Detection
        public static bool IsServerInstalled(string version)
        {
            return IsClientOrServerInstalled(version, true);
        }

        public static bool IsClientInstalled(string version)
        {
            return IsClientOrServerInstalled(version, false);
        }
        #endregion
        #region Desktop Icon Creation
        /// <summary>
        /// Puts the shortcut on the all-users desktop, with "Open " plus the name as passed for its
        /// description.
        /// </summary>
        public static void CreateDesktopShortcut(string shortcutName, string executablePath)
        {
            // ShortcutCreator adds ".lnk" to the name when it lacks one.
            ShortcutCreator.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName), executablePath, null, null, "Open " + shortcutName, "", null);
        }

        /// <summary>
        /// Forces Explorer to redraw shortcut icons: a throwaway file association is set and
        /// cleared in an elevated shell, then the shell is told that associations changed. Blocks
        /// until that shell exits.
        /// </summary>
        public static void RefreshDesktopIcons()
        {
            using (Process scriptProc = new Process())
            {
                ProcessStartInfo scriptInfo = new ProcessStartInfo();
                scriptInfo.WindowStyle = ProcessWindowStyle.Hidden;
                scriptInfo.FileName = @"cmd.exe";
                // The runas verb asks Windows for elevation, since ASSOC writes machine-wide
                // associations; a declined prompt makes Start throw.
                scriptInfo.Verb = "runas";
                // The & runs both commands in one shell: the first maps the dummy extension to a
                // dummy type, and the second removes that mapping, leaving no association behind.
                scriptInfo.Arguments = @"/C ASSOC .anysybeLixextension=anysybeLixtype & ASSOC .anysybeLixextension=";
                scriptProc.StartInfo = scriptInfo;
                scriptProc.Start();
                scriptProc.WaitForExit();
            }

            // 0x08000000 is SHCNE_ASSOCCHANGED and 0x1000 is SHCNF_FLUSH, so the call returns only
            // after the notice has been delivered.
            SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
        }
        #endregion
        #region Utility
        /// <summary>
        /// Looks in the 32-bit uninstall list for an entry whose DisplayName is exactly "sybeLix
        /// {version} Server" or "sybeLix {version} Client".
        /// </summary>
        private static bool IsClientOrServerInstalled(string version, bool isServer)
        {
            string uninstallPath32 = @"Software\";
            // On a 64-bit OS the uninstall entries of 32-bit programs are listed under
            // Wow6432Node, so the path gains that segment.
            if (Environment.Is64BitOperatingSystem)
                uninstallPath32 += @"Wow6432Node\";
            uninstallPath32 += @"Microsoft\Windows\CurrentVersion\Uninstall";

            // For example, version "2015" with isServer looks for "sybeLix 2015 Server". The
            // match is exact and case-sensitive.
            string displayName = String.Format("sybeLix {0} {1}", version, isServer ? "Server" : "Client");

            if (GetRegistryKey(Registry.LocalMachine, uninstallPath32, "DisplayName", displayName) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Deletes one shortcut from a named folder under the common Start Menu Programs folder,
        /// after logging whether the folder and file exist; a missing folder or file is not an
        /// error.
        /// </summary>
        private static void DeleteStartMenuShortcut(string shortcutName, string directoryName)
        {
            string startMenuPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs"), directoryName);
            string path = Path.Combine(startMenuPath, shortcutName);

            Util.DebugLogger.WriteLine("InstallHelper.cs", "Directory Status: " + (Directory.Exists(startMenuPath) ? "exists" : "non-existent") + " Shortcut Status: " + (File.Exists(path) ? "exists" : "non-existent") + " path: " + path);

            if (Directory.Exists(startMenuPath))
                if (File.Exists(path))
                    File.Delete(path);
        }
        /// <summary>
        /// Removes a Start Menu Programs folder only when no files sit directly inside it; the
        /// recursive delete then also takes any subfolders.
        /// </summary>
        private static void DeleteStartMenuDirectory(string directoryName)
        {
            string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs"), directoryName);
            Util.DebugLogger.WriteLine("InstallHelper.cs", "The Directory " + (Directory.Exists(path) ? "did" : "did not") + " exist at the following path (DeleteStartMenuDirectory): " + path);
            if (Directory.Exists(path) && (Directory.GetFiles(path).Count() == 0))
                Directory.Delete(path, true);
        }
        /// <summary>
        /// Deletes a shortcut from the all-users desktop; the caller passes the full file name,
        /// including ".lnk".
        /// </summary>
        private static void DeleteDesktopShortcut(string shortcutName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), shortcutName);
            if (File.Exists(path))
                File.Delete(path);
        }
        /// <summary>
        /// Renames a product in two places, the uninstall entry (DisplayName plus DisplayIcon) and
        /// the Installer\Products entry (ProductName). Each place is updated only when an entry
        /// carrying exactly originalValue is found, and only the first such entry.
        /// </summary>
        private static void ChangeAddRemoveRegistry(string originalValue, string newValue, string iconLocation)
        {
            string uninstallPath32 = @"Software\";
            if (Environment.Is64BitOperatingSystem)
                uninstallPath32 += @"Wow6432Node\";
            uninstallPath32 += @"Microsoft\Windows\CurrentVersion\Uninstall";


            RegistryKey unInstall32Key = GetRegistryKey(Registry.LocalMachine, uninstallPath32, "DisplayName", originalValue);
            if (unInstall32Key != null)
            {
                unInstall32Key.SetValue("DisplayName", newValue, RegistryValueKind.String);
                unInstall32Key.SetValue("DisplayIcon", iconLocation, RegistryValueKind.String);
            }
            
            // Installer\Products under HKEY_CLASSES_ROOT holds one subkey per Windows Installer
            // product; here the match is on ProductName rather than DisplayName.
            RegistryKey installerRegistryKey = GetRegistryKey(Registry.ClassesRoot, @"Installer\Products", "ProductName", originalValue);
            if (installerRegistryKey != null)
            {
                installerRegistryKey.SetValue("ProductName", newValue, RegistryValueKind.String);
            }
        }
        /// <summary>
        /// Moves Start Menu shortcuts from the "sybeLix {oldVersion}" folder to "sybeLix
        /// {newVersion}". The new shortcut is written whenever the new folder exists, whether or
        /// not an old folder was found. If neither folder exists, nothing happens.
        /// </summary>
        private static void ReplaceStartMenuShortcuts(string oldVersion, string newVersion, string oldshortcutName, string newShortuctName, string newExecutablePath)
        {
            oldshortcutName += ".lnk";
            newShortuctName += ".lnk";

            string startMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs");
            string oldStartMenuFolder = Path.Combine(startMenuPath, String.Format("sybeLix {0}", oldVersion));
            string shortcutPath = Path.Combine(oldStartMenuFolder, oldshortcutName);

            string newStartMenuFolder = Path.Combine(startMenuPath, String.Format("sybeLix {0}", newVersion));


            if (Directory.Exists(oldStartMenuFolder))
            {
                // Recursive, so every other shortcut in the old folder is lost; callers recreate
                // the ones they need in the new folder.
                Directory.Delete(oldStartMenuFolder, true);

                if (!Directory.Exists(newStartMenuFolder))
                    Directory.CreateDirectory(newStartMenuFolder);
            }
            if (Directory.Exists(newStartMenuFolder))
            {
                ShortcutCreator.Create(Path.Combine(newStartMenuFolder, newShortuctName), newExecutablePath, null, null, "Open " + newShortuctName, "", null);
            }
        }
        /// <summary>
        /// Replaces a desktop shortcut only when the old one exists; with no old shortcut it
        /// creates nothing.
        /// </summary>
        private static void ReplaceDesktopShortcuts(string oldshortcutName, string newShortuctName, string newExecutablePath)
        {
            oldshortcutName += ".lnk";
            newShortuctName += ".lnk";
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), oldshortcutName);

            if (File.Exists(path))
            {
                File.Delete(path);
                ShortcutCreator.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), newShortuctName), newExecutablePath, null, null, "Open " + newShortuctName, "", null);
            }
        }

        /// <summary>
        /// Opens regPath under topKey with write access and returns the first subkey, in
        /// GetSubKeyNames order, whose propertyName value equals propertyValue by ordinal,
        /// case-sensitive comparison. Returns null when none matches. The returned key is writable,
        /// which ChangeAddRemoveRegistry needs for SetValue; opening it under HKEY_LOCAL_MACHINE
        /// normally needs administrator rights.
        /// </summary>
        public static RegistryKey GetRegistryKey(RegistryKey topKey, string regPath, string propertyName, string propertyValue)
        {
            RegistryKey rk = topKey.OpenSubKey(regPath, true);
            string[] skNames = rk.GetSubKeyNames();

            for (int i = 0; i < skNames.Count(); i++)
            {
                RegistryKey installerKey = rk.OpenSubKey(skNames[i], true);
                object o = installerKey.GetValue(propertyName);
                // Subkeys without the value give null and are skipped; non-string values are
                // compared by their ToString text.
                if (o != null && o.ToString() == propertyValue)
                {
                    return installerKey;
                }
            }

            return null;
        }

        public static void InstallBackupService(string serverDirectory)
        {
            // Every failure, including the start failure thrown below, is logged but not thrown,
            // so the rest of the conversion still runs.
            try
            {
                //check to see if the backup service is installed
                var services = ServiceController.GetServices();
                var aldenoSvc = services.FirstOrDefault(s => s.ServiceName == "sybeLix Backup");
                //if it is return as we do not need to install anything
                //otherwise install the service
                if (aldenoSvc == null)
                {

                    string path = Path.Combine(serverDirectory, "aldenoBackupService.exe");
                    // Runs the installer classes inside the service executable, as installutil
                    // would, and throws if that install fails.
                    ManagedInstallerClass.InstallHelper(new[] { path });

                    //now start the service
                    if (!StartService("sybeLix Backup"))
                    {
                        throw new Exception("Unable to start Backup Service after installing.");
                    }
                }
            }
            catch (Exception ex)
            {
                Util.DebugLogger.WriteExceptionWithComments(ex, "InstallHelper: Unable to install or start the backup service");
            }
        }

        /// <summary>
        /// Starts a service by name and waits up to one second for it to report Running. Returns
        /// true when it is running or already was, and false on any exception, including the wait
        /// timing out or an unknown service name.
        /// </summary>
        private static bool StartService(string serviceName)
        {
            ServiceController service = null;
            try
            {
                service = new ServiceController(serviceName);
                TimeSpan time = TimeSpan.FromMilliseconds(1000);
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, time);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
