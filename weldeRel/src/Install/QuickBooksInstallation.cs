/*
 * Registers, updates and removes an add-in by running a registration executable found in the
 * client installation directory. Install and Uninstall each refresh the client installation first
 * to learn that directory. DetectInstall reports only whether the add-in is registered and clears
 * the other installation fields.
 */
using System.Diagnostics;
using System.IO;
using weldeRel.Classes.Util;

namespace weldeRel.Install 
{
    /// <summary>
    /// Installation defaults for the QuickBooks addon
    /// </summary>
    public class QuickBooksInstallation : Installation 
    {
        public static string QuickBooksRegistrationExe = "brisaRex.exe";

        public override bool Install() 
        {
            try 
            {
                AldenoInstalls.Instance.Client.DetectInstall();
                string autorunPath = AldenoInstalls.Instance.Client.InstallDir;
                var processPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, QuickBooksRegistrationExe);
                var cmd = "-i";
                // Passes "-update" instead of "-i" when the settings report the add-in as
                // outdated.
                if (QuickBooksSettings.IsAddinOutdated()) 
                {
                    cmd = "-update";
                }
                // now call brisaRex.exe -i (or -update)
                using (var proc = System.Diagnostics.Process.Start(processPath, cmd)) 
                {
                    // Waits without a time limit; success is then judged by querying the
                    // registration, not by the exit code.
                    proc.WaitForExit();
                }
                Installed = QuickBooksSettings.IsAddinInstalled();
                return Installed;
            } 
            catch 
            {
                // Any failure, such as a missing executable or a null client directory reaching
                // Path.Combine, ends as false.
                return false;
            }
        }

        public override bool Uninstall() 
        {
            try 
            {
                AldenoInstalls.Instance.Client.DetectInstall();
                var autorunPath = AldenoInstalls.Instance.Client.InstallDir;
                var processPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, QuickBooksRegistrationExe);

                // now call brisaRex.exe -u
                var proc = System.Diagnostics.Process.Start(processPath, "-u");
                // The uninstaller gets two minutes (120000 ms); a timeout or a non-zero exit code
                // gives false, and Installed is not refreshed here.
                if (!proc.WaitForExit(120000))
                {
                    return false;
                }

                if (proc.ExitCode != 0) 
                {
                    return false;
                }

                return true;
            } 
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Detects an existing installation.
        /// </summary>
        public override void DetectInstall() 
        {
            Installed = QuickBooksSettings.IsAddinInstalled();
            DataInstalled = false;
            InstallDir = null;
            InstallGuid = null;
            InstallVersion = null;
        }
    }
}
