using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using Microsoft.Win32;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for UserControlSetupQuickBooks.xaml
    /// </summary>
    public partial class UserControlSetupQuickBooks : UserControl
    {
        /// <summary>
        /// This is a delegate that the user of the user control can define to kick off an event once all operations
        /// have been completed.
        /// </summary>
        public Action<bool> Completed;


        /// <summary>
        /// Create the UserControlSetupQuickBooks control
        /// </summary>
        public UserControlSetupQuickBooks()
        {
            InitializeComponent( );
        }

        /// <summary>
        /// Uninstall the QuickBooks addin.
        /// </summary>
        public void RunUninstall()
        {
            // Only the matching caption is shown; both start collapsed in the markup.
            tbUninstall.Visibility = Visibility.Visible;
            Thread t = new Thread( UninstallQuickBooks_Thread );
            t.Start( );
        }

        /// <summary>
        /// Install the QuickBooks addin.
        /// </summary>
        public void RunInstall()
        {
            tbInstall.Visibility = Visibility.Visible; 
            Thread t = new Thread( InstallQuickBooks_Thread );
            // Install work runs off the UI thread; the result comes back only through Completed.
            t.Start();
        }

        /// <summary>
        /// Install the QuickBooks addin
        /// </summary>
        private void InstallQuickBooks_Thread()
        {
            bool success = QuickBooksInstaller.InstallQuickBooksAddin();

            // BeginInvoke marshals the result back so Completed always runs on the dispatcher
            // thread, never on the worker.
            Dispatcher.BeginInvoke( new Action( () => 
            {
                if (Completed != null)
                    Completed(success);
            } ) );

        }

        /// <summary>
        /// Uninstall the QuickBooks addin
        /// </summary>
        private void UninstallQuickBooks_Thread()
        {
            bool success = QuickBooksInstaller.UninstallQuickBooksAddin();

            Dispatcher.BeginInvoke( new Action( () => 
            {
                if (Completed != null)
                    Completed(success);
            } ) );

        }
    }
}
