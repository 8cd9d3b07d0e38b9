/*
 * Stores dropped local files and folders into the document server, and runs the main window's
 * background polling threads. StoreDirectory saves or reuses a drawer or directory, then passes
 * each visible child to StoreItem. StoreFile asks for a profile and a name-clash action on the UI
 * thread through Dispatcher.Invoke, then uploads through SendFileToServer. The fields
 * applyProfileToAllItems, profileToApply and sendFileToMelreRa carry dialog choices from one item
 * of a drop to the next, and storedFiles collects uploaded files. Each Start method for the
 * RightSignature, client-task, watched-folder and Accpac threads first stops the thread it
 * replaces, and creates the new one as a background thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using selnoTo.Pages;
using weldeRel.Ext;
using System.IO;
using weldeRel.Data;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using melvaLia.GUI;
using weldeRel.Classes;
using weldeRel.Commands;
using selnoTo.Windows;
using System.Windows.Threading;
using Infragistics.Controls.Menus;
using Infragistics.Windows.OutlookBar;
using melvaLia.GUI.Client;
using weldeRel.Settings;

namespace selnoTo
{
    public partial class winMainWindow : 
        XamRibbonWindow,
        IFileMoveStatus
    {
        /// <summary>
        /// Stores a local folder under targetParent and then walks its contents. Nothing happens
        /// when itemPath is not an existing directory. A cancel in the profile dialog throws a
        /// plain Exception to the caller before anything is saved for this folder.
        /// </summary>
        private void StoreDirectory(string itemPath, DocModelBase targetParent, List<AldenoDocPermissions> newPermissions)
        {
            // Set only after the server save returns. It decides whether the method goes on to
            // permissions and children or returns early.
            var targetParentRefresh = false;

            if (Directory.Exists(itemPath))
            {
                var directoryName = Path.GetFileName(itemPath);
                AldenoDirectory newDirectory;
                // A target whose DocID is below 1, such as 0, gets a drawer in its cabinet. Any
                // other target gets a directory, which also copies the target's ProfileID as its
                // starting profile.
                if (targetParent.DocID < 1)
                {
                    newDirectory = new AldenoDrawer
                    {
                        DisplayName = directoryName,
                        CabinetID = targetParent.CabID,
                        ParentID = targetParent.DocID
                    };
                }
                else
                {
                    newDirectory = new AldenoDirectory
                    {
                        DisplayName = directoryName,
                        CabinetID = targetParent.CabID,
                        ParentID = targetParent.DocID,
                        ProfileID = targetParent.ProfileID
                    };
                }
                // The profile dialog edits this model, and its Profile is read once the loop ends.
                var decorator = new AldenoDirectoryModel(newDirectory);

                AldenoDoc existingDir = null;
                // Each pass may show the profile dialog, then looks for a same-named item in the
                // target. A same-named directory is reused and ends the loop. A same-named file
                // shows a message and leaves existingDir set, so the next pass shows the profile
                // dialog again even when apply-to-all is on.
                do
                {
                    // The dialog is skipped only on a first pass with apply-to-all already on. For
                    // example, after the user ticks apply-to-all on the first folder of a drop,
                    // later folders get no dialog unless they clash with a file.
                    if (!this.applyProfileToAllItems || existingDir != null)
                    {
                        var canceled = false;
                        // Invoke blocks this worker thread until the modal dialog closes on the UI
                        // thread. Because of this, canceled and the shared flags are set before
                        // they are read below.
                        this.Dispatcher.Invoke((Action)(() =>
                        {
                            var userControl = new UserControlEditDocProfile(false, false, false, false);
                            userControl.IsFile = false;
                            userControl.ShowApplyToAllItems = true;
                            userControl.ItemsAreBeingDraggedIntoACabinet = itemsAreBeingDraggedIntoACabinet;
                            userControl.ApplyToAllItems = this.applyProfileToAllItems;
                            userControl.SendToMelreRa = this.sendFileToMelreRa;
                            userControl.ProfileInfo = decorator;
                            var dlg = new WindowModalDialog(userControl, this.Title);
                            var result = dlg.ShowDialog(this);
                            // ShowDialog returns a nullable bool, and a null result counts as a
                            // cancel, the same as false.
                            if (!result.GetValueOrDefault())
                            {
                                canceled = true;
                            }

                            // These flags are written back even on cancel, so the user's choice of
                            // "apply to all" and "melrera" sticks for later items in the
                            // same drop.
                            this.applyProfileToAllItems = userControl.ApplyToAllItems;
                            this.sendFileToMelreRa = userControl.SendToMelreRa;
                        }));
                        if (canceled)
                        {
                            throw new Exception();
                        }

                        if (this.applyProfileToAllItems)
                        {
                            // Later items of the drop that skip the dialog take this profile.
                            this.profileToApply = decorator.Profile;
                        }
                    }

                    existingDir = this.GetExistingItem(newDirectory.DisplayName, targetParent);
                    if (existingDir != null)
                    {
                        if (existingDir is AldenoFile)
                        {
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                MessageBox.Show(this, StringExt.GetStringFromResource("FileWithSameNameAlreadyExists"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                            }));
                        }
                        else
                        {
                            // A reused directory keeps existingDir non-null, so the save and the
                            // permission step below are skipped and the children are merged into
                            // it.
                            newDirectory = existingDir as AldenoDirectory;
                            break;
                        }
                    }
                } while (existingDir != null);

                // The apply-to-all profile wins over the one edited for this item. For a reused
                // directory these assignments change only the local object, since no save follows.
                if (this.applyProfileToAllItems)
                {
                    newDirectory.Profile = this.profileToApply;
                    newDirectory.ProfileID = this.profileToApply.ProfileID;
                }
                else
                {
                    newDirectory.Profile = decorator.Profile;
                    newDirectory.ProfileID = decorator.Profile.ProfileID;
                }
                if (existingDir == null)
                {
                    // The object the server returns replaces newDirectory, so the children are
                    // parented to the saved copy.
                    using (var client = ServerTaskClientExt.GetServerTaskClient())
                    {
                        try
                        {
                            if (newDirectory is AldenoDrawer)
                            {
                                newDirectory = client.DocSaveDrawerToDB(newDirectory as AldenoDrawer);
                            }
                            else
                            {
                                newDirectory = client.DocSaveDirectoryToDB(newDirectory);
                            }
                            // Only set when the save reached the server. On connection or server
                            // faults, permissions are not applied, and the children are not
                            // attempted.
                            targetParentRefresh = true;
                        }
                        catch (EndpointNotFoundException epnfe)
                        {
                            // A connection failure is only logged. targetParentRefresh stays
                            // false, so the method returns without permissions or children.
                            DebugLogger.WriteLine("UserControlStoreDialog", "Failed to talk to server in " + "StoreDirectory" + "");
                            DebugLogger.WriteException(epnfe);
                        }
                        catch (FaultException<AldenoServerError> fefawEx)
                        {
                            // The fault detail goes to the shared error handler, and the folder is
                            // skipped in the same way. Other exception types leave the method.
                            AldenoUtil.RunServerErrorHandler(fefawEx.Detail);
                        }
                    }

                    if (targetParentRefresh)
                    {
                        // ApplyPermissionsNewItem is expected to return the same kind of item. If
                        // it does not, the cast to AldenoDirectory yields null, and the model
                        // built below would wrap null.
                        newDirectory = (ApplyPermissionsNewItem(newDirectory, newPermissions)) as AldenoDirectory;
                    }
                    else
                    {
                        return;
                    }
                }

                // Rebuilt so that children go under the saved or reused directory rather than the
                // object built before the save.
                decorator = new AldenoDirectoryModel(newDirectory);

                // Entries marked hidden or system are skipped. Each remaining entry goes to
                // StoreItem with the same permissions list and the new directory's model as its
                // target.
                Action<IEnumerable<FileSystemInfo>> storeItemFromList = (items) =>
                {
                    foreach (var item in items)
                    {
                        if ((item.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                        {
                            this.StoreItem(item.FullName, decorator, newPermissions);
                        }
                    }
                };
                var dirInfo = new DirectoryInfo(itemPath);
                // Subdirectories are passed before files.
                storeItemFromList(dirInfo.GetDirectories());
                storeItemFromList(dirInfo.GetFiles());
            }
        }

        /// <summary>
        /// Stores one file under targetParent. A missing path does nothing, and a locked file or a
        /// target without edit permission only shows a message. On UNKNOWN_ERROR the user is asked
        /// to retry, and each Yes adds a nested call. NO_CONNECTION is not retried.
        /// </summary>
        private void StoreFile(string file, DocModelBase targetParent, List<AldenoDocPermissions> newPermissions)
        {
            // Starts at SUCCESS so that every path that never reaches the server skips the retry
            // prompt.
            StoreOperationResult soResult = StoreOperationResult.SUCCESS;

            if (File.Exists(file))
            {
                if (!StringExt.IsFileLocked(file))
                {
                    if (targetParent.Doc.Permissions.UserCanEdit)
                    {
                        ActionToExisting action = ActionToExisting.Default;
                        var fileName = Path.GetFileName(file);
                        // -1 stands for no existing item and is sent to the server as
                        // ExistingDocID.
                        var existingDocID = -1L;

                        var newFile = new AldenoFile { DisplayName = fileName, CabinetID = targetParent.CabID, ParentID = targetParent.DocID, ProfileID = targetParent.ProfileID };
                        var decorator = new AldenoFileModel(newFile);

                        AldenoDoc existingFile = null;
                        // Repeats only while a same-named item exists and no action has been
                        // chosen. Dismissing the existing-item dialog leaves action at Default, so
                        // the loop runs again and shows the profile dialog first.
                        do
                        {
                            if (!this.applyProfileToAllItems || (existingFile != null)) 
                            {
                                var canceled = false;
                                this.Dispatcher.Invoke((Action)(() =>
                                {
                                    var userControl = new UserControlEditDocProfile(false, false, false, false);
                                    userControl.IsFile = true;
                                    userControl.ShowApplyToAllItems = true;
                                    userControl.ItemsAreBeingDraggedIntoACabinet = itemsAreBeingDraggedIntoACabinet;
                                    userControl.ApplyToAllItems = this.applyProfileToAllItems;
                                    userControl.SendToMelreRa = this.sendFileToMelreRa;
                                    userControl.ProfileInfo = decorator;
                                    var dlg = new WindowModalDialog(userControl, this.Title);
                                    var result = dlg.ShowDialog(this);
                                    if (!result.GetValueOrDefault())
                                    {
                                        canceled = true;
                                    }

                                    this.applyProfileToAllItems = userControl.ApplyToAllItems;
                                    this.sendFileToMelreRa = userControl.SendToMelreRa;
                                }));
                                if (canceled)
                                {
                                    // A cancel drops the files gathered for the melrera in
                                    // this drop, then aborts the whole drop with a plain
                                    // Exception.
                                    storedFiles.Clear();
                                    throw new Exception();
                                }
                                if (this.applyProfileToAllItems) 
                                {
                                    this.profileToApply = decorator.Profile; 
                                }
                            }

                            // The match ignores case, so "Report.PDF" clashes with an existing
                            // "report.pdf".
                            existingFile = this.GetExistingItem(newFile.DisplayName, targetParent);
                            if (existingFile != null)
                            {
                                // The dialog chooses what happens to the name clash, and the
                                // chosen action is sent with the upload.
                                this.Dispatcher.Invoke((Action)(() =>
                                {
                                    var userControl = new UserControlStoreActionExisting();
                                    userControl.Setup(file, existingFile);
                                    var dlg = new WindowModalDialog(userControl, this.Title);
                                    var result = dlg.ShowDialog(this);
                                    if (!result.GetValueOrDefault())
                                    {
                                        // This return leaves the lambda only, not StoreFile.
                                        return;
                                    }

                                    action = userControl.Action;
                                }));
                                // Taken from the clashing item so the server can tell which
                                // document the action applies to.
                                existingDocID = existingFile.DocID;
                            }
                        }
                        while (existingFile != null && (action == ActionToExisting.Default));
                        

                        // The file stays open until the server call in SendFileToServer succeeds
                        // and closes it. On a failed send this method closes it after the call.
                        ProgressStream stream = new ProgressStream(File.OpenRead(file));
                        stream.Doc = newFile;
                        stream.BytesRead += this.stream_BytesRead;
                        // The size is read from the open stream before the upload starts.
                        newFile.SizeInBytes = stream.Length;
                        newFile.ExistingDocID = existingDocID;

                        if (this.applyProfileToAllItems)
                        {
                            newFile.Profile = this.profileToApply;
                            newFile.ProfileID = this.profileToApply.ProfileID;
                        }
                        else
                        {
                            newFile.ProfileID = decorator.Profile.ProfileID;
                            newFile.Profile = decorator.Profile;
                        }

                        // Bundles the metadata, the open stream, the clash action and the current
                        // user id into the single DocStoreFile request.
                        var eStream = new AldenoFileStream()
                            {
                                File = newFile,
                                Stream = stream,
                                Action = action,
                                UserID = AldenoUser.Current.UserID,
                            };

                        try
                        {
                            soResult = this.SendFileToServer(eStream, newPermissions);
                        }
                        finally
                        {
                            stream.Close();
                        }

                        // Runs after every attempt, successful or not. A parent that is not
                        // IRefreshable turns into null here, and then no refresh happens.
                        this.SendFileToServer_Finished(targetParent as IRefreshable);
                    }
                    else
                    {
                        // Shown directly, not through the Dispatcher as the dialogs above are.
                        MessageBox.Show(
                            StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"),
                            StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));
                    }
                }
                else
                {
                    MessageBox.Show(
                        StringExt.GetStringFromResource("ErrorFilesAreLocked"),
                        StringExt.GetStringFromResource("ErrorFileAreLockedTitle"));
                }
            }

            if (soResult == StoreOperationResult.UNKNOWN_ERROR)
            {
                // For example, when report.pdf fails with UNKNOWN_ERROR, a Yes runs StoreFile
                // again from the start, including its dialogs unless apply-to-all is on.
                if (MessageBox.Show("Error during saving file " + Path.GetFileName(file) + ". Do you want to try again?", "Error saving file", MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes)
                {
                    StoreFile(file, targetParent, newPermissions);
                }
            }

            return;
        }

        /// <summary>
        /// Uploads one file stream and maps the outcome. Success returns SUCCESS, endpoint and
        /// server faults return NO_CONNECTION, and any other exception returns UNKNOWN_ERROR. A
        /// null stream returns SUCCESS without a server call.
        /// </summary>
        private StoreOperationResult SendFileToServer(AldenoFileStream stream, List<AldenoDocPermissions> newPermissions)
        {
            var toReturn = StoreOperationResult.SUCCESS;
            if (stream != null)
            {
                // Permissions are applied only when this is set, which happens right after the
                // server accepts the upload.
                var hadSuccessfulPortionOfTask = false;
                AldenoFile newFile = null;
                using (var taskClient = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // The server's reply carries the stored file, and that copy, not the local
                        // newFile, is used from here on.
                        AldenoFileMessage messageIn = taskClient.DocStoreFile(stream);
                        newFile = messageIn.File;
                        stream.Stream.Close();
                        hadSuccessfulPortionOfTask = true;

                        // Files go to the melrera list only when the user chose that option
                        // and the items are not being dragged into a cabinet.
                        if (this.sendFileToMelreRa && !this.itemsAreBeingDraggedIntoACabinet)
                        {
                            // Wraps the copy returned by the server, so the list holds the stored
                            // document rather than the local one.
                            this.storedFiles.Add(new AldenoFileModel(messageIn.File));
                        }
                    }
                    catch (EndpointNotFoundException epnfe)
                    {
                        DebugLogger.WriteLine("UserControlStoreDialog", "Failed to talk to server in " + "SendFileToServer" + "");
                        DebugLogger.WriteException(epnfe);
                        toReturn = StoreOperationResult.NO_CONNECTION;
                    }
                    catch (FaultException<AldenoServerError> fefawEx)
                    {
                        AldenoUtil.RunServerErrorHandler(fefawEx.Detail);
                        toReturn = StoreOperationResult.NO_CONNECTION;
                    }
                    catch (Exception e)
                    {
                        DebugLogger.WriteExceptionWithComments(e, string.Format("Attempting to send file: {0}", stream.File.DisplayName));
                        toReturn = StoreOperationResult.UNKNOWN_ERROR;
                    }
                }

                if (hadSuccessfulPortionOfTask)
                {
                    // Runs after the using block has disposed of the upload client.
                    // ApplyPermissionsNewItem opens its own work for the permissions.
                    newFile = (ApplyPermissionsNewItem(newFile, newPermissions) as AldenoFile);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// This message is taken as a callback after SendFileToServer
        /// You will typically call Refresh over the ParentDir.
        /// </summary>
        /// <param name="parent"></param>
        private void SendFileToServer_Finished(IRefreshable parent)
        {
            // A target that is not refreshable reaches here as null, and nothing happens.
            if (parent != null)
            {
                parent.Refresh();
            }
        }

        /// <summary>
        /// Raised on the uploading thread as bytes are read. BeginInvoke queues the status update
        /// without waiting, so the upload is not held up by the UI. The document's DocID is used
        /// both as the id and, as text, as a key.
        /// </summary>
        private void stream_BytesRead(object sender, ProgressStreamReportEventArgs args)
        {
            UpdateFileStatusArgs e = new UpdateFileStatusArgs(((ProgressStream)sender).Doc.DocID, ((ProgressStream)sender).Doc.DisplayName, 
                args.StreamLength, args.StreamPosition, false, ((ProgressStream)sender).Doc.DocID.ToString(), false);
            this.Dispatcher.BeginInvoke(new Action<UpdateFileStatusArgs>(UpdateFileStatus), e);
        }

        /// <summary>
        /// Returns the document of the first child whose display name matches, ignoring case, or
        /// null when there is none. targetParent must implement IContentGridDisplayLoadable;
        /// otherwise the as-cast yields null and the member access throws.
        /// </summary>
        private AldenoDoc GetExistingItem(string targetName, DocModelBase targetParent)
        {
            foreach (var item in (targetParent as IContentGridDisplayLoadable).FilesAndDirectories)
            {
                if (string.Compare(targetName, item.DisplayName, true) == 0)
                {
                    return item.Doc;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces any running signature thread, but starts a new one only when the account is set
        /// up. Otherwise the method just leaves the old thread stopped.
        /// </summary>
        private void StartRightSignatureTasksThread()
        {
            this.StopRightSignatureTasksThread();

            if (weldeRel.Classes.RightSignature.RightSignatureUtil.IsAccountSetup())
            {
                // MinValue makes the first pass of the loop call the server at once.
                this._lastSignedDocumentsCheck = DateTime.MinValue;

                this._rightSignatureTasksThread = new Thread(new ThreadStart(this.RightSignatureTasksLoop));
                this._rightSignatureTasksThread.Name = "RightSignature Tasks";
                // A background thread does not keep the process alive once the foreground threads
                // end.
                this._rightSignatureTasksThread.IsBackground = true;
                this._rightSignatureTasksThread.Start();
            }
        }

        private void StopRightSignatureTasksThread()
        {
            // The field is cleared whether or not the thread was still running, so a later Start
            // begins clean.
            if ((this._rightSignatureTasksThread != null) && this._rightSignatureTasksThread.IsAlive)
            {
                this._rightSignatureTasksThread.Abort();
            }
            this._rightSignatureTasksThread = null;
        }

        /// <summary>
        /// Wakes every 5 seconds, while CheckForSignedDocuments limits server calls to one per 60
        /// seconds. An exception is logged and the loop carries on.
        /// </summary>
        private void RightSignatureTasksLoop()
        {
            while (true)
            {
                try
                {
                    this.CheckForSignedDocuments();
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "RightSignature Task Loop: CheckForSignedDocuments()");
                }

                Thread.Sleep(5000);
            }
        }

        private void CheckForSignedDocuments()
        {
            // No server call is made while there is no user or while UserID is 0 or below.
            if (AldenoUser.Current != null && AldenoUser.Current.UserID > 0)
            {
                // For example, 55 seconds after the last check the pass is skipped, and at 60
                // seconds or more it calls the server. With 5-second wakeups that gives about one
                // call a minute.
                if ((DateTime.Now - this._lastSignedDocumentsCheck).TotalSeconds >= 60)
                {
                    using (var tasksClient = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                    {
                        try
                        {
                            tasksClient.AutoStoreSignedDocuments();
                        }
                        catch (EndpointNotFoundException epnfe)
                        {
                            DebugLogger.WriteException(epnfe);
                        }
                        catch (FaultException<AldenoServerError> fefawEx)
                        {
                            AldenoUtil.RunServerErrorHandler(fefawEx.Detail);
                        }
                        catch (Exception ex)
                        {
                            DebugLogger.WriteException(ex);
                        }
                    }

                    // Updated even after a failed call, so failures also wait a full minute before
                    // the next try.
                    this._lastSignedDocumentsCheck = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// The timestamps are reset to MinValue so that the new loop's first pass checks both
        /// message kinds immediately.
        /// </summary>
        private void StartClientTasksThread()
        {
            this._lastSystemMessageCheck = DateTime.MinValue;
            this._lastWorkflowMessageCheck = DateTime.MinValue;

            this.StopClientTasksThread();

            this._clientTasksThread = new Thread(new ThreadStart(this.ClientTasksLoop));
            this._clientTasksThread.Name = "Client Tasks";
            this._clientTasksThread.IsBackground = true;
            this._clientTasksThread.Start();
        }

        private void StopClientTasksThread()
        {
            if ((this._clientTasksThread != null) && this._clientTasksThread.IsAlive)
            {
                this._clientTasksThread.Abort();
            }
            this._clientTasksThread = null;
        }

        /// <summary>
        /// Runs the three client checks in turn. Each check sits in its own try, so one failing
        /// check does not skip the others in that pass.
        /// </summary>
        private void ClientTasksLoop()
        {
            try
            {
                // This thread task is used to control background tasks done on the client, such as
                // syncronizing. This need to be the entry point for such comparisons.
                while (true)
                {
                    try
                    {
                        this.CheckSystemMessages(false);
                    }
                    catch (Exception ex)
                    {
                        weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Client Task Loop: Check System Messages");
                    }

                    try
                    {
                        this.CheckWorkflowMessages();
                    }
                    catch (Exception ex)
                    {
                        weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Client Task Loop: Check Workflow Messages");
                    }

                    try
                    {
                        this.CheckForReleasedFiles();
                    }
                    catch (Exception ex)
                    {
                        weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Client Task Loop: Check Released Files");
                    }

                    // The same wait value is used by the watched-folder thread between folder
                    // scans.
                    Thread.Sleep(_watchedFolderWaitTime);
                }
            }
            catch (ThreadAbortException)
            {
                // ResetAbort stops the abort from being raised again at the end of the catch, so
                // the thread ends by returning normally.
                Thread.ResetAbort();
            }
        }

        private void CheckSystemMessages(bool forced = false)
        {
            // The lock keeps a forced call made from another thread from overlapping the loop's
            // periodic call.
            lock (this.lockCheckSystemMessages)
            {
                if (AldenoUser.Current != null && AldenoUser.Current.UserID > 0)
                {
                    // For example, a check 4 seconds after the last one is skipped unless forced
                    // is true, and one at 10 seconds or later goes ahead.
                    if ((DateTime.Now - this._lastSystemMessageCheck).TotalSeconds >= 10 || forced)
                    {
                        using (var clietTasks = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                        {
                            try
                            {
                                var list = clietTasks.UserGetSystemMessages();
                                this.LoadSystemMessages(list);
                            }
                            catch (EndpointNotFoundException epnfe)
                            {
                                DebugLogger.WriteException(epnfe);
                            }
                            catch (FaultException<AldenoServerError> fefawEx)
                            {
                                AldenoUtil.RunServerErrorHandler(fefawEx.Detail);
                            }
                            catch (Exception ex)
                            {
                                DebugLogger.WriteException(ex);
                            }
                        }

                        // Set inside the lock and even after a failed call, so the next periodic
                        // check waits the full 10 seconds.
                        this._lastSystemMessageCheck = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the server's assigned workflow items with the ids the workflow area already
        /// shows. It raises one WorkflowPending message with the count of new ones, then reloads
        /// the area.
        /// </summary>
        private void CheckWorkflowMessages()
        {
            if (AldenoUser.Current != null && AldenoUser.Current.UserID > 0)
            {
                if ((DateTime.Now - this._lastWorkflowMessageCheck).Minutes >= 1)
                {
                    using (var clietTasks = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                    {
                        try
                        {
                            var docsAssigned = clietTasks.DocGetUserAssignedWorkflowItems();
                            var knownDocArray = this._mainOutLookPage.ucWorkflowArea.PendingDocIDs().ToArray();

                            int deltaPending = 0;
                            // For example, assigned ids {5, 7, 9} against known ids {5} give
                            // deltaPending 2, and the notice carries the Value "2".
                            if (docsAssigned != null)
                            {
                                foreach (var doc in docsAssigned)
                                {
                                    var found = false;
                                    foreach (var knownDocID in knownDocArray)
                                    {
                                        if (knownDocID == doc.DocID)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found) deltaPending++;
                                }
                                // When the server returns a list, the standing pending message is
                                // removed from every viewer. A null list adds it instead, and
                                // deltaPending stays 0.
                                this.ucSystemMessagesViewer.RemoveMessageAllViewers(new AldenoSystemMessageModel(this.pendingMessage));
                            }
                            else
                            {
                                this.ucSystemMessagesViewer.AddNewMessagesAllViewers(new List<AldenoSystemMessage>() { this.pendingMessage });
                            }
                            if (deltaPending > 0)
                            {
                                var list = new List<AldenoSystemMessage>();
                                // The current tick count gives each notice its own MessageID.
                                list.Add(
                                    new AldenoSystemMessage()
                                    {
                                        MessageID = DateTime.Now.Ticks,
                                        MessageType = SystemMessageType.WorkflowPending,
                                        Value = deltaPending.ToString()
                                    });
                                this.LoadSystemMessages(list);
                            }
                            // Reloaded only after the count, so the count compares against the
                            // area's list from before this reload.
                            this._mainOutLookPage.ucWorkflowArea.LoadWorkflow();
                        }
                        catch (EndpointNotFoundException epnfe)
                        {
                            DebugLogger.WriteException(epnfe);
                        }
                        catch (FaultException<AldenoServerError> fefawEx)
                        {
                            AldenoUtil.RunServerErrorHandler(fefawEx.Detail);
                        }
                        catch (Exception ex)
                        {
                            DebugLogger.WriteException(ex);
                        }
                    }

                    // Set even after a failed call, so a failure waits for the next interval like
                    // a success.
                    this._lastWorkflowMessageCheck = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Checks whether any checked-out files have been released and handles them according to
        /// the user's settings. An empty id list does nothing.
        /// </summary>
        private void CheckForReleasedFiles()
        {
            List<long> fileIDs = ClientFileManager.Instance.GetReleasedFiles();

            if (fileIDs.Count > 0)
            {
                // At least one of the three settings must be on. Otherwise the released ids are
                // neither fetched nor acted on.
                if (UserSettings.Instance.ShowCheckInReleasedFilesPrompt || UserSettings.Instance.CheckInReleasedFiles || UserSettings.Instance.CheckInFileAsNewVersion)
                {
                    List<AldenoFileModel> files = new List<AldenoFileModel>();
                    using (var tasksClient = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                    {
                        try
                        {
                            // If a fetch fails part way, files holds only the entries fetched
                            // before the failure. The chosen action below still runs with that
                            // partial, possibly empty, list.
                            foreach (long fileID in fileIDs)
                            {
                                files.Add(new AldenoFileModel(tasksClient.DocGetAldenoFile(fileID)));
                            }
                        }
                        catch (EndpointNotFoundException epnfe)
                        {
                            DebugLogger.WriteException(epnfe);
                        }
                        catch (FaultException<AldenoServerError> fefawEx)
                        {
                            AldenoUtil.RunServerErrorHandler(fefawEx.Detail);
                        }
                        catch (Exception ex)
                        {
                            DebugLogger.WriteException(ex);
                        }
                    }

                    // Only one action runs, in this order of precedence: prompt first, then plain
                    // check-in, then check-in as a new version.
                    if (UserSettings.Instance.ShowCheckInReleasedFilesPrompt)
                    {
                        this.PromptCheckinReleasedFiles(files);
                    }
                    else if (UserSettings.Instance.CheckInReleasedFiles)
                    {
                        this.CheckinReleasedFiles(files);
                    }
                    else if (UserSettings.Instance.CheckInFileAsNewVersion)
                    {
                        this.CheckinReleasedFilesAsNewVersion(files);
                    }
                }
            }
        }

        /// <summary>
        /// There is no catch here, so connection and server faults pass to the caller.
        /// </summary>
        private void UpdateRetentionMessages()
        {
            using (var clietTasks = ServerTaskClientExt.GetServerTaskClient())
            {
                clietTasks.UpdateRetentionItems();
            }
        }

        /// <summary>
        /// Created specifically to check a folder where accounting system saves files. All new files that are saved after
        /// client starting are automatically stored
        /// </summary>
        private void CheckForWatchedStoreLocation()
        {
            try
            {
                // The whole text of this file is used as the folder path, with no trimming.
                // Watching starts only if that text names an existing directory.
                var documentLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "sybeLix", "5", "client_watched_folder.ini");
                if (StringExt.IsExistingFilePath(documentLocation))
                {
                    var path = File.ReadAllText(documentLocation);
                    if (StringExt.IsExistingDirectoryPath(path))
                    {
                        this.StartWatchingFolder(path);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to find client watched folder");
            }
        }

        /// <summary>
        /// The path is stored before the thread starts, because WatchFolder reads
        /// _watchedFolderPath through GetWatchedFiles.
        /// </summary>
        private void StartWatchingFolder(string folderPath)
        {
            this.StopWatchingFolder();
            this._watchedFolderPath = folderPath;
            this._watchedFolderThread = new Thread(this.WatchFolder);
            this._watchedFolderThread.IsBackground = true;
            this._watchedFolderThread.Name = "Watched Folder";
            this._watchedFolderThread.Start();
        }

        private void StopWatchingFolder()
        {
            if (this._watchedFolderThread != null)
            {
                if (this._watchedFolderThread.IsAlive)
                {
                    this._watchedFolderThread.Abort();
                }
                this._watchedFolderThread = null;
            }
        }

        /// <summary>
        /// The first listing is taken as already known, so files that are present when watching
        /// starts are never offered for storing. Each later pass compares a fresh listing with the
        /// previous one.
        /// </summary>
        private void WatchFolder()
        {
            this._watchedFolderFiles = GetWatchedFiles();
            while (true)
            {
                Thread.Sleep(_watchedFolderWaitTime);
                var files = GetWatchedFiles();

                // Uses ordinal string equality on full paths. For example, a known {a} and a
                // current listing {a, b, c} give newFiles {b, c}.
                var newFiles = files.FindAll((f) => { return !this._watchedFolderFiles.Contains(f); });
                if (newFiles.Count > 0)
                {
                    var storeFinished = false;
                    var storeCompleted = false;
                    // The store dialog needs the UI thread. This thread then polls until the
                    // dialog closes, which blocks further watching while the user works. The
                    // dialog closes itself inside StoreComplete, before the handler added here
                    // runs, so the close is marked once the dispatcher has finished that event.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        WindowStoreDialog storeDialog = new WindowStoreDialog(newFiles);
                        storeDialog.ucStoreDialog.StoreComplete += (a, b) => { storeCompleted = true; };
                        storeDialog.Closed += (a, b) => { this.Dispatcher.BeginInvoke((Action)(() => { storeFinished = true; })); };
                        ShowStoreDialog(storeDialog);
                    }));
                    // This thread waits here, so no new scan happens while the store dialog is
                    // open.
                    while (!storeFinished)
                    {
                        Thread.Sleep(_accpacFolderWaitTime);
                    }

                    var toRemove = new List<string>();
                    foreach (var file in newFiles)
                    {
                        try
                        {
                            // The files are deleted only when the dialog completed the store; a
                            // cancelled or closed dialog leaves them in the folder. A file that is
                            // not deleted stays in the folder and is treated as known.
                            if (!storeCompleted)
                                continue;
                            File.Delete(file);
                            toRemove.Add(file);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Deleted files are taken out of the current listing, so the saved listing
                    // matches what is left in the folder.
                    toRemove.ForEach((f) => { files.Remove(f); });
                }

                // The saved listing is replaced on every pass. A file that disappears and later
                // reappears under the same name is therefore treated as new again.
                this._watchedFolderFiles = files;
            }
        }

        /// <summary>
        /// Returns full paths of the files directly in the watched folder. Subfolders are not
        /// searched.
        /// </summary>
        private List<string> GetWatchedFiles()
        {
            return new List<string>(Directory.GetFiles(_watchedFolderPath));
        }

        /// <summary>
        /// Starts the Accpac watcher only when the configured folder exists. Any exception from the
        /// check is logged and watching does not start.
        /// </summary>
        private void CheckForAccpacFolder()
        {
            try
            {
                if (StringExt.IsExistingDirectoryPath(ServerSettings.Instance.AccpacFolderPath))
                {
                    this.StartWatchingAccpacFolder();
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to find accpac watched folder");
            }
        }

        private void StartWatchingAccpacFolder()
        {
            // Any earlier Accpac thread is stopped first, so only one runs at a time.
            this.StopWatchingAccpacFolder();
            this._accpacThread = new Thread(this.WatchAccpacFolder);
            this._accpacThread.IsBackground = true;
            this._accpacThread.Name = "Accpac";
            this._accpacThread.Start();
        }

        private void StopWatchingAccpacFolder()
        {
            // A missing or already finished thread is skipped. The field is cleared only when a
            // thread had been set.
            if (this._accpacThread != null)
            {
                if (this._accpacThread.IsAlive)
                {
                    this._accpacThread.Abort();
                }
                this._accpacThread = null;
            }
        }
    }
}
