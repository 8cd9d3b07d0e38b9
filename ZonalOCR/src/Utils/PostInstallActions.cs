/*
 * Runs one-time setup after an install or update, gated by a first-run flag kept in application
 * settings. RunPostInstallActions checks the flag and relaunches elevated if the process is not an
 * administrator. It then, in order, copies or updates the local database, fixes registry values,
 * empties the printer files folder, reinstalls the printer if it was installed before, and
 * migrates user settings from the previous version's config file. A failure in the database,
 * registry or printer step ends the run with its own error result, while the folder and settings
 * steps only log failures. The flag is cleared only at the end, so a run that stops early repeats
 * on the next start.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Xml;
using UpdateDbTool;
using ZonalOCR.Common;
using ZonalOCR.Constants;
using ZonalOCR.Helpers;
using ZonalOCR.Properties;

namespace ZonalOCR.Utils
{
    public class PostInstallActions
    {
        /// <summary>
        /// Settings key for the first-run flag: a missing or empty value counts as true, and it is
        /// set to false after a full run.
        /// </summary>
        private const string FirstRunKey = "IsFisrtRun";
        private const string ZonalOcrName = "sybeLix Zonal OCR";

        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false" in any case; other text throws
        /// FormatException, which RunPostInstallActions logs before carrying on as if an update
        /// were needed.
        /// </summary>
        private static bool IsNeedtoUpdate()
        {
            string value = ApplicationSettingsHelper.Get(FirstRunKey);
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }

            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// Stores "False" under the key, so IsNeedtoUpdate returns false on later starts.
        /// </summary>
        private static void SetUpdateSuccessful()
        {
            ApplicationSettingsHelper.Save(FirstRunKey, false.ToString());
        }

        /// <summary>
        /// True only when the current Windows token is in the built-in Administrators role; under
        /// UAC, a non-elevated process of an admin user reports false.
        /// </summary>
        private static bool IsRunAsAdministrator()
        {
            var wi = WindowsIdentity.GetCurrent();
            var wp = new WindowsPrincipal(wi);
            return wp.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Returns false if the install directory has no ZonalOcrDb.sdf. Otherwise it refreshes a
        /// copy in DbFolder\temp and then either copies the database in on a fresh install or, when
        /// one already exists, returns the result of UpdateDbUtil.UpdateDb.
        /// </summary>
        private static bool CopyAndUpdateDB()
        {
            LogHelper.Info("Copy and Update DB is started");
            string currentAppDir = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
            string sourceDbpath = Path.Combine(currentAppDir, "ZonalOcrDb.sdf");
            if (!File.Exists(sourceDbpath))
            {
                LogHelper.Info(string.Format("DB is not found in install dir {0}", sourceDbpath));
                return false;
            }

            string destDbPath = UpdateDbManager.DbFolder;
            if (!Directory.Exists(destDbPath))
            {
                Directory.CreateDirectory(destDbPath);
                LogHelper.Info(string.Format("DB folder {0} is created", destDbPath));
            }

            string tempCopy = Path.Combine(destDbPath, "temp");
            if (!Directory.Exists(tempCopy))
            {
                LogHelper.Info(string.Format("DB temp folder {0} is created", tempCopy));
                Directory.CreateDirectory(tempCopy);
            }

            // The overwrite flag replaces any earlier temp copy, so repeated runs don't fail here.
            File.Copy(sourceDbpath, Path.Combine(tempCopy, "ZonalOcrDb.sdf"), true);

            string dbPath = Path.Combine(UpdateDbManager.DbFolder, "ZonalOcrDb.sdf");
            // A fresh install gets the shipped file as is; an existing database is handed to
            // UpdateDbUtil.UpdateDb instead of being overwritten.
            if (!File.Exists(dbPath))
            {
                LogHelper.Info(string.Format("Copy db in {0}", dbPath));
                File.Copy(sourceDbpath, dbPath);
            }
            else
            {

                LogHelper.Info("Update DB is started");
                try
                {
                    // Any exception becomes false, so RunPostInstallActions reports ErrorUpdateDb
                    // rather than crashing.
                    return UpdateDbUtil.UpdateDb();
                }
                catch (Exception ex)
                {
                    LogHelper.Error("UpdateDb failed (SqlServerCe / database update).", ex);
                    return false;
                }
            }

            LogHelper.Info("Copy and Update DB is finished");
            return true;
        }

        /// <summary>
        /// Sets InstallLocation to the running assembly's directory, and sets DisplayIcon to the
        /// bundled icon only if that file exists. A missing key counts as success; any exception is
        /// logged and gives false, which RunPostInstallActions maps to ErrorUpdateRegistry.
        /// </summary>
        private static bool FixZonalOcrRegistryValues()
        {
            LogHelper.Info("FixZonalOcrRegistryValues is started");
            try
            {
                using (var zonalOcrRegistryKey = RegistryAndPathUtils.ZonalOcrPath.GetZonalOcrRegistryKey())
                {
                    if (zonalOcrRegistryKey == null)
                    {
                        LogHelper.Info("ZonalOCR registry key is not found");
                        // Installer doesn't create this key right away but recreate it in FirstRun of the app.
                        return true;
                    }

                    string installLocation =
                        new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;

                    // fix wrong DisplayIcon
                    zonalOcrRegistryKey.SetValue("InstallLocation", installLocation);
                    string iconPath = Path.Combine(Path.Combine(installLocation, "Resources"), "zonal_v22b.ico");
                    if (File.Exists(iconPath))
                    {
                        zonalOcrRegistryKey.SetValue("DisplayIcon", iconPath);
                    }

                    zonalOcrRegistryKey.Close();

                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Exception in FixZonalOcrRegistryValues:", ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the printer install tool from the assembly's directory with "/i /n" to install or
        /// "/u /n" to uninstall. Start failures are logged and swallowed, so this method never
        /// throws from Start.
        /// </summary>
        private static void InstallPrinter(bool install)
        {
            var process = new Process();
            process.StartInfo.FileName = "ZonalOcrPrinterInstall.exe";
            string executablePath = Assembly.GetExecutingAssembly().Location;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(executablePath);
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.Verb = "runas";
            process.StartInfo.Arguments = install ? "/i /n" : "/u /n";

            try
            {
                // Start the process and wait for it to exit.
                process.Start();
                // Polling HasExited every 20 ms blocks the caller until the tool finishes, so in
                // ReinstallZonalOcrPrinter the uninstall completes before the install starts.
                while (!process.HasExited)
                {
                    Thread.Sleep(20);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Exception duting Printer uninstallation: ", ex);
            }
        }

        /// <summary>
        /// Does nothing and returns true unless IsPrinterWasInstalledBefore reports an earlier
        /// install. Uninstall runs before install, so the printer ends up installed. Because
        /// InstallPrinter catches its own errors, false can only come from the check itself
        /// throwing.
        /// </summary>
        private static bool ReinstallZonalOcrPrinter()
        {
            try
            {
                LogHelper.Info("ReinstallZonalOcrPrinter is started");
                if (!RegistryAndPathUtils.PrinterPath.IsPrinterWasInstalledBefore())
                {
                    // No need to update printer if it hasn't been installed or updated earlier.
                    return true;
                }

                InstallPrinter(false);
                InstallPrinter(true);
            }
            catch (Exception ex)
            {
                LogHelper.Error("Exception in ReinstallZonalOcrPrinter:", ex);
                return false;
            }

            LogHelper.Info("ReinstallZonalOcrPrinter is finished");
            return true;
        }

        /// <summary>
        /// Deletes the files directly inside PrinterFilesFolder and leaves subfolders alone. The
        /// first delete that throws, for example on a locked file, stops the loop with the rest
        /// still present; the error is only logged, and the run continues.
        /// </summary>
        private static void ClearPrinterDir()
        {
            try
            {
                if (Directory.Exists(CommonParameters.Instance.PrinterFilesFolder))
                {
                    var files = Directory.GetFiles(CommonParameters.Instance.PrinterFilesFolder);
                    foreach (var f in files)
                    {
                        File.Delete(f);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Exception in ClearPrinterDir:", ex);
            }
        }

        /// <summary>
        /// Scans the children of a userSettings section for the one whose name attribute matches
        /// case-insensitively. Returns null when node is null or nothing matches. A child without a
        /// name attribute throws NullReferenceException, which UpdateUserSettings(string) catches.
        /// </summary>
        private static string GetSettingValue(string name, XmlNode node)
        {
            if (node == null)
            {
                return null;
            }

            foreach (XmlNode settingNode in node.ChildNodes)
            {
                if (settingNode.Attributes["name"].Value.ToLower() == name.ToLower())
                {
                    // Each setting holds a value element, so <setting
                    // name="FormId"><value>3</value></setting> yields "3"; settingNode.Value is
                    // null for an element.
                    return settingNode.FirstChild != null ? settingNode.FirstChild.InnerText : settingNode.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Null means the setting is missing or not an int: "85" gives 85, while "" or "high" give
        /// null, and callers then leave the current setting untouched.
        /// </summary>
        private static int? GetIntSettingValue(string name, XmlNode settings)
        {
            string val = GetSettingValue(name, settings);
            int valueInt = 0;
            if (int.TryParse(val, out valueInt))
            {
                return valueInt;
            }

            return null;
        }

        /// <summary>
        /// bool.TryParse accepts "True" or "false" in any case; anything else, including a missing
        /// setting, gives null.
        /// </summary>
        private static bool? GetBoolSettingValue(string name, XmlNode settings)
        {
            string val = GetSettingValue(name, settings);
            bool valueBool = false;
            if (bool.TryParse(val, out valueBool))
            {
                return valueBool;
            }

            return null;
        }

        /// <summary>
        /// Copies each known general setting into Settings.Default only when it is present and
        /// parses; strings apply only when non-empty, and absent values keep the new version's
        /// defaults. Enum.Parse is case-sensitive and throws on an unknown name, which skips the
        /// remaining assignments and lands in UpdateUserSettings(string)'s catch, so Save is
        /// skipped.
        /// </summary>
        private static void UpdateGeneralSettings(XmlNode settings)
        {
            int? val = GetIntSettingValue("FormIdentificationConfidence", settings);
            if (val != null)
            {
                Settings.Default.FormIdentificationConfidence = val.Value;
            }

            val = GetIntSettingValue("FieldsOcrConfidence", settings);
            if (val != null)
            {
                Settings.Default.FieldsOcrConfidence = val.Value;
            }

            bool? bVal = GetBoolSettingValue("IsStoreIfIdentificationFails", settings);
            if (bVal != null)
            {
                Settings.Default.IsStoreIfIdentificationFails = bVal.Value;
            }

            string strVal = GetSettingValue("NotIdentifiedFilesLocation", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.NotIdentifiedFilesLocation = strVal;
            }

            bVal = GetBoolSettingValue("IsPrintOnLocalPrinter", settings);
            if (bVal != null)
            {
                Settings.Default.IsPrintOnLocalPrinter = bVal.Value;
            }

            strVal = GetSettingValue("SelectedPrinter", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.SelectedPrinter = strVal;
            }

            bVal = GetBoolSettingValue("IsRemoveAfterSave", settings);
            if (bVal != null)
            {
                Settings.Default.IsRemoveAfterSave = bVal.Value;
            }

            strVal = GetSettingValue("OcrMode", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.OcrMode = (OcrMode)Enum.Parse(typeof(OcrMode), strVal);
            }

            strVal = GetSettingValue("SingleOcrMode", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.SingleOcrMode =
                    (SingleOcrMode)Enum.Parse(typeof(SingleOcrMode), strVal);
            }

            val = GetIntSettingValue("FormId", settings);
            if (val != null)
            {
                Settings.Default.FormId = val.Value;
            }

            strVal = GetSettingValue("ProcessingBehavior", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.ProcessingBehavior =
                    (ProcessingBehavior)Enum.Parse(typeof(ProcessingBehavior), strVal);
            }

            strVal = GetSettingValue("NotificationType", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.NotificationType =
                    (NotificationType)Enum.Parse(typeof(NotificationType), strVal);
            }

            bVal = GetBoolSettingValue("IsWatchedFolderChecked", settings);
            if (bVal != null)
            {
                Settings.Default.IsWatchedFolderChecked = bVal.Value;
            }

            strVal = GetSettingValue("WatchedFolderPath", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.WatchedFolderPath = strVal;
            }
        }

        /// <summary>
        /// Same pattern for AutoRunOcr and DisplayMode, with DisplayMode parsed into
        /// MainWindowMode.
        /// </summary>
        private static void UpdatePrinterSettings(XmlNode settings)
        {
            bool? bVal = GetBoolSettingValue("AutoRunOcr", settings);
            if (bVal != null)
            {
                Settings.Default.AutoRunOcr = bVal.Value;
            }

            string strVal = GetSettingValue("DisplayMode", settings);
            if (!string.IsNullOrEmpty(strVal))
            {
                Settings.Default.DisplayMode =
                    (MainWindowMode)Enum.Parse(typeof(MainWindowMode), strVal);
            }
        }

        /// <summary>
        /// Loads the previous config and applies both groups before a single Save. A missing
        /// section gives a null node, so every lookup returns null and Save runs with nothing
        /// changed. Any exception is logged at Info level and returns false.
        /// </summary>
        private static bool UpdateUserSettings(string filePath)
        {
            try
            {
                // update settings
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                // The section element is named after the settings class, as .NET writes it in a
                // user.config file.
                var settingsNode = doc.SelectSingleNode("//configuration/userSettings/ZonalOCR.Properties.Settings");

                UpdateGeneralSettings(settingsNode);
                LogHelper.Info("UpdateGeneralSettings is finished");

                UpdatePrinterSettings(settingsNode);
                LogHelper.Info("UpdatePrinterSettings is finished");
                Settings.Default.Save();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Info("UpdateUserSettings exception", ex);
                return false;
            }
        }

        /// <summary>
        /// Non-version names, and a bare "5" (Version needs at least two parts), become 0.0 and
        /// sort below any real version.
        /// </summary>
        private static Version ParseVersionName(string name)
        {
            try
            {
                return new Version(name);
            }
            catch (Exception)
            {
                return new Version(0, 0);
            }
        }

        /// <summary>
        /// Finds a config file from an earlier install. It goes two levels up from the current
        /// per-user config path, to the folder holding one subfolder per app identity, each
        /// containing one subfolder per version. Identity folders are visited most recently
        /// accessed first. In the first one that has a version subfolder whose name differs from
        /// the current one, the highest version wins, and ties fall back to descending name.
        /// </summary>
        private static FileInfo GetPreviousConfigFile()
        {
            string currentConfTempLocation = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            var fi = new FileInfo(currentConfTempLocation);
            var currentConfigVersionFolder = fi.Directory.Parent.Parent;
            DirectoryInfo prevConfFolder = null;

            // enumerate all folders
            foreach (var mainFolder in currentConfigVersionFolder.GetDirectories().OrderByDescending(item => item.LastAccessTime))
            {
                // it shouldn't be previous version because it's not accessable on update. Now we have next version.
                var prevConfigLocationMainFolder = mainFolder.GetDirectories().Where(dir => dir.Name != fi.Directory.Name)
                .OrderByDescending(dir => ParseVersionName(dir.Name)).ThenByDescending(dir => dir.Name).FirstOrDefault();

                if (prevConfigLocationMainFolder != null)
                {
                    // We found location of config on previous updates
                    prevConfFolder = prevConfigLocationMainFolder;
                    break;
                }
            }

            if (prevConfFolder == null)
            {
                // There are no any updates on this machine. We don't have to update settings.
                return null;
            }

            string version = prevConfFolder.Name;

            // If CommonDocuments holds a folder named after that version, its first listed file is
            // used; otherwise the version folder's own first file is used. An empty folder gives
            // null, which the caller treats as no previous config.
            var cfgPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), version);
            FileInfo confFile = null;
            if (Directory.Exists(cfgPath))
            {
                var dir = new DirectoryInfo(cfgPath);
                confFile = dir.GetFiles().FirstOrDefault();
            }
            else
            {
                // check programm data
                confFile = prevConfFolder.GetFiles().FirstOrDefault();
            }

            return confFile;

        }

        /// <summary>
        /// No previous config counts as success; exceptions while searching are logged and give
        /// false.
        /// </summary>
        private static bool UpdateUserSettings()
        {
            try
            {
                LogHelper.Info("UpdateUserSettings is started");

                FileInfo prevConfFile = GetPreviousConfigFile();
                if (prevConfFile == null)
                {
                    LogHelper.Info("UpdateUserSettings: no previous config");
                    return true;
                }

                return UpdateUserSettings(prevConfFile.FullName);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns NoNeedToUpdate only when the flag reads false.
        /// </summary>
        public static PostInstallResult RunPostInstallActions()
        {
            try
            {
                if (!IsNeedtoUpdate())
                {
                    return PostInstallResult.NoNeedToUpdate;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

            // Every step below runs only in an elevated process. Otherwise it launches an elevated
            // copy through the runas verb, which needs UseShellExecute true, and returns
            // RestartedAsAdmin without clearing the flag, so the new copy repeats the check. If
            // the launch throws, for example because the UAC prompt is declined, a message box is
            // shown.
            if (!IsRunAsAdministrator())
            {
                // Restart program and run as admin
                var exeName = Assembly.GetExecutingAssembly().CodeBase;

                ProcessStartInfo startInfo = new ProcessStartInfo(exeName);
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                try
                {
                    Process.Start(startInfo);
                }
                catch (Exception)
                {
                    MessageBox.Show("Sorry, this application must be run as Administrator.");
                }

                return PostInstallResult.RestartedAsAdmin;
            }

            LogHelper.Info("Start post install actions");

            if (!CopyAndUpdateDB())
            {
                LogHelper.Info("Finish post install actions ErrorUpdateDb");
                return PostInstallResult.ErrorUpdateDb;
            }

            if (!FixZonalOcrRegistryValues())
            {
                LogHelper.Info("Finish post install actions ErrorUpdateRegistry");
                return PostInstallResult.ErrorUpdateRegistry;
            }

            // Failures here are only logged and never stop the run.
            ClearPrinterDir();

            if (!ReinstallZonalOcrPrinter())
            {
                LogHelper.Info("Finish post install actions ErrorReinstallPrinter");
                return PostInstallResult.ErrorReinstallPrinter;
            }

            // The result is not checked, so a failed settings migration still lets
            // SetUpdateSuccessful run.
            UpdateUserSettings();

            // Reached only after the database, registry and printer steps succeed; from now on
            // IsNeedtoUpdate returns false.
            SetUpdateSuccessful();

            LogHelper.Info("Finish post install actions success");
            return PostInstallResult.Success;
        }
    }
}
