/*
 * Detects, installs and uninstalls Windows Installer software identified by an upgrade code rather
 * than a product code. Detection takes the first product related to that upgrade code and reads
 * its state, location and version. A data path and ManualInstallDir can also mark data or the
 * product as present. Install and Uninstall re-run detection first, and DetectInstall repeats the
 * constructor's initialisation with the stored arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Install
{
    /// <summary>
    /// Tests for installation of software installed by Windows Installer packages.
    /// </summary>
    public class WindowsInstallation : Installation
    {
        static string INSTALLERDIR = "[INSTALLERDIR]";
        static string CLIENTINSTALLDIR = "[CLIENTINSTALLDIR]";
        static string SERVERINSTALLDIR = "[SERVERINSTALLDIR]";

        [DllImport("msi.dll")]
        static extern uint MsiEnumRelatedProducts(string upgradeCode,
            uint reserved,
            uint productIndex,
            StringBuilder buffer);

        [DllImport("msi.dll")]
        static extern MsiInstallState MsiQueryProductState(string productGuid);

        [DllImport("msi.dll")]
        static extern uint MsiGetProductInfo(string productGuid, string propertyName, StringBuilder valueBuffer, ref int bufferSize);

        /// <summary>
        /// Collects every product code registered under the upgrade code by asking for index 0, 1,
        /// 2 and so on until the call returns non-zero, which happens when no products remain or on
        /// error. Each buffer holds 39 characters, room for a braced product code plus its
        /// terminator.
        /// </summary>
        protected static void AppendRelatedGuids(string guid, IList<StringBuilder> listToAppend)
        {
            uint productIndex = 0;
            while (true)
            {
                StringBuilder guidBuffer = new StringBuilder(39);
                uint retVal =
                    MsiEnumRelatedProducts(guid, 0, productIndex, guidBuffer);
                if (retVal != 0)
                {
                    break;
                }
                else
                {
                    listToAppend.Add(guidBuffer);
                    productIndex++;
                }
            }
        }

        Guid UpgradeCode;
        string DataPath;
        System.Diagnostics.ProcessStartInfo InstallInfo;

        public WindowsInstallation(Guid upgradeCode, string dataPath, ProcessStartInfo installInfo)
        {
            Init(upgradeCode, dataPath, installInfo);
        }

        public WindowsInstallation(Guid upgradeCode, ProcessStartInfo installInfo)
        {
            Init(upgradeCode, null, installInfo);
        }

        private void Init(Guid upgradeCode, string dataPath, ProcessStartInfo installInfo)
        {
            UpgradeCode = upgradeCode;
            DataPath = dataPath;
            InstallInfo = installInfo;

            Installed = false;
            DataInstalled = false;
            InstallDir = null;
            InstallGuid = null;
            InstallVersion = null;

            List<StringBuilder> guids = new List<StringBuilder>();

            AppendRelatedGuids("{" + upgradeCode.ToString() + "}", guids);

            if (guids.Count > 0)
            {
                // Only the first related product is used when several share the upgrade code.
                string guid = guids[0].ToString();

                // InstallGuid is set whenever a related product is found, even if its state is not
                // the default installed state, so Uninstall can still target it.
                InstallGuid = new Guid(guid);
                // Installed is true only for the default installed state; other states leave
                // InstallDir and InstallVersion null.
                Installed = (MsiQueryProductState(guid) == MsiInstallState.msiInstallStateDefault);

                if (Installed)
                {
                    InstallDir = GetInstallProperty(guid, "InstallLocation");
                    InstallVersion = new Version(GetInstallProperty(guid, "VersionString"));
                }
            }
            // DataInstalled becomes true if the path names an existing directory or file; a null
            // or empty path leaves it false.
            if (!String.IsNullOrEmpty(dataPath))
            {
                if (Directory.Exists(dataPath))
                {
                    DataInstalled = true;
                }
                else if (File.Exists(dataPath))
                {
                    DataInstalled = true;
                }
            }

            // A non-empty ManualInstallDir overrides detection and marks the product installed at
            // that directory, even when no related product exists.
            if (!String.IsNullOrEmpty(ManualInstallDir))
            {
                Installed = true;
                InstallDir = ManualInstallDir;
            }
        }

        private String GetInstallProperty(String guid, string p)
        {
            int len = 255;
            StringBuilder propreturn = new StringBuilder(len);
            uint res = MsiGetProductInfo(guid, p, propreturn, ref len);
            return propreturn.ToString();
        }

        /// <summary>
        /// Starts an installer using the installation information supplied when
        /// this object was created. If there is no installation information this 
        /// method will return false.
        /// </summary>
        public override bool Install()
        {
            DetectInstall();

            if (InstallInfo != null && !Installed)
            {
                string fileName = InstallInfo.FileName;
                // Get appropriate dirs
                string arguments = InstallInfo.Arguments;

                // Placeholders are plain text replacements: "[INSTALLERDIR]\setup.exe" with a
                // working directory of C:\Inst becomes "C:\Inst\setup.exe", so templates must
                // supply their own separators.
                fileName = fileName.Replace(INSTALLERDIR, Directory.GetCurrentDirectory());

                arguments = arguments.Replace(INSTALLERDIR, Directory.GetCurrentDirectory());

                AldenoInstalls.Instance.Client.DetectInstall();

                // The client and server placeholders are replaced only if those installations are
                // detected; an unreplaced placeholder left in the file name makes the File.Exists
                // check fail and Install return false.
                if (AldenoInstalls.Instance.Client.Installed)
                {
                    fileName = fileName.Replace(CLIENTINSTALLDIR, AldenoInstalls.Instance.Client.InstallDir);

                    arguments = arguments.Replace(CLIENTINSTALLDIR, AldenoInstalls.Instance.Client.InstallDir);
                }

                AldenoInstalls.Instance.Server.DetectInstall();

                if (AldenoInstalls.Instance.Server.Installed)
                {
                    fileName = fileName.Replace(SERVERINSTALLDIR, AldenoInstalls.Instance.Server.InstallDir);
                    arguments = arguments.Replace(SERVERINSTALLDIR, AldenoInstalls.Instance.Server.InstallDir);
                }


                if (File.Exists(fileName))
                {
                    try
                    {
                        // Success means the installer exited with code 0; any exception while
                        // running it is swallowed and yields false.
                        return Ext.ProcessExt.RunAndWaiteForExit(fileName, arguments).ExitCode == 0;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Uninstalls the product if a valid installation GUID is known.
        /// </summary>
        public override bool Uninstall()
        {
            return Uninstall(true);
        }

        /// <summary>
        /// With waitForProcess true, msiexec runs to completion, detection is repeated, and the
        /// result says whether the product is gone. When it is false, msiexec starts in the
        /// background and the method returns false at once. No known product code also gives false.
        /// </summary>
        public bool Uninstall(bool waitForProcess)
        {
            DetectInstall();
            if (InstallGuid.HasValue)
            {
                /// Uninstall from Controls and Features for both 32 and 64 bit OSs.
                string fn = "Msiexec.exe";
                // /passive shows progress without prompts and /norestart suppresses a reboot;
                // braces are added because the Guid's default text has none.
                string args = "/uninstall {" + InstallGuid.ToString() + "} /passive /norestart";
                if (waitForProcess)
                {
                    ProcessExt.RunAndWaiteForExit(fn, args);
                    DetectInstall();
                    return !Installed;
                }
                else
                {
                    Process.Start(fn, args);
                }

            }
            return false;
        }

        /// <summary>
        /// Detects an existing installation.
        /// </summary>
        public override void DetectInstall()
        {
            Init(UpgradeCode, DataPath, InstallInfo);
        }
    }
}
