/*
 * Reports whether the external processing executable is present. It refreshes install detection,
 * then requires a known install directory that contains that executable.
 */
using System.IO;
using weldeRel.Install;

namespace ZonalOCR.Helpers
{
    public class SelnoToHelper
    {
        private const string selnoToProcessName = "selnoTo.exe";
        public static bool IsSelnoToInstalled()
        {
            // Detection runs before InstallDir is read, so the check sees the current install
            // state.
            AldenoInstalls.Instance.Client.DetectInstall();

            if (string.IsNullOrEmpty(AldenoInstalls.Instance.Client.InstallDir))
            {
                return false;
            }
            string processingExePath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, selnoToProcessName);

            if (!File.Exists(processingExePath))
            {
                return false;
            }

            return true;
        }
    }
}
