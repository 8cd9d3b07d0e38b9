/*
 * Lets the user pick one of several MelreRa account logins and log into it. LoadAccounts fills the
 * combo box, and Select starts the login on a new thread. The result is marshalled back to the UI
 * thread, where the wait dialog is hidden and then either AccountSelected is raised or an error is
 * shown in red. The login list and username come from the caller, and Cancel only forwards to
 * whoever subscribed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using weldeRel.Classes;
using weldeRel;
using weldeRel.GUI;
using weldeRel.GUI.Client.Views;
using weldeRel.Data;
using weldeRel.Ext;
using System.Threading;
using System.ServiceModel;
using System.Printing;
using weldeRel.Classes.Util.MelreRa;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaSelectAccount.xaml
    /// </summary>
    public partial class UserControlMelreRaSelectAccount : UserControl
    {
        public event Action Cancel;
        public event Action AccountSelected;

        /// <summary>
        /// Stored by LoadAccounts along with the login list.
        /// </summary>
        public string username;
        private SdAccountLogin selectedLogin;
        GifImage waitImage;

        private string errorId = Guid.NewGuid().ToString();

        #region UI Events

        public UserControlMelreRaSelectAccount()
        {
            InitializeComponent();

            // The wait animation is created once and kept inside the wait panel;
            // SetWaitDialogStatus only changes the visibility of the surrounding dialog and its
            // status text.
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
        }

        public void LoadAccounts(List<SdAccountLogin> logins, string username)
        {
            this.username = username;
            ClearMessages();
            // A copy of the caller's list is bound, so later changes to that list do not reach the
            // combo box; organization is the property displayed.
            cbxAccounts.ItemsSource = new List<SdAccountLogin>(logins);
            cbxAccounts.DisplayMemberPath = "organization";
            // Preselects the first account so Select can be pressed without making a choice; an
            // empty list leaves nothing selected.
            if (cbxAccounts.Items.Count > 0)
            {
                cbxAccounts.SelectedItem = cbxAccounts.Items.GetItemAt(0);
            }
        }

        #endregion

        #region Helper Methods

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null)
            {
                Cancel();
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            SdAccountLogin selectedLogin = cbxAccounts.SelectedItem as SdAccountLogin;
            SelectAccount(selectedLogin);
        }

        #region Login to a selected account

        /// <summary>
        /// Shows the wait dialog, then runs LoginIntoAccount on a new thread so the UI stays
        /// responsive. Both callbacks marshal through the Dispatcher because they may run off the
        /// UI thread.
        /// </summary>
        private void SelectAccount(SdAccountLogin login)
        {
            selectedLogin = login;
            SetWaitDialogStatus("UserControlMelreRaLoginSelectingAccount".GetStringFromResource(), true);
            Thread t = new Thread(() => MelreRaLogin.Instance.LoginIntoAccount(login, LoginIntoSelectedAccountSuccess, ShowErrorMessage));
            t.Start();
        }

        private void LoginIntoSelectedAccountSuccess()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetWaitDialogStatus(string.Empty, false);
                if (Application.Current.MainWindow != null)
                {
                    // Refreshes the main window's MelreRa login status after the switch; the null
                    // check covers the case where no main window exists.
                    aldenoCommands.UpdateMelreRaLoginStatusBar.Execute(null, Application.Current.MainWindow);
                }
                if (AccountSelected != null)
                {
                    AccountSelected();
                }
            }));
        }

        /// <summary>
        /// Hides the wait dialog, then shows the login's error text in red in the message panel.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetWaitDialogStatus(string.Empty, false);
                ShowMessage(message, true);
            }));
        }

        #endregion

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
            pnlMessage.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Called by LoadAccounts so a message left from an earlier attempt does not carry over
        /// into a new list of accounts.
        /// </summary>
        private void ClearMessages()
        {
            pnlMessage.Visibility = System.Windows.Visibility.Collapsed;
            txtMessage.Text = "";
        }

        #endregion Helper Methos        
    }
}
