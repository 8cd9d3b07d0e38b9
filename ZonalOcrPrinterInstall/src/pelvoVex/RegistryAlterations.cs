/*
 * Configures the local Windows printing setup for a named printer through the registry and WMI. It
 * adds port names to the machine's port list and points the printer at the ALDENO port through
 * Win32_Printer. It also writes a PrintDisabled value under the printer's Software key, grants
 * read and write on that key under CurrentConfig and CurrentUser, and removes its CurrentConfig
 * key tree. Each method is static and stands alone, so callers choose the order.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace pelvoVex
{
    class RegistryAlterations
    {
        /// <summary>
        /// Shared logger for all methods, keyed to the declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void SetRegistryPorts()
        {
            log.Debug("SetRegistryPorts");
            // The key is opened writable because SetValue needs write access; existing values with
            // the same names are overwritten.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", true))
            {
                key.SetValue("NUL:", "");
                key.SetValue("ALDENO", "");
            }
        }

        public static void UpdateALDENOPorts(string printerName)
        {
            log.Debug("UpdateALDENOPorts with " + printerName);

            try
            {
                log.Debug("Change port");

                var scope = new ManagementScope(ManagementPath.DefaultPath);
                scope.Connect();

                // Escapes the name for a WQL string literal: backslashes are doubled, then quotes
                // are escaped. For example, \\srv\P becomes \\\\srv\\P. A null name gives an empty
                // literal.
                string escapedName = (printerName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                var query = new SelectQuery("select * from Win32_Printer WHERE Name='" + string.Format("{0}'", escapedName));
                var searcher = new ManagementObjectSearcher(scope, query);

                foreach (ManagementObject printer in searcher.Get())
                {
                    // The query already filters by name, but this rechecks it case-insensitively
                    // and stops after the first match, so at most one printer is changed.
                    if (printer["Name"].ToString().ToLower().Equals(printerName.ToLower()))
                    {
                        ManagementObjectPut(printer, "PortName", "ALDENO");
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Connection and query failures are logged and swallowed, so callers see no
                // exception.
                log.Error("Error reassigning printer port", e);
            }
        }

        static void ManagementObjectPut(ManagementObject managementObject, string name, object value)
        {
            try
            {
                typeof(ManagementObject).GetProperties();

                // This only changes the local copy of the WMI object, and Put on the next line
                // sends it back to WMI.
                managementObject[name] = value;
                managementObject.Put();
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and not rethrown, so UpdateALDENOPorts never
                // sees them in its own catch.
                log.Warn(String.Format("Failed to change port information for {0}, Name: {1}, Value: {2}", managementObject.Path, name, value),ex);
            }
        }

        public static void DisableAmyuniFromUsingAdobePDF(string printerName)
        {
            log.Debug("Disable Amyuni From Using Adobe PDF");
            try
            {
                using (RegistryKey key = Registry.CurrentConfig.OpenSubKey("Software", true).OpenSubKey(printerName, true))
                {
                    // OpenSubKey returns null when the printer's key is absent, and then nothing
                    // is written.
                    if (key != null)
                    {
                        // Stores PrintDisabled as an empty string value of kind String.
                        key.SetValue("PrintDisabled", string.Empty, RegistryValueKind.String);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to add registry key to disable Amyuni printer pdf block", e);
            }
        }

        /// <summary>
        /// Give everyone read and write access to the registry key, added to its existing permissions, and apply inheritance to all subfolders and files for both Current Config and CurrentUser
        /// </summary>
        public static void SetRegKeyPermissions(string printerName)
        {
            log.Debug("Set Reg key permissions");
            try
            {
                //CurrentConfig
                using (RegistryKey key = Registry.CurrentConfig.OpenSubKey("Software", true).OpenSubKey(printerName, true))
                {
                    if (key != null)
                    {
                        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid,
                                                          null);
                        // AddAccessRule merges the new rule into the existing security descriptor
                        // instead of replacing it.
                        var sec = key.GetAccessControl();
                        // The inheritance flags with PropagationFlags.None apply the rule to this
                        // key and let all its subkeys inherit it.
                        sec.AddAccessRule(new RegistryAccessRule(everyone,
                                                                  RegistryRights.ReadKey | RegistryRights.WriteKey,
                                                                  InheritanceFlags.ContainerInherit |
                                                                  InheritanceFlags.ObjectInherit,
                                                                  PropagationFlags.None,
                                                                  AccessControlType.Allow));
                        // The new rule only takes effect on the key once it is written back here.
                        key.SetAccessControl(sec);
                    }
                }
                //CurrentUser
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey(printerName, true))
                {
                    if (key != null)
                    {
                        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid,
                                                          null);
                        var sec = key.GetAccessControl();
                        sec.AddAccessRule(new RegistryAccessRule(everyone,
                                                                  RegistryRights.ReadKey | RegistryRights.WriteKey,
                                                                  InheritanceFlags.ContainerInherit |
                                                                  InheritanceFlags.ObjectInherit,
                                                                  PropagationFlags.None,
                                                                  AccessControlType.Allow));
                        key.SetAccessControl(sec);
                    }
                }
            }
            catch(Exception e)
            {
                log.Error("Failed to set registry key permissions", e);
            }
        }

        /// <summary>
        /// Remove subKey tree
        /// </summary>
        public static void DeleteSubKeyTree(string printerName)
        {
            using (RegistryKey key = Registry.CurrentConfig.OpenSubKey("Software", true))
            {
                // The delete only happens when Software has at least one subkey.
                if (key.SubKeyCount > 0)
                {
                    // Passing false means a missing printer key does not raise an error; otherwise
                    // the key and all its descendants are removed.
                    key.DeleteSubKeyTree(printerName, false);
                }
            }
        }
    }
}
