/*
 * Wraps several installable components behind the Installation contract: DetectInstall refreshes
 * the Installed state, and Install and Uninstall report success as a bool. One class runs an
 * external setup program chosen by placeholders. One is an inert placeholder. One coordinates a
 * whole set of Office add-ins and their runtimes. One removes shortcuts and then runs msiexec. The
 * components share state through the AldenoInstalls.Instance singleton, so calling DetectInstall
 * or Install on one component changes what the others report afterwards.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using weldeRel.Ext;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace weldeRel.Install
{
    /// <summary>
    /// Treats a component as installed exactly when its target directory exists on disk. It
    /// installs by starting a configured program and cannot uninstall.
    /// </summary>
    public class DotNetInstallation : Installation
    {
        /// <summary>
        /// Holds the program path and argument template, which may contain the placeholder tokens
        /// below. When it is null, Install never starts anything and returns false.
        /// </summary>
        private ProcessStartInfo InstallInfo;
        private String installedLocation;
        /// <summary>
        /// Literal tokens that Install swaps for real directories. For example, with current
        /// directory C:\Media, the value "[INSTALLERDIR]\setup.exe" becomes C:\Media\setup.exe.
        /// </summary>
        private static String INSTALLERDIR = "[INSTALLERDIR]";
        private static String CLIENTINSTALLDIR = "[CLIENTINSTALLDIR]";
        private static String SERVERINSTALLDIR = "[SERVERINSTALLDIR]";

        public DotNetInstallation(String installedDir, ProcessStartInfo installInfo)
        {
            installedLocation = installedDir;
            InstallInfo = installInfo;
            this.Init();
        }
        /// <summary>
        /// Runs from both the constructor and DetectInstall, so detection is only a fresh
        /// Directory.Exists check. InstallDir is set to the configured path whether or not it
        /// exists, and DataInstalled is always reset to false.
        /// </summary>
        protected void Init()
        {
            this.Installed = Directory.Exists(installedLocation);
            this.InstallDir = installedLocation;
            this.DataInstalled = false; 
        }

        /// <summary>
        /// Detects again before acting. A directory that already exists makes this return false
        /// without running anything, so false means either "already present" or "setup did not
        /// succeed".
        /// </summary>
        public override bool Install()
        {
            DetectInstall();
            if (InstallInfo != null && !Installed)
            {
                String executable = InstallInfo.FileName;
                String arguments = InstallInfo.Arguments;
                // Uses the process working directory, not the location of the running assembly, so
                // the result depends on where the process was started from.
                executable = executable.Replace(INSTALLERDIR, Directory.GetCurrentDirectory());
                arguments = arguments.Replace(INSTALLERDIR, Directory.GetCurrentDirectory());
                // Refreshes the client's detection first so that its InstallDir is current. If the
                // client is not installed, the [CLIENTINSTALLDIR] token stays in the text
                // unchanged.
                AldenoInstalls.Instance.Client.DetectInstall();
                if (AldenoInstalls.Instance.Client.Installed)
                {
                    executable = executable.Replace(CLIENTINSTALLDIR, AldenoInstalls.Instance.Client.InstallDir);
                    arguments = arguments.Replace(CLIENTINSTALLDIR, AldenoInstalls.Instance.Client.InstallDir);
                }
                // The server token follows the same rule, using the component exposed as Server5.
                AldenoInstalls.Instance.Server5.DetectInstall();
                if (AldenoInstalls.Instance.Server5.Installed)
                {
                    executable = executable.Replace(SERVERINSTALLDIR, AldenoInstalls.Instance.Server5.InstallDir);
                    arguments = arguments.Replace(SERVERINSTALLDIR, AldenoInstalls.Instance.Server5.InstallDir);
                }
                // A missing executable, which includes a path that still has an unreplaced token,
                // makes the method fall through to false without raising an error.
                if (File.Exists(executable))
                {
                    // Blocks until the child process exits. Only a non-null process with exit code
                    // 0 counts as success.
                    var p = ProcessExt.RunAndWaiteForExit(executable, arguments);
                    if (p != null && p.ExitCode == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Removal is not supported for this kind of component, so the call always reports failure.
        /// </summary>
        public override bool Uninstall()
        {
            return false;
        }
        public override void DetectInstall()
        {
            this.Init();
        }
    }
    /// <summary>
    /// Stands in where a real component is not used. Every field is cleared, Install and Uninstall
    /// always return false, and DetectInstall leaves the cleared state as it is.
    /// </summary>
    internal class DudInstallation : Installation
    {
        public DudInstallation()
        {
            this.Installed = false;
            this.DataInstalled = false;
            this.InstallDir = null;
            this.InstallGuid = null;
            this.InstallVersion = null;
        }

        public override bool Install()
        {
            return false;
        }
        public override bool Uninstall()
        {
            return false;
        }
        public override void DetectInstall()
        {
        }
    }

    /// <summary>
    /// Represents the Office integration as a whole. It has no install state of its own and derives
    /// Installed from the add-in and runtime components held in AldenoInstalls.Instance.
    /// </summary>
    public class e4OfficeInstallation : Installation
    {
        public e4OfficeInstallation() : base()
        {
            this.Init();
        }

        /// <summary>
        /// Refreshes detection on every add-in, runtime, interop and .NET component, then computes
        /// Installed tier by tier. The PIA, VSTO4 and DotNet35 results are refreshed here but do
        /// not enter the Installed expression.
        /// </summary>
        private void Init()
        {
            this.DataInstalled = false;
            this.InstallGuid = null;

            AldenoInstalls.Instance.OutlookAddin.DetectInstall();
            AldenoInstalls.Instance.ExcelAddin.DetectInstall();
            AldenoInstalls.Instance.WordAddin.DetectInstall();
            AldenoInstalls.Instance.PowerPointAddin.DetectInstall();

            AldenoInstalls.Instance.Outlook2007Addin.DetectInstall();
            AldenoInstalls.Instance.Excel2007Addin.DetectInstall();
            AldenoInstalls.Instance.Word2007Addin.DetectInstall();
            AldenoInstalls.Instance.PowerPoint2007Addin.DetectInstall();

            AldenoInstalls.Instance.Outlook2010Addin.DetectInstall();
            AldenoInstalls.Instance.Excel2010Addin.DetectInstall();
            AldenoInstalls.Instance.Word2010Addin.DetectInstall();
            AldenoInstalls.Instance.PowerPoint2010Addin.DetectInstall();

            AldenoInstalls.Instance.VSTO3.DetectInstall();
            AldenoInstalls.Instance.VSTO4x64.DetectInstall();
            AldenoInstalls.Instance.VSTO4x86.DetectInstall();

            AldenoInstalls.Instance.PIA2007.DetectInstall();
            AldenoInstalls.Instance.VSTO2.DetectInstall();
            AldenoInstalls.Instance.PIA2003.DetectInstall();

            AldenoInstalls.Instance.DotNet35.DetectInstall();

            // The unversioned add-in tier counts only if VSTO3 or VSTO2 is also detected. For
            // example, an Excel add-in present with neither runtime leaves Installed false at this
            // step.
            this.Installed = (AldenoInstalls.Instance.OutlookAddin.Installed || AldenoInstalls.Instance.ExcelAddin.Installed || AldenoInstalls.Instance.WordAddin.Installed || AldenoInstalls.Instance.PowerPointAddin.Installed) && (AldenoInstalls.Instance.VSTO3.Installed || AldenoInstalls.Instance.VSTO2.Installed);
            if (!Installed)
            {
                // The 2007 tier uses the same runtime condition. So a Word 2007 add-in together
                // with VSTO3 gives true.
                this.Installed = (AldenoInstalls.Instance.Outlook2007Addin.Installed || AldenoInstalls.Instance.Excel2007Addin.Installed || AldenoInstalls.Instance.Word2007Addin.Installed || AldenoInstalls.Instance.PowerPoint2007Addin.Installed) && (AldenoInstalls.Instance.VSTO3.Installed || AldenoInstalls.Instance.VSTO2.Installed);
                if (!Installed)
                {
                    // The 2010 tier has no runtime condition, so any one of these add-ins on its
                    // own is enough.
                    this.Installed = AldenoInstalls.Instance.Outlook2010Addin.Installed || AldenoInstalls.Instance.PowerPoint2010Addin.Installed || AldenoInstalls.Instance.Word2010Addin.Installed || AldenoInstalls.Instance.Excel2010Addin.Installed;
                }
            }
        }

        /// <summary>
        /// Calls ReInit first so that the later Installed checks on the runtimes see the current
        /// machine state. It then records which Office versions have at least one of Excel,
        /// Outlook, Word or PowerPoint.
        /// </summary>
        public override bool Install()
        {
            AldenoInstalls.Instance.ReInit();
            // Going by the OfficeVersion arguments, the numbered flags map as follows: 11 is 2003,
            // 12 is 2007, 14 is 2010, 15 is 2013 and 16 is 2016.
            Boolean office12Installed = AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.PowerPoint);
            Boolean office11Installed = AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.PowerPoint);
            Boolean office14Installed = AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.PowerPoint);
            Boolean office15Installed = AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.PowerPoint);
            Boolean office16Installed = AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.PowerPoint);

            // Runtimes are installed before any add-in that depends on them. Each runtime is
            // installed only when its matching Office version is present and the runtime is not
            // already detected.
            if (!AldenoInstalls.Instance.VSTO3.Installed)
            {
                if (office12Installed)
                {
                    AldenoInstalls.Instance.VSTO3.Install();
                }
            }
            if (!AldenoInstalls.Instance.VSTO2.Installed)
            {
                if (office11Installed)
                {
                    AldenoInstalls.Instance.VSTO2.Install();
                }
            }

            // Uses non-short-circuit OR, which evaluates all three flags but gives the same
            // result. VSTO4 is installed without checking whether it is already present, and the
            // build is chosen by operating-system bitness, not Office bitness.
            if (office14Installed | office15Installed | office16Installed )
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    AldenoInstalls.Instance.VSTO4x64.Install();
                }
                else
                {
                    AldenoInstalls.Instance.VSTO4x86.Install();
                }
            }

            // Each 2003-era add-in is installed only for an application actually found. Add-ins
            // for absent applications are left as they are, not removed.
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.Excel))
            {
                AldenoInstalls.Instance.ExcelAddin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.Outlook))
            {
                AldenoInstalls.Instance.OutlookAddin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.Word))
            {
                AldenoInstalls.Instance.WordAddin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2003, OfficeApplication.PowerPoint))
            {
                AldenoInstalls.Instance.PowerPointAddin.Install();
            }

            // The interop assemblies follow the same rule as the runtimes: installed only if the
            // matching Office version exists and they are not already detected.
            if (!AldenoInstalls.Instance.PIA2007.Installed)
            {
                if (office12Installed)
                {
                    AldenoInstalls.Instance.PIA2007.Install();
                }
            }
            if (!AldenoInstalls.Instance.PIA2003.Installed)
            {
                if (office11Installed)
                {
                    AldenoInstalls.Instance.PIA2003.Install();
                }
            }

            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.Excel))
            {
                AldenoInstalls.Instance.Excel2007Addin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.Outlook))
            {
                AldenoInstalls.Instance.Outlook2007Addin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.Word))
            {
                AldenoInstalls.Instance.Word2007Addin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2007, OfficeApplication.PowerPoint))
            {
                AldenoInstalls.Instance.PowerPoint2007Addin.Install();
            }

            // A single "2010" add-in serves Office 2010, 2013 and 2016. Any one of those versions
            // of the application triggers its install.
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.Excel) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.Excel))
            {
                AldenoInstalls.Instance.Excel2010Addin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.Outlook) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.Outlook))
            {
                AldenoInstalls.Instance.Outlook2010Addin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.Word))
            {
                AldenoInstalls.Instance.Word2010Addin.Install();
            }
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2010, OfficeApplication.PowerPoint) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2013, OfficeApplication.PowerPoint) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2016, OfficeApplication.PowerPoint))
            {
                AldenoInstalls.Instance.PowerPoint2010Addin.Install();
            }

            // The legacy add-in is actively kept in line with the machine. It is installed when
            // Word 2000 or 2002 is found and uninstalled otherwise, so running Install can remove
            // it.
            if (AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2000, OfficeApplication.Word) || AldenoInstalls.IsOfficeAppInstalled(OfficeVersion.Office2002, OfficeApplication.Word))
            {
                AldenoInstalls.Instance.OfficeAddinLegacy.Install();
            }
            else
            {
                AldenoInstalls.Instance.OfficeAddinLegacy.Uninstall();
            }


            // The return values of the individual Install calls are ignored. Success is judged
            // only by the tiered detection in Init after everything has run.
            DetectInstall();
            return this.Installed;
        }

        /// <summary>
        /// Removes every add-in tier and the legacy add-in, but leaves the VSTO runtimes and
        /// interop assemblies in place. Success means the tiered detection no longer finds any
        /// add-in tier.
        /// </summary>
        public override bool Uninstall()
        {
            // Refreshes the detection of every component before the Uninstall calls, in the same
            // way Init does.
            DetectInstall();
            AldenoInstalls.Instance.ExcelAddin.Uninstall();
            AldenoInstalls.Instance.OutlookAddin.Uninstall();
            AldenoInstalls.Instance.WordAddin.Uninstall();
            AldenoInstalls.Instance.PowerPointAddin.Uninstall();

            AldenoInstalls.Instance.Excel2007Addin.Uninstall();
            AldenoInstalls.Instance.Outlook2007Addin.Uninstall();
            AldenoInstalls.Instance.Word2007Addin.Uninstall();
            AldenoInstalls.Instance.PowerPoint2007Addin.Uninstall();

            AldenoInstalls.Instance.Excel2010Addin.Uninstall();
            AldenoInstalls.Instance.Outlook2010Addin.Uninstall();
            AldenoInstalls.Instance.Word2010Addin.Uninstall();
            AldenoInstalls.Instance.PowerPoint2010Addin.Uninstall();

            AldenoInstalls.Instance.OfficeAddinLegacy.Uninstall();

            DetectInstall();
            return !this.Installed;
        }
        public override void DetectInstall()
        {
            this.Init();
        }

    }
    /// <summary>
    /// An MSI-based product whose uninstall first clears desktop, Send To and Start Menu entries
    /// and then runs msiexec on the stored product GUID.
    /// </summary>
    internal class Aldeno3Installation : WindowsInstallation
    {
        /// <summary>
        /// Size of the buffer that SHGetFolderPath writes the folder path into.
        /// </summary>
        private const Int32 MAX_PATH = 260;
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);
        /// <summary>
        /// CSIDL value for the all-users desktop, passed to SHGetFolderPath.
        /// </summary>
        private static Int32 CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;

        public Aldeno3Installation(Guid upgradeCode)
            : base(upgradeCode, null)
        {
        }
        public override bool Uninstall()
        {
            // Ends every running process with this name before its shortcuts and product are
            // removed. Kill throws if a process cannot be ended, which aborts the whole uninstall.
            foreach (Process p in Process.GetProcessesByName("sybelix"))
            { p.Kill(); }
            StringBuilder path = new StringBuilder(MAX_PATH);
            // The shared desktop path is written into the builder. The int result of the call is
            // not checked.
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, path);

            // File.Delete does not throw when the file is absent, so these shortcuts need no
            // existence check.
            File.Delete(path?.ToString() + "\\sybeLix Search.lnk");
            File.Delete(path?.ToString() + "\\eFileStore.lnk");

            // The Send To and Start Menu locations belong to the current user. The Start Menu
            // folder is deleted recursively, including everything inside it.
            if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + "\\sybelix.lnk"))
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + "\\sybelix.lnk");
            }
            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\sybeLix"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\sybeLix", true);
            }
            // Uninstalls by product code with the GUID wrapped in braces. /passive shows progress
            // without prompts, and /norestart suppresses any reboot. RunAndWaiteForExit blocks
            // until msiexec exits.
            Process p2 = ProcessExt.RunAndWaiteForExit("Msiexec.exe", "/uninstall {" + this.InstallGuid.ToString() + "} /passive /norestart");
            try
            {
                // Any exception while reading the exit code, including a null process, is reported
                // as failure rather than thrown to the caller.
                return p2.ExitCode == 0;
            }
            catch (Exception) { return false; }
        }
    }
}
