/*
 * Hosted in-page control that asks the server to build a document from a template, then shows the
 * resulting builder page in an embedded browser. A background thread calls the server and parses
 * the XML reply, which holds either an error element or a redirect token. The outcome is then
 * marshalled to the UI thread, which hides the wait panel and either navigates to the builder URL
 * with the token or shows a failure message and raises `CloseOutAction`. A trial-limit error
 * instead sets `SendDocumentFromTemplateAction` to UpgradeAccount and raises `CloseOutAction`
 * directly. The host reads that property after the close-out to decide what to do next.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    public partial class RightSignatureBuildNewDocumentFromTemplate : UserControl, IClosableInPageControl
    {
        private string templateGuid;
        GifImage waitImage;

        /// <summary>
        /// Raised with true on every close path; several paths invoke it without a null check, so
        /// the host subscribes before the control loads.
        /// </summary>
        public event Action<bool> CloseOutAction;

        public SendDocumentFromTemplateAction SendDocumentFromTemplateAction { get; set; }

        public RightSignatureBuildNewDocumentFromTemplate(string templateGuid)
        {
            InitializeComponent();

            this.templateGuid = templateGuid;
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
		    spnlWaitContent.Children.Add(waitImage);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A background thread, so a pending server call does not keep the process alive on
            // shutdown.
            var thread = new Thread(LoadDocument) {IsBackground = true};
            thread.Start();
        }

        private void LoadDocument()
        {
            // Starts as true and is cleared only once a redirect token is read, so any exception
            // or error element leads to the failure message.
            bool error = true;
            string redirectToken = string.Empty;

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {                    
                    var document = XDocument.Parse(client.BuildNewDocumentFromTemplate(this.templateGuid));

                    var errorElement = document.Root.Element("error");
                    if (errorElement != null)
                    {
                        // Lower-casing makes the match case-insensitive, e.g. "Exceeded Trial
                        // limit" matches. The early return skips `LoadDocumentResult` and raises
                        // `CloseOutAction` on the worker thread, while `finally` still closes the
                        // client.
                        if (errorElement.Value.ToLower().Contains(@"exceeded trial"))
                        {
                            this.SendDocumentFromTemplateAction = SendDocumentFromTemplateAction.UpgradeAccount;
                            this.CloseOutAction(true);
                            return;
                        }
                        else
                        {
                            DebugLogger.WriteLine("RightSignatureCreateTemplate", errorElement.Value);
                        }
                    }
                    else
                    {
                        // A reply with neither element throws here; the general catch logs it and
                        // `error` stays true.
                        redirectToken = document.Root.Element("redirect-token").Value;
                        error = false;
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // The server's fault detail goes to the shared handler, and `error` remains
                    // true, so the failure message also appears.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    if (client != null)
                    {
                        // Attempts a graceful close first; if that throws, Abort tears the channel
                        // down so it is not left open.
                        try { ((ICommunicationObject)client).Close(); }
                        catch (Exception ex) { DebugLogger.WriteException(ex); ((ICommunicationObject)client).Abort(); }
                    }
                }
            }

            // Called after the using block, so the client is released before any UI work is
            // queued.
            this.LoadDocumentResult(error, redirectToken);
        }

        private void LoadDocumentResult(bool error, string redirectToken)
        {
            // Runs on the dispatcher because this is reached from the worker thread and the
            // controls may only be touched on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {                
                this.SetWaitDialogStatus(string.Empty, false);

                if (error)
                {
                    MessageBox.Show(ResourceUtility.RetrieveResource("RightSignatureUnableToSendNewDocument"));
                    this.CloseOutAction(true);
                    return;
                }
                
                this.webBuildNewDocumentFromTemplate.Visibility = Visibility.Visible;

                // The token is placed into the query string exactly as the server returned it.
                this.webBuildNewDocumentFromTemplate.Navigate(new Uri(string.Format("https://rightsignature.com/builder/new?rt={0}", redirectToken)));
            }));
        }
        
        private void SetWaitDialogStatus(string statusText, bool show)
        {
            this.txtWaitStatus.Text = statusText;
            this.waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseUserControl();
        }

        private void CloseUserControl()
        {
            if (this.CloseOutAction != null)
            {
                this.CloseOutAction(true);
            }
        }

        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("RightSignatureSendADocumentFromTemplate");
            }
            // Assignments are ignored; the title always comes from the resource lookup.
            set
            {
            }
        }

        public Window CurentWindow { get; set; }
    }
}
