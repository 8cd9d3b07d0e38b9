/*
 * Moves or copies a list of documents into a target cabinet as the final step of a retention
 * wizard, starting a background thread the first time the page loads. That thread either rebuilds
 * each document's folder path in the target cabinet or puts the folders under a dated archive
 * drawer, and handles the documents in parallel with one server client per document. GetNewParent
 * walks up a document's parent chain recursively and, at each level, reuses a folder or drawer of
 * the same name in the target or copies it there; locks make each find-or-create step run alone,
 * so two documents with a shared parent don't both create it. After each move,
 * DetermineNewRetention sets the retention fields on the source and the new document. Progress and
 * the final result reach the UI through the dispatcher and the WorkStarted and WorkEnded events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;

using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Ext;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for PageRetentionMoveCabinet.xaml
    /// </summary>
    public partial class PageRetentionMoveCabinet : Page, IWizardPage
    {
        // Properties
        public List<AldenoDocModel> FilesToMove { get; set; }
        /// <summary>
        /// The Loaded handler and the background thread read these properties, so they must be set
        /// before the page first loads; TargetCabinet.Name is also put into the status text.
        /// </summary>
        public AldenoCabinet TargetCabinet { get; set; }
        /// <summary>
        /// True selects MoveToSamePath, which rebuilds each document's folder path in the target
        /// cabinet; false selects MoveToNewArchiveDrawer.
        /// </summary>
        public Boolean CopyPath { get; set; }
        /// <summary>
        /// Chooses MoveType.Copy over MoveType.Move for every document, and also makes
        /// DetermineNewRetention clear retention on the source document.
        /// </summary>
        public Boolean IsCopyFile { get; set; }
        /// <summary>
        /// When null, each moved or copied document is saved with no retention at all.
        /// </summary>
        public IDocumentRetention NewRetention { get; set; }
        
        // Delegates
        public event Action WorkStarted = () => { };
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check even
        /// if no one subscribed.
        /// </summary>
        public event Action<bool> WorkEnded = (b) => { };
        
        // For Threads
        private Object lockSaveFile = new Object();
        /// <summary>
        /// lockSaveDirectory guards the find-or-copy of folders in GetNewParent, and lockSaveDrawer
        /// guards the drawer lookup and copy; lockSaveFile guards MoveDoc, but only in
        /// MoveToSamePath.
        /// </summary>
        private Object lockSaveDirectory = new Object();        
        private Object lockSaveDrawer = new Object();        
        private Thread _moveThread;
        /// <summary>
        /// Keeps a second Loaded event, for example when the wizard returns to this page, from
        /// starting another move.
        /// </summary>
        private bool _moveStarted;
        /// <summary>
        /// Any worker sets this on a server error; MoveFiles then reports it as WorkEnded(false).
        /// </summary>
        private bool _moveFailed;
        
        public PageRetentionMoveCabinet()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PageRetentionMoveCabinet_Loaded);
        }

        private void BeginMove()
        {
            // A background thread, so an unfinished move does not keep the process alive.
            _moveThread = new Thread(MoveFiles);
            _moveThread.IsBackground = true;
            _moveThread.Start();
        }

        /// <summary>
        /// Runs on the background thread started by BeginMove, so every UI change is marshalled
        /// through Dispatcher.BeginInvoke. A WCF fault or missing endpoint for one document is
        /// caught per item, so the loop still finishes; WorkEnded receives false if any server
        /// call failed.
        /// </summary>
        private void MoveFiles()
        {
            // Reset for each run, so a failure from an earlier run is not reported again.
            _moveFailed = false;
            IsWorking = true;
            Dispatcher.BeginInvoke(new Action(() => { 
                WorkStarted();
            }));

            if (CopyPath)
                MoveToSamePath();
            else
                MoveToNewArchiveDrawer();

            // BeginInvoke calls at the same priority run in the order queued, so the finished text
            // and WorkEnded come after every progress update the parallel loop queued.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.txtStatus.Text = "RetentionActionFinished".GetStringFromResource();
            }));

            IsWorking = false;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                WorkEnded(!_moveFailed);
            }));
        }
        

        private void MoveToNewArchiveDrawer()
        {
            // The drawer name is a resource format string filled with today's date in yyyy-MM-dd
            // form, so every run on the same day shares one drawer.
            String archiveDrawerName = String.Format("NewArchiveDrawerPrefix".GetStringFromResource(), DateTime.Now.ToString("yyyy-MM-dd"));
            AldenoDrawer archiveDrawer = null;

            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // An existing drawer with that name in the target cabinet is reused; a new one
                    // is created only when the lookup returns null.
                    archiveDrawer = client.DocGetDrawerByNameAndCabinetId(archiveDrawerName, TargetCabinet.CabinetID);
                    if (archiveDrawer == null)
                    {
                        archiveDrawer = new AldenoDrawer() { DisplayName = archiveDrawerName, CabinetID = TargetCabinet.CabinetID };
                        archiveDrawer = client.DocSaveDrawerToDB(archiveDrawer);
                    }
                }
                catch (System.ServiceModel.EndpointNotFoundException ex) { _moveFailed = true; DebugLogger.WriteException(ex); }
                catch (System.ServiceModel.FaultException<AldenoServerError> err) { _moveFailed = true; err.Detail.RunServerErrorHandler(); } 
                finally { client.CloseOrAbort(); }
            }

            // If the drawer could not be found or created, no document is processed.
            if (archiveDrawer != null)
            {
                int filesMoved = 0;
                Parallel.ForEach(FilesToMove, doc =>
                    {
                        using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                        {
                            try
                            {
                                AldenoDoc movedDoc = null;
                                doc.MoveAction = IsCopyFile ? MoveType.Copy : MoveType.Move;
                                // Passing archiveDrawer makes the top of the rebuilt path a folder
                                // under the archive drawer instead of a drawer in the cabinet.
                                AldenoDirectory parent = GetNewParent(doc.Doc, client, archiveDrawer);
                                // With no parent, the document is not moved, but
                                // DetermineNewRetention still runs with a null newDoc and, when
                                // copying, still clears the source retention.
                                if (parent != null)
                                    movedDoc = doc.MoveDoc(parent.DocID, false);

                                DetermineNewRetention(doc, client, movedDoc);
                            }
                            catch (System.ServiceModel.EndpointNotFoundException ex) { _moveFailed = true; DebugLogger.WriteException(ex); }
                            catch (System.ServiceModel.FaultException<AldenoServerError> err){ _moveFailed = true; err.Detail.RunServerErrorHandler(); } 
                            finally { client.CloseOrAbort(); }
                        }
                        // Every document is counted, failed ones too, so the bar always ends at
                        // 100: with 4 documents the values are 25, 50, 75 and 100.
                        int moved = Interlocked.Increment(ref filesMoved);
                        // Computed inside the iteration so that the queued lambda captures this
                        // iteration's value, not a shared one.
                        double percentDone = (double)moved / (double)FilesToMove.Count * 100d;
                        Dispatcher.BeginInvoke(new Action(() => { pgbStatus.Value = percentDone; }));
                    });
            }
        }

        private void MoveToSamePath()
        {
            int filesMoved = 0;
            Parallel.ForEach(FilesToMove, doc =>
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        AldenoDoc movedDoc = null;
                        AldenoDirectory parent = GetNewParent(doc.Doc, client);
                        // Here MoveDoc runs under a lock, so only one move or copy is in progress
                        // at a time, while the parent lookups before it still run in parallel.
                        lock (lockSaveFile)
                        {
                            doc.MoveAction = IsCopyFile ? MoveType.Copy : MoveType.Move;
                            if (parent != null)
                                movedDoc = doc.MoveDoc(parent.DocID, false);
                        }
                        DetermineNewRetention(doc, client, movedDoc);
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex) { _moveFailed = true; DebugLogger.WriteException(ex); }
                    catch (System.ServiceModel.FaultException<AldenoServerError> err) { _moveFailed = true; err.Detail.RunServerErrorHandler(); }
                    finally { client.CloseOrAbort(); }
                }
                int moved = Interlocked.Increment(ref filesMoved);
                double percentDone = (double)moved / (double)FilesToMove.Count * 100d;
                Dispatcher.BeginInvoke(new Action(() => { pgbStatus.Value = percentDone; }));
            });
        }

        /// <summary>
        /// Saves retention fields through the given client: when copying, the source loses its
        /// retention; the new document, if any, takes NewRetention's four values, or is cleared
        /// when NewRetention is null.
        /// </summary>
        private void DetermineNewRetention(AldenoDocModel doc, ServerTasksClient client, AldenoDoc newDoc)
        {
            if (IsCopyFile)
            {
                // DateTime.MinValue is used here to mean no retention date.
                doc.RetentionDate = DateTime.MinValue; // No value
                doc.RetentionProtectDelete = false;
                doc.RetentionProtectModify = false;
                doc.RetentionSuggestedAction = SuggestedRetentionAction.No_; // no retention on existing doc
                client.DocSaveFileToDB(doc.Doc as AldenoFile);
            }
            if (newDoc != null)
            {
                if (NewRetention != null)
                {
                    newDoc.RetentionDate = NewRetention.RetentionDate;
                    newDoc.RetentionProtectDelete = NewRetention.RetentionProtectDelete;
                    newDoc.RetentionProtectModify = NewRetention.RetentionProtectModify;
                    newDoc.RetentionSuggestedAction = NewRetention.RetentionSuggestedAction;
                    client.DocSaveFileToDB(newDoc as AldenoFile);
                }
                else
                {
                    newDoc.RetentionDate = DateTime.MinValue; // No value
                    newDoc.RetentionProtectDelete = false;
                    newDoc.RetentionProtectModify = false;
                    newDoc.RetentionSuggestedAction = SuggestedRetentionAction.No_; // no retention on new doc
                    client.DocSaveFileToDB(newDoc as AldenoFile);
                }
            }
        }

        /// <summary>
        /// Returns the folder or drawer in the target that matches child's parent, creating missing
        /// levels from the top down. Example: a document in Drawer D / Folder F calls
        /// GetNewParent(F's child), which fetches F; F has a parent, so it recurses on F, which
        /// fetches D; D has no parent, so it recurses on D, which finds or copies drawer D' in the
        /// target; back in the F level, F' is found under D' or copied there, and the document goes
        /// into F'.
        /// </summary>
        private AldenoDirectory GetNewParent(AldenoDoc child, ServerTasksClient client, AldenoDrawer archiveDrawer = null)
        {
            try
            {
                if (child.ParentID > 0)
                {
                    AldenoDirectory oldParent = client.DocGetParentByChildId(child.DocID);
                    // A parent with ParentID 0 is a top-level drawer, so its own lookup is done by
                    // the recursive call on it.
                    if (oldParent.ParentID > 0)
                    {
                        AldenoDirectory newGrandParent = GetNewParent(oldParent, client, archiveDrawer);
                        // A null from any higher level passes down, so the document is not moved.
                        if (newGrandParent == null)
                            return null;
                        lock (lockSaveDirectory)
                        {
                            var doc = client.DocGetDocByNameAndParentId(oldParent.DisplayName, newGrandParent.DocID) as AldenoDirectory;
                            if (doc == null)
                                doc = client.DocMoveItem(oldParent, newGrandParent.DocID, MoveType.Copy, false, null) as AldenoDirectory;
                            return doc;
                        }
                    }
                    else
                        return GetNewParent(oldParent, client, archiveDrawer);
                }
                else
                {
                    if (archiveDrawer == null)
                    {
                        lock (lockSaveDrawer)
                        {
                            // Reuses a drawer of the same name in the target cabinet, else copies
                            // child there as a drawer.
                            return client.DocGetDrawerByNameAndCabinetId(child.DisplayName, TargetCabinet.CabinetID) ??
                                client.DocMoveDrawer(child as AldenoDrawer, TargetCabinet.CabinetID, MoveType.Copy, false, null);
                        }
                    }
                    else
                    {
                        lock (lockSaveDirectory)
                        {
                            var doc = client.DocGetDocByNameAndParentId(child.DisplayName, archiveDrawer.DocID) as AldenoDirectory;
                            if (doc == null)
                                doc = client.DocMoveItem((child as AldenoDirectory).Clone() as AldenoDirectory, archiveDrawer.DocID, MoveType.Copy, false, null) as AldenoDirectory;
                            return doc;
                        }
                    }
                }
            }
            catch (System.ServiceModel.FaultException<AldenoServerError> err) { _moveFailed = true; err.Detail.RunServerErrorHandler(); }
            return null;
        }
        
        private void PageRetentionMoveCabinet_Loaded(object sender, RoutedEventArgs e)
        {
            // The localized verb depends on IsCopyFile and is put into the status text below.
            String action = IsCopyFile ? "Copying".GetStringFromResource() : "Moving".GetStringFromResource();
            // txtStatus.Text holds a format string from the XAML: {0} is the action and {1} is the
            // cabinet name. The move starts as soon as the page first loads, with no confirmation
            // step; a revisit does not run it again.
            txtStatus.Text = String.Format(txtStatus.Text, action, TargetCabinet.Name).Trim();
            if (!_moveStarted)
            {
                _moveStarted = true;
                BeginMove();
            }
        }


        public bool CanGoNext()
        {
            return true;
        }

        public bool CanRevisit()
        {
            return true;
        }

        public event Action NextTriggered;

        /// <summary>
        /// Reports Completed at all times, even while the move is still running; IsWorking is the
        /// flag that shows progress.
        /// </summary>
        public WizardItemStatus GetStatus()
        {
            return WizardItemStatus.Completed;
        }

        public string GetStatusText()
        {
            return String.Empty;
        }

        /// <summary>
        /// Stops the background move if it is still running and drops the thread reference.
        /// </summary>
        public void Cancel()
        {
            if (_moveThread != null && _moveThread.IsAlive)
                _moveThread.Abort();

            _moveThread = null;
        }

        /// <summary>
        /// Set true and false by MoveFiles on the background thread.
        /// </summary>
        public bool IsWorking
        {
            get;
            set;
        }
    }
}
