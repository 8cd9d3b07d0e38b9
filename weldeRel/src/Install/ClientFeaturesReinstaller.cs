/*
 * Reinstalls the printer, scanner and Office add-in features in that order. Each feature is
 * reinstalled by uninstalling and then installing it, and only when detection finds it installed.
 * Features that are not present are left untouched.
 */
using weldeRel.Install;

namespace weldeRel.Install
{
    public class ClientFeaturesReinstaller
    {
        public static void ReinstallFeatures()
        {
            ReinstallPrinter();
            ReinstallScanner();
            ReinstallOfficeAddin();
        }

        private static void ReinstallPrinter()
        {
            var printer = AldenoInstalls.Instance.Printer;
            // Detection runs first so that Installed is read after a fresh check.
            printer.DetectInstall();

            if (!printer.Installed)
                return;

            printer.Uninstall();
            printer.Install();
        }

        private static void ReinstallScanner()
        {
            var scanner = AldenoInstalls.Instance.Scanner;
            scanner.DetectInstall();

            if (!scanner.Installed)
                return;

            scanner.Uninstall();
            scanner.Install();
        }

        private static void ReinstallOfficeAddin()
        {
            var officeAddin = AldenoInstalls.Instance.OfficeAddin;
            officeAddin.DetectInstall();

            if (!officeAddin.Installed)
                return;

            officeAddin.Uninstall();
            officeAddin.Install();
        }
    }
}
