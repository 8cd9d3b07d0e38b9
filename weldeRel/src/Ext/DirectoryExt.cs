using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using weldeRel.Install;
using weldeRel.Util;

namespace weldeRel.Ext
{
    /// <summary>
    /// The product's folders (shared data, per-user data, working temp), name checks for items
    /// that are exported to Windows folders, and drive mapping.
    /// </summary>
    public static class DirectoryExt
    {
        private const string ProductFolder = "sybeLix";
        private const string LegacyProductFolder = "eFileCabinet";
        private const string WorkingTempFolder = "sybeLixTemp";
        private const string LegacyViewerFolder = "LegacyViewer";

        private static readonly char[] InvalidNameChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };
        private static readonly string[] ReservedNames =
        {
            "CON", "PRN", "AUX", "NUL",
            "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9",
            "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9"
        };

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        /// <summary>
        /// The data folder shared by every user of the machine (settings databases, logs), with a
        /// trailing separator. It is created when missing.
        /// </summary>
        public static string GetSybeLixDataDir()
        {
            return EnsureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductFolder));
        }

        /// <summary>
        /// The current user's own data folder, with a trailing separator.
        /// </summary>
        public static string GetSybeLixUserLocation()
        {
            return EnsureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductFolder));
        }

        /// <summary>
        /// The shared data folder of the earlier product generation, still used to hand QuickBooks
        /// data between the add-in and the print handler.
        /// </summary>
        public static string GetEFileCabinetDataDir()
        {
            return EnsureDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), LegacyProductFolder));
        }

        /// <summary>
        /// Where the print handler keeps its bookmark file: the user's data folder.
        /// </summary>
        public static string GetBookMarkLocation()
        {
            return GetSybeLixUserLocation();
        }

        /// <summary>
        /// The folder for files that are only opened, dragged or converted for a while.
        /// </summary>
        public static string GetWorkingTempLocation()
        {
            return EnsureDirectory(Path.Combine(Path.GetTempPath(), WorkingTempFolder));
        }

        /// <summary>
        /// Deletes what the working temp folder holds; files still open are left.
        /// </summary>
        public static void CleanWorkingTempLocation()
        {
            string temp = GetWorkingTempLocation();
            foreach (string file in Directory.GetFiles(temp))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
            }
            foreach (string directory in Directory.GetDirectories(temp))
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The folder of the running weldeRel assembly.
        /// </summary>
        public static string GetCurrentAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Checks that a name can be a Windows file or folder name. Returns the error text, or an
        /// empty string when the name is safe. With isFileName, a reserved device name is also
        /// refused with an extension ("CON.txt").
        /// </summary>
        public static string IsWindowsSafeName(this string name, bool isFileName)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                return Message("DirectoryExtIsWindowsSafeCannotBeEmpty");
            }
            if (name.IndexOfAny(InvalidNameChars) >= 0 || name.Any(c => c < 32))
            {
                return Message("DirectoryExtIsWindowsSafeInvalidCharacters");
            }
            string baseName = isFileName ? Path.GetFileNameWithoutExtension(name) : name;
            if (ReservedNames.Contains(baseName.Trim().ToUpperInvariant()))
            {
                return Message("DirectoryExtIsWindowsSafeReservedName");
            }
            if (name.StartsWith(".") || name.EndsWith(".") || name.StartsWith(" ") || name.EndsWith(" "))
            {
                return Message("DirectoryExtIsWindowsSafeCannotHaveLeadingOrTrailingPeriods");
            }
            return String.Empty;
        }

        /// <summary>
        /// True for a folder named by a four-digit year, which folder sorting puts first.
        /// </summary>
        public static bool IsYearFolder(string name)
        {
            int year;
            return name != null && name.Length == 4 && name.All(Char.IsDigit) && int.TryParse(name, out year) && year >= 1900 && year <= 2999;
        }

        /// <summary>
        /// Turns a path on a mapped network drive ("Z:\folder") into its UNC path, so the server
        /// and services that do not see the user's mappings can reach it. Other paths stay as
        /// they are.
        /// </summary>
        public static string EnsureNotMappedDrive(this string path)
        {
            if (String.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
            {
                return path;
            }
            try
            {
                string drive = path.Substring(0, 2);
                var remote = new StringBuilder(512);
                int length = remote.Capacity;
                if (WNetGetConnection(drive, remote, ref length) == 0)
                {
                    return remote.ToString().TrimEnd('\\') + path.Substring(2);
                }
            }
            catch (Exception)
            {
                // No network provider (not Windows): the path is local.
            }
            return path;
        }

        /// <summary>
        /// Gives Everyone full control of the shared data folder, so the settings databases an
        /// administrator created stay writable for every user.
        /// </summary>
        public static void SetEveryonePermissionsOnDatabases()
        {
            try
            {
                var directory = new DirectoryInfo(GetSybeLixDataDir());
                DirectorySecurity security = directory.GetAccessControl();
                var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                directory.SetAccessControl(security);
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Unable to set permissions on the database folder");
            }
        }

        /// <summary>
        /// True when the legacy previewer is installed beside the server on this machine.
        /// </summary>
        public static bool LegacyViewerValid()
        {
            var server = AldenoInstalls.Instance.Server;
            server.DetectInstall();
            return server.Installed && !String.IsNullOrEmpty(server.InstallDir)
                && Directory.Exists(Path.Combine(server.InstallDir, LegacyViewerFolder));
        }

        private static string EnsureDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        private static string Message(string key)
        {
            string text = ResourceUtility.RetrieveResource(key);
            return String.IsNullOrEmpty(text) ? key : text;
        }
    }
}
