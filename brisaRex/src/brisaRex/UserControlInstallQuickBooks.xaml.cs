using System;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Ext;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for UserControlInstallQuickBooks.xaml
    /// </summary>
    public partial class UserControlInstallQuickBooks : UserControl
    {
        /// <summary>
        /// This is a delegate that the user of the user control can define to kick off an event once all operations
        /// have been completed.
        /// </summary>
        public Action Completed;

        /// <summary>
        /// Defaults to true in the constructor; the update control sets it false so an update ends
        /// without the restart-as-admin step.
        /// </summary>
        public bool StartQuickBooksAsAdmin { get; set; }

        public UserControlInstallQuickBooks()
        {
            InitializeComponent();

            ucSetupQuickBooks.Completed = SetupQuickBooks_Completed;
            ucStartQuickBooks.Completed = StartQuickBooks_Completed;
            ucTerminateQuickBooks.Completed = TerminatedQuickBooks_Completed;
            StartQuickBooksAsAdmin = true;
        }

        public void Install()
        {
            // A visible QuickBooks window means the user may have unsaved work, so they are asked
            // to close it rather than having it closed for them.
            if ( QuickBooksProcessManager.IsQuickBooksVisible() )
            {//display a message to the user that they may need to close QuickBooks before installing/uninstalling the addin
                ucTerminateQuickBooks.Visibility = Visibility.Visible;
            }
            else
            {
                // Even when no window is visible a QuickBooks process may still run; termination
                // failure only warns, and the install proceeds anyway.
                if ( QuickBooksProcessManager.TerminateQuickBooks() == false )
                    MessageBox.Show( "UnableToCloseQuickBooks".GetStringFromResource(), "Warning".GetStringFromResource() );
                RunInstall();
            }
        }

        private void RunInstall()
        {
            ucSetupQuickBooks.Visibility = Visibility.Visible;
            ucSetupQuickBooks.RunInstall();
        }

        /// <summary>
        /// Reached after the user confirms on the terminate control, which has already tried to
        /// close QuickBooks itself.
        /// </summary>
        private void TerminatedQuickBooks_Completed()
        {
            ucTerminateQuickBooks.Visibility = Visibility.Hidden;
            RunInstall();
        }

        /// <summary>
        /// Handle when the user control informs that it completed.
        /// </summary>
        /// <param name="success"></param>
        private void SetupQuickBooks_Completed( bool success )
        {
            // Only a successful install leads to the admin restart; a failure skips it and
            // finishes after alerting the user.
            if ( success )//QuickBooks addin successfully installed.
            {
                if ( StartQuickBooksAsAdmin == true )
                {
                    ucSetupQuickBooks.Visibility = Visibility.Hidden;
                    ucStartQuickBooks.Visibility = Visibility.Visible;
                }
                else
                    Finished( );
            }
            else//QuickBooks addin could not be installed
            {//Alert the user
                MessageBox.Show( "ErrorOccuredDuringInstall".GetStringFromResource(),"Error".GetStringFromResource() );
                Finished( );
            }
        }

        /// <summary>
        /// Handle when the user control informs that it completed.
        /// </summary>
        /// <param name="success"></param>
        private void StartQuickBooks_Completed( bool success )
        {
            if ( success ) //QuickBooks was started
            {
                ucStartQuickBooks.Visibility = Visibility.Hidden;
                // The terminate control is reused as a final confirmation, so its Completed is
                // rewired from TerminatedQuickBooks_Completed to Finished; without this, clicking
                // OK would run the install again.
                ucTerminateQuickBooks.Completed = Finished;
                ucTerminateQuickBooks.SetMessage( "PermissionsGrantedClickOK".GetStringFromResource() );
                ucTerminateQuickBooks.Visibility = Visibility.Visible;
            }
            else
            {
                Finished( );
            }
            
        }

        /// <summary>
        /// Completed may be unassigned, so it is checked before the call.
        /// </summary>
        private void Finished( )
        {
            if ( Completed != null )
                Completed( );
        }
    }
}
