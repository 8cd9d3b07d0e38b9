/*
 * Finds, starts and stops the QuickBooks desktop process qbw32. The executable path comes from
 * HKLM\Software\Intuit\QuickBooks: the first subkey whose name parses as a number is taken as the
 * version key, and its subkeys are searched for a Path value containing qbw32.exe. The checks
 * swallow or log their exceptions and report false instead.
 */
using System;
using System.Diagnostics;
using System.Threading;
using weldeRel.Util;
using Microsoft.Win32;

namespace brisaRex
{
    class QuickBooksProcessManager
    {
        public const string quickBooksProcessName = "qbw32";
        public const string quickBooksExeName = "qbw32.exe";

        /// <summary>
        /// Only the first process with the matching name is examined. It counts as visible when its
        /// main window title is non-empty, so a process without a main window gives false. Any
        /// exception also gives false.
        /// </summary>
        public static bool IsQuickBooksVisible()
        {
            try
            {
                var processes = Process.GetProcessesByName(quickBooksProcessName);
                foreach (var process in processes)
                {
                    if (String.Equals(process.ProcessName, quickBooksProcessName, StringComparison.OrdinalIgnoreCase))
                    {
                        return (process.MainWindowTitle != "");
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Kill only starts termination, so after killing every qbw32 process the method polls
        /// every 100 ms. After 20 polls (about 2 seconds) with a process still present it gives up
        /// and returns false. With no QuickBooks running, the loop never runs and the result is
        /// true. Exceptions from enumeration or Kill are logged and give false.
        /// </summary>
        public static bool TerminateQuickBooks()
        {
            var success = true;

            try
            {
                var processes = Process.GetProcessesByName(quickBooksProcessName);
                foreach (var process in processes)
                {
                    if (String.Equals(process.ProcessName, quickBooksProcessName, StringComparison.OrdinalIgnoreCase))
                    {
                        process.Kill();
                    }
                }

                // Wait for up to 2 seconds for the process to stop
                int count = 0;
                while (IsProcessRunning(quickBooksProcessName))
                {
                    Thread.Sleep(100);
                    count++;
                    if (count >= 20)
                    {
                        success = false;
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                DebugLogger.WriteException(exception);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// True when any process of this name exists, compared ignoring case.
        /// </summary>
        static bool IsProcessRunning(string processName)
        {
            var processes = Process.GetProcessesByName(processName);

            foreach (var process in processes)
            {
                if (String.Compare(process.ProcessName, processName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When no executable path is found, or Process.Start throws (for example when the
        /// elevation prompt is declined), the exception is caught and false is returned. True means
        /// only that the start was requested.
        /// </summary>
        public static bool RunQuickBooksAsAdmin()
        {
            try
            {
                var startInfo = new ProcessStartInfo(GetQuickBooksExePath());

                // On Vista or later, run QuickBooks with admin access. On windows XP run it normally.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    // Tells the shell to run QuickBooks with Admin access (Vista and later).
                    startInfo.Verb = "runas";
                }

                Process.Start(startInfo);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static bool IsQuickBooksInstalled()
        {
            return (GetQuickBooksExePath() != null);
        }

        /// <summary>
        /// Returns null when the QuickBooks key, a numeric version subkey or a matching Path value
        /// is missing. Only the first numeric subkey is examined, so with "18.0" and "19.0" both
        /// present the result follows the order GetSubKeyNames returns.
        /// </summary>
        private static string GetQuickBooksExePath()
        {
            using (var qbKey = Registry.LocalMachine.OpenSubKey(@"Software\Intuit\QuickBooks"))
            {
                if (qbKey == null)
                    return null;

                double versionNumber = 0;
                using (var qbVersionKey = FindSubKey(qbKey, subKeyName => Double.TryParse(subKeyName, out versionNumber)))
                {
                    if (qbVersionKey == null)
                        return null;

                    return FindNameValuePair(qbVersionKey, "Path", quickBooksExeName);
                }
            }
        }

        /// <summary>
        /// Returns the first subkey, in enumeration order, whose name satisfies the predicate,
        /// opened read-only, or null when none matches. The caller owns the returned key and must
        /// dispose it.
        /// </summary>
        private static RegistryKey FindSubKey(RegistryKey key, Func<string, bool> predicate)
        {
            foreach (var subKeyName in key.GetSubKeyNames())
            {
                if (!predicate(subKeyName))
                    continue;

                return key.OpenSubKey(subKeyName);
            }

            return null;
        }

        /// <summary>
        /// Opens each subkey in turn and returns the first value of name that is a string
        /// containing value. The as cast skips non-string values, and Contains is case-sensitive,
        /// so "QBW32.EXE" would not match "qbw32.exe".
        /// </summary>
        private static string FindNameValuePair(RegistryKey key, string name, string value)
        {
            foreach (var subKeyName in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(subKeyName))
                {
                    var nameValue = subKey.GetValue(name) as string;
                    if ((nameValue != null) && nameValue.Contains(value))
                    {
                        return nameValue;
                    }
                }
            }

            return null;
        }
    }
}
