/*
 * Runs an uninstaller window: once the user confirms, a background task removes each detected
 * add-on component in a fixed order, then the client's data and settings, and finally the client
 * itself and its shortcuts. The worker thread never touches controls directly. Status text, error
 * boxes and closing are all passed to the UI thread through the window's Dispatcher. A failed
 * component uninstall shows an error and closes the window at once, leaving later components and
 * the client installed, while a failed data cleanup only warns and carries on.
 */
namespace welteRen {
    using weldeRel;
    using weldeRel.Ext;
    using weldeRel.Install;
    using weldeRel.Util;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Threading;
    using System.Threading.Tasks;
    
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window {
        public MainWindow() {
            InitializeComponent();
            // Runs in the constructor, before either button can be clicked, so it comes before
            // every resource string lookup the uninstall makes.
            BrandingUtil.LoadBrandedStringDictionary("welteRen");
        }

        /// <summary>
        /// Swaps the confirm panel for the status panel, then runs the removal on a separate task
        /// so the UI thread stays free to apply the status updates queued by ChangeStatus.
        /// </summary>
        private void StartUninstall() {
            pnlConfirm.Visibility = Visibility.Collapsed;
            pnlStatus.Visibility = Visibility.Visible; 
            Task.Factory.StartNew(UninstallClientAndApps);
        }

        /// <summary>
        /// Every component block follows the same pattern: detect, skip silently if not installed,
        /// otherwise show status, uninstall, and on failure report the component's display name and
        /// stop.
        /// </summary>
        private void UninstallClientAndApps() {
            ChangeStatus(StringExt.GetStringFromResource("CheckingForInstalledComponents"));
            // Pauses the worker for 5 milliseconds after queuing each status message.
            Thread.Sleep(5);

            var officeAddIn = AldenoInstalls.Instance.OfficeAddin;
            officeAddIn.DetectInstall();
            if (officeAddIn.Installed) {
                ChangeStatus(StringExt.GetStringFromResource("UninstallingOfficeAddIns"));
                Thread.Sleep(5);
                if (!officeAddIn.Uninstall()) {
                    DisplayUninstallError(StringExt.GetStringFromResource("OfficeAddIns"));
                    // Returning here ends the whole sequence, so no later component, the data
                    // cleanup or the client uninstall runs after a failure.
                    CloseApp();
                    return;
                }
            }

            var scanner = AldenoInstalls.Instance.Scanner;
            scanner.DetectInstall();
            if (scanner.Installed) {
                ChangeStatus(StringExt.GetStringFromResource("UninstallingScanner"));
                Thread.Sleep(5);
                if (!scanner.Uninstall()) {
                    DisplayUninstallError(StringExt.GetStringFromResource("SybeLixScanner"));
                    CloseApp();
                    return;
                }
            }

            var printer = AldenoInstalls.Instance.Printer;
            printer.DetectInstall();
            if (printer.Installed) {
                ChangeStatus(StringExt.GetStringFromResource("UninstallingPrinter"));
                Thread.Sleep(5);
                if (!printer.Uninstall()) {
                    DisplayUninstallError(StringExt.GetStringFromResource("SybeLixPrinter"));
                    CloseApp();
                    return;
                }
            }

            var sendTo = AldenoInstalls.Instance.SendTo;
            sendTo.DetectInstall();
            if (sendTo.Installed) {
                ChangeStatus(StringExt.GetStringFromResource("UninstallingSendTo"));
                Thread.Sleep(5);
                if (!sendTo.Uninstall()) {
                    DisplayUninstallError(StringExt.GetStringFromResource("SybeLixSendTo"));
                    CloseApp();
                    return;
                }
            }

            var foxitPdfReaderInstallation = AldenoInstalls.Instance.FoxitPdfReader;
            foxitPdfReaderInstallation.DetectInstall();
            if (foxitPdfReaderInstallation.Installed) {
                ChangeStatus(StringExt.GetStringFromResource("UninstallingFoxitPDFReader"));
                Thread.Sleep(5);
                if (!foxitPdfReaderInstallation.Uninstall()) {
                    DisplayUninstallError(StringExt.GetStringFromResource("FoxitPDFReader"));
                    CloseApp();
                    return;
                }
            }

            var quickBooks = AldenoInstalls.Instance.QuickBooks;
            quickBooks.DetectInstall();
            if (quickBooks.Installed) {
                ChangeStatus(StringExt.GetStringFromResource("UninstallingQuickBooksIntegration"));
                Thread.Sleep(5);
                if (!quickBooks.Uninstall()) {
                    DisplayUninstallError(StringExt.GetStringFromResource("QuickBooksIntegration"));
                    CloseApp();
                    return;
                }
            }

            // Unlike a component failure, a cleanup failure only shows a warning, and the client
            // uninstall still goes ahead.
            ChangeStatus(StringExt.GetStringFromResource("RemovingClientDatabaseAndSettings"));
            Thread.Sleep(5);
            if (!CleanClientDatabases()) { 
                DisplayError(StringExt.GetStringFromResource("UnableToDeleteClientDatabaseAndSettings"));
            }

            ChangeStatus(StringExt.GetStringFromResource("UninstallingClient"));
            // The client's uninstall result is not checked, and the shortcut removal and window
            // close follow either way.
            Thread.Sleep(5);
            (AldenoInstalls.Instance.Client as WindowsInstallation).Uninstall(false);
            InstallHelper2016.Uninstall2016ClientShortcuts();
            
            CloseApp();
        }

        /// <summary>
        /// Tries both deletions independently and reports false if either throws. For example, a
        /// locked data folder with a deletable settings file still removes the file and returns
        /// false.
        /// </summary>
        private bool CleanClientDatabases() { 
            var good = true;
            // This resolves to the roaming AppData folder, for example
            // C:\Users\x\AppData\Roaming\sybeLix\5\.
            var dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("sybeLix", "5\\"));
            // A missing folder or file is not an error and leaves the result true.
            if (Directory.Exists(dirPath)) { 
                try {
                    // The recursive flag removes the folder together with everything inside it.
                    Directory.Delete(dirPath, true);
                } catch (Exception e) {
                    DebugLogger.WriteExceptionWithComments(e, string.Format(StringExt.GetStringFromResource("AttemptingToDeleteClientDataDirectory"), dirPath));
                    good = false;
                }
            }

            // This settings database is deleted as a separate step after the folder.
            var clientFilePath = Path.Combine(DirectoryExt.GetSybeLixDataDir(), "client_settings.edb");
            if (File.Exists(clientFilePath)) {
                try {
                    File.Delete(clientFilePath);
                }
                catch (Exception e) {
                    DebugLogger.WriteExceptionWithComments(e, string.Format(StringExt.GetStringFromResource("AttemptingToDeleteClientSettingsDatabase"), clientFilePath));
                    good = false;
                }
            }
            return good;
        }

        /// <summary>
        /// Uses BeginInvoke because Close must run on the UI thread, and the worker need not wait
        /// for it.
        /// </summary>
        private void CloseApp() {
            Dispatcher.BeginInvoke(new Action(() => {
                Close();
            }));
        }

        private void DisplayUninstallError(string appName) {
            DisplayError(string.Format(StringExt.GetStringFromResource("UnableToUninstallContactSupport"), appName));
        }

        /// <summary>
        /// Uses the blocking Invoke, so the worker waits until the user dismisses the box before it
        /// goes on or closes the window.
        /// </summary>
        private void DisplayError(string errorText) {
            Dispatcher.Invoke(new Action(() => {
                var eResult = System.Windows.MessageBox.Show(this, errorText, StringExt.GetStringFromResource("UnableToUninstall"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }));
        }
        
        /// <summary>
        /// Queues the update without waiting, so the worker keeps going while the text changes on
        /// the UI thread.
        /// </summary>
        private void ChangeStatus(string statusText) {
            Dispatcher.BeginInvoke(new Action(() => {
                txtStatus.Text = statusText;
            }));

        }

        private void btnNo_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e) {
            StartUninstall();
        }
    }
}
