/*
 * Shows a sign-in form for an e-signature account inside a host that listens to CloseOutAction.
 * Clicking the login button, or pressing Return in either text box, runs LogIn_Click. LogIn_Click
 * reads the password out of the secure box and signs in on a background task through a server task
 * client. On success the credentials are saved to user settings on disk and on the server,
 * setupAction becomes PrivilegesGranted, and the host is told true. On failure an error is shown
 * and the button is enabled again, while Cancel reports false.
 */
using weldeRel.GUI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using weldeRel.Ext;
using System.Windows.Navigation;
using weldeRel.Data;
using weldeRel.Settings;
using melvaLia.GUI.Client.UserControls.Templates;

namespace melvaLia.GUI.Client.UserControls.DocuSign
{
    /// <summary>
    /// Interaction logic for DocusignLogin.xaml
    /// </summary>
    public partial class DocusignLogin : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Raised with true only after a successful login and with false on cancel; nothing is
        /// raised while no handler is attached.
        /// </summary>
        public event Action<bool> CloseOutAction;

        /// <summary>
        /// Stays None unless the sign-up link is followed (SetupAccountOpened) or login succeeds
        /// (PrivilegesGranted); a later success overwrites the earlier value.
        /// </summary>
        public SetupAction setupAction = SetupAction.None;

        public DocusignLogin()
        {
            InitializeComponent();
        }

        /// <summary> This upcall handles Navigate by starting a process. </summary>

        private void SignUpHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's address with the system's default handler for that address.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            setupAction = SetupAction.SetupAccountOpened;
            // Marking the event handled keeps the hyperlink from also trying to navigate within
            // the WPF host.
            e.Handled = true;
        }

        /// <summary> This upcall handles Log in button click. </summary>

        private void LogIn_Click(object sender, RoutedEventArgs e)
        {
            var userName = LogInEmailTxt.Text;
            var valuePtr = IntPtr.Zero;
            // Copies the secure password into unmanaged memory so it can be read; the next two
            // lines read it into a string, then zero and free the unmanaged copy.
            valuePtr = Marshal.SecureStringToGlobalAllocUnicode(LogInPasswordTxt.SecurePassword);
            var password = Marshal.PtrToStringUni(valuePtr);
            Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            // An empty email or password does nothing and shows no message.
            if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
            {
                // Disabled so another click or Return cannot start a parallel login; every failure
                // path enables it again.
                LogInBtn.IsEnabled = false;
                Task taskLogin = new Task(() =>
                {
                    // The client is disposed when the task body ends, whether the login succeeds
                    // or throws.
                    using (var serverTasks = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                    {
                        try
                        {
                            AldenoUser.Current.DocusignUser = serverTasks.DocusignLogIn(userName, password);
                            // Success needs both a returned user and a non-empty OAuth value;
                            // anything else is reported as bad credentials.
                            if (AldenoUser.Current.DocusignUser != null && !String.IsNullOrEmpty(AldenoUser.Current.DocusignUser.DocusignOAuth))
                            {
                                UserSettings.Instance.DocusignUsername = userName;
                                UserSettings.Instance.DocusignPassword = password;
                                UserSettings.Instance.SaveSettingsToDisk();
                                UserSettings.Instance.SaveSettingsToServer();
                                setupAction = SetupAction.PrivilegesGranted;
                                // The task runs off the UI thread, so closing and every control
                                // update go through Dispatcher.Invoke.
                                this.Dispatcher.Invoke(new Action(() => CallClose(true)));
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    ErrorMessage.Content = "There was an error during log in. \nPlease check your username and password.";
                                    LogInBtn.IsEnabled = true;
                                }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the login call or from saving settings are shown
                            // with their message.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                ErrorMessage.Content = String.Format("There was an error during log in. \n {0}", ex.Message);
                                LogInBtn.IsEnabled = true;
                            }));
                        }
                    }
                });
                taskLogin.Start();
            }
        }

        /// <summary> This upcall handles Cancel button clicked. </summary>

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CallClose(false);
        }

        /// <summary> Call close. </summary>
        ///
        /// <param name="value"> True to value. </param>

        private void CallClose(bool value)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(value);
            }
        }

        /// <summary> Receive key down events. </summary>

        private void LogInPasswordTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The text box is passed on as sender, and a new empty RoutedEventArgs stands in
                // for the click's arguments.
                LogIn_Click(sender, new RoutedEventArgs());
            }
        }

        /// <summary> Receive key down events. </summary>

        private void LogInEmailTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                LogIn_Click(sender, new RoutedEventArgs());
            }
        }

        public Window CurentWindow
        {
            get;
            set;
        }

        public string Title
        {
            // Read from resources each time; the setter ignores assigned values.
            get { return ResourceUtility.RetrieveResource("RightSignatureAccountSetup"); }
            set { }
        }

        public bool ShowTitleBox
        {
            // Reports false whatever is assigned.
            get { return false; }
            set { }
        }
    }
}
