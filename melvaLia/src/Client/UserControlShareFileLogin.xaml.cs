/*
 * Signs the user in to ShareFile with a username, password and subdomain, and stores the returned
 * access token in user settings. It then saves the user's properties to the most recent server.
 * The text boxes show the placeholders "Username..." and "SubDomain..." while empty. The selection
 * and focus handlers clear and restore these placeholders, and InputIsValid treats them as empty.
 * Pressing Return in an input runs the same sign-in path as the button. A successful sign-in
 * raises CloseOutAction with true. A failure shows a message in the error panel and leaves the
 * control open.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using weldeRel.GUI;
using weldeRel.Settings;
using aldenoShareFileApi;
using aldenoShareFileApi.Api;
using aldenoShareFileApi.Classes;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlShareFileLogin.xaml
    /// </summary>
    public partial class UserControlShareFileLogin : UserControl, IClosableInPageControl
    {
        string _title;
        Window _currentWindow;

        public UserControlShareFileLogin()
        {
            InitializeComponent();

            Title = "ShareFile Login";
        }

        #region Properties
        public String Title { get { return this._title; } set { this._title = value; } }
        public Window CurentWindow { get { return this._currentWindow; } set { this._currentWindow = value; } }
        #endregion Properties

        #region Events
        // Create the OnCloseOut event method. It gets called by other lower level sub user controls. 
        public event Action<bool> CloseOutAction;
        public void CallClose(bool result)
        {   // fire the OnClooseOut Event to tell the parent user control that it is time to close.
            if (CloseOutAction != null)
                CloseOutAction(result);
        }
        #endregion Events

        #region Event Handlers
        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            // This stays false unless every step in the try block completes, and it alone decides
            // whether the control closes.
            bool loginSuccess = false;
            // Hides the message from any earlier attempt before trying again.
            ErrDckPnl.Visibility = Visibility.Hidden;

            if (InputIsValid())
            {
                // Holds the unmanaged copy of the password so that the finally block can zero and
                // free it on both the success and the failure path.
                IntPtr valuePtr = IntPtr.Zero;

                try
                {
                    // Copies the SecurePassword into an unmanaged Unicode buffer, which is then
                    // read into the login model below.
                    valuePtr = Marshal.SecureStringToGlobalAllocUnicode(PasswordTxt.SecurePassword);

                    ShareFileApi api = new ShareFileApi();
                    string username = UsernameTxt.Text;
                    string subdomain = SubdomainTxt.Text;

                    ShFileLoginModel authenticationDetails = new ShFileLoginModel();
                    authenticationDetails.Username = username;
                    authenticationDetails.Password = Marshal.PtrToStringUni(valuePtr);
                    authenticationDetails.Subdomain = subdomain;

                    // Any exception thrown here or during the server save lands in the catch
                    // block, which shows one generic message.
                    AccessTokensModel loginResult = api.Authenticate(authenticationDetails);

                    // The token is assigned before the server save, so if that save throws, the
                    // token stays set even though the control reports an error and stays open.
                    UserSettings.Instance.ShareFileAccessToken = loginResult;
                    // Sends the current user's property XML to the most recent server, and the
                    // client is disposed when the block ends.
                    using (ServerTasksClient stask = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port))
                    {
                        stask.UserSaveProperties(weldeRel.Data.AldenoUser.Current.UserID, weldeRel.Data.AldenoUser.Current.PropertiesXml);
                    }

                    loginSuccess = true;
                }
                catch
                {
                    ErrTxtBlck.Text = "There was an error. Please check logs or try again.";
                    ErrDckPnl.Visibility = Visibility.Visible;
                }
                finally
                {
                    // Runs whether or not authentication succeeded.
                    System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
                }
            }
            else
            {
                ErrTxtBlck.Text = "Please enter all the required information.";
                ErrDckPnl.Visibility = Visibility.Visible;
            }

            // The close happens after the error handling, so a failed attempt keeps the control
            // open with its message showing.
            if (loginSuccess)
                CallClose(true);
        } // SignInButton_Click

        private bool InputIsValid()
        {
            bool output = true;
            // A lowercase comparison makes the placeholder count as an empty field.
            if (UsernameTxt.Text.ToLower() == "username..." || string.IsNullOrEmpty(UsernameTxt.Text))
                output = false;

            // Only the password length is checked; its content is not.
            if (PasswordTxt.SecurePassword.Length == 0)
                output = false;

            // ResetValues writes "SubDomain...", so the lowercase comparison is what lets
            // "subdomain..." match it.
            if (SubdomainTxt.Text.ToLower() == "subdomain..." || string.IsNullOrEmpty(SubdomainTxt.Text))
                output = false;

            return output;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {   // Close with out saving
            CallClose(false);
        } // CancelButton_Click

        private void UsernameTxt_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Clicking into an empty username box runs ResetValues, which writes "Username...", and
        /// the check below then clears it straight back to an empty string.
        /// </summary>
        private void UsernameTxt_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ResetValues();
            if (UsernameTxt.Text == "Username...")
                UsernameTxt.Text = "";
        }

        private void PasswordTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            ResetValues();
        }

        private void SubdomainTxt_GotFocus(object sender, RoutedEventArgs e)
        {
            ResetValues();
            // The comparison is lowercased, so the "SubDomain..." placeholder set by ResetValues
            // is cleared on focus.
            if (SubdomainTxt.Text.ToLower() == "subdomain...")
                SubdomainTxt.Text = "";
        }

        /// <summary>
        /// Puts a placeholder back into any empty text box; the null checks cover handlers that run
        /// before the named fields are assigned.
        /// </summary>
        private void ResetValues()
        {
            if (UsernameTxt != null && string.IsNullOrEmpty(UsernameTxt.Text))
                UsernameTxt.Text = "Username...";
            if (SubdomainTxt != null && string.IsNullOrEmpty(SubdomainTxt.Text))
                SubdomainTxt.Text = "SubDomain...";
        }

        private void Input_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return triggers a sign-in, and the sign-in handler ignores the sender and event
            // arguments it is passed.
            if (e.Key == Key.Return)
            {
                SignInButton_Click(sender, new RoutedEventArgs()); //Trigger Save
            }
        }
        #endregion Event Handlers
    }
}
