/*
 * Sends one stored document, identified by the id given to the constructor, to the signing
 * service, then opens the builder page for it in an embedded browser. UserControl_Loaded starts
 * LoadNewDocument on a worker thread, which calls the server and parses the XML reply.
 * LoadDocumentResult then shows the page or a failure message on the UI thread. A reply reporting
 * an exceeded trial takes a separate route. It sets SendDocumentAction to UpgradeAccount and
 * raises CloseOutAction without going through LoadDocumentResult, so the host can read the
 * property and offer an upgrade instead.
 */
using System;
using System.Linq;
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
    /// Interaction logic for RightSignatureSendADocument.xaml
    /// </summary>
    public partial class RightSignatureSendADocument : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Fixed at construction and passed unchanged to SendDocumentToRightSignature.
        /// </summary>
        private long docId;
        private GifImage waitImage;
        public event Action<bool> CloseOutAction;
        /// <summary>
        /// Left at its default unless the server reports an exceeded trial; the host can read it
        /// when CloseOutAction fires.
        /// </summary>
        public SendDocumentAction SendDocumentAction { get; set; }

        public Window CurentWindow { get; set; }

        public RightSignatureSendADocument(long docId)
        {
            InitializeComponent();
            this.docId = docId;

            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The service call runs off the UI thread so the window stays responsive, and
            // IsBackground keeps a pending call from holding the process open at exit.
            new Thread(LoadNewDocument) { IsBackground = true }.Start();
        }

        private void LoadNewDocument()
        {
            // Starts true and is cleared only after a redirect token has been read, so every
            // exception path, and every error reply, ends in the failure message.
            bool error = true;
            string redirectToken = string.Empty;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The reply's root holds either an error element or a redirect-token element;
                    // a parse failure, or a missing redirect-token element, throws and lands in
                    // the general catch with error still true.
                    var documentResult = XDocument.Parse(client.SendDocumentToRightSignature(docId));

                    XElement errorElement = documentResult.Root.Element("error");
                    if (errorElement != null)
                    {
                        // ToLower makes the match case-insensitive, so an error text such as "You
                        // have Exceeded Trial limits" also selects the upgrade route.
                        if (errorElement.Value.ToLower().Contains("exceeded trial"))
                        {
                            this.SendDocumentAction = Client.UserControls.RightSignature.SendDocumentAction.UpgradeAccount;
                            this.CloseOutAction(true);
                            // The return leaves through the finally block, which still closes the
                            // client, but LoadDocumentResult is never called, so no message box or
                            // navigation follows.
                            return;
                        }

                        // Any other error text is only logged; error stays true and the user sees
                        // the generic failure message.
                        DebugLogger.WriteLine("RightSignatureSendADocument", errorElement.Value);
                    }
                    else
                    {
                        redirectToken = documentResult.Root.Element("redirect-token").Value;
                        error = false;
                    }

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

            // Runs on the worker thread after the client is disposed, except on the trial route,
            // which has already returned.
            LoadDocumentResult(error, redirectToken);
        }

        private void LoadDocumentResult(bool error, string redirectToken)
        {
            // Controls may only be touched on the UI thread, so the result is queued there with
            // BeginInvoke, which does not wait.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SetWaitDialogStatus(string.Empty, false);
                // Failure is decided by the error flag rather than by an empty token.
                if (error)
                {
                    MessageBox.Show(ResourceUtility.RetrieveResource("RightSignatureUnableToSendNewDocument"));
                    this.CloseOutAction(true);
                    return;
                }

                webBuildNewDocument.Visibility = Visibility.Visible;
                // The token is inserted unescaped as the rt query value of the same builder
                // address that templates use, so a token of abc123 yields a query string of
                // rt=abc123.
                webBuildNewDocument.Navigate(new Uri(string.Format("https://rightsignature.com/builder/new?rt={0}", redirectToken)));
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
                return ResourceUtility.RetrieveResource("RightSignatureSendADocument");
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
