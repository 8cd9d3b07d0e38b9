/*
 * Finds the program Windows uses to open a file type by reading the registry. GetFileKey resolves
 * an extension to a ProgId. It prefers the per-user Explorer UserChoice entry and otherwise falls
 * back to the extension key's default value under HKEY_CLASSES_ROOT. GetDefaultCommand reads that
 * ProgId's shell open command. GetDefaultExeInfo splits the command into an executable and
 * arguments and puts the file path in place of %1.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.IO;

namespace weldeRel.Util
{
    public class FileAssociation
    {
        #region Support Classes

        public class DefaultCommandInfo
        {
            public string ProcessPath { get; set; }
            public string Arguments { get; set; }

            public static DefaultCommandInfo GetDefaultCommandInfo(string path)
            {
                DefaultCommandInfo commandInfo = new DefaultCommandInfo();

                // The executable ends at the closing quote or the first space. For example,
                // "C:\a.exe" /x %1 gives procEnd 9, path C:\a.exe and arguments /x %1. With no
                // space at all, procEnd is −1, so the path is empty and the whole string becomes
                // the arguments.
                int procEnd = path.StartsWith("\"") ? path.IndexOf('"', 1) : path.IndexOf(' ');
                commandInfo.ProcessPath = path.Substring(0, procEnd + 1).Trim(new[] { '"', ' ' });
                commandInfo.Arguments = path.Substring(procEnd + 1).Trim();

                return commandInfo;
            }
        }
        #endregion
        /// <summary>
        /// get the file key from register
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        private string GetFileKey(string extension)
        {
            string strFileKey = string.Empty;
            try
            {
                using (
                    RegistryKey userChoiceKey =
                        Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\FileExts\\" + extension + "\\UserChoice"))
                {
                    // A UserChoice ProgId is returned only when it is not blank. Otherwise lookup
                    // falls through to the classes root.
                    if (userChoiceKey != null && userChoiceKey.GetValue("ProgId") != null)
                    {
                        strFileKey = userChoiceKey.GetValue("ProgId").ToString();
                        if (!string.IsNullOrWhiteSpace(strFileKey))
                        {
                            return strFileKey;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A failure reading the per-user key is logged, and the classes-root fallback
                // still runs.
                DebugLogger.WriteLine("FileAssotiation.cs", "Cannot find user's default program to open '" + extension + "' file");
            }

            if (Registry.ClassesRoot.OpenSubKey(extension, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey) != null
                && Registry.ClassesRoot.OpenSubKey(extension, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey).GetValue("") != null)
            {
                // The value read is the extension key's unnamed default value.
                strFileKey = Registry.ClassesRoot.OpenSubKey(extension, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey).GetValue("").ToString();
            }

            // Returns an empty string when neither source has a value.
            return strFileKey;
        }

        public string GetDefaultCommand(string extension)
        {
            var fileKey = this.GetFileKey(extension);
            if (string.IsNullOrEmpty(fileKey))
                return null;

            // Reads the default value of ProgId\Shell\Open\Command. The result is null when the
            // key or its value is missing.
            if (Registry.ClassesRoot.OpenSubKey(fileKey + "\\Shell\\Open\\Command", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey) != null
                && Registry.ClassesRoot.OpenSubKey(fileKey + "\\Shell\\Open\\Command", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey).GetValue("") != null)
            {
                return Registry.ClassesRoot.OpenSubKey(fileKey + "\\Shell\\Open\\Command", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey).GetValue("").ToString();
            }
              
            return null;
        }

        public DefaultCommandInfo GetDefaultExeInfo(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            // Extension keeps its leading dot, as in ".docx", which matches the registry key
            // names. A file with no extension yields "".
            var extension = fileInfo.Extension;

            var commandPath = GetDefaultCommand(extension);
            // Commands that contain the space-separated token /dde are rejected, as are missing
            // commands.
            if (string.IsNullOrEmpty(commandPath) || commandPath.Split(' ').Contains("/dde"))
            {
                return null;
            }

            var command = DefaultCommandInfo.GetDefaultCommandInfo(commandPath);
            // Every %1 is replaced with the full path, and surrounding quotes are kept. For
            // example, "%1" becomes "C:\docs\a.txt". Other placeholders are left as they are.
            command.Arguments = command.Arguments.Replace("%1", filePath);
            return command;
        }
    }
}
