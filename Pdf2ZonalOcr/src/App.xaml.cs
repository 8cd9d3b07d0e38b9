/*
 * Launches ZonalOCR.exe for a PDF passed on the command line, then exits. A static constructor may
 * first set the UI culture from app settings. On startup the app logs and absorbs unhandled
 * dispatcher exceptions and looks for another process with the same name in the same session.
 * PrintManagerCode then rebuilds the file path from the arguments and, if it ends in .pdf, starts
 * ZonalOCR.exe from the application's base directory with that path.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using ZonalOcrLogger;

namespace Pdf2ZonalOcr
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        static App()
        {
            try
            {
                // A missing or non-boolean "useculture" value makes bool.Parse throw, and an
                // invalid culture name makes CultureInfo throw; the empty catch swallows both, so
                // the default culture stays in effect.
                if (bool.Parse(ConfigurationManager.AppSettings["useculture"]))
                {
                    string cul = ConfigurationManager.AppSettings["culture"];
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(cul);
                }
            }
            catch { }
        }

        private static bool IsRunAsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        private void OnStart(object sender, StartupEventArgs e)
        {
            // Global exception handling
            this.DispatcherUnhandledException += (s, args) =>
            {
                // Marking the exception handled keeps WPF from terminating the process. The inner
                // catch keeps a logging failure from raising a new exception inside the handler.
                args.Handled = true;

                try
                {
                    Logger.Error("Pdf2ZonalOcr ", args.Exception);
                }
                catch (Exception)
                {
                }
            };

            if (CheckForExistingInstance())
                this.Shutdown();

            PrintManagerCode pmc = new PrintManagerCode();
            pmc.ProcessPrintJob(e.Args);

            this.Shutdown();
        }

        private bool CheckForExistingInstance()
        {
            Process existingProcess = null;
            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                // Only processes in the caller's session count, so a copy running under another
                // user's session does not match.
                if (process.Id != currentProcess.Id && process.SessionId == currentProcess.SessionId)
                {
                    existingProcess = process;
                    break;
                }
            }
            return existingProcess != null;
        }
    }


    class PrintManagerCode
    {
        const string pdfExt = ".pdf";

        [DllImport("cdintf.dll", CharSet = CharSet.Ansi)]
        public static extern int SetLicenseKeyA(String company, String key);

        [DllImport("cdintf.dll", CharSet = CharSet.Ansi)]
        public static extern bool ConcatenateFiles(string file1, string file2, string file3);

        [DllImport("cdintf.dll", CharSet = CharSet.Ansi)]
        public static extern int DocSetBookmarkXYA(string pdfFilePath, int pdfPageNumber, int xPos, int yPos, string BookMarkName, int nLevel);

        public void ProcessPrintJob(string[] args)
        {
            string infile = string.Empty;

            // The path may arrive split into several arguments at its spaces, so they are rejoined
            // with single spaces. For example, {"C:\My", "/NODEL", "Docs\a.pdf"} becomes "C:\My
            // Docs\a.pdf", because the flags are skipped wherever they appear.
            foreach (string arg in args)
            {
                if ((arg == "/NODEL" || arg == "/ORIGINAL"))
                    continue;

                if (infile == string.Empty)
                {
                    //it may have spaces in it
                    infile = arg;
                }
                else
                    //it may have spaces in it
                    infile += " " + arg;
            }

            FileInfo fi = new FileInfo(infile);
            // Lowercasing the extension makes ".PDF" match as well; any other extension ends
            // processing without launching anything.
            if (fi.Extension.ToLower() != pdfExt)
                return; //this isn't a pdf

            RunZonalOcr(infile, "");
        }

        private void RunZonalOcr(string filePath, string args)
        {
            // Assume the pdf2zonalocr exe is in the same folder as this launcher exe
            string appDir = AppDomain.CurrentDomain.BaseDirectory;
            string ZonalOcrPath = System.IO.Path.Combine(appDir, "ZonalOCR.exe");

            // Quoting the path keeps its spaces intact for the child process. With the empty args
            // used here, the command line ends in a trailing space.
            string arguments = string.Format("\"{0}\" {1}", filePath, args);

            Process process = new Process();
            process.StartInfo.FileName = ZonalOcrPath;       // full path to your .exe
            process.StartInfo.Arguments = arguments;         // pass path with spaces
            process.StartInfo.WorkingDirectory = appDir;     // optional
            try
            {
                // Start returns without waiting for ZonalOCR.exe to finish. A failure such as a
                // missing executable is logged rather than rethrown.
                process.Start();
            }
            catch (Exception ex)
            {
                Logger.Error("ProcessPrintJob launchClient() failed to connect to client.", ex);
            }
        }
    }
}
