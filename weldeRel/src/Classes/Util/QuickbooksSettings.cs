using System;
using System.Linq;
using Microsoft.Win32;
using weldeRel.Util;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// This class is for managing the settings for the sybeLix Quickbooks Add-In
    /// </summary>
    public class QuickBooksSettings
    {
        /// <summary>
        /// Loading in the constructor means creating an instance may write default keys to HKLM.
        /// </summary>
        public QuickBooksSettings()
        {
            LoadSettings();
        }
        /// <summary>
        /// To trigger an auto update, update this version number    
        /// </summary>
        public const string ADDIN_VERSION = "1.5";

        #region Properties

        public bool ShowOnTop { get; set; }
        public bool NotifyBill { get; set; }
        public bool NotifyInvoice { get; set; }
        public bool NotifyPurchaseOrder { get; set; }
        public bool NotifyReceivePayment { get; set; }
        public bool NotifySalesOrder { get; set; }
        public bool NotifyCustomer { get; set; }
        public bool NotifyEmployee { get; set; }
        public bool NotifyVendor { get; set; }
        public bool IsRegistered { get; set; }
        public string Version { get; set; }     

        #endregion
        #region Methods


        public static void CreateRegistryKeys()
        {
            try
            {
                // CreateSubKey opens an existing key too, so calling this again resets every
                // setting to the defaults below.
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"Software\sybeLix\QuickBooksAddin\"))
                {
                    // Booleans are stored as DWORD 1 or 0 because every reader casts the value to
                    // int and tests it against zero.
                    regKey.SetValue("IsRegistered", 0);
                    regKey.SetValue("ShowOnTop", 1);
                    regKey.SetValue("NotifyBill", 1);
                    regKey.SetValue("NotifyInvoice", 1);
                    regKey.SetValue("NotifyPurchaseOrder", 1);
                    regKey.SetValue("NotifyReceivePayment", 1);
                    regKey.SetValue("NotifySalesOrder", 1);
                    regKey.SetValue("NotifyCustomer", 1);
                    regKey.SetValue("NotifyEmployee", 1);
                    regKey.SetValue("NotifyVendor", 1);
                    // Storing ADDIN_VERSION here makes freshly created keys count as current for
                    // IsAddinOutdated.
                    regKey.SetValue("Version", ADDIN_VERSION);
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Could not create QuickBooks settings registry keys");
            }
        }

        public static void DeleteRegistryKeys()
        {
            try
            {
                // This deletes only the QuickBooksAddin subkey tree, so sibling keys under
                // Software\sybeLix are kept; a missing key throws and is only logged.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\sybeLix\QuickBooksAddin\", true);
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Could not delete QuickBooks settings registry keys");
            }
        }

        /// <summary>
        /// Returns true if the add-in is marked as registered in the registry
        /// </summary>
        /// <returns></returns>
        public static bool IsAddinRegistered()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\sybeLix\QuickBooksAddin\"))
                {
                    if (regKey != null)
                    {
                        // The cast needs a DWORD value; a missing value gives null and the cast
                        // throws, which the empty catch turns into false.
                        int value = (int)regKey.GetValue("IsRegistered");
                        return (value > 0);
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// If add-in is registered, and regisry key version number matches the ADDIN_VERSION, then we return true
        /// </summary>
        /// <returns></returns>
        public static bool IsAddinInstalled()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\sybeLix\QuickBooksAddin\"))
                {
                    if (regKey != null)
                    {
                        string version;
                        // IsRegistered is read before Version, so a missing or non-DWORD
                        // IsRegistered value returns false without looking at the version.
                        bool isRegistered = (int)regKey.GetValue("IsRegistered") > 0;

                        version = (string)regKey.GetValue("Version");

                        // The match is exact string equality, so "1.5" and "1.50" are different
                        // versions.
                        if (isRegistered && version == ADDIN_VERSION)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        public static bool SetAddinRegistered(bool value)
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\sybeLix\QuickBooksAddin\",true))
                {
                    if (regKey != null)
                    {
                        // Returns true only when the key exists and the write succeeded; it never
                        // creates the key.
                        regKey.SetValue("IsRegistered", value ? 1 : 0);
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// True only if the key can be opened for reading; its values are not checked.
        /// </summary>
        public static bool RegisterKeysExist()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\sybeLix\QuickBooksAddin\"))
                {
                    if (regKey != null)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Version check for the addin. Basically we check to see if the version has been changed. 
        /// Whenever a newer version of the addin has been update, we update the version registry key and increment the 
        /// ADDIN_VERSION constant.
        /// </summary>
        /// <returns></returns>
        public static bool IsAddinOutdated()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\sybeLix\QuickBooksAddin"))
                {
                    if (regKey != null)
                    {
                        string value = (string)regKey.GetValue("Version");

                        if (!String.IsNullOrEmpty(value) && value == ADDIN_VERSION)
                        {
                            return false;
                        }
                        // A missing, empty or different Version value counts as outdated, so any
                        // change to ADDIN_VERSION makes existing installs report true.
                        return true;
                    }
                }
        }
            catch (Exception e)
            {
                DebugLogger.WriteException(e);
            }
            // An exception here reports not outdated, while a missing key also falls through to
            // false, so callers never get true unless the key opened.
            return false;
        }

        /// <summary>
        /// Load settings from the registry into the object properties.
        /// </summary>
        public void LoadSettings()
        {
            // Defaults are written first so that a fresh machine reads back the values from
            // CreateRegistryKeys instead of leaving every property false.
            if (!RegisterKeysExist())
            {
                CreateRegistryKeys();
            }

            try
            {
                // If any value is missing or of the wrong type, the cast throws and the empty
                // catch leaves that property and all later ones at their current values.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\sybeLix\QuickBooksAddin\"))
                {
                    IsRegistered = ((int)regKey.GetValue("IsRegistered") > 0);
                    ShowOnTop = ((int)regKey.GetValue("ShowOnTop") > 0);
                    NotifyBill = ((int)regKey.GetValue("NotifyBill") > 0);
                    NotifyInvoice = ((int)regKey.GetValue("NotifyInvoice") > 0);
                    NotifyPurchaseOrder = ((int)regKey.GetValue("NotifyPurchaseOrder") > 0);
                    NotifyReceivePayment = ((int)regKey.GetValue("NotifyReceivePayment") > 0);
                    NotifySalesOrder = ((int)regKey.GetValue("NotifySalesOrder") > 0);
                    NotifyCustomer = ((int)regKey.GetValue("NotifyCustomer") > 0);
                    NotifyEmployee = ((int)regKey.GetValue("NotifyEmployee") > 0);
                    NotifyVendor = ((int)regKey.GetValue("NotifyVendor") > 0);
                    Version = (string)regKey.GetValue("Version");
                }
            }
            catch 
            {
            }
        }

        
        /// <summary>
        /// Save current property values to the registry settings.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                // Writing under HKLM usually needs elevated rights; without them the exception is
                // logged and nothing is saved. A missing key is created, as in CreateRegistryKeys.
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(@"Software\sybeLix\QuickBooksAddin\"))
                {
                    // Version is not written back, so saving never changes the stored version;
                    // only CreateRegistryKeys sets it, and a key created here has none, which
                    // IsAddinOutdated reports as outdated.
                    regKey.SetValue("IsRegistered", IsRegistered ? 1 : 0);
                    regKey.SetValue("ShowOnTop", ShowOnTop ? 1 : 0);
                    regKey.SetValue("NotifyBill", NotifyBill ? 1 : 0);
                    regKey.SetValue("NotifyInvoice", NotifyInvoice ? 1 : 0);
                    regKey.SetValue("NotifyPurchaseOrder", NotifyPurchaseOrder ? 1 : 0);
                    regKey.SetValue("NotifyReceivePayment", NotifyReceivePayment ? 1 : 0);
                    regKey.SetValue("NotifySalesOrder", NotifySalesOrder ? 1 : 0);
                    regKey.SetValue("NotifyCustomer", NotifyCustomer ? 1 : 0);
                    regKey.SetValue("NotifyEmployee", NotifyEmployee ? 1 : 0);
                    regKey.SetValue("NotifyVendor", NotifyVendor ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Could not save QuickBooks settings to the registry");
            }
        }

        #endregion
    }
}
