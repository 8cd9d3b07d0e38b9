using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Install
{
    /// <summary>
    /// Tests for installations of complete product packages or parts of product packages
    /// which are not themselves complete software products.
    /// 
    /// You should havea separate ProductInstallation object for each product and part of an
    /// install that you want to test for.
    /// </summary>
    public class ProductInstallation : Installation
    {
        /// <summary>
        /// Placeholder tokens that Install replaces in the installer file name and arguments.
        /// INSTALLERDIR becomes the current working directory, and the other two become the client
        /// and server install directories when those products are detected.
        /// </summary>
        static string INSTALLERDIR = "[INSTALLERDIR]";
        static string CLIENTINSTALLDIR = "[CLIENTINSTALLDIR]";
        static string SERVERINSTALLDIR = "[SERVERINSTALLDIR]";

        string DataPath;
        System.Diagnostics.ProcessStartInfo InstallInfo;
        private Guid ProductID;

        [DllImport("msi.dll")]
        private static extern MsiInstallState MsiQueryProductState(string productGuid);

        [DllImport("msi.dll")]
        private static extern uint MsiGetProductInfo(string productGuid, string propertyName, StringBuilder valueBuffer, ref Int32 bufferSize);

        /// <summary>
        /// Initializes the installation test. The data path and installation information
        /// parameters may be null.
        /// 
        /// The data path is a file or directory path which points to a path associated with
        /// the installed product within the installers data directory (ie: the data directory of all installed
        /// software products for the user).
        /// 
        /// The installation information object is a ProcessStartInfo object which can be used
        /// to create a new ProcessStart instance to start the installation process.
        /// </summary>
        public ProductInstallation(Guid ProductID, ProcessStartInfo installInfo) :
            this(ProductID, null, installInfo)
        {
        }

        public ProductInstallation(Guid ProductID, string dataPath, ProcessStartInfo installInfo)
        {
            Init(ProductID, dataPath, installInfo);
        }

        /// <summary>
        /// DetectInstall calls this again each time, so all detected state is reset first and then
        /// rebuilt from Windows Installer and the file system. A product that is not installed
        /// keeps a null InstallDir and InstallVersion.
        /// </summary>
        private void Init(Guid guid, string dataPath, ProcessStartInfo installInfo)
        {
            // for MsiQueryProductState it is "{" + uid.ToString() + "}"

            ProductID = guid;
            DataPath = dataPath;
            InstallInfo = installInfo;

            Installed = false;
            DataInstalled = false;
            InstallDir = null;
            InstallVersion = null;
            InstallGuid = guid;

            // The msi calls take the product code in braces, and Guid.ToString() gives none, so
            // they are added here.
            string id = "{" + guid.ToString() + "}";

            MsiInstallState res = MsiQueryProductState(id);

            // Only the default state counts as installed, so advertised, absent or unknown states
            // leave Installed false.
            Installed = (res == MsiInstallState.msiInstallStateDefault);

            if (Installed)
            {
                InstallDir = GetInstallProperty(id, "InstallLocation");
                InstallVersion = new Version(GetInstallProperty(id, "VersionString"));
            }

            if (!String.IsNullOrEmpty(dataPath))
            {
                // DataPath may name either a file or a directory, so both are checked.
                DataInstalled = Directory.Exists(dataPath) || File.Exists(dataPath);
            }
        }

        private String GetInstallProperty(String guid, string p)
        {
            // The buffer holds 255 characters, and len is passed by reference so the call can
            // report the value's length.
            int len = 255;
            StringBuilder propreturn = new StringBuilder(len);
            uint res= MsiGetProductInfo(guid, p, propreturn, ref len);
            return propreturn.ToString();
        }

        /// <summary>
        /// Starts an installer using the installation information supplied when
        /// this object was created. If there is no installation information this 
        /// method will return false.
        /// </summary>
        public override bool Install()
        {
            // Detection runs first so a product that is already present is not installed again.
            DetectInstall();

            if (InstallInfo != null && !Installed)
            {
                string fileName = InstallInfo.FileName;
                string arguments = InstallInfo.Arguments;

                fileName = fileName.Replace(INSTALLERDIR, Directory.GetCurrentDirectory());
                arguments = arguments.Replace(INSTALLERDIR, Directory.GetCurrentDirectory());

                // Client and server tokens are replaced only when that product is detected;
                // otherwise the token stays in the string as it is.
                AldenoInstalls.Instance.Client.DetectInstall();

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
                    // Success needs both a started process and exit code 0. A file that does not
                    // exist gives false without running anything.
                    Process p = Ext.ProcessExt.RunAndWaiteForExit(fileName, arguments);

                    if (p != null && p.ExitCode == 0)
                    {
                        return true;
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
            DetectInstall();

            // Init always sets InstallGuid from the product ID, so this branch always runs.
            if (InstallGuid.HasValue)
            {
                /// Uninstall from Controls and Features for both 32 and 64 bit OSs.
                ProcessExt.RunAndWaiteForExit("Msiexec.exe", "/uninstall {" + InstallGuid.ToString() + "} /passive /norestart");
                // The result comes from detecting again, not from the msiexec exit code.
                DetectInstall();
                return !Installed;
            }
            return false;
        }

        /// <summary>
        /// Detects an existing installation.
        /// </summary>
        public override void DetectInstall()
        {
            Init(ProductID, DataPath, InstallInfo);
        }
          
    }
}
