/*
 * A wizard page that, on its first load, exports the chosen documents to a Windows directory on a
 * background thread and then either deletes each one or rewrites its retention settings.
 * ExportFiles runs the export, then visits every file in parallel with its own server task client.
 * All UI changes (progress bar, status text, error viewer, WorkStarted and WorkEnded) are posted
 * through Dispatcher.BeginInvoke. FilesToExport, ExportDirectory, RetentionAction and NewRetention
 * must be set before the page loads, because the load handler starts the thread. Cancel aborts the
 * thread if it is still running.
 */
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for PageRetentionMoveWindows.xaml
    /// </summary>
    public partial class PageRetentionMoveWindows : Page, IWizardPage
    {
        // Events
        public event Action WorkStarted = () => { };
        /// <summary>
        /// Both events start with empty handlers, so ExportFiles can raise them without checking
        /// for subscribers.
        /// </summary>
        public event Action<bool> WorkEnded = b => { };

        // Properties
        public List<AldenoDocModel> FilesToExport { get; set; }
        public string ExportDirectory { get; set; }
        /// <summary>
        /// With Delete, files are removed after an export that produced no messages; with any other
        /// value, files are kept and their retention fields are rewritten.
        /// </summary>
        public SuggestedRetentionAction RetentionAction { get; set; }
        /// <summary>
        /// When this is null, kept files have their retention cleared (DateTime.MinValue, no
        /// protection, action None) instead of receiving copied values.
        /// </summary>
        public IDocumentRetention NewRetention { get; set; }
        
        // Members
        private Thread _purgeThread;
        private bool _exportStarted;
        
        public PageRetentionMoveWindows()
        {
            InitializeComponent();
            Loaded += PageRetentionMoveWindows_Loaded;
        }

        // Private Methods
        private void BeginExport()
        {
            // The field keeps the thread so Cancel can abort it, and IsBackground stops an
            // unfinished export from keeping the process alive on exit.
            _purgeThread = new Thread(ExportFiles);
            _purgeThread.IsBackground = true;
            _purgeThread.Start();
        }
        
        /// <summary>
        /// Exports files to disk.
        /// </summary>
        private void ExportFiles()
        {
            IsWorking = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WorkStarted();
            }));

            // The export calls this from the worker thread, so each value is posted to the UI
            // thread before it touches pgbStatus.
            Action<double> progress = p =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                 {
                     pgbStatus.Value = p;
                 }));
            };

            
            // The returned message collection drives what happens next: an empty collection allows
            // the deletes below and skips the error dialog.
            var messages = weldeRel.Classes.Util.AldenoImportExport.ExportToWindows(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port, ExportDirectory, FilesToExport.ConvertAll(d => d.Doc), true, true, progress, true);

            // Update retention or delete
            Parallel.ForEach(FilesToExport, decorator =>
            {
                // Each parallel iteration opens its own server task client instead of sharing one
                // client across threads.
                using (var tasks = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // Files are deleted when the action is Delete, but only if the export
                        // produced no error messages.
                        if (RetentionAction == SuggestedRetentionAction.Delete)
                        {
                            if (messages.Count == 0)
                                decorator.Delete();
                        }
                        else
                        {
                            // On the non-delete path, only AldenoFile documents have their
                            // retention rewritten; other document types are left as they are.
                            if (decorator.Doc is AldenoFile)
                            {
                                // Only update retention if not null.
                                if (NewRetention != null)
                                {
                                    var fileToSave = (AldenoFile)decorator.Doc;
                                    fileToSave.RetentionDate = NewRetention.RetentionDate;
                                    fileToSave.RetentionProtectDelete = NewRetention.RetentionProtectDelete;
                                    fileToSave.RetentionProtectModify = NewRetention.RetentionProtectModify;
                                    fileToSave.RetentionSuggestedAction = NewRetention.RetentionSuggestedAction;
                                    tasks.DocSaveFileToDB(fileToSave);
                                }
                                else
                                {
                                    var fileToSave = (AldenoFile)decorator.Doc;
                                    fileToSave.RetentionDate = DateTime.MinValue;
                                    fileToSave.RetentionProtectDelete = false;
                                    fileToSave.RetentionProtectModify = false;
                                    fileToSave.RetentionSuggestedAction = SuggestedRetentionAction.None;
                                    tasks.DocSaveFileToDB(fileToSave);
                                }
                            }
                        }
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        // A missing endpoint is only logged for this file, and the other parallel
                        // iterations continue.
                        DebugLogger.WriteException(ex);
                    }
                    catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    finally
                    {
                        // Releases the per-file client whether the save or delete succeeded or
                        // failed.
                        tasks.CloseOrAbort();
                    }
                }
            });


            // Parallel.ForEach returns only after every file is handled, so this report follows
            // the whole per-file pass.
            if (messages.Count > 0)
            {
                var messageBuilder = new StringBuilder();
                messageBuilder.Append("UserControlExportToWindowsErrorsOccurred".GetStringFromResource());
                foreach (var s in messages)
                {
                    // Each message becomes a tab-indented line; for example, a message "x" appends
                    // "\t- x\n".
                    messageBuilder.AppendFormat("\t- {0}\n", s);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WindowExceptionViewer.Show(Application.Current.MainWindow, messageBuilder.ToString());
                    }));
            }

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtStatus.Text = "RetentionActionFinished".GetStringFromResource();
                }));

            // IsWorking is cleared before WorkEnded is posted, so a WorkEnded handler sees the
            // page as idle.
            IsWorking = false;

            Dispatcher.BeginInvoke(new Action(() =>
                {
                    // WorkEnded always reports true, including after export messages were shown.
                    WorkEnded(true);
                }));
        }
        #region EventHandlers
        private void PageRetentionMoveWindows_Loaded(object sender, RoutedEventArgs e)
        {
            // The current status text is used as a format string, with ExportDirectory as argument
            // {0}.
            txtStatus.Text = string.Format(txtStatus.Text, ExportDirectory);

            // The export starts on the first load only; a revisit does not run it again.
            if (!_exportStarted)
            {
                _exportStarted = true;
                BeginExport();
            }
        }
        #endregion EventHandlers

        #region IWizardPage
        /// <summary>
        /// The page never blocks navigation and always reports itself complete, even while the
        /// export is running.
        /// </summary>
        public bool CanGoNext()
        {
            return true;
        }
        public bool CanRevisit()
        {
            return true;
        }
        public string GetStatusText()
        {
            return string.Empty;
        }
        public WizardItemStatus GetStatus()
        {
            return WizardItemStatus.Complete;
        }
        public bool IsWorking { get; set; }
        public event Action NextTriggered;
        public void Cancel()
        {
            // Abort is called only on a thread that is still alive; the reference is cleared in
            // every case.
            if (_purgeThread != null && _purgeThread.IsAlive)
            {
                _purgeThread.Abort();
            }
            _purgeThread = null;
        }
        #endregion
    }
}
