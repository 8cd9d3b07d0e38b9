using System;
using Microsoft.Win32;
using weldeRel.Ext;
using weldeRel.Util;

namespace selnoTo
{
    /// <summary>
    /// The virtual printer keeps its settings per user under HKEY_CURRENT_USER\Software\{printer};
    /// its installer writes them for the machine under HKEY_CURRENT_CONFIG\Software\{printer}.
    /// The printer's name is a branded string.
    /// </summary>
    internal static class PrinterRegistryUtility
    {
        /// <summary>
        /// Copies the printer's machine settings to the current user. False when the keys cannot
        /// be read or written (the client then needs to run as administrator once).
        /// </summary>
        public static bool ApplyCurrentUserKeys()
        {
            string printerName = "PrinterName".GetStringFromResource();
            try
            {
                using (RegistryKey machineKey = Registry.CurrentConfig.OpenSubKey(@"Software\" + printerName))
                {
                    if (machineKey == null)
                    {
                        return true;
                    }
                    using (RegistryKey userKey = Registry.CurrentUser.CreateSubKey(@"Software\" + printerName))
                    {
                        CopyKey(machineKey, userKey);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Applying the printer's user registry keys");
                return false;
            }
        }

        private static void CopyKey(RegistryKey source, RegistryKey target)
        {
            foreach (string name in source.GetValueNames())
            {
                target.SetValue(name, source.GetValue(name), source.GetValueKind(name));
            }
            foreach (string subKeyName in source.GetSubKeyNames())
            {
                using (RegistryKey sourceSubKey = source.OpenSubKey(subKeyName))
                using (RegistryKey targetSubKey = target.CreateSubKey(subKeyName))
                {
                    CopyKey(sourceSubKey, targetSubKey);
                }
            }
        }
    }
}
