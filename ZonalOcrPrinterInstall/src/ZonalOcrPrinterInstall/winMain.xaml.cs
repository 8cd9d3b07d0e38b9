/*
 * Reads whether the printer is installed from PrinterInstall and shows it as a status line and two
 * buttons, enabling only the action that applies. The install and uninstall handlers run on the UI
 * thread under a wait cursor. Each then re-reads the state before reporting any failure, so the
 * buttons match the real outcome even when the call returns false.
 */
using System.Windows;
using System.Windows.Input;

namespace ZonalOcrPrinterInstall
{
    /// <summary>
    /// The interactive installer: shows whether the printer is installed and installs or uninstalls it.
    /// </summary>
    public partial class winMain : Window
    {
        public winMain()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The state is first shown once the window has loaded, and afterwards only after each
            // install or uninstall.
            ShowState();
        }

        private void ShowState()
        {
            bool installed = PrinterInstall.IsInstalled();
            txtStatus.Text = installed
                ? "The " + PrinterInstall.PrinterName + " is installed."
                : "The " + PrinterInstall.PrinterName + " is not installed.";
            // Exactly one of the two action buttons is enabled at any time.
            btnInstall.IsEnabled = !installed;
            btnUninstall.IsEnabled = installed;
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            bool success = PrinterInstall.InstallPrinter();
            // The cursor is restored before the state refresh and any warning, so the message box
            // never appears under a busy cursor.
            Mouse.OverrideCursor = null;
            ShowState();
            if (!success)
                MessageBox.Show(this, "The printer could not be installed.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void btnUninstall_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            bool success = PrinterInstall.UninstallPrinter();
            Mouse.OverrideCursor = null;
            ShowState();
            if (!success)
                MessageBox.Show(this, "The printer could not be uninstalled.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
