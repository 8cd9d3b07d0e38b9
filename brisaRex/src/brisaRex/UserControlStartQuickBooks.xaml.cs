using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

using weldeRel.Ext;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for UserControlStartQuickBooks.xaml
    /// </summary>
    public partial class UserControlStartQuickBooks : UserControl
    {
        public Action<bool> Completed;
        /// <summary>
        /// Fixed delay in seconds before reporting success; it is not a check that QuickBooks has
        /// actually finished starting.
        /// </summary>
        private const int QUICKBOOKS_START_WAIT_TIME = 3; //seconds

        public UserControlStartQuickBooks()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handle when the "start quickbooks" button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click( object sender, RoutedEventArgs e )
        {
            tbStartingQuickBooks.Visibility = Visibility.Visible;

            // On failure Completed is invoked without a null check, unlike the timer path.
            if (QuickBooksProcessManager.RunQuickBooksAsAdmin() == false )
            {//notify user that quickbooks could not be started
                MessageBox.Show( "CouldNotStartQuickBooks".GetStringFromResource(), "Error".GetStringFromResource() );
                Completed(false);
                return;
            }
            //start the timer to give QB time to start
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += DispatcherTimer_Tick;
            // TimeSpan(hours, minutes, seconds), so 3 gives a three second tick.
            dt.Interval = new TimeSpan(0,0,QUICKBOOKS_START_WAIT_TIME);
            dt.Start();
        }

        /// <summary>
        /// Handle when the quickbooks start timer completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispatcherTimer_Tick( object sender, EventArgs e )
        {
            ( sender as DispatcherTimer ).Stop();
            if ( Completed != null )
                Completed(true);
        }
    }
}
