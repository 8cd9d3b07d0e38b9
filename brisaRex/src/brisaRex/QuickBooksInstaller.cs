/*
 * Installs and removes the add-in as a whole. Installation runs two bundled MSI packages silently,
 * registers through RegistrationManager and records the outcome in the settings keys. Removal
 * unregisters, silently uninstalls two products by product code and deletes the settings keys.
 * Both public methods log exceptions and return false rather than throw.
 */
using System;
using System.Diagnostics;
using System.IO;
using weldeRel.Classes.Util;
using weldeRel.Install;
using weldeRel.Util;

namespace brisaRex
{
    class QuickBooksInstaller
    {
        /// <summary>
        /// An exception from Unregister or from an uninstall is logged and gives false.
        /// DeleteRegistryKeys sits after the try block, so it runs in every case.
        /// </summary>
        public static bool UninstallQuickBooksAddin()
        {
            var success = true;

            try
            {
                // Unregister QuickBooks integration (this also unregisters the COM DLL)
                success = RegistrationManager.Unregister();

                // See if we need to uninstall the microsoft runtimes
                UninstallQuickBooksSDK();
            }
            catch (Exception ex)
            {
                success = false;

                // but don't rethrow the exception so that we can also unregister any legacy add-ins
                DebugLogger.WriteException(ex);

            }

            QuickBooksSettings.DeleteRegistryKeys();

            return success;
        }

        /// <summary>
        /// The packages are installed before Register, which creates COM objects through Activator.
        /// If an installer throws, registration and the settings writes are skipped.
        /// SetAddinRegistered receives Register's own result, so a failed registration is recorded
        /// too.
        /// </summary>
        public static bool InstallQuickBooksAddin()
        {
            bool success = true;
            
            try
            {
                // Install Microsoft runtimes
                InstallQuickBooksSDK();

                // Register QuickBooks integration
                success = RegistrationManager.Register();

                QuickBooksSettings.CreateRegistryKeys();
                QuickBooksSettings.SetAddinRegistered(success);
            }
            catch (Exception ex)
            {
                success = false;
                DebugLogger.WriteException(ex);

            }

            return success;
        }

        static void UninstallQuickBooksSDK()
        {
            // msiexec /x removes the product with that product code and /q hides the UI.
            // RunProcess waits for each to exit before the next starts.
            RunProcess("msiexec.exe", "/q/x{09AF337E-1627-4988-80D1-38F709E61231}");
            RunProcess("msiexec.exe", "/q/x{F42646EA-9B88-45D3-8426-21029D751562}");
        }

        static void InstallQuickBooksSDK()
        {
            AldenoInstalls.Instance.Client.DetectInstall();
            var installDir = AldenoInstalls.Instance.Client.InstallDir;

            // Both paths are relative to the client install directory, e.g.
            // <InstallDir>\exe\QBXMLRP2.msi, and are run with -qn for a silent install.
            const string QB_FC_MSI = @"exe\QBFC 10.0.msi";
            const string QB_XMLRP_MSI = @"exe\QBXMLRP2.msi";

            string qbfc10InstallerPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, QB_FC_MSI);
            string qbxmlrpInstallerPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, QB_XMLRP_MSI);

            RunProcess(qbfc10InstallerPath, "-qn");
            RunProcess(qbxmlrpInstallerPath, "-qn");
        }

        /// <summary>
        /// Blocks the calling thread until the started process exits; the exit code is not read, so
        /// only exceptions signal a problem.
        /// </summary>
        static void RunProcess(string path, string parameters)
        {
            using (var process = Process.Start(path, parameters))
            {
                // Wait here until the spawned process completes
                process.WaitForExit();
            }
        }
    }
}
