using System;
using System.Management;
using pelvoVex;

namespace ZonalOcrPrinterInstall
{
    /// <summary>
    /// Adds and removes the ZonalOCR virtual printer. The printer is added on the NUL: port with the
    /// PDF converter driver that the product's setup installs, then moved to the ALDENO port and given
    /// its registry settings through RegistryAlterations.
    /// </summary>
    public static class PrinterInstall
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // The printer name is also the name of its settings key (RegistryAndPathUtils.PrinterPath).
        public const string PrinterName = "sybeLix ZonalOCR Printer";
        // The driver the product's setup installs with the printer files.
        public const string DriverName = "Amyuni Document Converter";

        public static bool IsInstalled()
        {
            try
            {
                return FindPrinter() != null;
            }
            catch (Exception e)
            {
                log.Error("Error looking for the printer", e);
                return false;
            }
        }

        public static bool InstallPrinter()
        {
            log.Debug("InstallPrinter");
            try
            {
                RegistryAlterations.SetRegistryPorts();

                if (FindPrinter() == null)
                {
                    var printerClass = new ManagementClass(new ManagementScope(ManagementPath.DefaultPath), new ManagementPath("Win32_Printer"), null);
                    ManagementObject printer = printerClass.CreateInstance();
                    printer["DeviceID"] = PrinterName;
                    printer["DriverName"] = DriverName;
                    printer["PortName"] = "NUL:";
                    printer["Network"] = false;
                    printer["Shared"] = false;
                    printer.Put();
                }

                RegistryAlterations.UpdateALDENOPorts(PrinterName);
                RegistryAlterations.DisableAmyuniFromUsingAdobePDF(PrinterName);
                RegistryAlterations.SetRegKeyPermissions(PrinterName);
                return true;
            }
            catch (Exception e)
            {
                log.Error("Error installing the printer", e);
                return false;
            }
        }

        public static bool UninstallPrinter()
        {
            log.Debug("UninstallPrinter");
            try
            {
                ManagementObject printer = FindPrinter();
                if (printer != null)
                    printer.Delete();

                RegistryAlterations.DeleteSubKeyTree(PrinterName);
                return true;
            }
            catch (Exception e)
            {
                log.Error("Error uninstalling the printer", e);
                return false;
            }
        }

        private static ManagementObject FindPrinter()
        {
            var scope = new ManagementScope(ManagementPath.DefaultPath);
            scope.Connect();
            var query = new SelectQuery("select * from Win32_Printer WHERE Name='" + PrinterName.Replace("'", "\\'") + "'");
            using (var searcher = new ManagementObjectSearcher(scope, query))
            {
                foreach (ManagementObject printer in searcher.Get())
                    return printer;
            }
            return null;
        }
    }
}
