/*
 * Collects server, port, username and password, prefilled from user settings, and tries a login on
 * a background task. The result code picks the outcome. Success stores the settings, exposes the
 * new Connection and raises CloseOutAction(true). Invalid login, login limit and unknown codes
 * show a red error. A new or unapproved application shows the setup instructions panel. Input
 * controls are disabled while an attempt runs and re-enabled when it finishes. The host can start
 * a login through Login() and reset the form with ChangeLogin().
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Windows.Media;
using weldeRel.Classes.Integrations.Fishbowl;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client.Windows;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlFishbowlLogin : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Set only after a successful login, before CloseOutAction(true) is raised, so the host
        /// can read it in its close handler.
        /// </summary>
        public FishbowlConnection Connection { get; private set; }

        public UserControlFishbowlLogin()
        {
            InitializeComponent();

            // Prefill happens only when a server was saved. Username and password may then be
            // empty strings if auto-login was off last time.
            if (!String.IsNullOrEmpty(UserSettings.Instance.FishbowlServer))
            {
                tbServerName.Text = UserSettings.Instance.FishbowlServer;
                tbPort.Text = UserSettings.Instance.FishbowlServerPort;
                tbUserName.Text = UserSettings.Instance.FishbowlUsername;
                tbPassword.Password = UserSettings.Instance.FishbowlPassword;
            }
        }

        /// <summary>
        /// Checks auto-login so the credentials are saved again on success, then runs the same
        /// validation and flow as a button click. The null event args are never read.
        /// </summary>
        public void Login()
        {
            cbAutoLogin.IsChecked = true;
            btnLogin_Click(this, null);
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            int port = 0;
            // Checked first: a port of "abc" shows "Invalid port number" even if every other field
            // is empty.
            if(!Int32.TryParse(tbPort.Text, out port))
            {
                ShowErrorMessage("Invalid port number");
                return;
            }

            if(tbServerName.Text.Length == 0)
            {
                ShowErrorMessage("Please enter a server name or IP address");
                return;
            }
            if(tbUserName.Text.Length == 0)
            {
                ShowErrorMessage("Please enter a username");
                return;
            }
            if(tbPassword.Password.Length == 0)
            {
                ShowErrorMessage("Please enter a password");
                return;
            }

            // Disabled before the task starts, so the fields and buttons cannot be used while the
            // attempt is running.
            DisableControls();
            ShowWaitDialog("Logging in...");

            // Values are copied on the UI thread because the background task may not read WPF
            // controls. The port was already parsed above.
            String username = tbUserName.Text;
            String password = tbPassword.Password;
            String server = tbServerName.Text;

            Task.Factory.StartNew(() =>
            {
                Thread_Login(server, port, username, password);
            });
        }

        /// <summary>
        /// A new FishbowlConnection is made for each attempt. EnableControls is queued before the
        /// result handler, and both use BeginInvoke at the same priority, so the controls are
        /// re-enabled before the result is shown.
        /// </summary>
        private void Thread_Login(String server, int port, String username, String password)
        {

            try {
                FishbowlConnection connection = new FishbowlConnection(server, port);

                FishbowlErrorCodes errorCode = connection.Login(username, password);

                this.Dispatcher.BeginInvoke(new Action(() => EnableControls()));

                if (errorCode == FishbowlErrorCodes.Success) {
                    // The connection is passed to LoginComplete as the delegate argument.
                    this.Dispatcher.BeginInvoke(new Action<FishbowlConnection>(LoginComplete), connection);
                }
                else if (errorCode == FishbowlErrorCodes.InvalidLogin) {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Invalid username or password")));
                }
                else if (errorCode == FishbowlErrorCodes.LoginLimitReached) {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Fishbowl login limit reached")));
                }
                else if (errorCode == FishbowlErrorCodes.NewApplication || errorCode == FishbowlErrorCodes.ApplicationNotApproved) {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowSetupInstructions()));
                }
                else {
                    this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Communication Error")));
                }
            }
            catch (Exception ex) {
                DebugLogger.WriteException(ex);

                this.Dispatcher.BeginInvoke(new Action(() => ShowErrorMessage("Communication Error")));
                this.Dispatcher.BeginInvoke(new Action(() => EnableControls()));
            }
        }

        /// <summary>
        /// Server and port are always saved. The credentials are saved only when auto-login is
        /// checked and are otherwise cleared to empty strings, so the next construction leaves them
        /// blank. Connection is set before CloseOut so the close handler sees it. The form is then
        /// reset in case it is shown again.
        /// </summary>
        private void LoginComplete(FishbowlConnection connection)
        {
            UserSettings.Instance.FishbowlServer = tbServerName.Text;
            UserSettings.Instance.FishbowlServerPort = tbPort.Text;
            if (cbAutoLogin.IsChecked == true)
            {
                UserSettings.Instance.FishbowlUsername = tbUserName.Text;
                UserSettings.Instance.FishbowlPassword = tbPassword.Password;
            }
            else
            {
                UserSettings.Instance.FishbowlUsername = "";
                UserSettings.Instance.FishbowlPassword = "";
            }
            Connection = connection;

            CloseOut(true);

            EnableControls();
            ClearMessage();
        }

        /// <summary>
        /// Called by the host to show the form again after a successful login: re-enables the
        /// inputs and clears any message or panel.
        /// </summary>
        public void ChangeLogin()
        {
            EnableControls();
            ClearMessage();
        }

        #region Control States
        private void DisableControls()
        {
            tbUserName.IsEnabled = false;
            tbPassword.IsEnabled = false;
            tbServerName.IsEnabled = false;
            tbPort.IsEnabled = false;
            btnCancel.IsEnabled = false;
            btnLogin.IsEnabled = false;
        }

        private void EnableControls()
        {
            tbUserName.IsEnabled = true;
            tbPassword.IsEnabled = true;
            tbServerName.IsEnabled = true;
            tbPort.IsEnabled = true;
            btnCancel.IsEnabled = true;
            btnLogin.IsEnabled = true;
        }

        /// <summary>
        /// Hides the setup panel so it does not overlap the wait overlay.
        /// </summary>
        private void ShowWaitDialog(String message)
        {
            spSetupInstructions.Visibility = Visibility.Hidden;
            txtWaitStatus.Text = message;
            waitDialog.Visibility = Visibility.Visible;
            pgbWaitStatus.Visibility = Visibility.Visible;
        }

        private void ShowMessage(String message)
        {
            spSetupInstructions.Visibility = Visibility.Hidden;
            waitDialog.Visibility = Visibility.Hidden;
            tbMessage.Foreground = Brushes.Blue;
            tbMessage.Text = message;
            tbMessage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the wait overlay and message text so that only the setup instructions panel is
        /// visible.
        /// </summary>
        private void ShowSetupInstructions()
        {
            waitDialog.Visibility = Visibility.Hidden;
            tbMessage.Visibility = Visibility.Hidden;

            spSetupInstructions.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the instructions window as a modal dialog, which blocks until it is closed.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            FishbowlInstructionsWindow window = new FishbowlInstructionsWindow();
            window.ShowDialog();
        }

        /// <summary>
        /// Also hides the setup panel, so a later error replaces any instructions on screen.
        /// </summary>
        private void ShowErrorMessage(String message)
        {
            waitDialog.Visibility = Visibility.Hidden;
            spSetupInstructions.Visibility = Visibility.Hidden;
            tbMessage.Foreground = Brushes.Red;
            tbMessage.Text = message;
            tbMessage.Visibility = Visibility.Visible;
        }

        private void ClearMessage()
        {
            tbMessage.Text = "";
            tbMessage.Visibility = Visibility.Hidden;
            waitDialog.Visibility = Visibility.Hidden;
            spSetupInstructions.Visibility = Visibility.Hidden;
        }
        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOut(false);
        }

        #region IClosableInPageControl Members
        public event Action<bool> CloseOutAction;

        public System.Windows.Window CurentWindow { get; set; }

        public String Title
        {
            get
            {
                return weldeRel.Ext.StringExt.GetStringFromResource("FishbowlLoginWindow");
            }
            set { }
        }

        /// <summary>
        /// Raised with true after a successful login and with false on cancel. Does nothing when no
        /// one has subscribed.
        /// </summary>
        private void CloseOut(Boolean result)
        {
            if (CloseOutAction != null) CloseOutAction(result);
        }
        #endregion
    }
}
