/*
 * Connects the user's account to the signing service on a worker thread, then shows the service's
 * access-grant page in an embedded browser. LoadOAuth asks the server for the account status and
 * sets the account up only when a status is returned. It stores the outcome in UserSettings, and
 * LoadOAuthResult then records it in OAuthSuccess and updates the UI on the Dispatcher thread. A
 * failure shows a message and raises CloseOutAction with true, the same signal the close button
 * sends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using weldeRel.Data;
using weldeRel.Commands;
using System.ServiceModel;
using weldeRel.Util;
using System.Windows.Threading;
using System.Xaml;
using System.Threading;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    /// <summary>
    /// Interaction logic for RightSignatureOAuth.xaml
    /// </summary>
    public partial class RightSignatureOAuth : UserControl, IClosableInPageControl
    {
        private GifImage waitImage;
        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }
        /// <summary>
        /// Written only on the UI thread by LoadOAuthResult; false until the worker finishes and
        /// whenever setup failed, so a host reading it after close can tell whether access was set
        /// up.
        /// </summary>
        public bool OAuthSuccess { get; private set; }

        public RightSignatureOAuth()
        {
            InitializeComponent();

            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The service calls run off the UI thread so the window stays responsive, and
            // IsBackground keeps a pending call from holding the process open at exit.
            new Thread(LoadOAuth) { IsBackground = true }.Start();
        }

        private void LoadOAuth()
        {
            // Stays false when any of the caught exceptions occurs, which leads to the failure
            // message.
            bool success = false;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // An empty or null status counts as already connected and skips SetupAccount;
                    // any other status triggers a setup attempt whose result decides success.
                    if (string.IsNullOrEmpty(client.AccountStatus()))
                        success = true;
                    else
                        success = client.SetupAccount();

                    // Runs only when the calls above return without throwing, so the saved flag is
                    // left unchanged after a caught exception.
                    UserSettings.Instance.RightSignatureLoggedIn = success;

                }
                catch (EndpointNotFoundException ex) { DebugLogger.WriteException(ex); }
                catch (FaultException<AldenoServerError> ex) { AldenoUtil.RunServerErrorHandler(ex.Detail); }
                catch (CommunicationException ex) { DebugLogger.WriteException(ex); }
                catch (TimeoutException ex) { DebugLogger.WriteException(ex); }
                finally
                {
                    // CloseOrAbort runs whether or not a call threw, before the using block
                    // disposes the client.
                    client.CloseOrAbort();
                }
            }

            LoadOAuthResult(success);
        }

        private void LoadOAuthResult(bool success)
        {
            // Controls may only be touched on the UI thread, so the result is queued there with
            // BeginInvoke, which does not wait.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Set before either branch, so the host sees the result even when the failure path
                // closes the control.
                OAuthSuccess = success;
                SetWaitDialogStatus(string.Empty, false);
                if (!success)
                {
                    MessageBox.Show(ResourceUtility.RetrieveResource("RightSignatureUnableToSetupAccountConnection"));
                    this.CloseOutAction(true);
                    return;
                }

                webOAuthGrantAccess.Visibility = Visibility.Visible;
                // The page address carries this installation's server id and the current user's id
                // as query values, so the grant applies to that user on that server.
                webOAuthGrantAccess.Navigate(new Uri(string.Format("{0}oauth/showaccessdialog?serverid={1}&userid={2}", "https://api.docvault.example/rightsignature/", ServerSettings.Instance.ServerId, AldenoUser.Current.UserID)));
            }));
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("RightSignatureAccountAccess");
            }
            // Assignments are ignored; the title always comes from the resource table.
            set
            {
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseUserControl();
        }

        void CloseUserControl()
        {
            // A host may not have subscribed, so the event is only raised when it has handlers.
            if (CloseOutAction != null)
                CloseOutAction(true);
        }
    }
}
