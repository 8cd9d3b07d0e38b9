/*
 * Supports the main ribbon window with selection checks, startup and legacy API handling, and
 * workflow actions. It reads a custom data folder setting from a file and passes the result to the
 * server, and it shows store dialogs that can lead straight into a new workflow. Workflows can be
 * started, continued, exported and imported, and the view toggles are saved and then applied. Most
 * UI-facing methods route through the shared `_mainOutLookPage`, which may be null, so they skip
 * the page update when it is missing. Slow steps run on `Task.Factory` tasks and return to the UI
 * thread through `Dispatcher.BeginInvoke` or `Invoke`. Settings live in `UserSettings.Instance`
 * and `ServerSettings.Instance`, while pending external requests are read from
 * `ClientAPI.Instance`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using selnoTo.Pages;
using selnoTo.Windows;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using e4Classes;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace selnoTo
{
    public partial class winMainWindow : Infragistics.Windows.Ribbon.XamRibbonWindow, IFileMoveStatus
    {
        #region Private Functions

        /// <summary>
        /// Returns null, not an empty list, while the outlook page has not been created, so callers
        /// must check for null before enumerating.
        /// </summary>
        private List<CabinetTreeViewView> GetAllCabinetViews()
        {
            if (_mainOutLookPage != null)
            {
                return _mainOutLookPage.GetAllCabinetViews();
            }
            return null;
        }

        /// <summary>
        /// The loop clears the flag on any non-file item and does not stop early. The final `Count`
        /// check makes an empty selection return false. Example: two files plus one cabinet gives
        /// false, two files alone gives true, and nothing selected gives false.
        /// </summary>
        private bool OnlyFilesAreSelected()
        {
            var retVal = true;
            var selectedItems = GetSelectedItems();

            foreach (var item in selectedItems)
            {
                if (!(item is AldenoFileModel))
                {
                    retVal = false;
                }
            }
            return retVal && selectedItems.Count > 0;
        }

        /// <summary>
        /// Asks the outlook page which tree area was last active and reselects the node only in
        /// that browser. Any other area does nothing. `_mainOutLookPage` is dereferenced without a
        /// null check, so it must already exist.
        /// </summary>
        private void ReselectActiveTreeViewNode()
        {
            var activeTreeView = _mainOutLookPage.CurrentlyActiveTreeView();
            switch (activeTreeView)
            {
                case ClientLastActiveWorkArea.ndCabinetArea:
                    _mainOutLookPage.ucCabinetFolderBrowser.ReselectNode();
                    break;
                case ClientLastActiveWorkArea.ndMyCabinetArea:
                    _mainOutLookPage.ucMyCabinetsFolderBrowser.ReselectNode();
                    break;
            }
        }

        /// <summary>
        /// `NavigationCommands` are static WPF commands, so clearing their gesture collections
        /// removes the keyboard shortcuts for back and forward frame navigation throughout the
        /// process, not just in this window.
        /// </summary>
        private void DisableFrameNavigation()
        {
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
        }

        /// <summary>
        /// Resolves the data folder in stages. It reads a path from an ini file under
        /// CommonApplicationData. If that directory has exactly one subdirectory, that subdirectory
        /// is used. If it has several, the user picks one. If it has none, or the path or file is
        /// missing, the value stays empty. The result, empty or not, is always sent to the server.
        /// Every exception is caught by the outer handler and only logged.
        /// </summary>
        private void CheckForCustomDataDir()
        {
            var customDataPath = string.Empty;

            try
            {
                var dataDirFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"sybeLix", "5", "custom_data_path.ini");
                if (dataDirFile.IsExistingFilePath())
                {
                    // The whole file content is taken as the directory path exactly as read.
                    customDataPath = System.IO.File.ReadAllText(dataDirFile);
                    if (customDataPath.IsExistingDirectoryPath())
                    {
                        // Only the immediate children are considered, and the chosen value is a
                        // child folder, not the configured folder itself. Example: configured
                        // D:\Data with the single child D:\Data\Office becomes D:\Data\Office, and
                        // later D:\Data\Office\sybeLix\5.
                        var childDirs = System.IO.Directory.GetDirectories(customDataPath);
                        if (childDirs.Length < 1)
                        {
                            DebugLogger.WriteLine("CheckForCustomDataDir", "No child directories were found in supplied path.");
                            customDataPath = string.Empty;
                        }
                        else if (childDirs.Length == 1)
                        {
                            customDataPath = childDirs[0];
                        }
                        else
                        {
                            // `Dispatcher.Invoke` is synchronous, so `customDataPath` is set by
                            // the dialog before execution continues to the server call. This also
                            // lets the dialog be shown correctly when the method runs off the UI
                            // thread. Cancelling the dialog sends an empty path.
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                var selectCustomDataPathControl = new UserControlUserSelectCustomDataPath(new List<string>(childDirs));
                                var prompt = new WindowModalDialog(selectCustomDataPathControl);
                                if (prompt.ShowDialog(this) == true)
                                {
                                    customDataPath = selectCustomDataPathControl.SelectedPath;
                                }
                                else
                                {
                                    customDataPath = string.Empty;
                                }
                            }));
                        }

                    }
                    else
                    {
                        DebugLogger.WriteLine("CheckForCustomDataDir", "Custom data path doesn't exist.");
                        customDataPath = string.Empty;
                    }
                }
                // Only a non-empty choice gets the "sybeLix\5" suffix, so an empty value still
                // reaches the server unchanged.
                if (!string.IsNullOrEmpty(customDataPath))
                {
                    customDataPath = System.IO.Path.Combine(customDataPath, "sybeLix", "5");
                }

                // The client is disposed by the `using` block. An unreachable endpoint is only
                // logged, and server faults go to the shared error handler. Any other exception
                // falls through to the outer catch.
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        client.ServerSetUserSuppliedDataPath(customDataPath);
                    }
                    catch (EndpointNotFoundException cEx)
                    {
                        DebugLogger.WriteException(cEx);
                    }
                    catch (FaultException<AldenoServerError> fEx)
                    {
                        AldenoUtil.RunServerErrorHandler(fEx.Detail);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to find custom data file");
            }
        }

        /// <summary>
        /// Restores the saved window position and size, and hooks the cabinet refresh to the
        /// dialog's save event. It then shows the dialog and tracks it in `_storeWindows` only when
        /// the store has not already been cancelled. A null dialog is ignored.
        /// </summary>
        private void ShowStoreDialog(WindowStoreDialog dialog)
        {
            if (dialog != null)
            {
                dialog.Top = UserSettings.Instance.StoreWindowTop;
                dialog.Left = UserSettings.Instance.StoreWindowLeft;
                dialog.Width = UserSettings.Instance.StoreWindowWidth;
                dialog.Height = UserSettings.Instance.StoreWindowHeight;
                dialog.ucStoreDialog.OnSaveNewItem += RefreshCabinetInAllTreeViews;
                if (!dialog.StoreCanceled)
                {
                    _storeWindows.Add(dialog);
                    // When the window unloads, the handler selects the last stored path in the
                    // outlook bar and detaches the save handler. It then drops the window from the
                    // tracking list. Finally it offers to start a workflow if the user asked for
                    // one with the stored file.
                    dialog.Unloaded += (s, er) =>
                    {
                        SetOutlookBarSelectedNode(dialog.LastFileStoredPath);
                        dialog.ucStoreDialog.OnSaveNewItem -= RefreshCabinetInAllTreeViews;
                        _storeWindows.Remove(s as WindowStoreDialog);
                        HandlePotentialStoreToWorkflow(dialog.ucStoreDialog.StartNewWorkflowWithThisFile);
                    };
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// A null file means no workflow was requested. Otherwise the file is wrapped in a one-item
        /// list, so the workflow starts with that file rather than the current tree selection.
        /// </summary>
        private void HandlePotentialStoreToWorkflow(AldenoFile file)
        {
            if (file != null)
            {
                // The callback runs only after the user confirms a workflow in the selection
                // dialog. `ShowAll` is the options value passed to the selection control.
                PromptToSelectAndStartWorkflow(w => { StartNewWorkflowWithExistingDoc(w, new List<AldenoFileModel>() { new AldenoFileModel(file) }); },
                    SelectWorkflowOptions.ShowAll);
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Static, so it can run before the window exists. Only the first argument is examined. It
        /// is treated either as a path to an .efm API file or as raw XML carrying an action, and
        /// any failure is logged.
        /// </summary>
        public static void CheckForStartupCommands(string[] args)
        {
            if (args != null && args.Length > 0)
            {
                var arg = args[0];
                try
                {
                    var fileExtension = string.Empty;
                    try
                    {
                        // `GetExtension` can throw on text that is not a valid path, such as an
                        // XML argument. The empty catch leaves the extension empty, so the XML
                        // check below still runs.
                        fileExtension = System.IO.Path.GetExtension(arg);
                    }
                    catch (Exception) { }
                    // The extension comparison ignores case, so ".EFM" is treated the same as
                    // ".efm". Anything that is neither an .efm file nor text containing a
                    // <sybelixaction> tag is silently ignored.
                    if (string.Compare(fileExtension, ".efm", true) == 0)
                    {
                        ClientAPI.Instance.ConsumeApiFile(arg);
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "<sybelixaction>",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline))
                    {
                        ClientAPI.Instance.ConsumeApiXml(arg);
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, "Attempting to get application argurments");
                }
            }
        }

        /// <summary>
        /// Allows a single existing file only and does not change the process working directory.
        /// Returns an empty string when the user cancels, which callers such as `StartNewWorkflow`
        /// treat as "do nothing".
        /// </summary>
        public string BrowseForFile(string promptText, string filter)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.DereferenceLinks = true;
            dlg.Multiselect = false;
            dlg.RestoreDirectory = true;
            dlg.Title = promptText;
            dlg.Filter = filter;
            return dlg.ShowDialog() == true ? dlg.FileName : string.Empty;
        }

        /// <summary>
        /// With an active node, the refresh is queued at `Loaded` priority, and `IsRefreshing` is
        /// cleared only after the refresh has run. Without a node, the flag is cleared at once.
        /// Either way, `InvalidateRequerySuggested` makes WPF re-evaluate command `CanExecute` so
        /// the ribbon buttons update.
        /// </summary>
        public void RefreshActiveTreeNode()
        {
            var tNode = this.GetActiveTreeNode();
            if (tNode != null)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
                {
                    tNode.Refresh();
                    IsRefreshing = false;
                    CommandManager.InvalidateRequerySuggested();
                }));
            }
            else
            {
                IsRefreshing = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    CommandManager.InvalidateRequerySuggested();
                }));
            }
        }

        /// <summary>
        /// Returns immediately. `GoToDoc` runs on a thread-pool task, and nothing here waits for it
        /// or observes its result.
        /// </summary>
        public void NavigateToDoc(long docId)
        {
            Task.Factory.StartNew(() =>
            {
                GoToDoc(docId);
            });
        }

        /// <summary>
        /// Legacy workflow buttons appear only when automated workflow is unavailable for the
        /// current user and the server enables legacy workflow. Example: if both are available,
        /// this returns false.
        /// </summary>
        private bool IsOldWorkflowButtonsVisible()
        {
            return !ServerSettings.Instance.AutomatedWorkflowAvailable(AldenoUser.Current.UserID) &&
                ServerSettings.Instance.LegacyWorkflowAvailable;
        }

        /// <summary>
        /// Queued on the dispatcher, so it can be called from any thread. It is a no-op if the
        /// outlook page does not exist when the queued action runs.
        /// </summary>
        private void SetWorkflowOutlookGroupVisible(bool showGroup)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (_mainOutLookPage != null)
                {
                    _mainOutLookPage.SetWorkflowOutlookGroupVisible(showGroup);
                }
            }), null);
        }

        /// <summary>
        /// The legacy group is added or removed as a whole, not hidden, through the page's add and
        /// delete methods. Like the method above, it runs later on the UI thread and skips when
        /// there is no page.
        /// </summary>
        private void SetLegacyWorkflowOutlookGroupVisible(bool showGroup)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (_mainOutLookPage != null)
                {
                    if (showGroup)
                    {
                        _mainOutLookPage.AddLegacyWorkflowButtons();
                    }
                    else
                    {
                        _mainOutLookPage.DeleteLegacyWorkflowButtons();
                    }
                }
            }), null);
        }

        /// <summary>
        /// Returns true when the user does not answer Yes to the cancel question, and false when
        /// they confirm cancelling.
        /// </summary>
        private bool ShouldCancelWorkflowEdit()
        {
            return MessageBoxResult.Yes != MessageBox.Show(this, "Are you sure you want to cancel editing the current workflow?",
                "Confirm Cancel", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Returns a workflow only while the ribbon content area is currently showing the workflow
        /// list control. Otherwise it returns null.
        /// </summary>
        public WorkflowModel GetSelectedWorkflowFromManager()
        {
            var workflowControl = ribbonMenuBarContentArea.Content as UserControlListWorkflows;
            if (workflowControl != null)
            {
                return workflowControl.SelectedWorkflow;
            }
            else
                return null;
        }

        /// <summary>
        /// The selection control is shown in-page, and the callback fires only when it closes with
        /// a true result. The selected workflow is passed without a null check.
        /// </summary>
        private void PromptToSelectAndStartWorkflow(Action<WorkflowModel> OnWorkflowSelected, SelectWorkflowOptions options)
        {
            var ucSelectWorkflow = new UserControlSelectWorkflow(options);

            ucSelectWorkflow.CloseOutAction += b =>
            {
                if (b)
                {
                    OnWorkflowSelected(ucSelectWorkflow.SelectedWorkflow);
                }
            };
            InitiateInPageDialog(ucSelectWorkflow);
        }

        /// <summary>
        /// Marshalled to the UI thread so workflow wizards can call it from their close handlers.
        /// It does nothing without an outlook page.
        /// </summary>
        public void RefreshAdvancedWorkflowList()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_mainOutLookPage != null)
                {
                    _mainOutLookPage.RefreshAdvancedWorkflowList();
                }
            }));
        }

        public void StartNewWorkflow(WorkflowModel workflow)
        {
            StartNewWorkflow(workflow, string.Empty);
        }

        /// <summary>
        /// An empty path makes the user pick a file, and cancelling that picker yields an empty
        /// string, so nothing starts. A path of only spaces skips the picker but fails the
        /// whitespace check, so nothing starts either.
        /// </summary>
        public void StartNewWorkflow(WorkflowModel workflow, string newFilePath)
        {
            if (string.IsNullOrEmpty(newFilePath))
            {
                newFilePath = BrowseForFile("Select file to store and begin workflow with.", "All Files|*.*");
            }
            if (!string.IsNullOrWhiteSpace(newFilePath))
            {
                var newWorkflowInstance = new WorkflowInstanceModel(newFilePath, workflow);
                // Waits about 100 ms on a pool thread without blocking the UI. Then, because the
                // continuation is not tied to the UI thread, it builds the wizard through
                // `BeginInvoke`. Closing the wizard with any result refreshes the advanced
                // workflow list.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(100);
                }).ContinueWith(t =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var ucWorkflowWizard = new UserControlWorkflowProcessWizard(newWorkflowInstance);
                        ucWorkflowWizard.CloseOutAction += b =>
                        {
                            RefreshAdvancedWorkflowList();
                        };
                        InitiateInPageDialog(ucWorkflowWizard);
                    }));
                });
            }
        }

        /// <summary>
        /// A null list means "use the current selection". Only the first file starts the workflow,
        /// and the rest are ignored. Example: with three files selected, the wizard opens for the
        /// first. An empty selection does nothing.
        /// </summary>
        public void StartNewWorkflowWithExistingDoc(WorkflowModel workflow, List<AldenoFileModel> selectedFiles = null)
        {
            if (selectedFiles == null)
            {
                selectedFiles = GetSelectedFiles();
            }

            if (selectedFiles != null && selectedFiles.Count > 0)
            {
                var selectedFile = selectedFiles[0];
                var newWorkflowInstance = new WorkflowInstanceModel(selectedFile, workflow);
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(100);
                }).ContinueWith(t =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var ucWorkflowWizard = new UserControlWorkflowProcessWizard(newWorkflowInstance);
                        ucWorkflowWizard.CloseOutAction += b =>
                        {
                            RefreshAdvancedWorkflowList();
                        };
                        InitiateInPageDialog(ucWorkflowWizard);
                    }));
                });
            }
        }

        /// <summary>
        /// The workflow definition is fetched from the server on a background task and loaded into
        /// the instance on that same background thread. Only then is the wizard built on the UI
        /// thread. A null instance or a null fetch result opens nothing.
        /// </summary>
        public void ContinueExistingWorkflow(WorkflowInstanceModel workflowInstance)
        {
            if (workflowInstance != null)
            {
                Task.Factory.StartNew<WorkflowModel>(() => { return WorkflowModel.GetWorkflowFromServer(workflowInstance.WorkflowId); }).ContinueWith(t =>
                {
                    if (t.Result != null)
                    {
                        workflowInstance.LoadWorkflow(t.Result);
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var ucWorkflowWizard = new UserControlWorkflowProcessWizard(workflowInstance);
                            ucWorkflowWizard.CloseOutAction += b =>
                            {
                                RefreshAdvancedWorkflowList();
                            };
                            InitiateInPageDialog(ucWorkflowWizard);
                        }));
                    }
                });
            }
        }

        /// <summary>
        /// Uses the WinForms save dialog, hence the comparison with `DialogResult.OK`. The default
        /// file name is the workflow name plus .ewx. The wait status is shown before the background
        /// export and cleared in the continuation, whether or not the export succeeded.
        /// </summary>
        public void ExportWorkflow(WorkflowModel workflow)
        {
            var fbDialog = new SaveFileDialog();
            fbDialog.Title = StringExt.GetStringFromResource("SelectExportWorkflowLocation");
            fbDialog.Filter = string.Format("{0} (*.{1})|*.{1}|All files (*.*)|*.*", StringExt.GetStringFromResource("SybeLixWorkflowXMLFiles"), "ewx");
            fbDialog.FileName = string.Format("{0}.ewx", workflow.Name);
            fbDialog.OverwritePrompt = true;
            if (fbDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusExportingWorkflow"), true);
                Task.Factory.StartNew(() =>
                    {
                        ExportWorkflowToFile(fbDialog.FileName, workflow);
                    }).ContinueWith(t =>
                    {
                        SetWaitDialogStatus(string.Empty);
                    });
            }
        }

        /// <summary>
        /// Removes any existing file first and then writes the whole XML text. Any failure is
        /// logged and reported through `ShowErrorMessage`, which marshals to the UI thread, so this
        /// can run on the export task.
        /// </summary>
        public void ExportWorkflowToFile(string filePath, WorkflowModel workflow)
        {
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                System.IO.File.WriteAllText(filePath, workflow.ToXml());
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to export workflow");
                ShowErrorMessage(StringExt.GetStringFromResource("FailedToExportWorkflow"), StringExt.GetStringFromResource("Error"));
            }
        }

        /// <summary>
        /// Allows multiple selection. The file names are copied into a list before the task starts.
        /// After the import, the wait status is cleared and the workflow list is refreshed only if
        /// it is the current ribbon content, and then commands are re-queried.
        /// </summary>
        public void ImportWorkflows()
        {
            var fbDialog = new OpenFileDialog();
            fbDialog.Title = StringExt.GetStringFromResource("SelectWorkflowsToImport");
            fbDialog.Filter = string.Format("{0} (*.{1})|*.{1}|All files (*.*)|*.*", StringExt.GetStringFromResource("SybeLixWorkflowXMLFiles"), "ewx");
            fbDialog.Multiselect = true;
            if (fbDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusImportingWorkflow"), true);
                var fileNames = new List<string>(fbDialog.FileNames);
                Task.Factory.StartNew(() =>
                {
                    ImportWorkflowsFromFiles(fileNames);
                }).ContinueWith(t =>
                {
                    SetWaitDialogStatus(string.Empty);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var listWorkflowsUserControl = ribbonMenuBarContentArea.Content as UserControlListWorkflows;
                        if (listWorkflowsUserControl != null)
                        {
                            listWorkflowsUserControl.RefreshWorkflows();
                        }
                        CommandManager.InvalidateRequerySuggested();
                    }));
                });
            }
        }

        /// <summary>
        /// Each file is read, parsed and saved on its own. A failure is logged and that file
        /// skipped, while the remaining files are still imported. An empty list does nothing.
        /// </summary>
        public void ImportWorkflowsFromFiles(List<string> filePaths)
        {
            foreach (var filePath in filePaths)
            {
                try
                {
                    var xml = System.IO.File.ReadAllText(filePath);
                    var workflow = new WorkflowModel();
                    workflow.FromXml(xml);
                    workflow.Save();
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, string.Format("Importing workflow from: {0}", filePath));
                }
            }
        }

        /// <summary>
        /// Posted with `BeginInvoke`, so it is callable from background threads and returns before
        /// the message box appears.
        /// </summary>
        public void ShowErrorMessage(string message, string caption)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            }), null);

        }

        #region Status Drawer Visibility Functions

        /// <summary>
        /// Permission comes only from the document of the active tree node. If any link in that
        /// chain is null, permission is assumed. With permission, the check passes when something
        /// is selected and the selection has no cabinets and no null entries. Without permission,
        /// it fails at this stage.
        /// </summary>
        private bool CanCutCopyHomeCheck(MoveType moveType)
        {
            var retVal = false;

            var selected = GetSelectedItems();

            if (selected.Count > 0)
            {
                var permissionOk = true;
                if (ActiveTreeNode != null && ActiveTreeNode.Doc != null && 
                    ActiveTreeNode.Doc.Doc != null && ActiveTreeNode.Doc.Doc.Permissions != null)
                {
                    permissionOk = this.ActiveTreeNode.Doc.Doc.Permissions.UserCanOpen;
                }
                if (permissionOk)
                {
                    retVal = !selected.Exists(c => c is AldenoCabinetModel) && !selected.Exists(c => c == null);
                }
                else
                {
                    retVal = permissionOk;
                }
            }

            // When ordinary items fail, a home move from a melrera is checked separately.
            // Every melrera file needs a positive MelreRaID. If share-file items are
            // also selected, their result replaces the melrera result.
            if (!retVal && moveType == MoveType.HomeMelreRaToCabinet)
            {
                var selectedMelreRaFiles = GetSelectedMelreRaFiles();
                if (selectedMelreRaFiles.Count > 0)
                {
                    // Example: melrera files with IDs 7 and 9 pass, but one with ID 0 makes the
                    // whole set fail.
                    retVal = !selectedMelreRaFiles.Exists(c => c == null || c.MelreRaID <= 0);
                }
                var selectedShareFileDrawerFiles = GetSelectedShareFileFiles();
                if (selectedShareFileDrawerFiles.Count > 0)
                {
                    // A share-file item passes only with a negative `DocID`. Example: -5 passes,
                    // while 0 or 12 fails. This result replaces the melrera result computed just
                    // above.
                    retVal = !selectedShareFileDrawerFiles.Exists(c => c == null || c.DocID >= 0);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each toggle below first stores the choice in `UserSettings.Instance` and then applies
        /// it. For page-based views, the setting is stored even when the outlook page does not
        /// exist yet.
        /// </summary>
        private void ToggleShowHideDownloadStatus(bool show)
        {
            UserSettings.Instance.ShowDownloadStatus = show;
            // Collapsed rather than Hidden, so the bar gives up its layout space.
            ucFileMoveBar.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ToggleShowHideOutlookPane(bool show)
        {
            UserSettings.Instance.ShowOutlookPane = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideOutlookPane(show);
            }
        }

        private void ToggleShowHideFileList(bool show)
        {
            UserSettings.Instance.ShowContentView = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideContentView(show);
            }
        }

        private void ToggleShowHideDetailsView(bool show)
        {
            UserSettings.Instance.ShowDetailView = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideDetailsView(show);
            }
        }

        private void ToggleShowHideStatusBar(bool show)
        {
            UserSettings.Instance.ShowStatusBar = show;
            sbMain.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ToggleShowHideProfileView(bool show)
        {
            UserSettings.Instance.ShowProfileView = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideProfileView(show);
            }
        }

        /// <summary>
        /// The column toggles all follow one pattern: the setting flag and the `ContentGridColumns`
        /// value are paired by hand. A new column therefore needs both changed together.
        /// </summary>
        private void ToggleShowHideColumnCheckOutStatus(bool show)
        {
            UserSettings.Instance.ShowColumnCheckOutStatus = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.CheckOut, show);
            }
        }

        private void ToggleShowHideColumnTagStatus(bool show)
        {
            UserSettings.Instance.ShowColumnTagStatus = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.Tag, show);
            }
        }

        private void ToggleShowHideColumnCommentStatus(bool show)
        {
            UserSettings.Instance.ShowColumnCommentStatus = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.Comment, show);
            }
        }

        private void ToggleShowHideColumnWorkflowStatus(bool show)
        {
            UserSettings.Instance.ShowColumnWorkflowStatus = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.Workflow, show);
            }
        }

        /// <summary>
        /// The setting is named `ShowColumnDateCreated`, and it drives the `DateCreated` column.
        /// </summary>
        private void ToggleShowHideColumnDate(bool show)
        {
            UserSettings.Instance.ShowColumnDateCreated = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.DateCreated, show);
            }
        }

        private void ToggleShowHideColumnDateModified(bool show)
        {
            UserSettings.Instance.ShowColumnDateModified = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.DateModified, show);
            }
        }

        private void TogglShowHideColumnSize(bool show)
        {
            UserSettings.Instance.ShowColumnSize = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.Size, show);
            }
        }

        private void ToggleShowHideColumnRetentionDate(bool show)
        {
            UserSettings.Instance.ShowColumnRetentionDate = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideColumn(ContentGridColumns.RetentionDate, show);
            }
        }

        #endregion

        #endregion

        #region Legacy Drawer Access Functions

        /// <summary>
        /// Does nothing unless a request is pending. On error it shows the message. Otherwise it
        /// handles only the first non-null of `OpenDrawer`, `OpenFile` and `SearchDrawer`, in that
        /// order. The cabinet export check runs in either case, and `RequestHandled` is called for
        /// every pending request.
        /// </summary>
        public void HandleLegacyApiCommands()
        {
            if (ClientAPI.Instance.RequestPending)
            {
                if (ClientAPI.Instance.ErrorWithApiRequest)
                {
                    MessageBox.Show(this, ClientAPI.Instance.ErrorMessage, StringExt.GetStringFromResource("SearchBasicClientAPIErrorText"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    if (ClientAPI.Instance.OpenDrawer != null)
                    {
                        HandleOpenDrawerCommand(ClientAPI.Instance.OpenDrawer);
                    }
                    else if (ClientAPI.Instance.OpenFile != null)
                    {
                        HandleOpenFileCommand(ClientAPI.Instance.OpenFile);
                    }
                    else if (ClientAPI.Instance.SearchDrawer != null)
                    {
                        HandleSearchDrawerCommand(ClientAPI.Instance.SearchDrawer);
                    }
                }
                if (!string.IsNullOrEmpty(ClientAPI.Instance.ExportCabinetsFieldsPath))
                {
                    this.HandleExportCabinets();
                }
                ClientAPI.Instance.RequestHandled();
            }
        }

        private void ShowLegacyApiError(string errorMessage)
        {
            MessageBox.Show(this, errorMessage, StringExt.GetStringFromResource("LegacyAPIError"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Both conditions are needed: a profile ID of at least 1, and at least one attribute
        /// mapping. Each failure shows its own warning before returning false.
        /// </summary>
        private bool IsLegacyFieldsMapped()
        {
            if (ServerSettings.Instance.LegacyDrawerProfileId < 1)
            {
                ShowLegacyApiError(StringExt.GetStringFromResource("LegacyDrawerFieldsNotMappedToProfile"));
                return false;
            }
            if (ServerSettings.Instance.LegacyDrawerAttributeMappings == null || ServerSettings.Instance.LegacyDrawerAttributeMappings.Count < 1)
            {
                ShowLegacyApiError(StringExt.GetStringFromResource("LegacyDrawerFieldsNotMappedToAttributes"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the mappings are incomplete, the profile is not found, or a mapped
        /// attribute is absent. In that last case, attributes already filled are discarded along
        /// with the profile. Otherwise each mapped attribute's `Value` is set from the command
        /// field chosen by the mapping. Example: mapping 12 to `City` copies the city into
        /// attribute 12.
        /// </summary>
        private AldenoProfile GetMappedProfileForLegacyDrawer(ServerTasksClient client, OpenDrawerCommand command)
        {
            AldenoProfile profile = null;

            if (IsLegacyFieldsMapped())
            {
                profile = client.GetProfile(ServerSettings.Instance.LegacyDrawerProfileId);
                if (profile != null)
                {
                    foreach (var mapping in ServerSettings.Instance.LegacyDrawerAttributeMappings)
                    {
                        // `Find` takes the first attribute with the mapped ID. A single missing
                        // attribute aborts the whole mapping with an error naming the field.
                        var att = profile.Attributes.Find(a => a.AttributeID == mapping.Key);
                        if (att == null)
                        {
                            ShowLegacyApiError(string.Format(StringExt.GetStringFromResource("FieldNotMappedToAttribute"), mapping.Value.ToString()));
                            return null;
                        }
                        // `DrawerField` values that have no case here leave their attribute's
                        // value unchanged.
                        switch (mapping.Value)
                        {
                            case DrawerField.NameLast:
                                att.Value = command.Fields.LastName;
                                break;
                            case DrawerField.NameFirst:
                                att.Value = command.Fields.FirstName;
                                break;
                            case DrawerField.NameMiddle:
                                att.Value = command.Fields.MiddleName;
                                break;
                            case DrawerField.Address:
                                att.Value = command.Fields.Address;
                                break;
                            case DrawerField.City:
                                att.Value = command.Fields.City;
                                break;
                            case DrawerField.State:
                                att.Value = command.Fields.State;
                                break;
                            case DrawerField.Zip:
                                att.Value = command.Fields.Zip;
                                break;
                            case DrawerField.PhoneHome:
                                att.Value = command.Fields.HomePhone;
                                break;
                            case DrawerField.PhoneWork:
                                att.Value = command.Fields.WorkPhone;
                                break;
                            case DrawerField.PhoneFax:
                                att.Value = command.Fields.FaxNumber;
                                break;
                            case DrawerField.PhoneCell:
                                att.Value = command.Fields.CellPhone;
                                break;
                            case DrawerField.Notes:
                                att.Value = command.Fields.Notes;
                                break;
                            case DrawerField.CustomerID:
                                att.Value = command.Fields.CustomerID;
                                break;
                            case DrawerField.FederalID:
                                att.Value = command.Fields.FederalID;
                                break;
                            case DrawerField.Email:
                                att.Value = command.Fields.EmailAddress;
                                break;
                        }
                    }
                }
                else
                {
                    ShowLegacyApiError(StringExt.GetStringFromResource("CouldNotFindProfileForLegacyDrawerFields"));
                }
            }
            return profile;
        }

        #endregion
    }
}
