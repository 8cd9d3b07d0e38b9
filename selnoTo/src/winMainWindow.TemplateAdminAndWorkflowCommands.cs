/*
 * Handles the main window's routed commands for deleting users, folder templates, admin panels
 * (OCR, full-text search, server settings, database import, usage statistics, online backup) and
 * the legacy workflow feature. Each CanExecute handler combines the shared CanExecuteCommand gate
 * with the current user's EffectivePermissions and the current selection, then marks the event
 * handled. Many Execute handlers report usage, build a user control and pass it to
 * InitiateInPageDialog, often subscribing to its CloseOutAction to log out or reload views when it
 * closes. The workflow CanExecute handlers first check
 * ServerSettings.Instance.LegacyWorkflowAvailable and return early with the command disabled when
 * it is false. Workflow deletes and saves run on background tasks and post their UI updates back
 * through the Dispatcher.
 */
using weldeRel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;
using Infragistics.Windows.Controls;
using Infragistics.Windows.OutlookBar;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Ribbon.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for winMainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {

        /// <summary>
        /// Deletes each selected user except those with an ID of 1 or below and the signed-in user.
        /// Each refused user shows its own information box, so selecting three protected users
        /// shows three messages. The user list is refreshed at the end even when nothing was
        /// selected or deleted.
        /// </summary>
        private void DeleteSelectedUsers()
        {
            var selectedUsers = GetSelectedUsers();
            // A null or empty selection skips the loop but still falls through to the refresh.
            if (selectedUsers != null && selectedUsers.Count > 0)
            {
                foreach (var m in selectedUsers)
                {
                    // IDs of 1 or below are never deleted. They get the message for the resource
                    // key used in the else branch.
                    if (m.User.UserID > 1)
                    {
                        // The signed-in account is matched by ID, so it is kept even when it is
                        // selected together with others that are deleted.
                        if (m.User.UserID != AldenoUser.Current.UserID)
                        {
                            m.DeleteUser();
                        }
                        else
                        {
                            MessageBox.Show(this, StringExt.GetStringFromResource("winMainWindowDeleteSelectedUsersNoDeleteSelf"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, StringExt.GetStringFromResource("winMainWindowDeleteSelectedUsersNoDeleteAdmin"), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            RefreshUsers();
        }




        #region COMMAND PAGE


        /// <summary>
        /// The active tree node is cast to a directory view. Any other node type, or no node,
        /// yields null, which CanExecuteTemplateCommand turns into false.
        /// </summary>
        public void CanExecuteApplyTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var dir = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            e.CanExecute = CanExecuteCommand() && CanExecuteTemplateCommand(dir);
            e.Handled = true;
        }

        /// <summary>
        /// A directory qualifies only when it is not a melrera folder. When a permission
        /// object is present it decides the result. When any link in Doc.Doc.Permissions is null
        /// the directory is allowed.
        /// </summary>
        private static bool CanExecuteTemplateCommand(AldenoDirectoryTreeViewView directory)
        {
            // Starts false so that a null directory or a melrera folder is rejected without
            // reading any permissions.
            var result = false;
            // Melrera folders never accept templates, whatever their permissions.
            if (directory != null && !(directory is AldenoMelreRaFolderTreeViewView))
            {
                result = true;
                if (directory.Doc != null && directory.Doc.Doc != null && directory.Doc.Doc.Permissions != null)
                {
                    // Example: a plain folder whose document carries permissions with UserCanEdit
                    // false is rejected. The same folder with no permission object is accepted,
                    // because result was already set to true.
                    result = directory.Doc.Doc.Permissions.UserCanEdit;
                }
            }
            return result;
        }

        /// <summary>
        /// Relies on the CanExecute handler having confirmed that the active node is a non-melrera
        /// directory view. The document model of that node is what the template window receives.
        /// </summary>
        public void ExecuteApplyTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            var dir = selectedNode.Doc as AldenoDirectoryModel;
            // The usage report tells drawers from other directories by the runtime type of the
            // model. A drawer model reports "applyTemplateDrawer" and anything else reports
            // "applyTemplateFolder".
            AppUsageTracker.Report((dir is AldenoDrawerModel) ? "applyTemplateDrawer" : "applyTemplateFolder", "");
            ShowApplyTemplateWindow(dir);
            e.Handled = true;
        }

        public void ExecuteUnapplyTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            var dir = selectedNode.Doc as AldenoDirectoryModel;
            AppUsageTracker.Report("unapplyTemplate", "");
            // Removal works on this one directory, wrapped in a one-element list because the
            // remove window takes a list.
            ShowRemoveTemplateWindow(new List<AldenoDirectoryModel>() { dir });
            e.Handled = true;
        }


        public void CanExecuteMassApplyTemplatesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both mass-template commands share this gate: the general command check plus at least
            // one cabinet on the main outlook page.
            e.CanExecute = CanExecuteCommand() && _mainOutLookPage.HasCabinets();
            e.Handled = true;
        }
        public void CanExecuteMassRemoveTemplatesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && _mainOutLookPage.HasCabinets();
            e.Handled = true;
        }

        public void ExecuteMassApplyTemplatesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("massApplyTemplate", "");
            var cab = GetActiveCabinet();
            // When no cabinet is active, -1 is passed to the mass-apply control as the cabinet ID.
            long cabId = (cab != null) ? cab.CabID : -1;
            var cabinets = new List<AldenoCabinetModel>();
            // Only cabinets the user may edit are offered. For example, with three cabinets in the
            // tree and one of them editable, the control gets a list of one.
            foreach (var model in _mainOutLookPage.GetCabinetsInTreeView())
            {
                if (model.EffectivePermissions.UserCanEditCabinet)
                {
                    cabinets.Add(model);
                }
            }
            // When the filter leaves no cabinets, a message is shown and no dialog opens.
            if (cabinets.Count == 0)
            {
                MessageBox.Show(StringExt.GetStringFromResource("MassApplyTemplatesNoCabinets"));
            }
            else
            {
                AppUsageTracker.Report("massApplyTemplate", "");
                var ur = new melvaLia.GUI.Client.UserControls.UserControlMassApplyTemplates(cabinets, cabId);
                InitiateInPageDialog(ur);
            }
            e.Handled = true;
        }
        public void ExecuteMassRemoveTemplatesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The usage report is sent before the active cabinet is checked, so it goes out even
            // when nothing opens.
            AppUsageTracker.Report("massRemoveTemplate", "");
            var cab = GetActiveCabinet();
            if (cab != null)
            {
                // Only the active cabinet's model is passed to the remove window, so this works on
                // one cabinet rather than on the list the mass-apply command builds.
                var cabinet = cab.DCab;
                ShowRemoveTemplateWindow(new List<AldenoCabinetModel>() { cabinet });
                AppUsageTracker.Report("unapplyTemplate", "");
            }

            e.Handled = true;
        }

        public void CanExecuteCabinetTemplatesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // e.CanExecute starts false. It becomes true only when the user can administer
            // templates, the active node is a cabinet view, and the user can administer cabinets.
            if (AldenoUser.Current.EffectivePermissions.CanAdminTemplates)
            {
                var cabinet = GetActiveTreeNode() as CabinetTreeViewView;
                if (cabinet != null)
                {
                    ICabinetPermissions perms = cabinet;
                    e.CanExecute = perms != null && AldenoUser.Current.EffectivePermissions.CanAdminCabinets;
                }
            }
            // The AND keeps any false from the checks above. A non-cabinet node, or a user without
            // template rights, leaves the result false whatever CanExecuteCommand returns.
            e.CanExecute = e.CanExecute && CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteCabinetTemplatesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var cab = GetActiveCabinet();
            if (cab != null)
            {
                // The activation control edits the active cabinet's model. With no active cabinet
                // the command does nothing beyond marking itself handled.
                var control = new melvaLia.GUI.UserControlActivateTemplates(cab.DCab);
                InitiateInPageDialog(control);
            }
            e.Handled = true;
        }

        public void CanExecuteCreateTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteCreateTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageTemplates", "");
            // A new template is created with ID -1, meaning it has not been saved yet, and is
            // placed in the user library. The same library number is passed to the editor so the two
            // agree.
            var template = new AldenoTemplateModel(new weldeRel.Data.FolderTemplates.Template(), -1);
            template.LibraryID = UserLibraryId;
            var title = StringExt.GetStringFromResource("ButtonManagerNewTemplateTitle");
            melvaLia.GUI.Client.Utilities.TemplatesUtility.EditTemplate(UserLibraryId, template, title);
            e.Handled = true;
        }


        public void CanExecuteManageTemplatesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Managing templates requires the template-admin permission, whereas creating a
            // template needs only the general check.
            e.CanExecute = AldenoUser.Current.EffectivePermissions.CanAdminTemplates && CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteManageTemplatesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageTemplates", "");
            var control = new melvaLia.GUI.Client.UserControls.UserControlTemplateLibManager();
            // The control raises RefreshCabinet, which refreshes the active tree node so that
            // changes made in the control appear in the tree.
            control.RefreshCabinet += RefreshCabinetAfterTutorial;
            // hasCabinetStructure is only ever set to true here. With no cabinets it keeps
            // whatever value the control starts with.
            if (GetUsersCabinets().Count > 0)
            {
                control.hasCabinetStructure = true;
            }
            InitiateInPageDialog(control);
            e.Handled = true;
        }
        private void RefreshCabinetAfterTutorial()
        {
            RefreshActiveTreeNode();
        }

        public void CanExecuteManageOcrCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // OCR management is offered only when at least one OCR licence key flag is enabled.
            // With none enabled, the handler returns and CanExecute keeps its default of false.
            if (
                !ServerSettings.Instance.KeyEnabledOCR120K &&
                !ServerSettings.Instance.KeyEnabledOCR300K &&
                !ServerSettings.Instance.KeyEnabledOCR600K &&
                !ServerSettings.Instance.KeyEnabledOCR12M &&
                !ServerSettings.Instance.KeyEnabledOCR18M &&
                !ServerSettings.Instance.KeyEnabledOCR24M)
            {
                e.Handled = true;
                return;
            }
            // With a key enabled, the user still needs the FTS/OCR admin permission.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminFtsOcr;
            e.Handled = true;
        }

        public void ExecuteManageOcrCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("OCRQueue", "");
            // Settings are pulled from the server before the control is built, so it opens on
            // current values.
            ServerSettings.RefreshFromServer();
            var control = new melvaLia.GUI.Client.UserControls.UserControlEditOcrSettings();
            //get cabinets in outlook bar
            control.Cabinets = GetCabinetsInTreeView();
            InitiateInPageDialog(control);
            e.Handled = true;
        }

        public void CanExecuteManageFtsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminFtsOcr;
            e.Handled = true;
        }

        public void ExecuteManageFtsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the same refresh-then-open sequence as OCR, but the full-text search control
            // gets no cabinet list.
            ServerSettings.RefreshFromServer();
            var control = new melvaLia.GUI.Client.UserControls.UserControlEditFtsSettings();
            InitiateInPageDialog(control);
            e.Handled = true;
        }

        public void CanExecuteServerSettingsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand(true, true) && AldenoUser.Current.EffectivePermissions.CanAdminServer;
            e.Handled = true;
        }

        public void ExecuteServerSettingsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Refreshing first makes the captured licence key match the server before the user
            // edits anything.
            ServerSettings.RefreshFromServer();
            // The key is captured before the dialog opens so that the close callback can tell
            // whether it changed.
            var oldKey = ServerSettings.Instance.LicenseKey;
            var control = new melvaLia.GUI.UserControlServerSettings(false);
            control.CloseOutAction += (bool done) =>
            {
                // When done is false the callback does nothing.
                if (done)
                {
                    if (oldKey != ServerSettings.Instance.LicenseKey)
                    {
                        // A changed licence key logs the user out. An unchanged key instead
                        // re-evaluates the workflow buttons and the legacy workflow outlook group.
                        LogoutUser(true);
                    }
                    else
                    {
                        SetWorkflowButtonsVisible();
                        SetLegacyWorkflowOutlookGroupVisible(IsOldWorkflowButtonsVisible());
                    }
                }
            };
            InitiateInPageDialog(control);
            e.Handled = true;
        }

        public void CanExecutImportDatabaseCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand(true) && AldenoUser.Current.EffectivePermissions.CanAdminServer;
            e.Handled = true;
        }

        public void ExecuteImportDatabaseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ServerSettings.RefreshFromServer();
            var control = new melvaLia.GUI.Client.UserControls.UserControlImportDatabase();
            // When the import control closes with true, the user is logged out. Any other close
            // leaves the session as it is.
            control.CloseOutAction += (bool b) =>
            {
                if (b)
                {
                    LogoutUser(true);
                }
            };
            InitiateInPageDialog(control);

            e.Handled = true;
        }

        public void CanExecutSystemUsageCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand(true) && AldenoUser.Current.EffectivePermissions.CanAdminServer;
            e.Handled = true;
        }

        public void ExecuteSystemUsageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var control = new melvaLia.GUI.Client.UserControls.UserControlStatistics();
            InitiateInPageDialog(control);

            e.Handled = true;
        }

        public void CanExecutCloudViewBackupCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand(true) && AldenoUser.Current.EffectivePermissions.CanAdminServer;
            e.Handled = true;
        }

        public void ExecuteCloudViewBackupCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var control = new melvaLia.GUI.Client.UserControls.Administration.UserControlOnlineBackUpDetails();
            // The backup details control raises goToFile with a document ID. uc_goToFile hands
            // that ID to GoToLocation to navigate the main window there.
            control.goToFile += new melvaLia.GUI.Client.UserControls.Administration.UserControlOnlineBackUpDetails.GoToFileLocation(uc_goToFile);
            InitiateInPageDialog(control);

            e.Handled = true;
        }

        private void uc_goToFile(long docID)
        {
            GoToLocation(docID);
        }

        public void ExecuteManageWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageWorkflow", "");
            // Opens the workflow admin page. The paired CanExecute gates this on legacy workflow
            // availability.
            GoToWorkflowAdminPage();
            e.Handled = true;
        }

        public void CanExecuteManageWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            // When legacy workflow is unavailable, the handler returns with CanExecute left at its
            // default false, which disables the command. The workflow CanExecute handlers below
            // repeat this early return.
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteNewWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            // A fresh WorkflowModel opens the edit page for a new workflow.
            GoToWorkflowEditPage(new weldeRel.GUI.WorkflowModel());
            e.Handled = true;
        }

        public void CanExecuteNewWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteEditWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageWorkflow", "");
            // The edit page gets the workflow selected in the manager. CanExecuteEditWorkflow
            // requires that selection to be non-null.
            GoToWorkflowEditPage(GetSelectedWorkflowFromManager());
            e.Handled = true;
        }
        public void CanExecuteEditWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand() && GetSelectedWorkflowFromManager() != null;
            e.Handled = true;
        }

        public void ExecuteDeleteWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageWorkflow", "");

            var workflow = GetSelectedWorkflowFromManager();
            if (workflow != null)
            {
                // Deletion needs a Yes on the warning dialog. No leaves the workflow untouched.
                var result = MessageBox.Show(this, "If you delete this Workflow, any current instances of it will be canceled at their current location. Are you sure you want to continue?", "Confirm Delete Workflow", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    // delete workflow

                    SetWaitDialogStatus("Deleting workflow...");
                    // The delete runs on a background task. The continuation runs whether or not
                    // the delete threw, clearing the wait status and reloading all workflows off
                    // the UI thread.
                    Task.Factory.StartNew(() => workflow.Delete())
                        .ContinueWith(t =>
                        {
                            SetWaitDialogStatus(string.Empty);
                            WorkflowModel.LoadAllWorkflows();
                            // Only the list refresh is marshalled to the dispatcher. It runs only
                            // if the content area is still showing the workflow list at that
                            // moment.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                var ucWorkflows = ribbonMenuBarContentArea.Content as melvaLia.GUI.Client.UserControls.UserControlListWorkflows;
                                if (ucWorkflows != null)
                                {
                                    ucWorkflows.RefreshWorkflows();
                                }
                            }));
                        });
                }

            }


            // Handled is set at once, while the delete finishes later on the task.
            e.Handled = true;
        }
        public void CanExecuteDeleteWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand() && GetSelectedWorkflowFromManager() != null;
            e.Handled = true;
        }

        /// <summary>
        /// CANCEL WORKFLOW AND GO BACK TO WORKFLOW MANAGER PAGE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ExecuteCancelWorkflow(object sender, ExecutedRoutedEventArgs e)
        {

            // Cancelling only switches back to the workflow management tab. The edit page is left
            // without saving.
            ribbonMenu.SelectedTab = tabWorkflowManage;

            e.Handled = true;
        }

        public void CanExecuteCancelWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {

            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            // Cancel and save are available only while the workflow edit page is showing.
            e.CanExecute = CanExecuteCommand() && IsWorkflowEditPageVisible();
            e.Handled = true;
        }

        /// <summary>
        /// SAVE WORKFLOW IF IT IS VALID
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ExecuteSaveWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            var workflowControl = ribbonMenuBarContentArea.Content as melvaLia.GUI.Client.UserControls.UserControlEditWorkflow;
            // Saving needs the content area to hold the edit control and its info to be valid.
            // Otherwise the command only marks itself handled, with no message.
            if (workflowControl != null && workflowControl.IsInfoValid())
            {
                SetWaitDialogStatus("Saving workflow...");
                // SaveWorkflow runs on a background task, and the continuation checks whether it
                // faulted.
                Task.Factory.StartNew(() => workflowControl.SaveWorkflow())
                    .ContinueWith(t =>
                    {
                        SetWaitDialogStatus(string.Empty);
                        if (t.IsFaulted)
                        {
                            // A fault is unwrapped to its base exception, logged, and its message
                            // shown on the UI thread. The tab stays on the edit page so the user
                            // can retry.
                            var error = t.Exception.GetBaseException();
                            DebugLogger.WriteException(error);
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MessageBox.Show(this, error.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                            }));
                            return;
                        }
                        // On success the flag is set on the continuation thread before the tab
                        // switch is posted to the dispatcher, so it is already true when the
                        // switch runs.
                        _savingWorkflow = true;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ribbonMenu.SelectedTab = tabWorkflowManage;
                        }));
                    });
            }

            e.Handled = true;
        }

        public void CanExecuteSaveWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand() && IsWorkflowEditPageVisible();
            e.Handled = true;
        }


        /// <summary>
        /// START NEW WORKFLOW (selected from the user)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ExecuteStartNewWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("startWorkflow", "");

            // The workflow picker lists only workflows whose starting action is Store. The chosen
            // workflow is passed to StartNewWorkflow.
            PromptToSelectAndStartWorkflow(
                (w) => StartNewWorkflow(w),
                    melvaLia.GUI.Client.UserControls.SelectWorkflowOptions.ShowOnlyWhenStartingActionIsStore);

            e.Handled = true;
        }

        public void CanExecuteStartNewWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }


        /// <summary>
        /// START NEW WORKFLOW WITH EXISTING DOC 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ExecuteStartNewWorkflowExistingDoc(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("startWorkflow", "");

            // Counterpart of the new-document start: the picker lists workflows whose starting
            // action is not Store, and the chosen one is started with a null second argument.
            PromptToSelectAndStartWorkflow(
                (w) => StartNewWorkflowWithExistingDoc(w, null),
                    melvaLia.GUI.Client.UserControls.SelectWorkflowOptions.ShowOnlyWhenStartingActionIsNotStore);

            e.Handled = true;
        }

        public void CanExecuteStartNewWorkflowExistingDoc(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }


        /// <summary>
        /// CONTINUE WORKFLOW INSTANCE 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ExecuteContinueExistingWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            // The instance arrives as the command parameter. Any other parameter type, or null,
            // makes the command do nothing.
            var selectedWorkflowInstance = e.Parameter as weldeRel.GUI.WorkflowInstanceModel;
            if (selectedWorkflowInstance != null)
            {
                ContinueExistingWorkflow(selectedWorkflowInstance);
            }

            e.Handled = true;
        }





        public void CanExecuteContinueExistingWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }

            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }


        public void ExecuteExportWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            // Export runs only for a selected workflow, which the CanExecute handler already
            // requires.
            var workflow = GetSelectedWorkflowFromManager();
            if (workflow != null)
            {
                ExportWorkflow(workflow);
            }
            e.Handled = true;
        }




        public void CanExecuteExportWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand() && GetSelectedWorkflowFromManager() != null;
            e.Handled = true;
        }

        public void ExecuteImportWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            // Importing needs no selection, so its CanExecute checks only legacy availability and
            // the general gate.
            ImportWorkflows();
            e.Handled = true;
        }



        public void CanExecuteImportWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }


        public void ExecuteUpdateAssignedWorkflowCount(object sender, ExecutedRoutedEventArgs e)
        {
            // The count arrives as a boxed int. Any other parameter is ignored.
            if (e.Parameter is int)
            {
                UpdateWorkflowAssignedSystemMessage((int)e.Parameter);
            }

            e.Handled = true;
        }

        public void ExecuteSetWorkflowOutlookGroupVisible(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is bool)
            {
                // The group is shown only when the parameter is true and
                // IsOldWorkflowButtonsVisible also returns true. A true parameter with that check
                // false hides the group.
                SetWorkflowOutlookGroupVisible((bool)e.Parameter && IsOldWorkflowButtonsVisible());
            }
            e.Handled = true;
        }

        public void ExecuteShowLegacyWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            // The ribbon is expanded first; the legacy workflow tab group is then shown and its
            // first tab selected.
            ribbonMenu.IsMinimized = false;
            ctgLegacyWorkflow.IsVisible = true;
            ctgLegacyWorkflow.Tabs[0].IsSelected = true;
            e.Handled = true;
        }

        public void CanShowLegacyWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            // When legacy workflow is available, the command is always enabled, with no selection
            // check and no general check.
            e.CanExecute = true;
        }

        public void ExecuteAssignToUser(object sender, ExecutedRoutedEventArgs e)
        {
            // The assign control receives the current file selection. On a true close the workflow
            // area and document comments are reloaded to show the assignment.
            var ucAssignToUser = new melvaLia.GUI.Client.UserControls.UserControlAssignToUser(GetSelectedFiles());
            ucAssignToUser.CloseOutAction += (bool b) =>
            {
                if (b)
                {
                    _mainOutLookPage.ucWorkflowArea.LoadWorkflow();
                    _mainOutLookPage.ReloadDocumentComments();
                }
            };

            InitiateInPageDialog(ucAssignToUser);

            e.Handled = true;
        }

        public void CanExecuteAssignToUser(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            // Every selected file must pass three checks, and the loop stops at the first failure.
            // Example: with two files where only the second is checked out, the first passes, the
            // second sets false and the loop breaks.
            if (OnlyFilesAreSelected())
            {
                e.CanExecute = true;
                foreach (var file in GetSelectedFiles())
                {
                    // A file without a permissions object fails just like one the user cannot
                    // edit.
                    IDocPermissions permissions = file;
                    if (permissions == null || !permissions.Permissions.UserCanEdit)
                    {
                        e.CanExecute = false;
                        break;
                    }
                    if (!WorkflowUtility.UserHasRights(AldenoUser.Current.UserID, file.Doc, WorkflowRight.AssignToUser))
                    {
                        e.CanExecute = false;
                        break;
                    }
                    if (file.IsCheckedOut)
                    {
                        e.CanExecute = false;
                        break;
                    }

                }
            }
            // When the selection is not files only, CanExecute still holds its default false here,
            // so the result is false.
            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        public void ExecuteFinishWorkflow(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedFiles = GetSelectedFiles();
            // Only the first selected file is finished. CanExecuteFinishWorkflow enables the
            // command only when exactly one file is selected.
            FinishWorkflowItem(selectedFiles[0]);
            // Comments are reloaded because a successful finish saves a new comment on the
            // document.
            _mainOutLookPage.ReloadDocumentComments();
            e.Handled = true;
        }

        public void CanExecuteFinishWorkflow(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                e.Handled = true;
                return;
            }
            var selectedFiles = GetSelectedFiles();
            // Requires exactly one selected item, and it must be a file. Otherwise the command
            // stays disabled.
            if (selectedFiles.Count != 1 || !OnlyFilesAreSelected())
            {
                e.Handled = true;
                return;
            }
            IDocPermissions file = selectedFiles[0];
            if (file != null && file.Permissions.UserCanEdit)
            {
                if (WorkflowUtility.UserHasRights(AldenoUser.Current.UserID, selectedFiles[0].Doc, WorkflowRight.FinishWorkflowItem))
                {
                    e.CanExecute = true;
                }
                // Being checked out overrides the rights check: an editable file with the finish
                // right that is checked out still yields false.
                if (selectedFiles[0].IsCheckedOut)
                {
                    e.CanExecute = false;
                }
            }
            // If the file is not editable, neither branch above runs and the value stays false.
            e.CanExecute = CanExecuteCommand() && e.CanExecute;


            e.Handled = true;
        }

        public void ExecuteHandleWorkflowItems(object sender, ExecutedRoutedEventArgs e)
        {
            // Both handlers select a node in the outlook bar by the string name of a
            // ClientLastActiveWorkArea value.
            _mainOutLookPage.SetOutlookBarSelectedNode(ClientLastActiveWorkArea.ndWorkflowArea.ToString());
            e.Handled = true;
        }

        public void ExecuteHandleAdvancedWorkflowItems(object sender, ExecutedRoutedEventArgs e)
        {
            _mainOutLookPage.SetOutlookBarSelectedNode(ClientLastActiveWorkArea.ndAdvancedWorkflowArea.ToString());
            e.Handled = true;
        }


        /// <summary>
        /// do the actual work of talking to server finish a workflow item
        /// </summary>
        /// <param name="decorator"></param>
        private void FinishWorkflowItem(AldenoFileModel decorator)
        {
            // A server client is created for each call. The finally block closes or aborts it
            // however the call ends.
            using (var svrClient = ServerTaskClientExt.GetServerTaskClient())
            {

                try
                {
                    // When the server returns false, the error box is shown and the profile
                    // prompt, comment and workflow reload are all skipped.
                    if (svrClient.DocFinishWorkflowItem(decorator.Doc))
                    {
                        // The profile prompt uses the first item of the current selection, which
                        // is the file the command passed in as decorator.
                        var selectedFiles = GetSelectedFiles(); //decorator = workflow item
                        // The edit-profile dialog appears only when the user setting asks for it
                        // and the selected file supports profile editing.
                        if (UserSettings.Instance.ShowEditProfilePrompt)
                        {
                            var file = selectedFiles[0] as IProfileEditable;
                            if (file != null)
                            {
                                DoEditProfile(file);
                            }
                        }

                        // After a successful finish, a comment is saved on the document with the
                        // current user, the local time and a localized header.
                        svrClient.DocSaveComment(new AldenoComment()
                        {
                            CreatedByUserID = AldenoUser.Current.UserID,
                            CreatedDate = DateTime.Now,
                            DocID = decorator.Doc.DocID,
                            Header = StringExt.GetStringFromResource("winMainFinishedWorkflow"),
                            Description = string.Empty,
                            TypeID = 3
                        });

                        _mainOutLookPage.ucWorkflowArea.LoadWorkflow();

                    }
                    else
                    {
                        MessageBox.Show(
                            StringExt.GetStringFromResource("winMainUnableToFinishWorkflow"),
                            StringExt.GetStringFromResource("winMainFinishWorkflowErrorTitle"));
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    // An unreachable server is logged and otherwise swallowed, so the user sees no
                    // message.
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in FinishWorkflowItem()");
                    DebugLogger.WriteException(ex);
                    // ignore
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // Server-side faults carry an AldenoServerError detail, which goes to the
                    // shared handler. Other exception types are not caught and propagate after the
                    // finally block.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    svrClient.CloseOrAbort();
                }
            }
            // Runs after the using block on success, on a declined finish and after a caught
            // exception, so the model refreshes its workflow state in each of those cases.
            decorator.RefreshWorkflow();
        }

        #endregion

        public bool IsNewWorkflowPageVisible()
        {
            // True only when the content area exists and is hosting the new-workflows control.
            return ribbonMenuBarContentArea != null &&
                ribbonMenuBarContentArea.Content is melvaLia.GUI.Client.UserControls.UserControlNewWorkflows;
        }
        public void SetHasChanges(bool hasChanges)
        {
            // With no new-workflows page, the flag is dropped.
            if (newWorkflowsPage != null)
            {
                newWorkflowsPage.HasChanges = hasChanges;
            }
        }
    }
}
