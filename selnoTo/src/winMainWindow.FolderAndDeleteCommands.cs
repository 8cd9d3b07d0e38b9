/*
 * These are the main window's routed command handlers for creating folders, opening audit logs and
 * recycle bins, deleting items, removing empty folders and drawers, and gating server backup, plus
 * a launcher for the e-signature dialogs. Each CanExecute handler works out availability from the
 * active item or the current selection and its permissions, and most of them then AND the result
 * with CanExecuteCommand(). Each Execute handler either opens an in-page dialog or a separate
 * window, or runs deletions on a background task. Background deletions then refresh tree views
 * through the Dispatcher and clear the wait dialog through the CallOnFinish helpers. All of them
 * read shared window state: the active item, the active tree node, the selected items and
 * _mainOutLookPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.IO.Compression;
using System.Threading.Tasks;


using weldeRel;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Classes;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using melvaLia.GUI.Client.UserControls.RightSignature;
using weldeRel.Commands;
using weldeRel.Settings;
using Ext = weldeRel.Ext;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;


using System.Xml.Serialization;
using System.Windows.Automation;
using Microsoft.Win32;


using System.ServiceModel;
using Newtonsoft.Json;

using System.Runtime.CompilerServices;

namespace selnoTo
{
    public partial class winMainWindow : Infragistics.Windows.Ribbon.XamRibbonWindow, IFileMoveStatus
    {
        /// <summary>
        /// Picks the in-page dialog by application first and then by action. Follow-up dialogs are
        /// chained through Unloaded handlers: when a dialog unloads, the handler reads the result
        /// property the dialog left behind (SelectedAction, SendDocumentAction, templateAction) and
        /// opens the next dialog.
        /// </summary>
        private void ShowRightSignatureDialog ( ESigApplication application, ESignatureAction actionToTake, long docId )
        {
            // This variable is declared outside the switch so the Unloaded lambdas can capture it
            // and cast it back to its concrete type once the dialog closes.
            IClosableInPageControl ucESignatureDialog = null;

            switch (application)
            {
                case ESigApplication.RightSignature:
                    switch (actionToTake)
                    {
                        case ESignatureAction.SelectSource:
                            ucESignatureDialog = new ESignatureSourceSelect();
                            (ucESignatureDialog as FrameworkElement).Unloaded += (c, d) =>
                            {
                                // Runs only when the source-select control unloads, so
                                // SelectedAction holds the user's final choice. Cancel opens
                                // nothing, and any other unlisted value throws from inside the
                                // Unloaded event.
                                switch ((ucESignatureDialog as ESignatureSourceSelect).SelectedAction)
                                {
                                    case SetupAction.LearnMore:
                                        InitiateInPageDialog(new RightSignatureLearnMore());
                                        break;
                                    case SetupAction.Login:
                                        // The background task thread starts only when
                                        // CloseOutAction fires and OAuthSuccess is true. A failed
                                        // or cancelled login shows nothing further.
                                        RightSignatureOAuth oauthDialog = new RightSignatureOAuth();
                                        oauthDialog.CloseOutAction += (b) =>
                                        {
                                            if (oauthDialog.OAuthSuccess) {
                                                StartRightSignatureTasksThread();
                                            }
                                        };
                                        InitiateInPageDialog(oauthDialog);
                                        break;
                                    case SetupAction.SignUp:
                                        InitiateInPageDialog(new RightSignatureSignup());
                                        break;
                                    case SetupAction.Cancel:
                                        break;
                                    default:
                                        throw new NotImplementedException("SetupAction not implemented yet.");
                                }
                            };
                            break;

                        case ESignatureAction.SendForSignature:
                            // docId is used only on this path; it is handed to the send control as
                            // the document to sign.
                            ucESignatureDialog = new RightSignatureSendADocument(docId);
                            (ucESignatureDialog as FrameworkElement).Unloaded += (c, d) =>
                            {
                                // UpgradeAccount opens a follow-up upgrade dialog. Both Cancel and
                                // Sent end the chain without any further dialog.
                                switch ((ucESignatureDialog as RightSignatureSendADocument).SendDocumentAction)
                                {
                                    case SendDocumentAction.UpgradeAccount:
                                        InitiateInPageDialog(new RightSignatureUpgradeAccount());
                                        break;
                                    case SendDocumentAction.Cancel:
                                    case SendDocumentAction.Sent:
                                        break;
                                    default:
                                        throw new NotImplementedException("SendDocumentAction not implemented yet.");
                                }
                            };
                            break;

                        case ESignatureAction.ManageTemplates:
                            ucESignatureDialog = new RightSignatureTemplates();
                            (ucESignatureDialog as FrameworkElement).Unloaded += (c, d) =>
                            {
                                switch ((ucESignatureDialog as RightSignatureTemplates).templateAction)
                                {
                                    case ESignTemplateAction.CreateTemplate:
                                        InitiateInPageDialog(new RightSignatureCreateTemplate());
                                        break;
                                    case ESignTemplateAction.CreateDocumentUsingTemplate:
                                        // selectedTemplateGuid is read from the templates control
                                        // after it has unloaded, so it is whatever template was
                                        // selected at close time.
                                        RightSignatureBuildNewDocumentFromTemplate rightSignatureBuildNewDocumentFromTemplate = new RightSignatureBuildNewDocumentFromTemplate((ucESignatureDialog as RightSignatureTemplates).selectedTemplateGuid);
                                        InitiateInPageDialog(rightSignatureBuildNewDocumentFromTemplate);
                                        // This handler is attached after InitiateInPageDialog has
                                        // shown the control. That still works because Unloaded
                                        // fires only when the control later closes.
                                        rightSignatureBuildNewDocumentFromTemplate.Unloaded += (i, j) =>
                                        {
                                            switch (rightSignatureBuildNewDocumentFromTemplate.SendDocumentFromTemplateAction)
                                            {
                                                case SendDocumentFromTemplateAction.UpgradeAccount:
                                                    InitiateInPageDialog(new RightSignatureUpgradeAccount());
                                                    break;
                                                case SendDocumentFromTemplateAction.Cancel:
                                                case SendDocumentFromTemplateAction.Sent:
                                                    break;
                                                default:
                                                    throw new NotImplementedException("SendDocumentFromTemplateAction not implemented yet.");
                                            }
                                        };
                                        break;
                                    case ESignTemplateAction.Cancel:
                                        break;
                                    default:
                                        throw new NotImplementedException("TemplateAction not implemented yet.");
                                }
                            };
                            break;

                        case ESignatureAction.StoreSignedDocuments:
                            // Finishing storage raises OnFinishedStoringDocuments, which refreshes
                            // cabinets in every tree view so the newly stored signed documents
                            // appear.
                            ucESignatureDialog = new RightSignatureStoreSignedDocuments();
                            (ucESignatureDialog as RightSignatureStoreSignedDocuments).OnFinishedStoringDocuments += RefreshCabinetInAllTreeViews;
                            break;

                        case ESignatureAction.DashBoard:
                            ucESignatureDialog = new RightSignatureDashboard();
                            break;

                        default:
                            throw new NotImplementedException("RightSignatureAction not implemented yet.");
                    }

                    // Every RightSignature action that does not throw reaches this call, so the
                    // handlers attached above are already in place before the dialog is shown.
                    InitiateInPageDialog(ucESignatureDialog);
                    break;
                case ESigApplication.Docusign:
                    // Unlike the other application branch, no Unloaded chaining happens here, and
                    // an action missing from this switch does not throw.
                    switch (actionToTake)
                    {
                        case ESignatureAction.SelectSource:
                            ucESignatureDialog = new ESignatureSourceSelect();
                            break;

                        case ESignatureAction.SendForSignature:
                            // The document ID comes from the first selected item, not from docId.
                            // An empty selection makes the [0] index throw
                            // ArgumentOutOfRangeException.
                            ucESignatureDialog = new UserControlSendDocusignDocuments(SelectedItems.Select(i => i.GetDoc().DocID).ToList()[0]);
                            break;

                        case ESignatureAction.DashBoard:
                            // The dashboard opens in the default browser through the shell instead
                            // of as an in-page control.
                            Process.Start("https://account.docusign.com/#/username");
                            break;

                        case ESignatureAction.StoreSignedDocuments:
                            ucESignatureDialog = new DocusignStoreSignedDocs();
                            break;
                    }
                    InitiateInPageDialog(ucESignatureDialog);
                    break;
                case ESigApplication.Unknown:
                    // With no known application, the user picks a product first. The Unloaded
                    // handler acts only when that product is RightSignature, and only for SignUp
                    // or Login. Any other choice closes with nothing further opened.
                    ucESignatureDialog = new ESignatureSourceSelect();
                    (ucESignatureDialog as FrameworkElement).Unloaded += (c, d) =>
                    {
                        if ((ucESignatureDialog as ESignatureSourceSelect).SelectedProduct == ESigApplication.RightSignature)
                        {
                            switch ((ucESignatureDialog as ESignatureSourceSelect).SelectedAction)
                            {
                                case SetupAction.SignUp:
                                    RightSignatureSignup signupDialog = new RightSignatureSignup();
                                    InitiateInPageDialog(signupDialog);
                                    break;

                                case SetupAction.Login:
                                    RightSignatureOAuth oauthDialog = new RightSignatureOAuth();
                                    oauthDialog.CloseOutAction += (b) =>
                                    {
                                        if (oauthDialog.OAuthSuccess) {
                                            StartRightSignatureTasksThread();
                                        }
                                    };
                                    InitiateInPageDialog(oauthDialog);
                                    break;
                            }
                        }
                    };
                    InitiateInPageDialog(ucESignatureDialog);
                    break;
            }
        }

        /// <summary>
        /// Takes one of two paths depending on the work area. In a cabinet area, the parent is the
        /// active tree node itself. Elsewhere, the parent is the active directory item, whose tree
        /// node is found by DocID. In both cases the new folder is saved through the profile
        /// editor, and the tree is updated in OnSaveDoc.
        /// </summary>
        public void ExecuteNewFolderCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
            {
                AldenoDirectoryTreeViewView irTreeViewView = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

                if (irTreeViewView != null)
                {
                    AppUsageTracker.Report("folderAdd", "");

                    // The new directory gets the parent node's CabID as its cabinet and the node's
                    // DocID as its parent. For example, a node with CabID 5 and DocID 42 produces
                    // a folder with CabinetID 5 and ParentID 42.
                    AldenoDirectory edirNew = new AldenoDirectory();
                    edirNew.CabinetID = irTreeViewView.CabID;
                    edirNew.ParentID = irTreeViewView.DocID;
                    AldenoDirectoryModel edcd = new AldenoDirectoryModel(edirNew);
                    // OnSaveDoc fires only after DoEditProfile saves the profile, so a cancelled
                    // edit leaves the tree untouched.
                    edcd.OnSaveDoc += (d) =>
                    {
                        // Setting SelectedChildID to the saved folder's DocID and expanding the
                        // parent makes the new child the selected, visible entry after the
                        // refresh.
                        irTreeViewView.SelectedChildID = edcd.DocID;
                        irTreeViewView.IsExpanded = true;
                        ApplyPermissionsNewItem(d);
                        irTreeViewView.Refresh();
                        //this visual added dummy item will be cleared out when the frontend is refreshed by wcf.
                        irTreeViewView.AddDummyIfEmpty();

                        // The go-to-location flag moves from the parent to its last child.
                        irTreeViewView.IsGoToLocation = false;
                        if (irTreeViewView.Children.Count > 0) {
                            irTreeViewView.Children[irTreeViewView.Children.Count - 1].IsGoToLocation = true;
                            //have to do this to force the go to location to apply
                            List<string> items = new List<string>();
                            // Collapsing and re-expanding with an empty name list is what makes
                            // the IsGoToLocation flag on the last child take effect.
                            irTreeViewView.IsExpanded = false;
                            irTreeViewView.Expand(items);
                            irTreeViewView.IsExpanded = true;
                        }

                        // This is queued on the UI dispatcher so the other cabinet tree view is
                        // refreshed after the current node's updates have been applied.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _mainOutLookPage.RefreshOtherCabinetTreeView(edcd.CabID);
                        }));

                    };
                    DoEditProfile(edcd);
                }
            }
            else
            {
                // Outside the cabinet areas, nothing happens unless the active item is a directory
                // model that also has a matching node under the active tree node.
                AldenoDirectoryModel emdl = GetActiveItem() as AldenoDirectoryModel;

                if (emdl != null)
                {
                    TreeViewViewBase irTreeViewView = GetActiveTreeNode() as TreeViewViewBase;
                    if (irTreeViewView != null)
                    {
                        // FindNode looks up the directory's own node by DocID. The new folder is
                        // created beneath that node, not beneath the active tree node.
                        AldenoDirectoryTreeViewView childNode = irTreeViewView.FindNode(emdl.DocID) as AldenoDirectoryTreeViewView;
                        if (childNode != null)
                        {
                            AldenoDirectory edirNew = new AldenoDirectory();
                            edirNew.CabinetID = childNode.CabID;
                            edirNew.ParentID = childNode.DocID;
                            AldenoDirectoryModel edcd = new AldenoDirectoryModel(edirNew);
                            // The order differs from the cabinet-area path: the dummy child is
                            // added before expanding, so the node shows an expander even before
                            // the refresh fills it. No go-to-location handling happens here.
                            edcd.OnSaveDoc += (d) =>
                            {
                                childNode.SelectedChildID = edcd.DocID;
                                //this visual added dummy item will be cleared out when the frontend is refreshed by wcf.
                                childNode.AddDummyIfEmpty();

                                childNode.IsExpanded = true;
                                ApplyPermissionsNewItem(d);
                                childNode.Refresh();
                            };
                            DoEditProfile(edcd);
                        }
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Enabled only when the active item is a directory model whose Doc.Permissions exist and
        /// allow editing, and when CanExecuteCommand() is also true. Any other active item gives
        /// false.
        /// </summary>
        public void CanExecuteNewFolderCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoDirectoryModel irTreeViewView = GetActiveItem() as AldenoDirectoryModel;

            if (irTreeViewView != null)
            {
                e.CanExecute = irTreeViewView != null && irTreeViewView.Doc.Permissions != null && irTreeViewView.Doc.Permissions.UserCanEdit;
            }
            else
            {
                e.CanExecute = false;
            }

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the system-wide audit log viewer in a separate non-modal window. The control's
        /// CloseOutAction closes that window.
        /// </summary>
        private void ExecuteAuditLogsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("auditLogs", "");

            Window auditLogsWindow = new Window {
                ResizeMode = ResizeMode.CanResizeWithGrip,
                Title = Ext.StringExt.GetStringFromResource("UserControlAuditLogsWindowTitle"),
                Icon = Icon,
                MinWidth = 650.0D,
                MinHeight = 600.0D
            };

            UserControlAuditLogs userControlAuditLogs = new UserControlAuditLogs();
            userControlAuditLogs.CloseOutAction += (b) =>
            {
                auditLogsWindow.Close();
            };
            auditLogsWindow.Content = userControlAuditLogs;
            // Making the application's main window the owner keeps the audit window in front of it
            // and ties its minimize and close to the main window.
            auditLogsWindow.Owner = Application.Current.MainWindow;
            auditLogsWindow.Show();

            e.Handled = true;
        }

        /// <summary>
        /// When KeyEnabledHIPAACompliance is off, the handler returns without setting CanExecute,
        /// so it keeps its false default and the command stays disabled. Otherwise the command
        /// needs CanExecuteCommand() and the CanAdminAuditLogs permission.
        /// </summary>
        public void CanExecuteAuditLogsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.KeyEnabledHIPAACompliance)
            {
                e.Handled = true;
                return;
            }
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminAuditLogs;
            e.Handled = true;
        }

        /// <summary>
        /// Same window setup as the global audit logs, but the control is scoped to the active
        /// item. Only cabinets, directories and files open it; any other active item just marks the
        /// event handled.
        /// </summary>
        private void ExecuteDocAuditLogsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("auditLogs", "");

            // GetActiveItem() is called again for each type test and once more when the control is
            // constructed, so every call reads the current active item.
            if (GetActiveItem() is AldenoCabinetModel || GetActiveItem() is AldenoDirectoryModel || GetActiveItem() is AldenoFileModel)
            {
                Window auditLogsWindow = new Window {
                    ResizeMode = ResizeMode.CanResizeWithGrip,
                    Title = Ext.StringExt.GetStringFromResource("UserControlAuditLogsWindowTitle"),
                    Icon = Icon,
                    MinWidth = 650.0D,
                    MinHeight = 600.0D
                };

                UserControlAuditLogs userControlAuditLogs = new UserControlAuditLogs(GetActiveItem());
                userControlAuditLogs.CloseOutAction += (b) =>
                {
                    auditLogsWindow.Close();
                };
                auditLogsWindow.Content = userControlAuditLogs;
                auditLogsWindow.Owner = Application.Current.MainWindow;
                auditLogsWindow.Show();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Uses the same HIPAA gate as the global command. With the setting on, the active item
        /// must be a cabinet, directory or file, and the user must hold CanAdminAuditLogs.
        /// </summary>
        public void CanExecuteDocAuditLogsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ServerSettings.Instance.KeyEnabledHIPAACompliance)
            {
                e.Handled = true;
                return;
            }
            if (GetActiveItem() is AldenoCabinetModel || GetActiveItem() is AldenoDirectoryModel || GetActiveItem() is AldenoFileModel)
            {
                e.CanExecute = AldenoUser.Current.EffectivePermissions.CanAdminAuditLogs;
            }
            else
            {
                e.CanExecute = false;
            }

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the recycle bin for a cabinet. When the dialog closes, the active tree node is
        /// reloaded and other cabinet tree views are refreshed by CabID, so restored or purged
        /// items show up everywhere.
        /// </summary>
        public void ExecuteCabinetDeletedItemsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("recycleBin", "");

            if (GetActiveItem() is AldenoCabinetModel)
            {
                UserControlDeletedItems ucDeletedItems = new UserControlDeletedItems(GetActiveItem());
                // The active item is read again at close time, not captured when the dialog
                // opened, so the refresh uses whatever CabID is active then. A null active item
                // skips the cross-view refresh.
                ucDeletedItems.CloseOutAction += (c) =>
                {
                    ReloadDeletedItems();
                    var am = GetActiveItem();
                    if (am != null) {
                        _mainOutLookPage.RefreshOtherCabinetTreeView(am.CabID);
                    }
                };
                InitiateInPageDialog(ucDeletedItems);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Requires a cabinet model with UserCanAdmin. For any other active item, CanExecute is
        /// never set to true here, so it remains false after the AND with CanExecuteCommand().
        /// </summary>
        public void CanExecuteCabinetDeletedItemsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoCabinetModel emdl = GetActiveItem() as AldenoCabinetModel;
            if (emdl != null)
            {
                e.CanExecute = emdl != null && emdl.EffectivePermissions.UserCanAdmin;
            }

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Has the same flow as the cabinet recycle bin, but only runs when the active item is an
        /// AldenoDrawerModel.
        /// </summary>
        public void ExecuteDrawerDeletedItemsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("recycleBin", "");

            if (GetActiveItem() is AldenoDrawerModel)
            {
                UserControlDeletedItems ucDeletedItems = new UserControlDeletedItems(GetActiveItem());
                ucDeletedItems.CloseOutAction += (c) =>
                {
                    ReloadDeletedItems();
                    var am = GetActiveItem();
                    if (am != null) {
                        _mainOutLookPage.RefreshOtherCabinetTreeView(am.CabID);
                    }
                };
                InitiateInPageDialog(ucDeletedItems);
            }
            e.Handled = true;
        }

        /// <summary>
        /// A drawer is recognised here as a directory model whose Doc.DocType is Drawer. It must
        /// also have non-null Permissions with UserCanAdmin.
        /// </summary>
        public void CanExecuteDrawerDeletedItemsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoDirectoryModel dirNode = GetActiveItem() as AldenoDirectoryModel;

            if (dirNode!= null && dirNode.Doc.DocType == DocType.Drawer)
            {
                e.CanExecute = dirNode != null && dirNode.Doc.Permissions != null && dirNode.Doc.Permissions.UserCanAdmin;
            }

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Has the same flow as the other recycle-bin commands, and runs for any directory model as
        /// the active item.
        /// </summary>
        public void ExecuteFolderDeletedItemsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("recycleBin", "");

            if (GetActiveItem() is AldenoDirectoryModel)
            {
                UserControlDeletedItems ucDeletedItems = new UserControlDeletedItems(GetActiveItem());
                ucDeletedItems.CloseOutAction += (c) =>
                {
                    ReloadDeletedItems();
                    var am = GetActiveItem();
                    if (am != null) {
                        _mainOutLookPage.RefreshOtherCabinetTreeView(am.CabID);
                    }
                };
                InitiateInPageDialog(ucDeletedItems);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Enabled only for a directory model whose DocType is Folder and whose Permissions grant
        /// UserCanAdmin. Drawers, which are also directory models, are excluded by the DocType
        /// test.
        /// </summary>
        public void CanExecuteFolderDeletedItemsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoDirectoryModel dirNode = GetActiveItem() as AldenoDirectoryModel;

            if (dirNode != null && dirNode.Doc.DocType == DocType.Folder)
            {
                e.CanExecute = dirNode != null && dirNode.Doc.Permissions != null && dirNode.Doc.Permissions.UserCanAdmin;
            }

            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Refreshes only the active tree node. When there is no active node, nothing is reloaded.
        /// </summary>
        private void ReloadDeletedItems()
        {
            var m = GetActiveTreeNode();
            if (m != null) {
                m.Refresh();
            }
        }

        /// <summary>
        /// Delete availability is shared with the delete-empty-folders command through
        /// UnlockOrLockFolderDeletion.
        /// </summary>
        public void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            UnlockOrLockFolderDeletion(e);
        }

        /// <summary>
        /// Asks for confirmation, then deletes each selected item on a background task. The
        /// confirmation text is singular or plural by selection count; for example, 3 selected
        /// items use the multiple-items message.
        /// </summary>
        public void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedItems = this.GetSelectedItems();

            if (selectedItems != null && selectedItems.Count > 0)
            {
                if (MessageBox.Show(this,
                    selectedItems.Count > 1 ? Ext.StringExt.GetStringFromResource("WinMainDeleteItemConfirmMultiple")
                                            : Ext.StringExt.GetStringFromResource("WinMainDeleteItemConfirm"),
                                            Ext.StringExt.GetStringFromResource("WinMainDeleteItemConfirmTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }

                // The wait dialog is shown before the task starts and is cleared in the
                // continuation.
                SetWaitDialogStatus(Ext.StringExt.GetStringFromResource("WaitDialogStatusDeletingItems"), true);

                List<long> cabinetIDs = new List<long>();
                Task.Factory.StartNew(() => {
                    // Items are processed in selection order. Each type has its own delete call,
                    // and each deletion reports its own usage event.
                    foreach (var am in selectedItems)
                    {
                        if (am is AldenoCabinetModel)
                        {
                            AldenoCabinetModel cabinet = (AldenoCabinetModel)am;
                            cabinetIDs.Add(cabinet.CabinetID);

                            AppUsageTracker.Report("cabinetDelete", "");

                            // After each cabinet deletion the licensing plan is refreshed, so
                            // deleting two cabinets refreshes it twice.
                            cabinet.DeleteAndSaveDoc();
                            AldenoLicensing.RefreshPlan();
                        }
                        else if (am is AldenoDirectoryModel)
                        {
                            AldenoDirectoryModel directory = (AldenoDirectoryModel)am;

                            AppUsageTracker.Report("folderDelete", "");

                            // Directories are deleted here with no per-item permission test.
                            directory.Delete();
                        }
                        else
                        {
                            AldenoFileModel file = am as AldenoFileModel;
                            IDocPermissions dpPermissions = file as IDocPermissions;

                            // A file is deleted only for the admin user ID or when it grants
                            // UserCanDelete. Files that fail this test are skipped without any
                            // message.
                            if (AldenoUser.Current.UserID == AldenoUser.UserID_Admin || (dpPermissions != null && dpPermissions.Permissions.UserCanDelete))
                            {
                                AppUsageTracker.Report("documentDelete", "");
                                file.Delete();
                            }
                        }
                    }
                }).ContinueWith(x =>
                {
                    // ContinueWith runs whether the task completed or faulted, so the wait dialog
                    // is cleared and retention messages are updated even if a delete throws.
                    CallOnFinishDeleteItem();
                });
            }

            e.Handled = true;
        }

        /// <summary>
        /// Uses the same availability rules as the plain delete command.
        /// </summary>
        public void CanExecuteDeleteEmptyFoldersCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            UnlockOrLockFolderDeletion(e);
        }

        /// <summary>
        /// Starts from true. When the first selected item is a cabinet, the user ID 1 bypasses the
        /// drawer checks; for any other user, a null drawer, a drawer with null Permissions, or a
        /// drawer without UserCanDelete sets CanExecute to false.
        /// </summary>
        public void CanExecuteDeleteEmptyDrawers(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            List<DocModelBase> selectedItems = this.GetSelectedItems();

            // Only the first item's type is tested. The foreach then checks only the selected
            // items that are cabinets.
            if (selectedItems.Count > 0 && selectedItems[0] is AldenoCabinetModel)
            {
                foreach (AldenoCabinetModel cabinet in selectedItems.OfType<AldenoCabinetModel>())
                {
                    cabinet?.Drawers.ForEach(drawer => {
                        if (AldenoUser.Current.UserID != 1L &&
                            ((drawer == null || drawer.Permissions == null || !drawer.Permissions.UserCanDelete))) {
                            {
                                e.CanExecute = false;
                                return;
                            }
                        }
                    });
                }
            }

            // For example, a selection whose first item is a directory skips the drawer checks, so
            // the command is enabled whenever CanExecuteCommand() is true.
            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Allows deletion only when every selected item passes its check, and stops at the first
        /// failure. Any cabinet blocks the command, and so does any type that is not a cabinet,
        /// directory or file.
        /// </summary>
        private void UnlockOrLockFolderDeletion(System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            List<DocModelBase> selectedItems = this.GetSelectedItems();

            // With an empty selection, CanExecute is never set to true here, so the final AND
            // leaves the command disabled.
            if (selectedItems.Count > 0)
            {
                e.CanExecute = true;

                foreach (var item in selectedItems)
                {
                    if (item is AldenoCabinetModel)
                    {
                        e.CanExecute = false;
                        break;
                    }
                    else if (item is AldenoDirectoryModel)
                    {
                        // User ID 1 skips the permission checks for directories and files, though
                        // not the cabinet block.
                        if (AldenoUser.Current.UserID != 1L)
                        {
                            IDocPermissions dpPermissions = item as IDocPermissions;
                            if (!(dpPermissions != null && dpPermissions.Permissions != null && dpPermissions.Permissions.UserCanDelete))
                            {
                                e.CanExecute = false;
                                break;
                            }
                        }
                    }
                    else if (item is AldenoFileModel)
                    {
                        if (AldenoUser.Current.UserID != 1L)
                        {
                            AldenoFileModel file = item as AldenoFileModel;
                            IDocPermissions dpPermissions = file as IDocPermissions;

                            // A file needs UserCanDelete and also the workflow Read right on its
                            // document. For example, a file the user may delete but cannot read
                            // under its workflow disables the command for the whole selection.
                            if (dpPermissions != null && dpPermissions.Permissions.UserCanDelete)
                            {
                                if (!WorkflowUtility.UserHasRights(AldenoUser.Current.UserID, file.Doc, WorkflowRight.Read))
                                {
                                    e.CanExecute = false;
                                    break;
                                }
                            }
                            else
                            {
                                e.CanExecute = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Any selected item that is not a cabinet, directory or file disables the
                        // command.
                        e.CanExecute = false;
                        break;
                    }
                }
            }

            // Even when every item passes, the command stays disabled if CanExecuteCommand() is
            // false.
            e.CanExecute = CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// After confirmation, a background task removes empty folders one level below each
        /// selected directory and removes empty drawers from each selected cabinet. The task then
        /// queues a tree refresh on the UI thread, and the continuation clears the wait dialog.
        /// </summary>
        public void ExecuteDeleteEmptyFoldersCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedItems = this.GetSelectedItems();

            if (selectedItems != null && selectedItems.Count > 0)
            {
                // The plural confirmation text is used whatever the selection count.
                if (MessageBox.Show(this, Ext.StringExt.GetStringFromResource("WinMainDeleteItemConfirmMultiple"),
                                            Ext.StringExt.GetStringFromResource("WinMainDeleteItemConfirmTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }

                SetWaitDialogStatus(Ext.StringExt.GetStringFromResource("WaitDialogStatusDeletingItems"), true);

                List<long> cabinetIDs = new List<long>();
                Task.Factory.StartNew(() =>
                {
                    selectedItems.ForEach(c =>
                    {
                        if (c is AldenoDirectoryModel)
                        {
                            AppUsageTracker.Report("folderDelete", "");
                            // Only the direct children of each selected directory are examined. A
                            // folder that becomes empty because its own children were removed is
                            // not deleted in the same run.
                            foreach (var item in (c as AldenoDirectoryModel).FilesAndDirectories)
                            {
                                // A child qualifies only when its DocType is Folder and
                                // HasChildren is false. Files and non-empty folders are left
                                // untouched.
                                if (item.DocType == DocType.Folder && !(item as AldenoDirectoryModel).HasChildren)
                                {
                                    IDocPermissions dpPermissions = item as IDocPermissions;

                                    // User ID 1 deletes any qualifying empty folder. Other users
                                    // delete only folders that grant UserCanDelete.
                                    if (AldenoUser.Current.UserID == 1L ||
                                        (dpPermissions != null && dpPermissions.Permissions.UserCanDelete))
                                    {
                                        item.Delete();
                                    }
                                }
                            }
                        }
                        else if (c is AldenoCabinetModel)
                        {
                            // Empty drawers are found and removed inside the cabinet model's
                            // RemoveEmptyDrawers. Selected items of any other type are ignored.
                            AppUsageTracker.Report("drawerDelete", "");
                            (c as AldenoCabinetModel).RemoveEmptyDrawers();
                        }
                    });

                    // BeginInvoke only queues the refresh, so the continuation that clears the
                    // wait dialog can run before this block has executed.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {

                        //after something had been deleted we will locate the selected item previouslt selected and select it after refresh so that we dont get logged off when selecting other items
                        var lastSelectedItem = GetActiveTreeNode();

                        if (lastSelectedItem != null)
                        {
                            if (!(lastSelectedItem is AldenoNewSearchViewView) && !(lastSelectedItem is AldenoSavedSearchViewView))
                            {
                                // Only the first selected item decides which node is refreshed and
                                // which cabinet's other tree views are updated.
                                DocModelBase selectedDocModel = selectedItems[0];
                                //this is if we remove a child then update the parent with the collaspe..however this is ugly because the folder seems to collaspe for a sec before opening again
                                if (lastSelectedItem.DocID != -1L)
                                {
                                    // If the first selected item is the active node itself, the
                                    // refresh moves to its parent so the parent's child list is
                                    // reloaded. A DocID of -1 skips this step.
                                    if (selectedDocModel.DocID == lastSelectedItem.DocID)
                                    {
                                        lastSelectedItem = lastSelectedItem.Parent;
                                    }
                                    else
                                    {
                                        //this would reselect the active node but dont call refresh because we just removed an item and working off that thought should be up to date
                                        ReselectActiveTreeViewNode();
                                    }
                                }

                                // The refresh runs only when the chosen node implements
                                // IRefreshable.
                                var refreshControl = lastSelectedItem as IRefreshable;
                                if (refreshControl != null)
                                {
                                    refreshControl.Refresh();
                                }

                                _mainOutLookPage.RefreshOtherCabinetTreeView(selectedDocModel.CabID);
                            }
                            else
                            {

                                // In search views, each collected cabinet ID is refreshed in every
                                // tree view before the search node is reselected.
                                foreach (var docId in cabinetIDs) {
                                    RefreshCabinetInAllTreeViews(docId);
                                }

                                //we must reselect the active node in the search area otherwise we could log out and scroll things off display
                                _mainOutLookPage.ucSearchBrowser.ReselectNode();
                            }
                        }
                        else
                        {
                            // With no active tree node, the workflow view is reloaded instead.
                            _mainOutLookPage.LoadWorkflow();
                        }
                    }));
                }).ContinueWith(x =>
                {
                    CallOnFinishDeleteItem();
                });
            }

            e.Handled = true;
        }

        #region UI Mode Methods

        /// <summary>
        /// Clears the wait dialog and then updates retention messages. These are the only two steps
        /// that end a delete operation.
        /// </summary>
        private void CallOnFinishDeleteItem()
        {
            SetWaitDialogStatus(string.Empty, false);
            UpdateRetentionMessages();
        }

        /// <summary>
        /// Unlike the delete variant, this runs on the caller's thread and does not touch retention
        /// messages.
        /// </summary>
        private void CallOnFinishAddItem()
        {
            SetWaitDialogStatus(string.Empty, false);
        }

        /// <summary>
        /// Marshals through BeginInvoke, so callers on background threads can clear the wait dialog
        /// and show the collected errors on the UI thread.
        /// </summary>
        private void CallOnFinishAddItems(List<string> errors)
        {
            this.Dispatcher.BeginInvoke((Action)delegate ()
            {
                SetWaitDialogStatus(string.Empty, false);
                ShowMessageDialog(string.Empty, errors);
            });
        }

        /// <summary>
        /// Has the same UI-thread marshalling as the add variant. It shows the collected errors but
        /// does not update retention messages.
        /// </summary>
        private void CallOnFinishDeleteItems(List<string> errors)
        {
            this.Dispatcher.BeginInvoke((Action)delegate ()
            {
                SetWaitDialogStatus(string.Empty, false);
                ShowMessageDialog(string.Empty, errors);
            });
        }

        #endregion UI Mode Methods

        #region Backup Methods

        /// <summary>
        /// Enabled only when CanExecuteCommand() is true and the current user's effective
        /// permissions include CanAdminBackup.
        /// </summary>
        public void CanExecuteServerBackupCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminBackup;
            e.Handled = true;
        }
        #endregion Backup Methods

    }
}
