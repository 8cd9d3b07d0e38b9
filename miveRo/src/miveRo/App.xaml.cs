/*
 * Sets the UI culture from app settings before any window exists, then at startup loads branded
 * strings and registers QuickBooksEventHandler as a COM class object for out-of-process clients.
 * The cookie returned by that registration is kept in COMObjectHandle and handed back on exit to
 * revoke it.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;
using weldeRel;
using weldeRel.Util;
using System.Globalization;

namespace miveRo {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        /// <summary>
        /// A static constructor runs once, before the first App instance is created, so the culture
        /// is set before any UI loads. A missing or unparsable "useculture" or "culture" value
        /// throws inside the try and is swallowed, leaving the default culture.
        /// </summary>
        static App() {
            try {
                var useCulture = bool.Parse(System.Configuration.ConfigurationManager.AppSettings["useculture"]);
                if (useCulture) {
                    var culture = System.Configuration.ConfigurationManager.AppSettings["culture"];
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                }
            }
            catch (System.Exception) {
            }
        }

        private int COMObjectHandle;

        private void Application_Startup(object sender, StartupEventArgs e) {
            BrandingUtil.LoadBrandedStringDictionary("miveRo");
            try {
                var regSvcs = new RegistrationServices();
                // MultipleUse lets the one registered class object serve every activation request,
                // not just the first.
                this.COMObjectHandle =
                    regSvcs.RegisterTypeForComClients(typeof(QuickBooksEventHandler),
                        RegistrationClassContext.LocalServer | RegistrationClassContext.RemoteServer,
                        RegistrationConnectionType.MultipleUse);
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);
                MessageBox.Show("Error initializing application");
            }
        }

        /// <summary>
        /// Revokes the class object registered at startup, using the cookie stored then; any error
        /// is only logged.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e) {
            try {
                var regSvcs = new RegistrationServices();
                regSvcs.UnregisterTypeForComClients(this.COMObjectHandle);
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);
            }
        }
    }
}
