/*
 * A wizard page that, on its first load, purges each document in FilesToPurge through one server
 * task client on a background thread and shows progress as a percentage. PurgeFiles raises
 * WorkStarted, loops over the list, and posts progress, the finished text and WorkEnded to the UI
 * thread through the dispatcher. FilesToPurge must be set before the page loads. Cancel aborts the
 * thread; PurgeFiles catches the abort and resets it, so the finishing steps still run.
 */
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for PageRetentionPurge.xaml
    /// </summary>
    public partial class PageRetentionPurge : Page, IWizardPage
    {
        // events
        public event Action WorkStarted = () => { };
        /// <summary>
        /// Empty default handlers let PurgeFiles raise these events without checking for
        /// subscribers.
        /// </summary>
        public event Action<bool> WorkEnded = b => { };

        // Properties
        public List<AldenoDocModel> FilesToPurge { get; set; }

        // Members
        private Thread _purgeThread;
        private bool _purgeStarted;

        public PageRetentionPurge()
        {
            InitializeComponent();
            Loaded += PageRetentionPurge_Loaded;
        }

        // Private methods
        private void BeginPurge()
        {
             // The thread is kept in a field so Cancel can abort it, and it runs in the background
             // so it does not keep the process alive.
             _purgeThread = new Thread(PurgeFiles);
             _purgeThread.IsBackground = true;
             _purgeThread.Start();
        }

        private void PurgeFiles()
        {
            IsWorking = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WorkStarted();
            }));

            try
            {
                using (var tasks = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // One purge call is made per document, in list order; a fault or a missing
                        // endpoint ends the loop and leaves the remaining documents unpurged.
                        for (int i = 0; i < FilesToPurge.Count; i++)
                        {
                            tasks.DocPurgeDoc(FilesToPurge[i].DocID);
                            // Percentage of documents done; for example, the 2nd of 4 gives (2 /
                            // 4) * 100 = 50.
                            var percentDone = ((double)(i + 1) / FilesToPurge.Count) * 100;
                            // percentDone is declared inside the loop, so each posted lambda
                            // captures its own value.
                            Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    pgbStatus.Value = percentDone;
                                }));
                            Thread.Sleep(2);
                        }
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    finally
                    {
                        if (tasks != null)
                            tasks.Close();
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Cancelling the abort lets the thread fall through to the status text and
                // WorkEnded below instead of ending here.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                // Any other failure is logged with context, and the page still reports that it
                // finished.
                DebugLogger.WriteExceptionWithComments(ex, "Retention purge files thread.");
            }

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtStatus.Text = "RetentionActionFinished".GetStringFromResource();
                }));
            
            IsWorking = false;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // WorkEnded reports true whether the purge completed, failed or was aborted.
                WorkEnded(true);
            }));
        }

        private void PageRetentionPurge_Loaded(object sender, RoutedEventArgs e)
        {
            // The purge starts on the first load only; a revisit does not run it again.
            if (!_purgeStarted)
            {
                _purgeStarted = true;
                BeginPurge();
            }
        }
        
        #region IWizardPage Members
        public bool CanGoNext()
        {
            return true;
        }
        public bool CanRevisit()
        {
            return true;
        }
        public WizardItemStatus GetStatus()
        {
            return WizardItemStatus.Complete;
        }
        public string GetStatusText()
        {
            return string.Empty;
        }
        public void Cancel()
        {
            // Abort raises ThreadAbortException inside PurgeFiles, which resets it and still posts
            // the finished status.
            if (_purgeThread != null)
            {
                _purgeThread.Abort();
                _purgeThread = null;
            }
        }
        public bool IsWorking { get; set; }
        public event Action NextTriggered;
        #endregion
    }
}
