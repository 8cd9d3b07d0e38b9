/*
 * Runs a login-based remapping of drawers on a background thread and reports the outcome in the
 * control. A Restore click shows the wait dialog, disables the button, clears the message and
 * starts the remap. When the remap returns, its result is sent back to the UI thread, where the
 * wait dialog is hidden and a coloured message is shown. A Cancel click raises Close with whether
 * a remap was started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaFixMappings : UserControl
    {
        /// <summary>
        /// Raised only by Cancel. The argument is true once Restore has been clicked, whether or
        /// not the remap succeeded.
        /// </summary>
        public event System.Action<bool> Close;
        
		private bool attempted = false;

        public UserControlMelreRaFixMappings()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The wait bar is added once, on load. SetWaitDialogStatus then only toggles the
            // enclosing dialog.
            GifImage waitIcon = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
			spnlWaitContent.Children.Add(waitIcon);
        }

        #region Button Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Close != null)
            {
                Close(attempted);
            }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
			SetWaitDialogStatus("Re-mapping drawers...", true);

			btnRestore.IsEnabled = false;
			ClearMessages();
			attempted = true;

			// The remap call runs off the UI thread so the control stays responsive while it
			// works.
			Thread fixMappingThread = new Thread(() => 
			{	
			    // The result goes back through the Dispatcher because ProcessSaveResult changes
			    // controls owned by the UI thread.
			    bool success = MelreRaClientInterface.RemapMelreRaMappingsByLogin();

				// send the results back to the UI
			    this.Dispatcher.BeginInvoke(new Action<bool>(ProcessSaveResult), success);
			});

			fixMappingThread.Start();
        }

        #endregion

        #region Helper Functions

        private void ShowMessage(string message, bool isErrorMessage)
        {
            txtMessage.Text = message;

            if (isErrorMessage)
            {
                txtMessage.Foreground = Brushes.Red;
            }

            else
            {
                txtMessage.Foreground = Brushes.Black;
            }

            txtMessage.Visibility = Visibility.Visible;
        }

        private void ProcessSaveResult(bool success)
        {
			// hide wait dialog
			SetWaitDialogStatus(string.Empty, false);

			// A false result shows "Errors occurred" in red, and a true result shows "Success" in
			// black.
			ShowMessage(success ? "Success" : "Errors occurred", !success);
        }

        private void ClearMessages()
        {
			// Hidden keeps the message's layout space, unlike the Collapsed state used for the
			// wait dialog.
			txtMessage.Visibility = Visibility.Hidden;
			txtMessage.Text = "";
        }

        /// <summary>
        /// Shows or hides the Wait dialog with the specified text
        /// </summary>
        /// <param name="statusText">Text to display in the wait dialog</param>
        /// <param name="show">Whether the wait dialog is shown</param>
        private void SetWaitDialogStatus(string statusText, bool show)
        {
            this.txtWaitStatus.Text = statusText;
            this.waitDlg.Visibility = show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        } 	

		#endregion

    }
}
