/*
 * Shows a wait animation while a worker thread asks the server to build a new template, then
 * either reports failure and closes, or opens the template builder page in an embedded browser.
 * UserControl_Loaded starts LoadNewTemplate on that thread, which makes the service call and
 * parses the XML reply. LoadNewTemplateResult then moves the outcome back to the UI thread through
 * the Dispatcher. The redirect token is the only state passed between the two steps, and an empty
 * token from any error or exception means failure.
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
using System.Xml.Linq;
using System.Threading;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    /// <summary>
    /// Interaction logic for RightSignatureCreateTemplate.xaml
    /// </summary>
    public partial class RightSignatureCreateTemplate : UserControl, IClosableInPageControl
    {
        private GifImage waitImage;
        /// <summary>
        /// Raised with true whenever the control asks its host to close it, whether from the close
        /// button or after a failed load.
        /// </summary>
        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }

        public RightSignatureCreateTemplate()
        {
            InitializeComponent();

            // Built once and placed in the wait panel; LoadNewTemplateResult later collapses the
            // whole wait dialog through SetWaitDialogStatus.
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The service call runs off the UI thread so the window stays responsive, and
            // IsBackground keeps a pending call from holding the process open at exit.
            new Thread(LoadNewTemplate) { IsBackground = true }.Start();
        }

        private void LoadNewTemplate()
        {
            // Stays empty unless the reply parses and has no error element, and
            // LoadNewTemplateResult treats empty as failure.
            string redirectToken = string.Empty;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The reply's root holds either an error element or a redirect-token element;
                    // a parse failure, or a missing redirect-token element, throws and lands in
                    // the general catch with the token still empty.
                    var templateResult = XDocument.Parse(client.BuildNewTemplate());

                    XElement errorElement = templateResult.Root.Element("error");
                    // An error element wins: its text is only logged, and the empty token makes
                    // the UI report failure.
                    if (errorElement != null)
                        DebugLogger.WriteLine("LoadNewTemplate", errorElement.Value);
                    else
                        redirectToken = templateResult.Root.Element("redirect-token").Value;
                }
                catch (EndpointNotFoundException ex) { DebugLogger.WriteException(ex); }
                catch (FaultException<AldenoServerError> ex) { AldenoUtil.RunServerErrorHandler(ex.Detail); }
                catch (Exception ex) { DebugLogger.WriteException(ex); }
                finally
                {
                    // Close shuts the channel down gracefully; if that throws, Abort tears it down
                    // at once instead.
                    if (client != null)
                    {
                        try { client.Close(); }
                        catch (Exception ex) { DebugLogger.WriteException(ex); client.Abort(); }
                    }
                }
            }

            // Runs on the worker thread after the using block has disposed the client; the call
            // itself returns immediately.
            LoadNewTemplateResult(redirectToken);
        }

        private void DisplayErrorAndClose()
        {
            MessageBox.Show(ResourceUtility.RetrieveResource("RightSignatureUnableToLoadNewTemplate"));
            this.CloseOutAction(true);
        }

        private void LoadNewTemplateResult(string redirectToken)
        {
            // Controls may only be touched on the UI thread, so the result is queued there with
            // BeginInvoke, which does not wait.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetWaitDialogStatus(string.Empty, false);
                if (string.IsNullOrEmpty(redirectToken))
                {
                    DisplayErrorAndClose();
                    return;
                }

                webCreateTemplate.Visibility = Visibility.Visible;
                // The token is inserted unescaped as the rt query value, so a token of abc123
                // yields a query string of rt=abc123.
                webCreateTemplate.Navigate(new Uri(string.Format("https://rightsignature.com/builder/new?rt={0}", redirectToken)));
            }));
        }

        /// <summary>
        /// Callers here only pass an empty string and false, which clears the text and collapses
        /// the dialog.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("RightSignatureCreateTemplate");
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
