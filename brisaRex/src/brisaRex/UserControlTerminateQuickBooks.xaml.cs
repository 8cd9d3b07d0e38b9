using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using weldeRel.Ext;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for UserControlTerminateQuickBooks.xaml
    /// </summary>
    public partial class UserControlTerminateQuickBooks : UserControl
    {
        /// <summary>
        /// This is a delegate that the user of the user control can define to kick off an event once all operations
        /// have been completed.
        /// </summary>
        public Action Completed;

        public UserControlTerminateQuickBooks()
        {
            InitializeComponent();
        }

        public void SetMessage( string message )
        {
            tbMessage.Text = message;
        }

        private void btnOk_Click( object sender, RoutedEventArgs e )
        {
            // Only asks for confirmation when a QuickBooks window is visible; Cancel leaves the
            // control shown so the user can retry.
            if ( QuickBooksProcessManager.IsQuickBooksVisible() )
            {
                if ( MessageBox.Show( "QuickBooksOpenOkayToShutDownQuestion".GetStringFromResource(), "Warning".GetStringFromResource(), MessageBoxButton.OKCancel ) != MessageBoxResult.OK )
                {
                    MessageBox.Show( "PleaseCloseQuickBooksBeforeContinuing".GetStringFromResource() );
                    return;
                }
            }
            // Termination failure only warns; Completed is still raised so the caller's flow
            // continues.
            if ( QuickBooksProcessManager.TerminateQuickBooks() == false )
                MessageBox.Show( "UnableToCloseQuickBooks".GetStringFromResource(), "Warning".GetStringFromResource() );

            if ( Completed != null )
                Completed();
        }
    }
}
