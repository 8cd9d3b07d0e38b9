/*
 * Runs an add-in update as a chain of child controls. The OK button starts it. An open QuickBooks
 * window is first handed to the terminate control. The legacy add-in is then stopped and
 * unregistered, and the install control runs last. Each child's Completed delegate, wired in the
 * constructor, starts the next step. A final rewiring of the OK button makes the next press raise
 * this control's own Completed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using Microsoft.Win32;
using COMAdmin;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for UserControlUpdateAddin.xaml
    /// </summary>
    public partial class UserControlUpdateAddin : UserControl
    {
        /// <summary>
        /// Define an event to tell listeners when we are done.
        /// </summary>
        public Action Completed;

        /// <summary>
        /// Name passed to the COM+ catalog to shut down that application.
        /// </summary>
        private const string QUICKBOOKS_DLL_NAME = "torviLia";
        /// <summary>
        /// Compared with Process.ProcessName, which has no .exe extension.
        /// </summary>
        private const string QUICKBOOKS_ADDIN_NAME = "miveRo";

        public UserControlUpdateAddin()
        {
            InitializeComponent();

            ucInstallQuickBooks.Completed = ucInstallQuickBooks_Completed;
            ucUninstallLegacyAddin.Completed = ucUninstallLegacyAddin_Completed;
            ucTerminateQuickBooks.Completed = ucTerminateQuickBooks_Completed;
            // With false, a successful install finishes at once instead of asking the user to
            // start QuickBooks as administrator.
            ucInstallQuickBooks.StartQuickBooksAsAdmin = false;
        }

        private void UpdateAddin( )
        {
            // A visible QuickBooks window waits for the user's OK in the terminate control;
            // otherwise any hidden instance is stopped without asking.
            if ( QuickBooksProcessManager.IsQuickBooksVisible() )
                ucTerminateQuickBooks.Visibility = Visibility.Visible;
            else
            {
                if ( QuickBooksProcessManager.TerminateQuickBooks() == false )
                    MessageBox.Show( "Unable to close QuickBooks. This may cause errors with the integration.", "Warning" );
                RunUninstall( );
            }
        }

        private void RunUninstall()
        {
            ucUninstallLegacyAddin.Visibility = System.Windows.Visibility.Visible;
            // Runs on the UI thread before the unregister thread starts, so legacy processes are
            // stopped first.
            ShutdownLegacyAddin();
            ucUninstallLegacyAddin.RunUninstall();
        }

        private void ucInstallQuickBooks_Completed()
        {
            ucInstallQuickBooks.Visibility = Visibility.Hidden;
            spMain.Visibility = Visibility.Hidden;

            tbInfo.Text = "sybeLix QuickBooks Addin install complete.";
            spInfo.Visibility = Visibility.Visible;

            // Swapping handlers makes the next OK press finish instead of restarting the update.
            btnOk.Click -= btnOk_Click;
            btnOk.Click += btnOk_Click_Completed;
        }

        private void ucTerminateQuickBooks_Completed()
        {
            ucTerminateQuickBooks.Visibility = System.Windows.Visibility.Hidden;
            RunUninstall();
        }

        private void ucUninstallLegacyAddin_Completed( bool result )
        {
            // A failed uninstall only warns; the install still runs.
            if ( result == false )
                MessageBox.Show( "Error uninstalling the previous version of the QuickBooks Addin." );
            ucUninstallLegacyAddin.Visibility = System.Windows.Visibility.Hidden;
            ucInstallQuickBooks.Visibility = Visibility.Visible;
            ucInstallQuickBooks.Install( );
        }

        #region Terminate legacy addin

        /// <summary>
        /// Terminate the legacy COM addin
        /// </summary>
        private void TerminateLegacyCOMAddin()
        {
            try
            {
                COMAdminCatalog oComAdminCatalogCollection = new COMAdminCatalog();

                // Any exception is ignored, so a failed shutdown does not stop the update.
                oComAdminCatalogCollection.ShutdownApplication( QUICKBOOKS_DLL_NAME );
            }
            catch ( Exception e )
            {

            }
        }

        /// <summary>
        /// Shutdown the legacy addin.
        /// </summary>
        private void ShutdownLegacyAddin()
        {
            KillProgramInstances( QUICKBOOKS_ADDIN_NAME );
            TerminateLegacyCOMAddin();
        }

        private void KillProgramInstances( string programName )
        {
            try
            {
                // Every process with this exact name is killed; an exception ends the loop early
                // and is ignored.
                foreach ( Process p in System.Diagnostics.Process.GetProcesses() )
                {
                    if ( p.ProcessName == programName )
                        p.Kill(); //kill is usually a bad idea, but it should be okay in this case.
                }
            }
            catch
            {
            }
        }

        #endregion

        private void btnOk_Click( object sender, RoutedEventArgs e )
        {
            spInfo.Visibility = Visibility.Hidden;
            UpdateAddin();
        }

        private void btnOk_Click_Completed( object sender, RoutedEventArgs e )
        {
            // Called without a null check, so the parent must assign Completed first.
            Completed( );
        }

    }
}
