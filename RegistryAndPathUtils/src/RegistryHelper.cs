/*
 * Searches the direct subkeys of one registry key for the first one whose named value, read as
 * text, equals a given string, and returns that subkey opened writable; the caller then owns it.
 * Subkeys that don't match are closed as the loop moves on, and null means no subkey matched.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using ZonalOcrLogger;

namespace RegistryAndPathUtils
{
    public class RegistryHelper
    {
        public static RegistryKey GetRegistryKey(RegistryKey topKey, string regPath, string propertyName, string propertyValue)
        {
            using (var key = topKey.OpenSubKey(regPath, true))
            {
                var subkeys = key.GetSubKeyNames();
                for (var i = 0; i < subkeys.Count(); i++)
                {
                    var subkeyRegistry = key.OpenSubKey(subkeys[i], true);
                    var value = subkeyRegistry.GetValue(propertyName);
                    // The comparison is exact and case-sensitive, so a value differing only in
                    // letter case does not match; a subkey without the named value is skipped.
                    if (value != null && value.ToString() == propertyValue)
                    {
                        key.Close();
                        return subkeyRegistry;
                    }
                    else
                    {
                        if (subkeyRegistry != null)
                        {
                            subkeyRegistry.Close();
                            subkeyRegistry.Dispose();
                        }
                    }
                }
                key.Close();
                return null;
            }
        }
    }
}
