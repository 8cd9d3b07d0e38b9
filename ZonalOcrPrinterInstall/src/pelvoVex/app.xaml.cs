/*
 * Sets the UI culture from app settings, then requires Administrator rights. When not elevated it
 * relaunches its own executable with the "runas" verb, forwarding the first two arguments, and
 * shuts down. When elevated it either shows the main window or, with a second argument of "n",
 * silently installs or uninstalls the printer and exits.
 */
using System;
using System.Linq;
using System.Windows;

namespace pelvoVex
{
    public partial class App : System.Windows.Application
    {

        //check for run as administrator
        static bool IsRunAsAdministrator()
        {
            // True only when the current identity is in the built-in Administrators role.
            var wi = System.Security.Principal.WindowsIdentity.GetCurrent();
            var wp = new System.Security.Principal.WindowsPrincipal(wi);
            if (wp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                return true;
            else
                return false;
        }

        public App()
        {
            //read culture from config file
            try
            {
                // A missing or non-boolean "useculture", or an invalid "culture" name, throws into
                // the empty catch and the default culture stays.
                bool useculture = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["useculture"]);
                if (useculture)
                {
                    string culture = System.Configuration.ConfigurationManager.AppSettings["culture"];
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
                }
            }
            catch
            {
               
            }
        }

        void Application_Startup(object sender, StartupEventArgs e)
        {
            string[] cmdArgs = Environment.GetCommandLineArgs();
            string option = string.Empty;
            bool silent = false;
            string allOptions = string.Empty;

            if (cmdArgs!=null && cmdArgs.Length>1)
                {
                    // Dashes and slashes are trimmed and the text lowercased, so "-I", "/i" and
                    // "\i" all become "i".
                    option = cmdArgs[1].Trim(new char[] { '-', '\\', '/' }).ToLower();
                    allOptions = cmdArgs[1];

                    if (cmdArgs.Length > 2)
                    {
                        // Silent mode needs a second argument that trims to "n", as in "/i -n".
                        silent = (cmdArgs[2].Trim(new char[] { '-', '\\', '/' }).ToLower()=="n");
                        allOptions = allOptions + " " + cmdArgs[2];
                    }
                }

            if (!IsRunAsAdministrator())
            {
                // Restart program and run as admin
                var exeName = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(exeName);
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                startInfo.Arguments = allOptions;

                try
                {
                    // Start throws when the elevation prompt is declined; the message shows and
                    // the app still shuts down below.
                    System.Diagnostics.Process.Start(startInfo);
                }
                catch (Exception)
                {
                    MessageBox.Show("Sorry, this application must be run as Administrator.");
                }
            }
            else
            {
                if (!silent)
                {
                    ZonalOcrPrinterInstall.winMain wm = new ZonalOcrPrinterInstall.winMain();
                    wm.Show();
                    // Returning skips Shutdown so the application stays alive with the window
                    // open.
                    return;
                }
                else
                {
                    // In silent mode any option other than "i" or "u" does nothing before
                    // shutdown.
                    if (option == "i")
                        ZonalOcrPrinterInstall.PrinterInstall.InstallPrinter();
                        
                    if (option == "u")
                        ZonalOcrPrinterInstall.PrinterInstall.UninstallPrinter();
                }
            }
           Shutdown(0);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }
    }
}
