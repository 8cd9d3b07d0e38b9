using System;
using System.Diagnostics;
using weldeRel.Util;

namespace weldeRel.Ext
{
    public static class ProcessExt
    {
        /// <summary>
        /// Starts the program and waits until it exits; the caller reads ExitCode. A program that
        /// cannot be started throws.
        /// </summary>
        public static Process RunAndWaiteForExit(string fileName, string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false });
            if (process != null)
            {
                process.WaitForExit();
            }
            return process;
        }

        /// <summary>
        /// Starts the program without waiting; a failure to start is logged and gives null.
        /// </summary>
        public static Process ProtectedStartProcess(string fileName, string arguments)
        {
            try
            {
                return Process.Start(fileName, arguments);
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Unable to start " + fileName);
                return null;
            }
        }
    }
}
