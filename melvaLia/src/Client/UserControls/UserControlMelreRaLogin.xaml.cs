/*
 * Collects MelreRa credentials and runs the login on worker threads, marshalling every result back
 * to the UI through the Dispatcher. Login validates the username, shows the wait panel and uses
 * the stored MFA token when the field is empty. It then calls MelreRaLogin with SaveLogins and
 * ShowErrorMessage as callbacks. SaveLogins saves the account list, credentials, token and login
 * time, then raises LoginSuccess. The host then calls LoginSingleAccount, which logs into
 * Logins[0] and raises TicketGenerated on success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.GUI;
using System.Windows.Threading;
using System.Windows.Media;
using weldeRel.GUI.Client;

namespace melvaLia.GUI.Client.UserControls {
    public partial class UserControlMelreRaLogin : UserControl {
        /// <summary>
        /// Assigned on the UI thread by SaveLogins, so it stays null until a login succeeds.
        /// LoginSingleAccount reads index 0, which needs at least one entry.
        /// </summary>
        public List<SdAccountLogin> Logins { get; private set; }

        private GifImage waitImage;
        private string errorId;
        /// <summary>
        /// Stored by setErrorMessage and only displayed by the Loaded handler.
        /// </summary>
        private string errorMessage = null;
        public string Username { get { return txtBoxUserName.Text; } }

        public UserControlMelreRaLogin() {
            InitializeComponent();

            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
        }

        /// <summary>
        /// Prefills the text boxes from the saved settings, then shows any pending error message.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            txtBoxUserName.Text = UserSettings.Instance.MelreRaUsername;
            txtBoxPassword.Password = UserSettings.Instance.MelreRaPassword;
            txtBoxUserName.Focus();
            if(!string.IsNullOrEmpty(errorMessage)) {
                ShowMessage(errorMessage, true);
            }
        }

        internal void setErrorMessage(string message) {
            errorMessage = message;
        }

        private void SetWaitDialogStatus(string statusText, bool show) {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Hides the message each time the control becomes visible. Hidden keeps its layout space,
        /// unlike Collapsed.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if((bool)e.NewValue) {
                txtMessage.Visibility = Visibility.Hidden;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            if(Cancel != null) {
                Cancel();
            }
        }
        public event Action LoginSuccess;
        public event Action Cancel;
        public event Action TicketGenerated;

        private void btnLogin_Click(object sender, RoutedEventArgs e) {
            Login();
        }

        /// <summary>
        /// Only an empty username is rejected here; the password and MFA fields may be blank.
        /// </summary>
        private void Login() {
            if(txtBoxUserName.Text.Length <= 0) {
                ShowMessage("UserControlMelreRaLoginBlankUsername".GetStringFromResource(), true);
                return;
            }
            // The wait panel stays up until ShowErrorMessage or SaveLogins hides it.
            SetWaitDialogStatus("UserControlMelreRaLoginLoggingIn".GetStringFromResource(), true);
            
		    // The inputs are read on the UI thread before the worker starts, because WPF controls
		    // may only be touched from their owning thread.
		    string username = txtBoxUserName.Text;
            string password = txtBoxPassword.Password;
            string mfa = multiFactorTxtBox.Text;

			// if the token isn't set in the input field, let's just try the one from the last session
			if ( String.IsNullOrEmpty(mfa) && !string.IsNullOrEmpty(UserSettings.Instance.UtopiaMfaToken) ) {
				mfa = UserSettings.Instance.UtopiaMfaToken;
			}

            Thread t = new Thread(() => {
                MelreRaLogin.Instance
                .Login(username, 
                       password, 
                       mfa, 
                       SaveLogins, 
                       ShowErrorMessage);
            });
            t.Start();
        }

        /// <summary>
        /// May be called from a non-UI thread, so both the hide and the message are posted to the
        /// Dispatcher.
        /// </summary>
        private void ShowErrorMessage(string message) {
            Dispatcher.BeginInvoke(new Action(() => {
                SetWaitDialogStatus(string.Empty, false);
                ShowMessage(message, true);
            }));
        }

        /// <summary>
        /// Returns a success status at once, before the queued UI work runs. Logins is therefore
        /// set, and LoginSuccess raised, only later on the UI thread.
        /// </summary>
        private MelreRaLoginStatus SaveLogins(List<SdAccountLogin> logins) {
            Dispatcher.BeginInvoke(new Action(() => {
                Logins = logins;
                UserSettings.Instance.MelreRaUsername = txtBoxUserName.Text;
                UserSettings.Instance.MelreRaPassword = txtBoxPassword.Password;

				// The server task client is disposed by the using block as soon as the token has
				// been fetched.
				using ( var serverTask = ServerTaskClientExt.GetServerTaskClient() ) {
					UserSettings.Instance.UtopiaMfaToken = serverTask.SDGetUtopiaMfaToken();
				} 
                 
				// update the last login time across sessions (DateTime.Now.Ticks is long value)
				UserSettings.Instance.MelreRaLastLoginTime = DateTime.Now.Ticks;

                ClearMessage();
                SetWaitDialogStatus(string.Empty, false);
                if(LoginSuccess != null) {
                    LoginSuccess();
                }
            }));

            return new MelreRaLoginStatus(true, null);
        }

        /// <summary>
        /// Logins[0] is read on the worker thread. If Logins is null this throws
        /// NullReferenceException, and if it is empty, ArgumentOutOfRangeException.
        /// </summary>
        public void LoginSingleAccount() {
            SetWaitDialogStatus("UserControlMelreRaLoginLoggingIn".GetStringFromResource(), true);

            Thread t = new Thread(() => {
                MelreRaLogin.Instance
                            .LoginIntoAccount(Logins[0],
                                              LoginSingleAccountSuccess,
                                              ShowErrorMessage);
            });
            t.Start();
        }

        private void LoginSingleAccountSuccess() {
            // Uses Invoke rather than BeginInvoke, so the calling thread waits until this UI work
            // has finished.
            Dispatcher.Invoke(new Action(() => {
                ClearMessage();
                SetWaitDialogStatus(string.Empty, false);
                // The status bar command needs a target, so it is skipped while there is no main
                // window.
                if(Application.Current.MainWindow != null) {
                    aldenoCommands.UpdateMelreRaLoginStatusBar.Execute(null, Application.Current.MainWindow);
                }

                if(TicketGenerated != null) {
                    TicketGenerated();
                }
            }));
        }

        private void ShowMessage(string message, bool isErrorMessage) {
			this.txtMessage.Text = message;
			if (isErrorMessage) {
                this.txtMessage.Foreground =  Brushes.Red;
            } else {
                this.txtMessage.Foreground = Brushes.Black;
            }
            this.txtMessage.Visibility = Visibility.Visible;
		}

        private void ClearMessage() {
            this.txtMessage.Text = "";
            this.txtMessage.Visibility = Visibility.Hidden;
        }

        private void lnkCreateAccount_Click(object sender, RoutedEventArgs e) {
            // Opens the resource URL with the system's default handler through Process.Start.
            System.Diagnostics.Process.Start(@"MelreRaUrl".GetStringFromResource());
        }

        /// <summary>
        /// Pressing Enter in the password box runs the same path as the login button.
        /// </summary>
        private void txtBoxPassword_KeyDown(object sender, KeyEventArgs e) {
            if(e.Key==Key.Enter) {
                Login();
            }
        }
    }
}
