using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using Microsoft.Win32;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for UserControlUninstallLegacyAddin.xaml
    /// </summary>
    public partial class UserControlUninstallLegacyAddin : UserControl
    {
        /// <summary>
        /// This is a delegate that the user of the user control can define to kick off an event once all operations
        /// have been completed.
        /// </summary>
        public Action<bool> Completed;

        /// <summary>
        /// Create the UserControlUninstallLegacyAddin control
        /// </summary>
        public UserControlUninstallLegacyAddin()
        {
            InitializeComponent();
        }

        public void RunUninstall()
        {
            // Unregistering runs on a worker thread so the indeterminate progress bar keeps
            // animating.
            Thread t = new Thread( UninstallQuickBooks_Thread );
            t.Start( );
        }

        /// <summary>
        /// Uninstall the legacy QuickBooks addin
        /// </summary>
        private void UninstallQuickBooks_Thread()
        {
            bool success = LegacyAddinUninstaller.Unregister();

            // Completed is raised on the UI thread through the dispatcher, because handlers change
            // control visibility.
            Dispatcher.BeginInvoke( new Action( () => 
            {
                if (Completed != null)
                    Completed(success);
            } ) );

        }
    }
}
