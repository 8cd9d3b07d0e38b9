/*
 * Prints a file by making the named printer the Windows default and launching the file's
 * associated program with the shell's "print" verb. It then waits a fixed time and switches the
 * default back. The previous default is kept in a static field that setDefaultPrinter overwrites
 * on every call, and restoreDefaultPrinter reads it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing.Printing;
using System.Windows;
using weldeRel.Ext;

namespace ZonalOCR.Peripherals
{
    public class PrintManager
    {
        [DllImport("Winspool.drv", EntryPoint = "SetDefaultPrinter")]
        private static extern bool SetDefaultPrinter(string printerName);

        /// <summary>
        /// Executes file on client then direct to print command.
        /// </summary>
        /// <param name="path">File to be printed</param>
        private static void PrintFile(string path)
        {
            var process = new Process();

            // With shell execute, the file's registered application does the printing, using
            // whatever printer is the default at that moment.
            process.StartInfo.FileName = path;
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.Verb = "print";

            try
            {
                process.Start();
            }
            catch (Win32Exception)
            {
                // When no program is registered to print this file type, the message names the
                // file's extension.
                String fileExtensionWithDot = Path.GetExtension(path);

                MessageBox.Show(String.Format(ResourceUtility.RetrieveResource("FileManagerPrintFileNoProgramToPrint"), fileExtensionWithDot),
                    ResourceUtility.RetrieveResource("FileManagerPrintFileNoProgramToPrintTitle"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public static void PrintFile(string path, string printerName)
        {            
            setDefaultPrinter(printerName);
            PrintFile(path);
            
            // The launched process is not awaited; the 3500 ms pause gives it time to pick up the
            // temporary default before restoreDefaultPrinter runs.
            Thread.Sleep(3500);
            
            restoreDefaultPrinter();
        }      
        
        /// <summary>
        /// Holds the default printer that was in place before the last setDefaultPrinter call; it
        /// stays empty until the first call.
        /// </summary>
        static string _defaultPrinterBackup = string.Empty;

        public static string ZonalOcrPrinter = "sybeLix ZonalOCR Printer";

        public static string getDefaultPrinter()
        {
            string printer = String.Empty;
            // A new PrinterSettings starts out pointing at the current default printer, so its
            // name is the system default. Any failure leaves the empty string.
            PrinterSettings pdoc = new PrinterSettings();
            try
            {
                printer = pdoc.PrinterName;
            }
            catch (Exception)
            {
            }
            finally
            {
                pdoc = null;
            }
            return printer;
        }

        public static bool setDefaultPrinter(string printerName)
        {
            // The current default is saved before switching so that restoreDefaultPrinter can put
            // it back.
            _defaultPrinterBackup = getDefaultPrinter();
            return SetDefaultPrinter(printerName);
        }

        public static bool restoreDefaultPrinter()
        {
            return SetDefaultPrinter(_defaultPrinterBackup);
        }
    }    
}
