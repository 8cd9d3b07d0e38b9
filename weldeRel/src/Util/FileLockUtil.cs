using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace weldeRel.Util
{
    /// <summary>
    /// Finds the processes that hold a file open (Windows Restart Manager) and ends them, so an
    /// installer can replace the file.
    /// </summary>
    public static class FileLockUtil
    {
        private const int CCH_RM_SESSION_KEY = 32;
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;
        private const int ERROR_MORE_DATA = 234;

        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;
            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, StringBuilder strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
            uint nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// Ends every process (other than this one) that has the file open. Failures are logged;
        /// the caller simply retries its file operation.
        /// </summary>
        public static void CheckAndUnlockFile(string path)
        {
            try
            {
                foreach (Process process in WhoIsLocking(path))
                {
                    if (process.Id == Process.GetCurrentProcess().Id)
                    {
                        continue;
                    }
                    DebugLogger.WriteLine("FileLockUtil", String.Format("Ending {0} ({1}), which locks {2}", process.ProcessName, process.Id, path));
                    process.Kill();
                    process.WaitForExit(10000);
                }
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Unable to unlock " + path);
            }
        }

        private static List<Process> WhoIsLocking(string path)
        {
            var processes = new List<Process>();
            uint handle;
            var key = new StringBuilder(CCH_RM_SESSION_KEY + 1);
            if (RmStartSession(out handle, 0, key) != 0)
            {
                return processes;
            }
            try
            {
                if (RmRegisterResources(handle, 1, new[] { path }, 0, null, 0, null) != 0)
                {
                    return processes;
                }
                uint needed;
                uint count = 0;
                uint reasons = 0;
                int result = RmGetList(handle, out needed, ref count, null, ref reasons);
                if (result == ERROR_MORE_DATA)
                {
                    var infos = new RM_PROCESS_INFO[needed];
                    count = needed;
                    if (RmGetList(handle, out needed, ref count, infos, ref reasons) == 0)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            try
                            {
                                processes.Add(Process.GetProcessById(infos[i].Process.dwProcessId));
                            }
                            catch (ArgumentException)
                            {
                                // the process has already ended
                            }
                        }
                    }
                }
            }
            finally
            {
                RmEndSession(handle);
            }
            return processes;
        }
    }
}
