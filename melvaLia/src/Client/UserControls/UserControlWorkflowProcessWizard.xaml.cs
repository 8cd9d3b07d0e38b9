/*
 * Drives one workflow instance through its steps in a WPF wizard. Each step's type decides which
 * panel is shown, what data is loaded into it, how its input is validated and what server work
 * runs when the user moves on. UpdateWizardToCurrentAction redraws for Instance.CurrentAction and
 * may start a step on its own. GoToNextAction validates on the UI thread, runs the matching
 * Execute method on a background task, saves the instance with the chosen next step and posts a
 * redraw through the Dispatcher. The fields _nextAction, _actionToRouteTo, _isFinishedForUser and
 * _closeOnActionComplete carry state between these passes, and most Execute methods add an audit
 * entry after their server call.
 */
namespace melvaLia.GUI.Client.UserControls
{
    using weldeRel.Classes;
    using weldeRel.Commands;
    using weldeRel.Data;
    using weldeRel.Data.Profiling;
    using weldeRel.Ext;
    using weldeRel.GUI;
    using weldeRel.GUI.Client;
    using weldeRel.Util;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml.Linq;

    /// <summary>
    /// Interaction logic for UserControlWorkflowProcessWizard.xaml
    /// </summary>
    public partial class UserControlWorkflowProcessWizard : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// The user id that stands for the user that started the workflow.
        /// </summary>
        private const long UserThatStartedWorkflowUserId = -3;

        /// <summary>
        /// Backing field for Instance. Step methods read Instance.CurrentAction and
        /// Instance.WorkflowDocs through it, both from the UI thread and from the background task
        /// started by GoToNextAction.
        /// </summary>
        private WorkflowInstanceModel _instance;

        /// <summary>
        /// The workflow instance. Contains all information about the current workflow.
        /// </summary>
        public WorkflowInstanceModel Instance
        {
            get { return this._instance; }
            set
            {
                // The notification fires only when a different object is assigned. Changes to
                // properties of the current instance, such as CurrentAction in GoToNextAction,
                // raise nothing here.
                if (this._instance != value)
                {
                    this._instance = value;
                    this.Changed("Instance");
                }
            }
        }
  
        /// <summary>
        /// Track whether the user is finished with the workflow.
        /// </summary>
        private bool _isFinishedForUser;

        /// <summary>
        /// Set by the Finish button while the workflow is not yet finished for the user.
        /// UpdateWizardToCurrentAction checks it before anything else and, once the pending step
        /// has run and been saved, raises CloseOutAction(true) instead of redrawing.
        /// </summary>
        private bool _closeOnActionComplete;

        /// <summary>
        /// Text shown in the finished panel by ShowFinished. Only SetWorkflowFinishedForUser writes
        /// it, together with _isFinishedForUser.
        /// </summary>
        private string _finishedMessage = string.Empty;

        /// <summary>
        /// Step that becomes CurrentAction after the pending step succeeds. GoToNextAction writes
        /// it before starting the background task, ExecuteAssignAction may replace it with the
        /// current step, and the first continuation reads it. A change made while a step is running
        /// would therefore alter where the wizard lands.
        /// </summary>
        private WorkflowActionModel _nextAction;

        /// <summary>
        /// Route chosen by DetermineActionToRouteTo from the document's profile, which
        /// AutoExecuteActionIfNecessary follows on ConditionalRoute steps. It is null when neither
        /// the default route id nor any matching route names one of the current step's ToActions.
        /// </summary>
        private WorkflowActionModel _actionToRouteTo;

        /// <summary>
        /// Created by LoadPermissionsInformation for SetPermissions steps. ExecuteSetPermissions
        /// saves through it and waits for its CloseOutAction.
        /// </summary>
        private UserControlEditDocPermissions ucEditPermissions;

        /// <summary>
        /// Raised with true when the workflow closes after finishing, and with false from the Close
        /// link. The empty default handler lets the control raise the event when no subscriber is
        /// attached.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };

        #region Initialization
        /// <summary>
        /// Create a default instance.
        /// </summary>
        public UserControlWorkflowProcessWizard()
        {
            this.InitializeComponent();
            // Bindings in the markup resolve against this control, so its own properties such as
            // Instance are reachable from the XAML.
            this.DataContext = this;
            this.ucManageAlerts.IsManagingForTemplate = true;
            // The first redraw waits for Loaded. By then the workflow constructor has set
            // Instance, which UpdateWizardToCurrentAction needs.
            this.Loaded += this.UserControlWorkflowProcessWizard_Loaded;
        }

        /// <summary>
        /// Create a workflow process control and display the given workflow instance.
        /// </summary>
        /// <param name="workflow">An instance of a workflow. Contains information about the current step and participating documents.</param>
        public UserControlWorkflowProcessWizard(WorkflowInstanceModel workflow)
            : this()
        {
            if (workflow == null)
            {
                throw new ArgumentNullException("workflow");
            }

            // Instance is assigned before UpdateTitle because the title is built from
            // Instance.Workflow.Name and Instance.Name.
            this.Instance = workflow;
            this.UpdateTitle();
            // Turns off the profile editors' own name, save and duplicate-name features. The
            // wizard saves profile data itself in ExecuteStoreAction and ExecuteSetProfile.
            InitializeUserControls();
        }

        #endregion

        /// <summary>
        /// Gets the information necessary for the next step; validates the information; if 
        /// the information is valid, it executes all of the tasks for the current step, or 
        /// continues the workflow if the current step is not an actionable step. If the 
        /// information is not valid, or the next step requires further input, stays on the 
        /// current step until the next step's information is fulfilled.
        /// </summary>
        private void GoToNextAction(WorkflowActionModel nextAction)
        {
            // Kept in a field rather than passed along, because ExecuteAssignAction can replace it
            // and the continuation reads it later on a pool thread.
            _nextAction = nextAction;
            // Validation runs on the calling thread, which is the UI thread for clicks and
            // redraws, because it reads text boxes and editors directly. When it fails nothing
            // starts: the validator has already shown its message and the next area stays enabled.
            if (this.IsCurrentActionDataValid())
            {
                // Disables the next area while the step runs. Every failure path below turns it
                // back on, and after a successful run UpdateNextActionArea turns it back on during
                // the redraw.
                SetNextEnabled(false);
                // ExecuteCurrentAction runs the step being left, Instance.CurrentAction, not the
                // chosen next step. Its Execute methods use the Dispatcher to reach controls from
                // this pool thread.
                Task.Factory.StartNew(ExecuteCurrentAction)
                    .ContinueWith(t =>
                    {
                        // IsFaulted is checked first because reading Result on a faulted task
                        // throws. An Execute method that returns false lands in the else branch
                        // and leaves the wizard on the same step.
                        if (!t.IsFaulted && t.Result)
                        {
                            SetWaitDialogStatus("Saving workflow...");
                            // Snapshot of the step on screen and its assignee, used to undo the
                            // change below if the save does not succeed.
                            WorkflowActionModel shownAction = Instance.CurrentAction;
                            long assignedUserId = Instance.AssignedUserId;
                            // CurrentAction moves before the save so the stored instance records
                            // the new step. Example: leaving step A for step B sets CurrentAction
                            // to B and saves; a failed save sets it back to A.
                            Instance.CurrentAction = _nextAction;

                            // A null next step ends the workflow, so the assignment is cleared to
                            // -1 before saving.
                            if (_nextAction == null)
                            {
                                Instance.AssignedUserId = -1;
                            }

                            // The save result decides whether the next continuation redraws the
                            // wizard. A failed step returns false and skips the save, so
                            // CurrentAction stays on the step that failed; a failed save puts
                            // CurrentAction and the assignee back to match the step still shown.
                            bool saved = false;
                            try
                            {
                                saved = this.SaveWorkflowInstance();
                            }
                            finally
                            {
                                if (!saved)
                                {
                                    Instance.CurrentAction = shownAction;
                                    Instance.AssignedUserId = assignedUserId;
                                }
                            }
                            // Returning the save result rather than true lets the second
                            // continuation skip the redraw when the save failed. If the save
                            // throws, the finally restores the values first and then this task
                            // faults.
                            return saved;
                        }
                        else
                        {
                            SetNextEnabled(true);
                        }
                        return false;
                    })
                    .ContinueWith(t =>
                    {
                        // Runs for every outcome, including faults from either earlier stage, so
                        // the wait overlay is hidden once the step has ended whatever happened.
                        SetWaitDialogStatus(string.Empty);
                        if (!t.IsFaulted && t.Result)
                        {
                            // This continuation runs on a pool thread, so the redraw is posted to
                            // the UI thread. UpdateWizardToCurrentAction then closes the control,
                            // shows the finished panel or loads the new step.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    UpdateWizardToCurrentAction();
                                }));
                        }
                        else
                        {
                            // Reached when the step failed, the save failed or an earlier stage
                            // threw. Next is enabled again so the user can retry the step still
                            // shown.
                            SetNextEnabled(true);
                        }
                    });             
            }
        }

        /// <summary>
        /// Executes the necessary actions for the step. For example, if the current step is the 
        /// storing of a document, it attempts to store the file to the database and then moves 
        /// to the next action if the store was successful.
        /// </summary>
        /// <returns>True if the current action was successful or requires no action on its own.</returns>
        private bool ExecuteCurrentAction()
        {
            // Dispatches on the type of the step being left. Types with no case, such as
            // ConditionalRoute and Finished, do no work of their own and report success, so the
            // wizard simply moves on.
            switch (Instance.CurrentAction.Type)
            {
                case WorkflowActionType.Store:
                    return ExecuteStoreAction();
                case WorkflowActionType.Assign:
                    return ExecuteAssignAction();
                case WorkflowActionType.Copy:
                    return ExecuteMoveOrCopyAction(MoveType.Copy);
                case WorkflowActionType.Move:
                    return ExecuteMoveOrCopyAction(MoveType.Move);
                case WorkflowActionType.Delete:
                    return ExecuteDeleteAction();
                case WorkflowActionType.SendMessages:
                    return ExecuteSendMessages();
                case WorkflowActionType.SetRetention:
                    return ExecuteSetRetention();
                case WorkflowActionType.SetPermissions:
                    return ExecuteSetPermissions();
                case WorkflowActionType.SetProfile:
                    return ExecuteSetProfile();
                case WorkflowActionType.Comment:
                    return this.ExecuteComment();
                case WorkflowActionType.SetAlerts:
                    return this.ExecuteSetAlerts();
            }

            return true;
        }

        /// <summary>
        /// Stores the file from the new local file path to the database.
        /// </summary>
        /// <returns>True if the store was successful.</returns>
        private bool ExecuteStoreAction()
        {
            // Shows the wait overlay with progress 0. The bar stays collapsed, and the waiting
            // animation is neither added nor removed until the first read reports a positive
            // percentage.
            UpdateStoreDocumentStatus(0);

            try
            {
                ProgressStream fs;

                // No local file plus at least one workflow document means the document is already
                // on the server. This branch reloads it, re-parents it to the step's store
                // location, applies the chosen profile and saves it, with no upload.
                if (string.IsNullOrEmpty(Instance.NewFilePath) && Instance.WorkflowDocs.Count > 0)
                {
                    using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                    {
                        // Replaces the first entry with a fresh copy from the server, so the
                        // fields set below are applied to the server's current state of the
                        // document.
                        Instance.WorkflowDocs[0] = client.DocGetAldenoFile(Instance.WorkflowDocs[0].DocID);

                        /////////////////////////////////////////////////////////////////
                        /// It's up to the sender if they want it to be a new doc or version.
                        Instance.WorkflowDocs[0].ParentID = Instance.CurrentAction.StoreLocationDocId;
                        Instance.WorkflowDocs[0].Profile = ucEditDocProfile.ProfileInfo.Profile;
                        Instance.WorkflowDocs[0].ProfileID = ucEditDocProfile.ProfileInfo.Profile.ProfileID;
                        // The name text box belongs to the UI thread, so it is read through a
                        // synchronous Invoke before the save.
                        this.Dispatcher.Invoke((Action)delegate
                        {
                            Instance.WorkflowDocs[0].DisplayName = txtStoreDocumentName.Text.Trim().EnsureExtension(Path.GetExtension(Instance.NewFilePath));
                        });

                        try
                        {
                            client.DocSaveFileToDB(Instance.WorkflowDocs[0]);
                        }
                        catch (Exception ex)
                        {
                            DebugLogger.WriteExceptionWithComments(ex, "When storing document to workflow!");
                            this.SetErrorMessage("There was an error storing the file. See the debug logs for more information.");
                            return false;
                        }
                        finally
                        {
                            // Closes the client on every path out of this block, including the
                            // early return in the catch.
                            if (client != null) { client.Close(); }
                        }
                    }

                    // Success for the existing-document branch. The RefreshItem command posted at
                    // the end of the method is not run on this path.
                    return true;
                }

                // Name and profile are read synchronously on the UI thread before any upload
                // starts, so the values used below stay fixed for the rest of the store.
                // EnsureExtension is given the extension of NewFilePath for the name.
                string fileName = string.Empty;
                this.Dispatcher.Invoke((Action)delegate
                {
                    fileName = txtStoreDocumentName.Text.Trim().EnsureExtension(Path.GetExtension(Instance.NewFilePath));
                });

                AldenoProfile profile = null;
                this.Dispatcher.Invoke((Action)delegate
                {
                    profile = ucEditDocProfile.ProfileInfo.Profile;
                });

                // The file is opened once and wrapped so that each read raises BytesRead, which
                // drives the progress bar through stream_BytesRead.
                fs = new ProgressStream(File.OpenRead(Instance.NewFilePath));
                fs.BytesRead += stream_BytesRead;

                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // The destination is fetched from the server so the open-permission check
                        // below uses the current user's permissions at store time.
                        AldenoDoc parent = client.DocGetAldenoDoc(this.Instance.CurrentAction.StoreLocationDocId);

                        if (parent.Permissions.UserCanOpen) /// Destination check
                        {
                            // A document with the same name under the same parent turns this store
                            // into a new version of that document instead of a new document.
                            var existingVersion = client.DocGetDocByNameAndParentId(fileName, parent.DocID);

                            // An existing document the user cannot open blocks the store, even
                            // when the destination itself is open to the user.
                            if (existingVersion != null && !existingVersion.Permissions.UserCanOpen) /// Destination existing
                            {
                                this.Dispatcher.Invoke((Action)delegate
                                {
                                    MessageBox.Show(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));
                                });

                                return false;
                            }

                            // When no same-named document exists, ExistingDocID is -1 and Action
                            // is Store; otherwise they carry that document's id and Version.
                            // SizeInBytes comes from the wrapped stream's length.
                            AldenoFileStream storeCommandInfo = new AldenoFileStream
                            {
                                File = new AldenoFile
                                {
                                    DisplayName = fileName,
                                    CabinetID = parent.CabinetID,
                                    ParentID = parent.DocID,
                                    ExistingDocID = existingVersion != null ? existingVersion.DocID : -1,
                                    SizeInBytes = fs.Length,
                                    ProfileID = profile.ProfileID,
                                    Profile = profile
                                },
                                Stream = fs,
                                Action = existingVersion != null ? ActionToExisting.Version : ActionToExisting.Store,
                                UserID = AldenoUser.Current.UserID
                            };

                            /////////////////////////////////////////////////////////////////
                            /// Stream it and make a history of the change
                            AldenoFileMessage fileMessage = client.DocStoreFile(storeCommandInfo);
                            // The stream is closed as soon as the upload returns. The finally
                            // below closes it again on every path, including the early returns.
                            fs.Close();

                            var file = fileMessage.File;

                            /////////////////////////////////////////////////////////////////
                            /// Apply Drawer\Folder permissions
                            ApplyPermissionsForNewItem(file, client);
                            
                            /////////////////////////////////////////////////////////////////
                            /// Get the document in the list
                            Instance.WorkflowDocs.AddIfUnique(file, (f1, f2) => f1.DocID == f2.DocID);
                            
                            /////////////////////////////////////////////////////////////////
                            /// An audit log of activity, there will not be any history for this file        
                            var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);

                            client.AuditAddDocLog(
                                file.DocID,
                                file.CabinetID,
                                AldenoAuditLogItem.Workflow,
                                AldenoAuditLogAction.Store,
                                log
                            );
                        }
                        else
                        {
                            // The destination cannot be opened, so the user is told in a message
                            // box and the step fails, leaving the wizard on the Store step.
                            this.Dispatcher.Invoke((Action)delegate
                                {
                                    MessageBox.Show(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));
                                });

                            return false;
                        }
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        // Endpoint and server-fault failures return false without setting the
                        // inline error message; for a fault, the shared server error handler does
                        // the reporting.
                        DebugLogger.WriteException(ex);
                        return false;
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                        return false;
                    }
                    finally
                    {
                        // Runs on every exit, including the permission returns, so the local file
                        // handle is released and the client is closed.
                        fs.Close();
                        if (client != null) { client.Close(); }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches everything the inner handlers do not, including failures opening
                // NewFilePath, and shows a generic inline error.
                DebugLogger.WriteExceptionWithComments(ex, "Storing file in workflow");
                this.SetErrorMessage("There was an error storing the file. See the debug logs for more information.");
                return false;
            }

            // Posted, not awaited, so the refresh happens on the UI thread after this method has
            // already reported success.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                aldenoCommands.RefreshItem.Execute(true, this);
            });

            return true;
        }

        private bool ExecuteAssignAction()
        {
            // Assignment takes two passes. The first pass gives the step to its configured user
            // and the wizard stays on it. On the next run of that same step the flag is set, so
            // this branch only clears it and returns true, which lets the workflow move to the
            // chosen next step.
            if (Instance.WasJustAssignedToNewUser)
            {
                Instance.WasJustAssignedToNewUser = false;
                return true;
            }
            else
            {
                // The pseudo id -3 is resolved to the id of the user who started the workflow; any
                // other id is used as given.
                if (Instance.CurrentAction.AutoAssignUserId == UserThatStartedWorkflowUserId)
                {
                    Instance.AssignedUserId = Instance.UserIdThatStartedWorkflow;
                }
                else
                {
                    Instance.AssignedUserId = Instance.CurrentAction.AutoAssignUserId;
                }

                // Marks the first pass as done. UpdateCurrentActionDisplayed reads this flag to
                // show the newly-assigned panel, and CanGoNextFromCurrentAction reads it to allow
                // moving on.
                Instance.WasJustAssignedToNewUser = true;
                Instance.AssignedMessage = Instance.CurrentAction.AssignMessage;
                Instance.DateLastAssigned = DateTime.Now;

                // Makes the step being assigned the one saved as CurrentAction, so the new
                // assignee reopens the workflow on this Assign step rather than on the step chosen
                // on screen.
                _nextAction = Instance.CurrentAction;

                /////////////////////////////////////////////////////////////////
                /// An audit log of activity, there will not be any history for this file        
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                    {
                        // Logged against WorkflowDocs[0], so this pass expects at least one
                        // workflow document.
                        client.AuditAddDocLog(
                            this.Instance.WorkflowDocs[0].DocID,
                            this.Instance.WorkflowDocs[0].CabinetID,
                            AldenoAuditLogItem.Workflow,
                            AldenoAuditLogAction.AssignWorkflowToUser,
                            log
                        );
                    }
                }

                // After the save, the redraw shows the finished panel with this text, and
                // CanGoNextFromCurrentAction refuses any further step for this user.
                SetWorkflowFinishedForUser("The workflow has been assigned to the next person. Thank you.");
            }

            return true;
        }

        private bool ExecuteDeleteAction()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Only the first workflow document is deleted. With no documents, or when the
                    // server reports that the delete did not happen, the step fails with the
                    // message at the end of the method.
                    var file = Instance.WorkflowDocs.FirstOrDefault();
                    if (file != null && client.DocDeleteFile(file))
                    {
                        // Posted to the UI thread so the document list is refreshed without
                        // blocking this pool thread.
                        this.Dispatcher.BeginInvoke((Action)delegate
                        {
                            aldenoCommands.RefreshItem.Execute(true, this);
                        });

                        /////////////////////////////////////////////////////////////////
                        /// An audit log of activity, there will not be any history for this file        
                        var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                        {
                            client.AuditAddDocLog(
                                file.DocID,
                                file.CabinetID,
                                AldenoAuditLogItem.Workflow,
                                AldenoAuditLogAction.Delete,
                                log
                            );
                        }

                        return true;
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null) { client.Close(); }
                }
            }

            // Reached by every non-success path, including the two caught server exceptions, which
            // are logged or reported first.
            this.SetErrorMessage("There was an error deleting the document. See your system administrator.");
            return false;
        }

        private bool ExecuteMoveOrCopyAction(MoveType type)
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null && string.IsNullOrEmpty(file.DocPath))
            {
                // If the workflow.exe is run on a server then we need to grab the documents 
                // from the server in order to move or copy them. When run on a client, 
                // the aldenoFile path is set when the document is stored to the BackingStore.
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    file = client.DocGetAldenoFile(file.DocID);
                }
            }

            // With no workflow document at all, the step does nothing and returns true at the end
            // of the method, so the workflow moves on.
            if (file != null)
            {
                // The document is wrapped with the requested move type, so the same MoveDoc call
                // performs either the copy or the move.
                AldenoFileModel movingFile = new AldenoFileModel(file)
                {
                    MoveAction = type
                };

                // The destination id comes from the step and may have been changed by
                // BrowseForStoreLocation. Only a destination that exists and whose DeletedByUserID
                // is below 1 is used.
                AldenoDoc destinationDocument = AldenoDocModel.GetDocFromServer(Instance.CurrentAction.StoreLocationDocId);
                if (destinationDocument != null && destinationDocument.DeletedByUserID < 1)
                {
                    if (destinationDocument.Permissions.UserCanOpen)
                    {
                        // Permissions for a new item under the destination are computed for the
                        // current user and passed to MoveDoc for the document it creates there.
                        List<AldenoDocPermissions> permissions = ClientPermissionsManager.GetInstance(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(destinationDocument.DocID, AldenoUser.Current.UserID);
                        // A null result from MoveDoc counts as failure, and no audit entry is
                        // written in that case.
                        if (movingFile.MoveDoc(destinationDocument.DocID, false, permissions) == null)
                        {
                            this.SetErrorMessage("There was an error creating the document in the new location. Please see your system administrator.");
                            return false;
                        }
                    }
                    else
                    {
                        this.SetErrorMessage(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"));
                        return false;
                    }

                    /////////////////////////////////////////////////////////////////
                    /// An audit log of activity, there will not be any history for this file        
                    using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                    {
                        var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                        // The audit action follows the move type. Both entries use the original
                        // document's id and cabinet.
                        if (type == MoveType.Move)
                        {
                            client.AuditAddDocLog(
                                file.DocID,
                                file.CabinetID,
                                AldenoAuditLogItem.Workflow,
                                AldenoAuditLogAction.Move,
                                log
                            );
                        }
                        else
                        {
                            client.AuditAddDocLog(
                                file.DocID,
                                file.CabinetID,
                                AldenoAuditLogItem.Workflow,
                                AldenoAuditLogAction.Copy,
                                log
                            );
                        }
                    }

                    return true;
                }

                // Reached when the destination is missing or has a DeletedByUserID of 1 or more.
                this.SetErrorMessage("The destination directory either does not exist or you do not have access to it. Please see your system administrator.");
                return false;
            }

            return true;
        }

        private bool ExecuteSetPermissions()
        {
            // This overlay text stays up until GoToNextAction's second continuation clears it.
            this.SetWaitDialogStatus("Setting permissions...");

            bool finished = false;
            // The permissions control signals completion through its CloseOutAction event. The
            // flag set here is the only way out of the wait loop below.
            this.ucEditPermissions.CloseOutAction += (b) =>
            {
                finished = true;
            };

            // The control lives on the UI thread, so the save is posted there. The audit entry is
            // written in the same posted call after SavePermissions returns.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                this.ucEditPermissions.SavePermissions();

                /////////////////////////////////////////////////////////////////
                /// An audit log of activity, there will not be any history for this file        
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                    {
                        client.AuditAddDocLog(
                            Instance.WorkflowDocs[0].DocID,
                            Instance.WorkflowDocs[0].CabinetID,
                            AldenoAuditLogItem.Workflow,
                            AldenoAuditLogAction.CheckSecurity,
                            log
                        );
                    }
                }
            });

            // Blocks this pool thread, polling every 10 ms, until the control raises
            // CloseOutAction. The step then reports success whatever the save did.
            while (!finished)
            {
                Thread.Sleep(10);
            }

            return true;
        }

        private bool ExecuteSetRetention()
        {
            // The first workflow document is saved as it currently stands in WorkflowDocs. With no
            // document, or on a caught server error, the step fails without an inline message.
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // The copy returned by the server replaces the list entry. The audit entry
                        // uses the ids of the copy held before the save.
                        Instance.WorkflowDocs[0] = client.DocSaveFileToDB(file);

                        /////////////////////////////////////////////////////////////////
                        /// An audit log of activity, there will not be any history for this file        
                        var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);

                        client.AuditAddDocLog(
                            file.DocID,
                            file.CabinetID,
                            AldenoAuditLogItem.Workflow,
                            AldenoAuditLogAction.CheckRetention,
                            log
                        );

                        return true;
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    finally
                    {
                        if (client != null) { client.Close(); }
                    }
                }
            }

            return false;
        }

        private bool ExecuteSendMessages()
        {
            SetWaitDialogStatus("Sending messages...");
            List<AldenoSystemMessage> messages = new List<AldenoSystemMessage>();
            // One message is built per recipient, all with the step's SendMessageText. A recipient
            // with the pseudo id -3 is sent to the user who started the workflow.
            foreach (AldenoUserModel user in this.ucEditMessageRecipients.GetAllMessageRecipients())
            {
                long userId = user.User.UserID == UserThatStartedWorkflowUserId ? this.Instance.UserIdThatStartedWorkflow : user.User.UserID;
                messages.Add(this.CreateSystemUserMessage(Instance.CurrentAction.SendMessageText, userId));
            }

            // Failures inside SendSystemMessages are only logged there, so this step still writes
            // its audit entry and reports success.
            this.SendSystemMessages(messages);

            /////////////////////////////////////////////////////////////////
            /// An audit log of activity, there will not be any history for this file        
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                {
                    client.AuditAddDocLog(
                        Instance.WorkflowDocs[0].DocID,
                        Instance.WorkflowDocs[0].CabinetID,
                        AldenoAuditLogItem.Workflow,
                        AldenoAuditLogAction.Notify,
                        log
                    );
                }
            }

            return true;
        }

        private bool ExecuteSetProfile()
        {
            this.SetWaitDialogStatus("Saving profile data...");
            AldenoProfile profile = null;
            // The profile is taken from the SetProfile editor, synchronously on the UI thread,
            // before any server call.
            this.Dispatcher.Invoke((Action)delegate
            {
                profile = ucSetProfileEditDocProfile.ProfileInfo.Profile;
            });

            try
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // Only the profile data is saved here; the audit entry is written after
                        // that save succeeds.
                        client.DocSaveProfileData(profile);
                        /////////////////////////////////////////////////////////////////
                        /// An audit log of activity, there will not be any history for this file        
                        var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                        
                        client.AuditAddDocLog(
                            Instance.WorkflowDocs[0].DocID,
                            Instance.WorkflowDocs[0].CabinetID,
                            AldenoAuditLogItem.Workflow,
                            AldenoAuditLogAction.EditProfile,
                            log
                        );
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        // An unreachable server gets an inline message, while a server fault is
                        // left to the shared error handler. Both fail the step.
                        DebugLogger.WriteException(ex);
                        this.SetErrorMessage("There was an error updating the profile. See the debug logs for more information.");
                        return false;
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                        return false;
                    }
                    finally
                    {
                        if (client != null) { client.Close(); }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything else, including failures while creating the client, and shows
                // the same inline message.
                DebugLogger.WriteExceptionWithComments(ex, "Workflow Set Profile");
                this.SetErrorMessage("There was an error updating the profile. See the debug logs for more information.");
                return false;
            }

            return true;
        }

        private bool ExecuteComment()
        {
            try
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // The comment text comes from the step definition, which
                        // IsCommentDataVaild requires to be non-blank. It is attached to the first
                        // workflow document as the current user.
                        client.DocSaveComment(
                            new AldenoComment()
                            {
                                CreatedByUserID = AldenoUser.Current.UserID,
                                CreatedDate = DateTime.Now,
                                DocID = Instance.WorkflowDocs[0].DocID,
                                Description = Instance.CurrentAction.CommentText
                            }
                        );

                        /////////////////////////////////////////////////////////////////
                        /// An audit log of activity, there will not be any history for this file        
                        var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                        {
                            client.AuditAddDocLog(
                                Instance.WorkflowDocs[0].DocID,
                                Instance.WorkflowDocs[0].CabinetID,
                                AldenoAuditLogItem.Workflow,
                                AldenoAuditLogAction.AddComment,
                                log
                            );
                        }

                        return true;
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    finally
                    {
                        if (client != null) { client.Close(); }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to add comment during workflow.");
            }

            // Every failure path ends here after logging or reporting, with no inline message, so
            // the wizard stays on the Comment step.
            return false;
        }

        private bool ExecuteSetAlerts()
        {
            try
            {
                var alerts = new List<AldenoAlertModel>();
                // The alerts are copied into a new list on the UI thread, so the loop below works
                // on a snapshot that later edits in the control do not change.
                this.Dispatcher.Invoke((Action)delegate
                {
                    alerts = this.ucManageAlerts.Alerts.ToList();
                });

                var file = Instance.WorkflowDocs.FirstOrDefault();
                // With no workflow document nothing is saved, and the step still succeeds.
                if (file != null)
                {
                    foreach (AldenoAlertModel alert in alerts)
                    {
                        alert.DocID = file.DocID;
                        // Each alert stores an offset rather than a date, and its date becomes the
                        // current time plus that offset. Example: an offset of 864,000,000,000
                        // ticks, which is one day, dates the alert one day from now.
                        alert.Date = DateTime.Now.AddTicks(alert.DateDifferenceTicks);
                        // Each alert is saved separately. An exception stops the loop, so alerts
                        // after the failing one are not saved and the step fails.
                        alert.Save();
                    }

                    /////////////////////////////////////////////////////////////////
                    /// An audit log of activity, there will not be any history for this file        
                    using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                    {
                        var log = string.Format("Workflow Name: {0} \nAssigned To: {1} \n Date Assigned: {2} \n Workflow ID: {3}", this.Instance.Name, this.Instance.AssignedUserId, this.Instance.DateLastAssigned, this.Instance.Id);
                        {
                            client.AuditAddDocLog(
                                this.Instance.WorkflowDocs[0].DocID,
                                this.Instance.WorkflowDocs[0].CabinetID,
                                AldenoAuditLogItem.Workflow,
                                AldenoAuditLogAction.AlertsEdited,
                                log
                            );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged; no inline message is set, so the user just sees the
                // step stay in place.
                DebugLogger.WriteExceptionWithComments(ex, "Executing Set Alerts");
                return false;
            }

            return true;
        }

        private void stream_BytesRead(object sender, ProgressStreamReportEventArgs args)
        {
            // The fraction of the stream read, as a percentage truncated to an int. Example:
            // position 2,500,000 of 10,000,000 gives 0.25, then 25, and the bar shows 25.
            double percent = (double)args.StreamPosition / (double)args.StreamLength;
            percent *= 100;
            UpdateStoreDocumentStatus((int)percent);
        }

        private void UpdateStoreDocumentStatus(int percentDone)
        {
            // Passes show = true with a percentage. A value above 0 removes the waiting animation
            // and shows the bar; 0 leaves the animation as it was and keeps the bar collapsed.
            SetWaitDialogStatus("Storing document...", percentDone, true);
        }

        /// <summary>
        /// Apply newest permissions for the new item
        /// </summary>
        /// <param name="file"></param>
        /// <param name="client"></param>
        private void ApplyPermissionsForNewItem(AldenoFile @file, ServerTasksClient client)
        {
            // The permissions manager is looked up by the port of the most recently used server in
            // user settings. The set it returns for a new item under the document's parent, for
            // the current user, is saved on the document.
            List<AldenoDocPermissions> permissions = ClientPermissionsManager.GetInstance(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(@file.ParentID, AldenoUser.Current.UserID);
            client.DocSavePermissions(@file.DocID, permissions);
        }

        /// <summary>
        /// Creates a system user message with the information from the message action.
        /// </summary>
        /// <returns>The created system user message.</returns>
        private AldenoSystemMessage CreateSystemUserMessage(string messageValue, long assignedUserId)
        {
            // Fixes the message type to User. ExecuteSendMessages builds one such message per
            // recipient.
            return this.CreateSystemMessage(SystemMessageType.User, messageValue, assignedUserId);
        }

        /// <summary>
        /// Creates a system message with the given information.
        /// </summary>
        /// <param name="type">The type of system message.</param>
        /// <param name="messageValue">The value of the system message.</param>
        /// <param name="assignedUserId">The ID of the user the message was assigned to.</param>
        /// <returns>The created system message.</returns>
        private AldenoSystemMessage CreateSystemMessage(SystemMessageType type, string messageValue, long assignedUserId)
        {
            // Only type, value and user id are set; the other fields keep their defaults.
            AldenoSystemMessage newMessage = new AldenoSystemMessage()
            {
                MessageType = type,
                Value = messageValue,
                UserId = assignedUserId
            };

            return newMessage;
        }

        /// <summary>
        /// Sends the given message to the assigned user.
        /// </summary>
        /// <param name="message">The system message to send.</param>
        private void SendSystemMessage(AldenoSystemMessage message)
        {
            // Goes through the list path, so a single message is saved and emailed the same way as
            // a batch.
            this.SendSystemMessages(new List<AldenoSystemMessage> { message });
        }

        private void SendSystemMessages(List<AldenoSystemMessage> messages)
        {
            try
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // Each message is saved on the server and then emailed with a fixed
                        // subject. An exception stops the loop, so later messages are neither
                        // saved nor sent, and the exception is only logged.
                        foreach (AldenoSystemMessage replicatedMessage in messages)
                        {
                            client.UserSaveSystemMessage(replicatedMessage);
                            client.SendEmailMessage("Workflow Notification from sybeLix", replicatedMessage);
                        }
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    finally
                    {
                        if (client != null) { client.Close(); }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Sending system messages from workflow.");
            }
        }

        private bool SaveWorkflowInstance()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // An Id below 1 marks an instance that has not been stored yet, so its
                    // creation and assignment dates are stamped before the first save.
                    if (Instance.Id < 1)
                    {
                        Instance.DateCreated = DateTime.Now;
                        Instance.DateLastAssigned = DateTime.Now;
                    }

                    var result = client.SaveWorkflowInstance(Instance.WorkflowInstanceData);
                    // The server's id is written back, so later saves of this instance carry it
                    // and the document links below point at it.
                    Instance.Id = result.Id;

                    // A link record for every workflow document is saved on each call, not only
                    // for documents added since the last save.
                    foreach (var doc in Instance.WorkflowDocs)
                    {
                        client.SaveWorkflowDoc(new WorkflowDoc()
                        {
                            DocID = doc.DocID,
                            InstanceId = Instance.Id
                        });
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                    this.SetErrorMessage("There was an error saving the workflow. See the debug logs for more information.");
                    // False here makes GoToNextAction put CurrentAction and the assignee back.
                    // Exceptions of other types propagate and fault the calling task.
                    return false;
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                    return false;
                }
                finally
                {
                    if (client != null) { client.Close(); }
                }
            }

            return true;
        }

        private void SetWorkflowFinishedForUser(string finishedMessage)
        {
            // Nothing in this control clears the flag. Once it is set, the user sees only the
            // finished panel and the Finish button until the control closes.
            _isFinishedForUser = true;
            _finishedMessage = finishedMessage;
        }

        #region Data Validation
        private void UpdateWizardToCurrentAction()
        {
            // Checked first, so a step started by the Finish button closes the control once it has
            // run and been saved, without drawing the next step.
            if (this._closeOnActionComplete)
            {
                CloseOutAction(true);
                return;
            }

            // The next area is rebuilt before the finished check, so the finished panel still
            // shows the Finish button, which then closes the control.
            UpdateNextActionArea();

            if (this._isFinishedForUser)
            {
                ShowFinished();
                return;
            }

            // The order matters: the panel is shown, then its data is loaded, and the auto-run
            // check comes last, because an automatic GoToNextAction validates against the loaded
            // controls.
            this.UpdateCurrentActionDisplayed();
            this.LoadCurrentActionData();
            this.UpdateFileName();
            this.UpdateFileCheckedOutControls();
            this.AutoExecuteActionIfNecessary();
        }

        private void AutoExecuteActionIfNecessary()
        {
            // Steps the user may override never run on their own; the user has to use the next
            // area.
            if (!Instance.CurrentAction.AllowUserToOverrideAction)
            {
                switch (Instance.CurrentAction.Type)
                {
                    // Finished has nothing to run, and SetProfile needs the user to fill in
                    // profile fields, so neither starts here.
                    case WorkflowActionType.Finished:
                    case WorkflowActionType.SetProfile:
                        return;
                    case WorkflowActionType.Store:
                        // When the first document has no id above zero, the Store step runs at
                        // once with itself as the next step, so after success and save the wizard
                        // redraws on that Store step.
                        if (Instance.WorkflowDocs.Count > 0 && Instance.WorkflowDocs[0].DocID <= 0)
                        {
                            GoToNextAction(Instance.CurrentAction);
                            return;
                        }
                        break;
                    case WorkflowActionType.Assign:
                        // Only the first pass of an auto-assigning step runs here, with itself as
                        // the next step. Every Assign case returns, so an Assign step never
                        // reaches the single-next check.
                        if (Instance.WasJustAssignedToNewUser == false && Instance.CurrentAction.AutoAssignUser)
                        {
                            GoToNextAction(Instance.CurrentAction);
                        }
                        return;
                    case WorkflowActionType.ConditionalRoute:
                        // Routes only when a target has been set. DetermineActionToRouteTo sets it
                        // when the document's profile attributes arrive.
                        if (_actionToRouteTo != null)
                        {
                            GoToNextAction(_actionToRouteTo);
                        }
                        return;
                    // Comment falls through to the single-next check, like the types without a
                    // case.
                    case WorkflowActionType.Comment:
                        break;
                }

                // With exactly one next step, the wizard moves on by itself. With none, it first
                // records the finished message and then runs GoToNextAction(null), which clears
                // the assignee and, once saved, shows the finished panel. With two or more next
                // steps, the wizard waits for the user.
                if (IsOnlyOneOrZeroNextActionsAvailable())
                {
                    WorkflowActionModel nextAction = GetTheOnlyNextAction();
                    if (nextAction == null)
                    {
                        this.SetGenericFinishedMessage();
                    }

                    GoToNextAction(nextAction);
                }
            }
        }

        private bool IsOnlyOneOrZeroNextActionsAvailable()
        {
            // Zero counts as well, so a step with no outgoing steps is treated as the end of the
            // workflow.
            return Instance.CurrentAction.ToActions.Count <= 1;
        }

        private WorkflowActionModel GetTheOnlyNextAction()
        {
            if (Instance.CurrentAction.ToActions.Count > 0)
            {
                return Instance.CurrentAction.ToActions[0];
            }

            return null;
        }

        private void SetGenericFinishedMessage()
        {
            this.SetWorkflowFinishedForUser("You have successfully finished this workflow!");
        }

        private bool IsCurrentActionDataValid()
        {
            // Clears any earlier message, so only a failure from this check is shown.
            this.SetErrorMessage(string.Empty);
            // A checked-out first document blocks every step type, including types with no further
            // validation.
            if (!this.IsFileCheckedIn())
            {
                return false;
            }

            // Types with no case here, such as Delete, SendMessages, SetRetention, SetPermissions,
            // SetAlerts and ConditionalRoute, need no input and pass once the check-in test has
            // passed.
            switch (Instance.CurrentAction.Type)
            {
                case WorkflowActionType.Store:
                    return this.IsStoreDataValid();
                case WorkflowActionType.Assign:
                    return this.IsAssignDataValid();
                case WorkflowActionType.Copy:
                    return this.IsStoreLocationValid();
                case WorkflowActionType.Move:
                    return this.IsStoreLocationValid();
                case WorkflowActionType.SetProfile:
                    return IsSetProfileDataValid();
                case WorkflowActionType.Comment:
                    return IsCommentDataVaild();
            }

            return true;
        }

        private bool IsStoreDataValid()
        {
            // Checks run in order and stop at the first failure, whose message is shown: name
            // present, location set, name accepted by IsWindowsSafeName, then required profile
            // fields.
            if (string.IsNullOrWhiteSpace(this.txtStoreDocumentName.Text))
            {
                this.SetErrorMessage("Please provide a name for the document.");
                return false;
            }

            if (!IsStoreLocationValid())
            {
                return false;
            }

            // IsWindowsSafeName returns an empty string for an acceptable name and message text
            // otherwise; that text is shown as the error.
            var result = this.txtStoreDocumentName.Text.IsWindowsSafeName(true);
            if (!string.IsNullOrEmpty(result))
            {
                this.SetErrorMessage(result);
                return false;
            }

            if (!this.ucEditDocProfile.IsInfoValid())
            {
                this.SetErrorMessage("Please fill out all required profile fields.");
                return false;
            }
            
            return true;
        }

        private bool IsStoreLocationValid()
        {
            // Both the displayed path and a StoreLocationDocId of at least 1 are required. The
            // message depends on whether the user could have picked a location or the step's fixed
            // target is missing.
            if (string.IsNullOrWhiteSpace(this.txtStoreLocation.Text) || Instance.CurrentAction.StoreLocationDocId < 1)
            {
                if (Instance.CurrentAction.AllowUserToOverrideAction)
                {
                    this.SetErrorMessage("Please select a Drawer or Folder to store the document to.");
                }
                else
                {
                    this.SetErrorMessage("The targeted store location no longer exists or you do not have access to it.");
                }

                return false;
            }
            return true;
        }

        private bool IsAssignDataValid()
        {
            // The second pass needs no selection, because the assignment has already been made.
            if (Instance.WasJustAssignedToNewUser)
            {
                return true;
            }

            // Ids below 1 are rejected except the pseudo id -3. The -1 that SetSelectedUserId
            // writes when nothing is selected fails here.
            if (Instance.CurrentAction.AutoAssignUserId < 1 && Instance.CurrentAction.AutoAssignUserId != UserThatStartedWorkflowUserId)
            {
                this.SetErrorMessage("Please select a user or group to assign this workflow to.");
                return false;
            }
            return true;
        }

        private bool IsSetProfileDataValid()
        {
            if (!this.ucSetProfileEditDocProfile.IsInfoValid())
            {
                this.SetErrorMessage("Please fill out all required profile fields.");
                return false;
            }
            return true;
        }

        private bool IsCommentDataVaild()
        {
            if (string.IsNullOrWhiteSpace(Instance.CurrentAction.CommentText))
            {
                this.SetErrorMessage("Please enter the content for the comment.");
                return false;
            }
            return true;
        }

        private bool IsFileCheckedIn()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            
            if (file != null)
            {
                // Check-out state is read through the file model. With no workflow document, as
                // for a new file not yet stored, the check passes.
                AldenoFileModel fileModel = new AldenoFileModel(file);
                if (fileModel.IsCheckedOut)
                {
                    // The alert is posted to the UI thread, so validation returns false at once
                    // without waiting for the user to dismiss it.
                    this.ShowAlertMessage("You must check in the file before continuing the workflow.", "File Checked Out");
                    return false;
                }
            }

            return true;   
        }
        #endregion

        #region Data Loading
        private void LoadCurrentActionData()
        {
            // Delete, Comment and Finished load nothing; every other type fills the controls its
            // panel shows.
            switch (Instance.CurrentAction.Type)
            {
                case WorkflowActionType.Store:
                    this.LoadStoreData();
                    break;
                case WorkflowActionType.Assign:
                    this.LoadAssignData();
                    break;
                case WorkflowActionType.Copy:
                    this.LoadStoreLocationFullPath();
                    break;
                case WorkflowActionType.Move:
                    this.LoadStoreLocationFullPath();
                    break;
                case WorkflowActionType.SendMessages:
                    this.LoadSendMessageRecipients();
                    break;
                case WorkflowActionType.ConditionalRoute:
                    LoadDocumentProfileDisplay();
                    break;
                case WorkflowActionType.SetRetention:
                    LoadRetentionInformation();
                    break;
                case WorkflowActionType.SetPermissions:
                    LoadPermissionsInformation();
                    break;
                case WorkflowActionType.SetProfile:
                    this.LoadSetProfileInstructions();
                    this.LoadSetProfileData();
                    break;
                case WorkflowActionType.SetAlerts:
                    this.LoadSetAlertsData();
                    break;
            }
        }

        private void LoadStoreData()
        {
            // Loads location, then name, then profile, each from the step definition or from the
            // first workflow document.
            LoadStoreLocationFullPath();
            LoadStoreDocumentName();
            LoadStoreProfile();
        }

        private void LoadStoreProfile()
        {
            // Default for a new file: an empty document model with an empty attribute list, which
            // is given the step's StoreProfileId below.
            AldenoFileModel model = new AldenoFileModel(new AldenoFile()) { Attributes = new List<AldenoAttributeModel>() };

            if (Instance.WorkflowDocs.Count > 0)
            {
                // An existing document brings its own profile, so StoreProfileId applies only when
                // there is no workflow document yet.
                model = new AldenoFileModel(Instance.WorkflowDocs[0]);
            }
            else
            {
                model.Profile = new AldenoProfile() { ProfileID = Instance.CurrentAction.StoreProfileId };
            }

            model.LoadProfileData(true);
            
            this.ucEditDocProfile.ProfileInfo = model;
            
            /////////////////////////////////////////////////////////////////
            /// Do not allow the use to change to another profile
            if (!Instance.CurrentAction.AllowUserToOverrideAction)
            {
                this.ucEditDocProfile.DisableChangingProfile();
            }
        }

        private void LoadStoreDocumentName()
        {
            if (Instance.WorkflowDocs.Count > 0)
            {
                // An existing document keeps its display name. A new file shows its name without
                // the extension, and ExecuteStoreAction passes the NewFilePath extension to
                // EnsureExtension when it reads the name back.
                txtStoreDocumentName.Text = Instance.WorkflowDocs[0].DisplayName;
            }
            else
            {
                txtStoreDocumentName.Text = Path.GetFileNameWithoutExtension(Instance.NewFilePath);
            }
        }

        private void LoadAssignData()
        {
            // The user list is needed only on the first pass; the second pass shows the
            // newly-assigned panel instead.
            if (!Instance.WasJustAssignedToNewUser)
            {
                this.LoadAssignableUserList();
            }
        }

        private void LoadAssignableUserList()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Get a list of all users for the list.
                    List<AldenoUser> userList = new List<AldenoUser>(client.UserGetList(GetUserOptions.LocalUsers, false));
                    // Users are wrapped and sorted with the model's own ordering before the pseudo
                    // entry is inserted, so that entry stays first regardless of the sort.
                    List<AldenoUserModel> userModels = userList.ConvertAll(u => new AldenoUserModel(u));
                    userModels.Sort();
                    userModels.Insert(0, new AldenoUserModel(new AldenoUser() { Name = StringExt.GetStringFromResource("WorkflowUserThatStartedWorkflowAssignPrompt"), UserID = UserThatStartedWorkflowUserId }));

                    AldenoUserModel selectedAutoAssignUser = null;
                    // Pre-selection happens only for auto-assigning steps. Find returns null when
                    // the configured id is not in the list, which leaves nothing selected.
                    if (Instance.CurrentAction.AutoAssignUser)
                    {
                        selectedAutoAssignUser = userModels.Find(u => u.User.UserID == Instance.CurrentAction.AutoAssignUserId);
                    }

                    // Setting SelectedItem raises SelectionChanged, whose handler writes the
                    // selected id back to AutoAssignUserId, or -1 when nothing is selected.
                    this.Dispatcher.BeginInvoke((Action)(()=> {
                        this.cmbUsersGroups.ItemsSource = userModels;
                        this.cmbUsersGroups.SelectedItem = selectedAutoAssignUser;

                        /////////////////////////////////////////////////////////////////
                        /// Do not allow the user to change to another assignee
                        if (!Instance.CurrentAction.AllowUserToOverrideAction && Instance.CurrentAction.AutoAssignUser)
                        {
                            // The choice is locked only when the step is fixed and auto-assigns; a
                            // fixed step without auto-assignment still lets the user pick.
                            this.cmbUsersGroups.IsEnabled = false;
                        }

                    }));
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null) { client.Close(); }
                }
            }
        }

        private void LoadStoreLocationFullPath()
        {
            string fullPath = "";
            fullPath = Instance.CurrentAction.GetStoreLocationFullPath(-1);

            // An empty result changes nothing, so the location text box keeps what it held, and
            // IsStoreLocationValid rejects it if blank.
            if (!string.IsNullOrEmpty(fullPath))
            {
                this.Dispatcher.Invoke((Action)(() =>
                    {
                        this.txtStoreLocation.Text = fullPath;
                        this.UpdateLocationTextPromptVisible();
                        // Browsing is offered only when the step lets the user override its
                        // target; BrowseForStoreLocation checks the same flag.
                        this.btnBrowseStoreLocation.IsEnabled = Instance.CurrentAction.AllowUserToOverrideAction;
                    }));
            }
        }

        private void LoadDocumentProfileDisplay()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                // The wait overlay stays up until the file model reports its attributes; the
                // handler below clears it and computes the route.
                SetWaitDialogStatus("Loading document profile...");
                AldenoFileModel fileModel = new AldenoFileModel(file);
                fileModel.AttributesChanged += delegate
                {
                    this.SetWaitDialogStatus(string.Empty);
                    // Runs every time the attributes change, so the suggested route follows the
                    // document's current profile values.
                    DetermineActionToRouteTo(fileModel);
                };

                // If the beginning of the workflow was reached to a URL (not run from the client) the permissions
                // aren't stored in a place where they can be reached by the AldenoFileModel before saving a workflow
                // instance. Because we only save the permission list in the instance and use it for routing only
                // the file model permissions can be set to anything to allow the current user to run this action.
                // The permission list is what stores the conditionals for routing upon saving. This only affects
                // the workflow.exe is not run on a client.
                ((IDocPermissions)fileModel).Permissions = new AldenoDocPermissions();

                // The same model feeds both this display and DetermineActionToRouteTo, so the
                // route follows the profile shown on screen.
                this.ucViewDocProfile.ProfileInfo = fileModel;
                this.ucViewDocProfile.HideButtons();
            }
        }

        private void LoadPermissionsInformation()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                AldenoFileModel fileModel = new AldenoFileModel(file);
                WorkflowPermissionsEditableModel permModel = new WorkflowPermissionsEditableModel();
                // The step's PermissionsXml seeds the editable model. When it is blank,
                // LoadPermissions works from whatever Xml the model already holds.
                string xml = Instance.CurrentAction.PermissionsXml;
                if (!string.IsNullOrWhiteSpace(xml))
                {
                    permModel.Xml = xml;
                }

                permModel.LoadPermissions();
                // The loaded permissions are placed on the wrapped document, so the editor shows
                // the step's configured set.
                fileModel.Permissions = permModel.Permissions;

                this.Dispatcher.Invoke((Action)delegate
                {
                    // The editor is built on the UI thread through a synchronous Invoke, so
                    // ucEditPermissions exists before ExecuteSetPermissions can use it.
                    this.ucEditPermissions = new UserControlEditDocPermissions(fileModel);
                    this.ucEditPermissions.LoadPermissionsFromServer = false;
                    this.ucEditPermissions.HideControlButtons();
                    this.ucEditPermissions.HideNameSection();

                    pnlSetPermissions.Children.Add(this.ucEditPermissions);
                });
            }
        }

        private void LoadRetentionInformation()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                AldenoFileModel docRetention = new AldenoFileModel(file);
                // Six retention settings are copied from the step onto a model of the first
                // document, which is then handed to the retention editor.
                docRetention.RetentionDateDays = Instance.CurrentAction.RetentionDateDays;
                docRetention.RetentionDateMonths = Instance.CurrentAction.RetentionDateMonths;
                docRetention.RetentionDateYears = Instance.CurrentAction.RetentionDateYears;
                docRetention.RetentionProtectDelete = Instance.CurrentAction.RetentionProtectDelete;
                docRetention.RetentionProtectModify = Instance.CurrentAction.RetentionProtectModify;
                docRetention.RetentionSuggestedAction = Instance.CurrentAction.RetentionSuggestedAction;

                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    this.ucEditRetention.Doc = docRetention;
                });
            }
        }

        private void LoadSendMessageRecipients()
        {
            this.Dispatcher.Invoke((Action)delegate
            {
                // The recipient control is given the step and loads its recipient list;
                // ExecuteSendMessages later reads GetAllMessageRecipients from it.
                this.ucEditMessageRecipients.Action = Instance.CurrentAction;
                this.ucEditMessageRecipients.LoadSendMessageRecipients();
            });
        }

        private void LoadSetProfileInstructions()
        {
            // Blank instructions hide their border entirely instead of showing an empty box.
            bdrSetProfileInstructions.Visibility = string.IsNullOrWhiteSpace(Instance.CurrentAction.SetProfileInstructions) ? 
                Visibility.Collapsed : Visibility.Visible;
            txtSetProfileInstructions.Text = Instance.CurrentAction.SetProfileInstructions;
        }

        private void LoadSetProfileData()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                AldenoFileModel model = new AldenoFileModel(file);
                // The profile is looked up by the document's own ProfileID before its data is
                // loaded.
                model.Profile = new AldenoProfile() { ProfileID = file.ProfileID };
                model.LoadProfileData(true);
            
                this.ucSetProfileEditDocProfile.ProfileInfo = model;
                
                /////////////////////////////////////////////////////////////////
                /// Do not allow the use to change to another profile
                if (!Instance.CurrentAction.AllowUserToChangeProfile)
                {
                    // SetProfile steps use AllowUserToChangeProfile for this lock, whereas Store
                    // steps use AllowUserToOverrideAction.
                    this.ucSetProfileEditDocProfile.DisableChangingProfile();
                }

                this.ucSetProfileEditDocProfile.LoadDataForItem();
            }
        }

        private void LoadSetAlertsData()
        {
            this.Dispatcher.Invoke((Action)delegate
            {
                // The editor is filled from the step's AlertsXml; ExecuteSetAlerts reads the
                // alerts back from it.
                this.ucManageAlerts.SetCurrentAlerts(this.Instance.CurrentAction.AlertsXml);
            });
        }
        #endregion

        #region Routing
        private void DetermineActionToRouteTo(AldenoFileModel fileModel)
        {
            // Suggestion flags from an earlier evaluation are cleared, so at most one next step
            // ends up marked.
            ClearSuggestedAction();

            // The default route is the fallback when no profile route matches. It is null when its
            // id is not among ToActions.
            _actionToRouteTo = GetActionFromNextActions(Instance.CurrentAction.DefaultRouteActionId);

            // Routes are tried in XML order and the first match wins. Example: with routes "Amount
            // > 1000 goes to X" and "Amount > 0 goes to Y", an amount of 1500 goes to X even
            // though both routes match.
            foreach (var route in GetCurrentActionRoutes())
            {
                if (AreRouteConditionsMet(route, fileModel.Profile))
                {
                    _actionToRouteTo = GetActionFromNextActions(route.ActionId);
                    break;
                }
            }

            if (_actionToRouteTo != null)
            {
                // Marks the chosen step; ClearSuggestedAction resets the flag at the next
                // evaluation.
                _actionToRouteTo.IsSuggestedAction = true;
            }
        }

        private void ClearSuggestedAction()
        {
            foreach (WorkflowActionModel action in Instance.CurrentAction.ToActions)
            {
                action.IsSuggestedAction = false;
            }
        }

        private bool AreRouteConditionsMet(WorkflowProfileRoutingModel route, AldenoProfile aldenoProfile)
        {
            // A route applies only to documents with its profile; a document with a different
            // profile does not match.
            if (aldenoProfile.ProfileID == route.ProfileId)
            {
                // A route without an attribute matches any document with that profile, returning
                // true at the end of this block.
                if (route.AttributeId > 0)
                {
                    AldenoAttribute attribute = aldenoProfile.Attributes.Find(a => a.AttributeID == route.AttributeId);
                    AldenoAttributeModel attributeModel = attribute != null ? new AldenoAttributeModel(attribute) : null;
                    // A route whose attribute is not on the profile does not match.
                    if (attributeModel != null)
                    {
                        // Both sides are cut down to digits and the decimal separator character
                        // before a numeric comparison: nl-NL keeps commas and every other case
                        // keeps dots. Example: "$1,234.50" becomes "1234.50". double.Parse then
                        // reads the result with the thread's current culture.
                        string attributeValue = "";
                        string attributeSearchResultValue = "";

                        // The language switch is reached only when ListData has at least seven
                        // entries; shorter lists use the dot-keeping form.
                        if (attributeModel.ListData.ToArray().Count() >= 7)
                        {
                            if (attributeModel.ListData[6].ToString() != null)
                            {
                                switch(attributeModel.Language)
                                {                                        
                                    case "en-US":
                                    default:
                                        attributeValue = Regex.Replace(attributeModel.Value, @"[^0-9\.]", "");
                                        attributeSearchResultValue = Regex.Replace(route.CompareValue, @"[^0-9\.]", "");
                                        break;
                                    case "nl-NL":
                                        attributeValue = Regex.Replace(attributeModel.Value, @"[^0-9\,]", "");
                                        attributeSearchResultValue = Regex.Replace(route.CompareValue, @"[^0-9\,]", "");
                                        break;
                                }
                            }
                            else
                            {
                                attributeValue = Regex.Replace(attributeModel.Value, @"[^0-9\.]", "");                               
                                attributeSearchResultValue = Regex.Replace(route.CompareValue, @"[^0-9\.]", "");
                            }
                        }
                        else
                        {
                            attributeValue = Regex.Replace(attributeModel.Value, @"[^0-9\.]", "");                           
                            attributeSearchResultValue = Regex.Replace(route.CompareValue, @"[^0-9\.]", "");
                        }

                        switch (route.CompareMethod)
                        {
                            case WorkflowAttributeCompareMethod.Contains:
                                // Contains compares the raw values case-insensitively, without the
                                // numeric clean-up above.
                                return attributeModel.Value.ToLower().Contains(route.CompareValue.ToLower());
                            case WorkflowAttributeCompareMethod.EqualTo:
                                // Number, Currency and Percent compare parsed numbers, and Date
                                // compares parsed dates. A blank value or any other type falls
                                // through to a case-insensitive string comparison.
                                if(!string.IsNullOrWhiteSpace(attributeModel.Value))
                                {
                                    switch (attributeModel.Type)
                                    {
                                        case AldenoAttributeType.Number:
                                            return 
                                                double.Parse(attributeSearchResultValue) == 
                                                double.Parse(attributeValue);
                                        case AldenoAttributeType.Date:
                                            // Dates are parsed from the raw strings, not the
                                            // cleaned ones.
                                            return System.DateTime.Parse(attributeModel.Value) == System.DateTime.Parse(route.CompareValue);
                                        case AldenoAttributeType.Currency:
                                            return 
                                                double.Parse(attributeValue) ==
                                                double.Parse(attributeSearchResultValue);
                                         case AldenoAttributeType.Percent:
                                            return
                                                double.Parse(attributeValue) ==
                                                double.Parse(attributeSearchResultValue); 
                                    }
                                }

                                return string.Compare(route.CompareValue, attributeModel.Value, true) == 0;
                            case WorkflowAttributeCompareMethod.LessThan:
                                // The ordering comparisons need a non-blank value of one of the
                                // four typed kinds; anything else breaks out and the route does
                                // not match. A value that does not parse makes double.Parse or
                                // DateTime.Parse throw, and nothing in this method catches it.
                                if (!string.IsNullOrWhiteSpace(attributeModel.Value))
                                {
                                    switch (attributeModel.Type)
                                    {
                                        // Example: a Number value of "250" against a LessThan
                                        // route of "1000" gives 250 < 1000, so the route matches.
                                        case AldenoAttributeType.Number:
                                            return 
                                                double.Parse(attributeValue) <
                                                double.Parse(attributeSearchResultValue);
                                        case AldenoAttributeType.Date:
                                            return System.DateTime.Parse(attributeModel.Value) < System.DateTime.Parse(route.CompareValue);
                                        case AldenoAttributeType.Currency:
                                            return
                                                double.Parse(attributeValue) <
                                                double.Parse(attributeSearchResultValue);
                                        case AldenoAttributeType.Percent:
                                            return
                                                double.Parse(attributeValue) <
                                                double.Parse(attributeSearchResultValue);
                                    }
                                }
                                break;
                            case WorkflowAttributeCompareMethod.LessThanOrEqualTo:
                                if (!string.IsNullOrWhiteSpace(attributeModel.Value))
                                {
                                    switch (attributeModel.Type)
                                    {
                                        case AldenoAttributeType.Number:
                                            return
                                                double.Parse(attributeValue) <=
                                                double.Parse(attributeSearchResultValue);
                                        case AldenoAttributeType.Date:
                                            return System.DateTime.Parse(attributeModel.Value) <= System.DateTime.Parse(route.CompareValue);
                                        case AldenoAttributeType.Currency:
                                            return
                                                double.Parse(attributeValue) <=
                                                double.Parse(attributeSearchResultValue);
                                        case AldenoAttributeType.Percent:
                                            return
                                                double.Parse(attributeValue) <=
                                                double.Parse(attributeSearchResultValue);
                                    }
                                }
                                break;
                            case WorkflowAttributeCompareMethod.GreaterThan:
                                // Follows the same rules as LessThan, written with an early break
                                // for a blank value.
                                if (string.IsNullOrWhiteSpace(attributeModel.Value)) { break; }
                                switch (attributeModel.Type)
                                {
                                    case AldenoAttributeType.Number:
                                        return
                                            double.Parse(attributeValue) >
                                            double.Parse(attributeSearchResultValue);
                                    case AldenoAttributeType.Date:
                                        return System.DateTime.Parse(attributeModel.Value) > System.DateTime.Parse(route.CompareValue);
                                    case AldenoAttributeType.Currency:
                                        return
                                            double.Parse(attributeValue) >
                                            double.Parse(attributeSearchResultValue);
                                    case AldenoAttributeType.Percent:
                                        return
                                            double.Parse(attributeValue) >
                                            double.Parse(attributeSearchResultValue);
                                }
                                break;
                            case WorkflowAttributeCompareMethod.GreaterThanOrEqualTo:
                                if (string.IsNullOrWhiteSpace(attributeModel.Value)) { break; }
                                switch (attributeModel.Type)
                                {
                                    case AldenoAttributeType.Number:
                                        return
                                            double.Parse(attributeValue) >=
                                            double.Parse(attributeSearchResultValue);
                                    case AldenoAttributeType.Date:
                                        return System.DateTime.Parse(attributeModel.Value) >= System.DateTime.Parse(route.CompareValue);
                                    case AldenoAttributeType.Currency:
                                        return
                                            double.Parse(attributeValue) >=
                                            double.Parse(attributeSearchResultValue);
                                    case AldenoAttributeType.Percent:
                                        return
                                            double.Parse(attributeValue) >=
                                            double.Parse(attributeSearchResultValue);
                                }
                                break;
                        }
                    }

                    return false;
                }
                
                return true;
            }

            return false;
        }

        private List<WorkflowProfileRoutingModel> GetCurrentActionRoutes()
        {
            List<WorkflowProfileRoutingModel> routes = new List<WorkflowProfileRoutingModel>();
            // Each child element of the step's routes node becomes one route, in document order,
            // which is the order in which DetermineActionToRouteTo tries them.
            foreach (XElement element in Instance.CurrentAction.ProfileRoutesRootXmlNode.Elements())
            {
                WorkflowProfileRoutingModel profileRoute = new WorkflowProfileRoutingModel();
                profileRoute.LoadFromXml(element);
                routes.Add(profileRoute);
            }

            return routes;
        }

        private WorkflowActionModel GetActionFromNextActions(long actionId)
        {
            // Only the current step's ToActions are searched, so the id of a step that cannot be
            // reached directly from here gives null.
            return Instance.CurrentAction.ToActions.FirstOrDefault(a => a.Id == actionId);
        }
        #endregion

        private void ShowFinished()
        {
            // All step panels are hidden first, so only the finished panel remains visible.
            HideAllActionPanels();
            this.txtFinishedMessage.Text = this._finishedMessage;

            this.pnlFinished.Visibility = Visibility.Visible;
            this.txtCurrentActionName.Text = "Finished";
        }

        #region Updating
        private void UpdateCurrentActionDisplayed()
        {
            // Every panel is hidden before the one for this type is shown, which clears away the
            // panels of the previous step.
            this.txtCurrentActionName.Text = Instance.CurrentAction.Name;
            HideAllActionPanels();

            switch (Instance.CurrentAction.Type)
            {
                case WorkflowActionType.Store:
                    // Store shows its panel with the location, name and profile sections. Copy and
                    // Move reuse the same panel with only the location section and their own
                    // label.
                    this.pnlStore.Visibility = Visibility.Visible;
                    this.pnlStoreLocation.Visibility = Visibility.Visible;
                    this.pnlStoreName.Visibility = Visibility.Visible;
                    this.pnlStoreProfile.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.Assign:
                    // The first pass shows the assignee picker; the second pass shows the
                    // newly-assigned panel.
                    if (Instance.WasJustAssignedToNewUser)
                    {
                        this.pnlNewlyAssigned.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.pnlAssign.Visibility = Visibility.Visible;
                    }
                    break;
                case WorkflowActionType.Copy:
                    this.txtDocumentLocation.Text = "Select location to copy file:";
                    this.pnlStore.Visibility = Visibility.Visible;
                    this.pnlStoreLocation.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.Move:
                    this.txtDocumentLocation.Text = "Select location to move file:";
                    this.pnlStore.Visibility = Visibility.Visible;
                    this.pnlStoreLocation.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.Delete:
                    this.pnlDelete.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.SendMessages:
                    this.pnlSendMessages.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.ConditionalRoute:
                    this.pnlRouting.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.SetRetention:
                    // The retention editor's own buttons are hidden because the wizard's next area
                    // runs the step.
                    ucEditRetention.HideControlButtons();
                    this.pnlSetRetention.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.SetPermissions:
                    this.pnlSetPermissions.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.SetProfile:
                    this.pnlSetProfile.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.Comment:
                    this.pnlComment.Visibility = Visibility.Visible;
                    break;
                case WorkflowActionType.SetAlerts:
                    this.pnlAlerts.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void UpdateNextActionArea()
        {
            HideAllNextAreas();
            // Computed once. It is false once the workflow is finished for the user, and on the
            // first pass of an Assign step.
            bool canGoNext = this.CanGoNextFromCurrentAction();

            // More than one next step shows the choice list, exactly one shows the single Next
            // button, and anything else shows Finish. Example: an Assign step on its first pass
            // always shows Finish, and clicking it runs the assignment with a null next step and
            // closes the control after saving.
            if (Instance.CurrentAction != null && Instance.CurrentAction.ToActions.Count > 1 && canGoNext)
            {
                ShowMultipleNextActions();
            }
            else if (Instance.CurrentAction != null && Instance.CurrentAction.ToActions.Count > 0 && canGoNext)
            {
                ShowSingleNextAction();
            }
            else
            {
                ShowFinishedNextAction();
            }

            // Each redraw re-enables the next area that GoToNextAction disabled.
            SetNextEnabled(true);
        }

        private void ShowFinishedNextAction()
        {
            this.grdNextFinish.Visibility = Visibility.Visible;
        }

        private void ShowSingleNextAction()
        {
            // The single Next button shows the first next step, and Next_MouseLeftButtonDown goes
            // to that same step.
            this.grdNextSingleAction.DataContext = Instance.CurrentAction.ToActions[0];
            this.grdNextSingleAction.Visibility = Visibility.Visible;
        }

        private void ShowMultipleNextActions()
        {
            // Each item's DataContext is one next step, which Action_MouseLeftButtonDown passes to
            // GoToNextAction.
            this.itemsNextActions.ItemsSource = Instance.CurrentAction.ToActions;
            this.grdNextMultipleActions.Visibility = Visibility.Visible;
        }

        private void HideAllNextAreas()
        {
            // Hidden rather than Collapsed, so the areas keep their layout space while they are
            // not visible.
            this.grdNextMultipleActions.Visibility = Visibility.Hidden;
            this.grdNextSingleAction.Visibility = Visibility.Hidden;
            this.grdNextFinish.Visibility = Visibility.Hidden;
        }

        private bool CanGoNextFromCurrentAction()
        {
            if (this._isFinishedForUser)
            {
                // A finished user gets only the Finish button, which then closes the control.
                return false;
            }

            if (Instance.CurrentAction.Type == WorkflowActionType.Assign && !Instance.WasJustAssignedToNewUser)
            {
                // The first pass of an Assign step may not move on; its Finish button performs the
                // assignment instead.
                return false;
            }

            return true;
        }

        private void UpdateFileName()
        {
            this.Dispatcher.BeginInvoke((Action)(() => {
                // An existing document shows its display name; a new file shows its file name with
                // the extension.
                if (Instance.WorkflowDocs.Count > 0)
                {
                    this.txtFileName.Text = Instance.WorkflowDocs[0].DisplayName;
                }
                else
                {
                    this.txtFileName.Text = Path.GetFileName(Instance.NewFilePath);
                }
            }));
        }

        private void UpdateFileCheckedOutControls()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                AldenoFileModel fileModel = new AldenoFileModel(file);
                // Exactly one of the two links shows: check in while the file is checked out,
                // check out otherwise. With no document, both are hidden.
                this.txtCheckOutFile.Visibility = fileModel.IsCheckedOut ? Visibility.Collapsed : Visibility.Visible;
                this.txtCheckInFile.Visibility = fileModel.IsCheckedOut ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                this.txtCheckInFile.Visibility = Visibility.Hidden;
                this.txtCheckOutFile.Visibility = Visibility.Hidden;
            }
        }

        private void UpdateTitle()
        {
            // Example: the workflow "Review" and the instance "Batch 7" give the title "Review
            // (Batch 7)".
            this.Title = string.Format("{0} ({1})", Instance.Workflow.Name, Instance.Name);
        }

        private void HideAllActionPanels()
        {
            // Every Panel among grdActionContent's direct children is hidden; other element types
            // there are left alone.
            foreach (Panel panel in this.grdActionContent.Children.OfType<Panel>())
            {
                panel.Visibility = Visibility.Hidden;
            }

            // The three store sections are hidden by name, so a Copy or Move step, which shows
            // pnlStore, does not show name and profile sections left visible by an earlier Store
            // step.
            this.pnlStoreLocation.Visibility = Visibility.Hidden;
            this.pnlStoreName.Visibility = Visibility.Hidden;
            this.pnlStoreProfile.Visibility = Visibility.Hidden;
        }

        private void BrowseForStoreLocation()
        {
            // A step with a fixed target ignores both the browse button and the click on the
            // location border.
            if (!Instance.CurrentAction.AllowUserToOverrideAction)
            {
                return;
            }

            UserControlSelectDrawerFolder standardLocationPicker = new UserControlSelectDrawerFolder();
            standardLocationPicker.Title = "Select store location";
            WindowModalDialog dialog = new WindowModalDialog(standardLocationPicker);
            dialog.MinHeight = 300;
            dialog.MinWidth = 300;
            dialog.Height = 300;
            dialog.Width = 300;
            dialog.ResizeMode = ResizeMode.CanResize;
            dialog.SizeToContent = SizeToContent.Manual;
            // Only a confirmed dialog changes anything. The chosen id is written into the step, so
            // it is saved with the instance. A confirmation with no selected node leaves the path
            // text empty, which IsStoreLocationValid rejects.
            if (dialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault())
            {
                Instance.CurrentAction.StoreLocationDocId = standardLocationPicker.SelectedDocId;
                this.txtStoreLocation.Text = (standardLocationPicker.SelectedNode != null ? 
                    standardLocationPicker.SelectedNode.FullPath : string.Empty);
                this.UpdateLocationTextPromptVisible();
            }
        }

        private void UpdateLocationTextPromptVisible()
        {
            // Posted to the UI thread so it can be called from other threads; the prompt shows
            // only while the location text is blank.
            this.Dispatcher.BeginInvoke((Action)(() => {
                this.txtStoreLocationPrompt.Visibility = string.IsNullOrWhiteSpace(this.txtStoreLocation.Text) ?
                    Visibility.Visible : Visibility.Collapsed;
            }));
        }
        #endregion

        private void InitializeUserControls()
        {
            // Both profile editors have save, cancel, the name field, server save and the
            // duplicate-name check turned off. The wizard supplies the name through
            // txtStoreDocumentName and saves in its Execute methods.
            this.ucEditDocProfile.ShowSaveCancel = false;
            this.ucEditDocProfile.ShowNameField = false;
            this.ucEditDocProfile.SaveToServer = false;
            this.ucEditDocProfile.CheckDuplicateName = false;

            this.ucSetProfileEditDocProfile.ShowSaveCancel = false;
            this.ucSetProfileEditDocProfile.ShowNameField = false;
            this.ucSetProfileEditDocProfile.SaveToServer = false;
            this.ucSetProfileEditDocProfile.CheckDuplicateName = false;
        }

        private void SetSelectedUserId()
        {
            // No selection, or an item that is not a user model, writes -1, which
            // IsAssignDataValid rejects, so the user has to choose before moving on.
            AldenoUserModel selectedUser = this.cmbUsersGroups.SelectedItem as AldenoUserModel;

            if (selectedUser != null)
            {
                Instance.CurrentAction.AutoAssignUserId = selectedUser.User.UserID;
                return;
            }

            Instance.CurrentAction.AutoAssignUserId = -1;
        }

        private void OpenViewCopyOfDocument()
        {
            // CreateViewCopy sets FileViewCopyPath. For a server document, the path is set only
            // when the download's completion event fires.
            CreateViewCopy();

            // When no copy exists at that path yet, nothing is opened and no message is shown.
            if (File.Exists(Instance.FileViewCopyPath))
            {
                try
                {
                    // launch default program to view file copy
                    Process document = new Process();
                    document.StartInfo.FileName = Instance.FileViewCopyPath;
                    // Shell execute opens the copy with the program associated with its extension.
                    document.StartInfo.UseShellExecute = true;
                    document.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(StringExt.GetStringFromResource("UserControlStoreDialogOnOpenViewCopyCantOpenFile"), Instance.FileViewCopyPath));
                    DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to open view copy {0}", Instance.FileViewCopyPath));
                }
            }
        }

        private void CreateViewCopy()
        {
            // A local NewFilePath is copied to a temp folder; otherwise the first workflow
            // document is fetched from the server.
            if (!string.IsNullOrEmpty(Instance.NewFilePath))
            {
                this.CopyNewFileToTempViewingFolder();
            }
            else
            {
                DownloadFileFromServerForViewing();                
            }
        }

        private void DownloadFileFromServerForViewing()
        {
            AldenoFile file;
            if (Instance.WorkflowDocs.Count > 0)
            {
                file = Instance.WorkflowDocs[0];

                AldenoFileModel fileModel = new AldenoFileModel(file);
                // The path is recorded, from the file's LocalPath, when the file model reports
                // that the download has finished.
                fileModel.FileRetreivedFromServer += delegate
                {
                    this.Instance.FileViewCopyPath = file.LocalPath;
                };

                fileModel.GetPreviewCopy();
            }
        }

        private void CopyNewFileToTempViewingFolder()
        {
            // The copy goes into a fresh folder under the working temp location and keeps the
            // original file name.
            this.SetTempViewFilePath(Path.GetFileName(Instance.NewFilePath));
            try
            {
                File.Copy(Instance.NewFilePath, Instance.FileViewCopyPath);
            }
            catch (Exception ex)
            {
                // A failed copy is only logged; OpenViewCopyOfDocument then finds no file and
                // opens nothing.
                DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to create view copy of {0}", Instance.NewFilePath));
            }
        }

        private void SetTempViewFilePath(string fileName)
        {
            Instance.FileViewCopyPath = DirectoryExt.GetWorkingTempLocation();
            // The folder is named after the current tick count in hexadecimal, so repeated views
            // of files with the same name get separate folders unless two calls fall on the same
            // tick.
            Instance.FileViewCopyPath = Path.Combine(Instance.FileViewCopyPath, DateTime.Now.Ticks.ToString("X"));

            Directory.CreateDirectory(Instance.FileViewCopyPath);

            // FileViewCopyPath ends up as temp root, tick folder and file name. The folder is
            // created here, but the file is not.
            Instance.FileViewCopyPath = Path.Combine(Instance.FileViewCopyPath, fileName);
        }

        private void CheckOutFile()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                AldenoFileModel fileModel = new AldenoFileModel(file);
                // Three cases: the file is already checked out by this user; it is checked out on
                // the server by someone else, whose name is shown; or it is free and is checked
                // out now.
                if (fileModel.IsCheckedOut)
                {
                    this.ShowAlertMessage("This file is already being checked out by you!", "File Checked Out");      
                }
                else if (fileModel.IsCheckedOutOnServer)
                {
                    this.ShowAlertMessage(string.Format("This file is currently checked out by {0}. They must check it back in before you may continue.", fileModel.CheckedOutUserName), "File Checked Out");    
                }
                else
                {
                    fileModel.CheckOutFile();
                }
            }

            /////////////////////////////////////////////////////////////////
            /// An audit log of activity, there will not be any history for this file        
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                // The audit entry is written after whichever branch ran, including the two that
                // only show an alert, and it uses the first workflow document.
                client.AuditAddDocLog(
                    file.DocID,
                    file.CabinetID,
                    AldenoAuditLogItem.Workflow,
                    AldenoAuditLogAction.CheckOut,
                    ""
                );
            }

            // The links are refreshed so that check-in appears once the file is checked out.
            UpdateFileCheckedOutControls();
        }

        private void CheckInFile()
        {
            var file = Instance.WorkflowDocs.FirstOrDefault();
            if (file != null)
            {
                AldenoFileModel fileModel = new AldenoFileModel(file);
                // Only a file checked out by this user is checked in; otherwise nothing changes
                // apart from the audit entry below.
                if (fileModel.IsCheckedOut)
                {
                    fileModel.CheckInFile();
                }
            }

            /////////////////////////////////////////////////////////////////
            /// An audit log of activity, there will not be any history for this file        
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                client.AuditAddDocLog(
                    file.DocID,
                    file.CabinetID,
                    AldenoAuditLogItem.Workflow,
                    AldenoAuditLogAction.CheckIn,
                    ""
                );
            }

            UpdateFileCheckedOutControls();
        }

        private void SetNextEnabled(bool enabled)
        {
            // Posted to the UI thread, so the background task can call it; the change takes effect
            // after the dispatcher's current work.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                pnlNextArea.IsEnabled = enabled;
            }));
        }

        private void SetWaitDialogStatus(string statusText)
        {
            // Shows the overlay when text is given and hides it for an empty string; a progress of
            // -1 means no progress bar.
            SetWaitDialogStatus(statusText, -1, !string.IsNullOrEmpty(statusText));
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            SetWaitDialogStatus(statusText, -1, show);    
        }

        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The animation is the third child of spnlWaitContent, so a count below 3 means it
                // is absent. Showing with progress -1 adds it if absent, a progress above 0 or a
                // hide removes it, and showing with progress 0 does neither.
                if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
                {
                    // Only show the animation if a progress bar isn't active.
                    // The gif image stops animating when a progress bar becomes visible.
                    spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if (!show || progress > 0)
                {
                    // Remove the item if the wait dialog should stop showing.
                    // If a progress value is given, set the wait dialog to 
                    // show the progress bar instead of the animation.
                    if (spnlWaitContent.Children.Count > 2)
                    {
                        spnlWaitContent.Children.RemoveAt(2);
                    }
                }

                this.pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
                // Values outside 0 to 100 reset the bar to 0, so the -1 used for no progress also
                // sets 0.
                this.pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;

                this.waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                this.txtWaitStatus.Text = statusText;
            }));
        }

        private void SetErrorMessage(string errorText)
        {
            this.Dispatcher.BeginInvoke((Action)(() => {
                this.txtErrorMessage.Text = errorText;
                // A blank message hides the error line; IsCurrentActionDataValid relies on this to
                // clear the line before each check.
                this.txtErrorMessage.Visibility = string.IsNullOrWhiteSpace(errorText) ?
                    Visibility.Collapsed : Visibility.Visible;
            }));
        }

        private void ShowAlertMessage(string message, string title)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Posted so it can be raised from background work; the owner is the window that
                // hosts this control.
                MessageBox.Show(Window.GetWindow(this), message, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }));
        }

        private void UserControlWorkflowProcessWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // UpdateWizardToCurrentAction returns early when closing or finished, so the file name
            // and check-out links are refreshed again here to show them in those cases too.
            this.UpdateWizardToCurrentAction();
            this.UpdateFileName();
            this.UpdateFileCheckedOutControls();
        }

        private void lnkViewFile_Click(object sender, RoutedEventArgs e)
        {
            // Make sure the user has permission to open the doc.
            if (CheckPermissionWithErrorWindow(PermissionToCheckType.Open, Instance.WorkflowDocs.FirstOrDefault()))
            {
                // Copying or downloading and then launching the viewer run on a pool task, so the
                // UI is not blocked.
                Task.Factory.StartNew(OpenViewCopyOfDocument);
            }
        }

        private void lnkClose_Click(object sender, RoutedEventArgs e)
        {
            // Raises false, unlike the true raised after the workflow closes on completion.
            this.CloseOutAction(false);
        }

        private void Action_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is the next step chosen from the list.
            this.GoToNextAction((sender as FrameworkElement).DataContext as WorkflowActionModel);
        }

        private void Next_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no next steps this passes null, which ends the workflow once the current step
            // has run.
            this.GoToNextAction(Instance.CurrentAction.ToActions.FirstOrDefault());
        }

        private void Finish_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If the workflow is already finished, the control closes at once. Otherwise the
            // current step runs with no next step, and the control closes after the step is saved.
            if (this._isFinishedForUser)
            {
                this.CloseOutAction(true);
            }
            else
            {
                this._closeOnActionComplete = true;
                this.GoToNextAction(null);
            }
        }

        private void btnBrowseStoreLocation_Click(object sender, RoutedEventArgs e)
        {
            this.BrowseForStoreLocation();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.BrowseForStoreLocation();
        }

        private void cmbUsersGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also raised by the programmatic selection in LoadAssignableUserList.
            this.SetSelectedUserId();
        }

        private void lnkCheckoutFile_Click(object sender, RoutedEventArgs e)
        {
            // Make sure the user has permission to edit the doc.
            if (CheckPermissionWithErrorWindow(PermissionToCheckType.Edit, Instance.WorkflowDocs.FirstOrDefault()))
            {
                this.CheckOutFile();
            }
        }

        private void lnkCheckinFile_Click(object sender, RoutedEventArgs e)
        {
            // Make sure the user has permission to edit the doc.
            if (CheckPermissionWithErrorWindow(PermissionToCheckType.Edit, Instance.WorkflowDocs.FirstOrDefault()))
            {
                this.CheckInFile();
            }
        }

        private bool CheckPermissionWithErrorWindow(PermissionToCheckType typeToCheck, AldenoDoc destinationDoc)
        {
            // On refusal, the next area is re-enabled and the no-permission message is shown
            // inline.
            if (CheckPermission(typeToCheck, destinationDoc)) { return true; }

            this.SetNextEnabled(true);
            this.SetErrorMessage(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"));

            return false;
        }

        private bool CheckPermission(PermissionToCheckType typeToCheck, AldenoDoc destinationDoc)
        {
            if (destinationDoc != null)
            {
                // Permissions missing on the document are fetched for the current user. The
                // returned document replaces only the local reference, so the caller's object is
                // left without permissions.
                if (destinationDoc.Permissions == null)
                {
                    using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                    {
                        try
                        {
                            destinationDoc = client.DocGetPermissionsByUserID(AldenoUser.Current.UserID, new List<AldenoDoc>() { destinationDoc })[0];
                        }
                        catch (EndpointNotFoundException ex)
                        {
                            DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in ApplyPermissionsNewItem");
                            DebugLogger.WriteException(ex);
                        }
                        catch (FaultException<AldenoServerError> ex)
                        {
                            AldenoUtil.RunServerErrorHandler(ex.Detail);
                        }
                        finally
                        {
                            if (client != null) { client.Close(); }
                        }
                    }
                }

                // If there are still no permissions, for example after a server error, the check
                // refuses.
                if (destinationDoc.Permissions == null)
                {
                    return false;
                }

                // Each check type maps to one permission flag; an unknown type or a null document
                // is refused.
                switch (typeToCheck)
                {
                    case PermissionToCheckType.View:
                        return destinationDoc.Permissions.UserCanView;
                    case PermissionToCheckType.Open:
                        return destinationDoc.Permissions.UserCanOpen;
                    case PermissionToCheckType.Edit:
                        return destinationDoc.Permissions.UserCanEdit;
                    case PermissionToCheckType.Delete:
                        return destinationDoc.Permissions.UserCanDelete;
                    case PermissionToCheckType.Admin:
                        return destinationDoc.Permissions.UserCanAdmin;
                }
            }

            return false;
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void Changed(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the check and the call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IClosableInPageControl implementation

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Set by UpdateTitle from the workflow and instance names; setting it raises no change
        /// notification.
        /// </summary>
        public string Title { get; set; }

        #endregion
    }
}
