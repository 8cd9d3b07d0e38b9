/*
 * Handles the window's routed commands for MelreRa folders on drawers (create, delete, edit or
 * clear a folder mapping, sync), for sharing or sending files to MelreRa, for the MelreRa login
 * line in the status bar, and for ShareFile login, logout and folder mapping. Each command has an
 * Execute handler and a CanExecute handler. Most CanExecute handlers look at the active tree node
 * when a cabinet work area is active, and at the selected items otherwise, and then AND the result
 * with the window-wide CanExecuteCommand gate. Bulk create and delete run on a background task and
 * gather per-drawer messages in a shared list. They send UI refreshes back through the Dispatcher
 * and pass the list to a finish callback. Dialogs open in-page through InitiateInPageDialog, with
 * their CloseOutAction handlers attached first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using Infragistics.Windows.Ribbon;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow,
        IFileMoveStatus, IComponentConnector
    {
        /// <summary>
        /// Adds a MelreRa folder to every eligible drawer in the target set, which depends on the
        /// active work area. In a cabinet area with a cabinet node active, that is each drawer
        /// directly under the cabinet. With a drawer node active, it is that one drawer. In any
        /// other area, it is the selected items. Drawers that already have a folder are passed over
        /// without a message. A drawer the user cannot edit, or one whose creation returns false,
        /// adds a formatted line to the error list instead.
        /// </summary>
        public void ExecuteNewMelreRaFoldersCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Captured by the background task and by the continuation, so every message added
            // inside the task reaches CallOnFinishAddItems.
            System.Collections.Generic.List<System.String> errors = new System.Collections.Generic.List<System.String>();
            // Shows the wait status on the calling thread before any work is queued, so the dialog
            // is up before the task can finish.
            SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusAddingMelreRaFolders"), true);
            // The continuation runs whether the task completed or threw, so the finish callback
            // always receives the list, even if it is only partly filled.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Both cabinet work areas take the tree-node path. Every other area falls through
                // to the selected-items path below.
                if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
                {
                    // A failed cast leaves cNode null, which sends control to the single-drawer
                    // branch rather than ending the command.
                    weldeRel.GUI.CabinetTreeViewView cNode = GetActiveTreeNode() as weldeRel.GUI.CabinetTreeViewView;

                    if (cNode != null)
                    {
                        foreach (var doc in cNode.FilesAndDirectories)
                        {
                            weldeRel.GUI.AldenoDrawerModel s = doc as weldeRel.GUI.AldenoDrawerModel;
                            // Only drawer models are considered. Other entries under the cabinet,
                            // such as plain files or directories, fail the cast and are ignored.
                            if (s != null && !s.HasMelreRaFolder)
                            {
                                weldeRel.Classes.IDocPermissions idp = s as weldeRel.Classes.IDocPermissions;
                                // All three parts must hold: the drawer exposes IDocPermissions,
                                // its Permissions object is non-null, and UserCanEdit is true.
                                // Otherwise it is reported as lacking permission.
                                if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                                {
                                    // CreateMelreRaFolder reports failure through its return
                                    // value. A false result adds an "unable to add" line, and the
                                    // loop goes on with the next drawer.
                                    if (!s.CreateMelreRaFolder())
                                    {
                                        errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToAdd"), s.DisplayName));
                                    }
                                }
                                else
                                {
                                    // No permissions, so don't allow it
                                    errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToAdd"), s.DisplayName));
                                    continue;
                                }
                            }
                        }

                        // The whole cabinet is refreshed once after the loop, even when some
                        // drawers failed. The refresh is marshalled to the UI thread because this
                        // code runs on a pool thread.
                        Dispatcher.BeginInvoke(new Action(() => { RefreshCabinetInAllTreeViews(cNode.CabID); }));
                    }
                    else
                    {
                        // Reached when the active node is not a cabinet. Any node that is not a
                        // drawer tree view either leaves the method with nothing done and no
                        // message.
                        var iNode = GetActiveTreeNode() as weldeRel.GUI.AldenoDrawerTreeViewView;

                        if (iNode != null && !iNode.HasMelreRaFolder)
                        {
                            weldeRel.Classes.IDocPermissions idp = iNode as weldeRel.Classes.IDocPermissions;
                            if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                            {
                                // Permission is read from the tree node, but creation and the
                                // refresh after it go through the node's Drawer model.
                                if (iNode.Drawer.CreateMelreRaFolder())
                                {
                                    iNode.Drawer.Refresh();
                                    // Only the other cabinet tree views need a dispatched refresh
                                    // here, because the drawer itself was refreshed on the line
                                    // above.
                                    Dispatcher.BeginInvoke(new Action(() => { _mainOutLookPage.RefreshOtherCabinetTreeView(iNode.CabID); }));
                                }
                                else
                                {
                                    errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToAdd"), iNode.Drawer.DisplayName));
                                }
                            }
                            else
                            {
                                // No permissions, so don't allow it
                                errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToAdd"), iNode.DisplayName));
                            }
                        }
                    }
                }
                else
                {
                    // Used for every work area other than the two cabinet areas, including an
                    // empty or null selection, which simply does nothing.
                    System.Collections.Generic.List<weldeRel.GUI.DocModelBase> selectedItems = GetSelectedItems();

                    if (selectedItems != null && selectedItems.Count > 0)
                    {
                        // Collects each distinct cabinet that gained a folder. For example,
                        // drawers in cabinets 7, 7 and 9 give [7, 9], so each cabinet is refreshed
                        // once.
                        System.Collections.Generic.List<System.Int64> cabinetIDs = new System.Collections.Generic.List<System.Int64>();

                        // A return inside this lambda ends only the current item. ForEach carries
                        // on with the rest, so with three drawers where the second fails, the
                        // third is still processed.
                        selectedItems.ForEach(c => 
                        {
                            if (c is weldeRel.GUI.AldenoDrawerModel)
                            {
                                weldeRel.GUI.AldenoDrawerModel s = c as weldeRel.GUI.AldenoDrawerModel;
                                if (!s.HasMelreRaFolder)
                                {
                                    weldeRel.Classes.IDocPermissions idp = s as weldeRel.Classes.IDocPermissions;
                                    if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                                    {
                                        if (s.CreateMelreRaFolder())
                                        {
                                            if (!cabinetIDs.Contains(c.CabID))
                                            {
                                                cabinetIDs.Add(c.CabID);
                                            }
                                        }
                                        else
                                        {
                                            errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToAdd"), s.DisplayName));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // No permissions, so don't allow it
                                        errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToAdd"), s.DisplayName));
                                        return;
                                    }
                                }
                            }
                        });

                        // The first selected item is always passed as the anchor, even when it is
                        // not a drawer. The list holds only cabinets where a folder was actually
                        // created, and can be empty.
                        RefreshActiveNode(selectedItems[0], cabinetIDs);
                    }
                }
            }).ContinueWith(x => CallOnFinishAddItems(errors));
        }

        /// <summary>
        /// Enables folder creation. For a cabinet node, the cabinet's UserCanViewCabinet alone
        /// enables it, and per-drawer edit rights are checked only when the command runs. For a
        /// drawer node or a single selected drawer, the drawer must have no folder yet and must
        /// grant UserCanEdit.
        /// </summary>
        public void CanExecuteNewMelreRaFoldersCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
            {
                // The node is fetched again for each type test and cast, so all of them read the
                // active node as it is at that moment.
                if(GetActiveTreeNode() is weldeRel.GUI.CabinetTreeViewView)
                {
                    weldeRel.GUI.CabinetTreeViewView cNode = GetActiveTreeNode() as weldeRel.GUI.CabinetTreeViewView;

                    {
                        if (cNode != null)
                        {
                            weldeRel.Classes.ICabinetPermissions ip = cNode as weldeRel.Classes.ICabinetPermissions;
                            if (ip != null)
                            {
                                // Takes the cabinet's effective view permission as the answer.
                                // Drawers that already have a folder, or that the user cannot
                                // edit, are sorted out later during execution.
                                e.CanExecute = ip.EffectivePermissions.UserCanViewCabinet;
                            }
                        }
                    }
                }
                else if(GetActiveTreeNode() is weldeRel.GUI.AldenoDrawerTreeViewView)
                {
                    var iNode = GetActiveTreeNode() as weldeRel.GUI.AldenoDrawerTreeViewView;

                    if (iNode != null && !iNode.HasMelreRaFolder)
                    {
                        // Permission checking
                        weldeRel.Classes.IDocPermissions idp = iNode as weldeRel.Classes.IDocPermissions;
                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }
            else
            {
                System.Collections.Generic.List<weldeRel.GUI.DocModelBase> selectedItems = GetSelectedItems();

                // A selection whose first entry is null ends the check at once. CanExecute keeps
                // whatever value it already has, and the window-wide gate below is skipped.
                if(selectedItems.Count > 0 && selectedItems[0] == null)
                {
                    e.Handled = true; 
                    return;
                }
                else if (selectedItems.Count == 1 && selectedItems[0] is weldeRel.GUI.AldenoDrawerModel)
                {
                    weldeRel.GUI.AldenoDrawerModel s = selectedItems[0] as weldeRel.GUI.AldenoDrawerModel;
                    if (!s.HasMelreRaFolder)
                    {
                        // Permission checking
                        weldeRel.Classes.IDocPermissions idp = s as weldeRel.Classes.IDocPermissions;
                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
                else if (selectedItems.Count > 1)
                {
                    // Two or more selected items enable the command without looking at them. Each
                    // item is checked during execution, and the ones that fail produce messages.
                    e.CanExecute = true;
                }
            }

            // The window-wide gate can only turn a true result into false. For example, true &&
            // false gives false, while false from the checks above stays false whatever the gate
            // returns.
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Removes MelreRa folders from the same target sets that the add command uses, after a
        /// Yes/No confirmation. Usage is reported before the selection is checked, so even a
        /// command that does nothing is counted.
        /// </summary>
        public void ExecuteDeleteMelreRaFoldersCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            weldeRel.AppUsageTracker.Report("SDDeleteMapping", "");
            System.Collections.Generic.List<System.String> errors = new System.Collections.Generic.List<System.String>();
            // The selection is read even when a cabinet area is active. A null or empty selection
            // skips both the confirmation and the deletion, even though the tree-node path below
            // does not use it.
            System.Collections.Generic.List<weldeRel.GUI.DocModelBase> selectedItems = GetSelectedItems();

            if (selectedItems != null && selectedItems.Count > 0)
            {
                // The modal confirmation runs on the UI thread before any work starts. Answering
                // No returns without setting e.Handled.
                if (System.Windows.MessageBox.Show(this, StringExt.GetStringFromResource("winMainWindowDeleteMelreRaFoldersWarning"), StringExt.GetStringFromResource("winMainWindowDeleteMelreRaFoldersWarningTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.Yes)
                {
                    SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusDeletingMelreRaFolders"), true);
                    // Created outside the task but filled and read only inside it, in the
                    // selected-items branch.
                    System.Collections.Generic.List<System.Int64> cabinetIDs = new System.Collections.Generic.List<System.Int64>();

                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
                        {
                            weldeRel.GUI.CabinetTreeViewView cNode = GetActiveTreeNode() as weldeRel.GUI.CabinetTreeViewView;

                            if (cNode != null)
                            {
                                foreach (var doc in cNode.FilesAndDirectories)
                                {
                                    weldeRel.GUI.AldenoDrawerModel s = doc as weldeRel.GUI.AldenoDrawerModel;
                                    // Only drawers that already have a folder are candidates for
                                    // deletion. Drawers without one are skipped without a message.
                                    if (s != null && s.HasMelreRaFolder)
                                    {
                                        weldeRel.Classes.IDocPermissions idp = s as weldeRel.Classes.IDocPermissions;
                                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                                        {
                                            // A false result from DeleteMelreRaFolder records an
                                            // "unable to delete" message, and the loop goes on
                                            // with the remaining drawers.
                                            if (!s.DeleteMelreRaFolder())
                                            {
                                                errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToDelete"), s.DisplayName));
                                            }
                                        }
                                        else
                                        {
                                            errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToDelete"), s.DisplayName));
                                            continue;
                                        }
                                    }
                                }

                                // Like creation, the whole cabinet is refreshed once after every
                                // drawer has been tried, whatever the per-drawer outcomes.
                                Dispatcher.BeginInvoke(new Action(() => { RefreshCabinetInAllTreeViews(cNode.CabID); }));
                            }
                            else
                            {
                                var iNode = GetActiveTreeNode() as weldeRel.GUI.AldenoDrawerTreeViewView;

                                if (iNode != null && iNode.HasMelreRaFolder)
                                {
                                    weldeRel.Classes.IDocPermissions idp = iNode as weldeRel.Classes.IDocPermissions;
                                    if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                                    {
                                        // The deletion goes through the node's Doc cast to a
                                        // drawer model, while the permission check above used the
                                        // node itself.
                                        weldeRel.GUI.AldenoDrawerModel drawer = iNode.Doc as weldeRel.GUI.AldenoDrawerModel;
                                        if (drawer.DeleteMelreRaFolder())
                                        {
                                            // The tree node is refreshed from this pool thread,
                                            // and only the refresh of the other cabinet tree views
                                            // goes through the Dispatcher.
                                            iNode.Refresh();
                                            Dispatcher.BeginInvoke(new Action(() => { _mainOutLookPage.RefreshOtherCabinetTreeView(iNode.CabID); }));
                                        }
                                        else
                                        {
                                            errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToDelete"), drawer.DisplayName));
                                        }
                                    }
                                    else
                                    {
                                        // No permissions, so don't allow it
                                        errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToDelete"), iNode.DisplayName));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Works like the creation loop: a return inside the lambda skips to
                            // the next item, and each cabinet ID is added only once.
                            selectedItems.ForEach(c =>
                            {
                                if (c is weldeRel.GUI.AldenoDrawerModel)
                                {
                                    weldeRel.GUI.AldenoDrawerModel s = c as weldeRel.GUI.AldenoDrawerModel;
                                    if (s.HasMelreRaFolder)
                                    {
                                        weldeRel.Classes.IDocPermissions idp = s as weldeRel.Classes.IDocPermissions;
                                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                                        {
                                            if (s.DeleteMelreRaFolder())
                                            {
                                                if (!cabinetIDs.Contains(s.CabID))
                                                {
                                                    cabinetIDs.Add(s.CabID);
                                                }
                                            }
                                            else
                                            {
                                                errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToDelete"), s.DisplayName));
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            // No permissions, so don't allow it
                                            errors.Add(string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToDelete"), s.DisplayName));
                                            return;
                                        }
                                    }
                                }
                            });

                            // Receives only the cabinets where a folder was actually deleted. A
                            // run where nothing was deleted still calls it, with an empty list.
                            RefreshActiveNode(selectedItems[0], cabinetIDs);
                        }
                    }).ContinueWith(x => CallOnFinishDeleteItems(errors));
                }
                else
                {
                    return;
                }
            }

            e.Handled = true;
        }
        
        /// <summary>
        /// Same decision tree as the creation check, except that a drawer node or a single selected
        /// drawer must already have a MelreRa folder.
        /// </summary>
        public void CanExecuteDeleteMelreRaFoldersCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
            {
                if (GetActiveTreeNode() is weldeRel.GUI.CabinetTreeViewView)
                {
                    weldeRel.GUI.CabinetTreeViewView cNode = GetActiveTreeNode() as weldeRel.GUI.CabinetTreeViewView;

                    {
                        if (cNode != null)
                        {
                            weldeRel.Classes.ICabinetPermissions ip = cNode as weldeRel.Classes.ICabinetPermissions;
                            if (ip != null)
                            {
                                e.CanExecute = ip.EffectivePermissions.UserCanViewCabinet;
                            }
                        }
                    }
                }
                else if (GetActiveTreeNode() is weldeRel.GUI.AldenoDrawerTreeViewView)
                {
                    var iNode = GetActiveTreeNode() as weldeRel.GUI.AldenoDrawerTreeViewView;

                    if (iNode != null && iNode.HasMelreRaFolder)
                    {
                        // Permission checking
                        weldeRel.Classes.IDocPermissions idp = iNode as weldeRel.Classes.IDocPermissions;
                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }
            else
            {
                System.Collections.Generic.List<weldeRel.GUI.DocModelBase> selectedItems = GetSelectedItems();

                // A null first entry ends the check before the window-wide gate, so the command
                // stays at its current CanExecute value.
                if (selectedItems.Count > 0 && selectedItems[0] == null)
                {
                    e.Handled = true;
                    return;
                }
                else if (selectedItems.Count == 1 && selectedItems[0] is weldeRel.GUI.AldenoDrawerModel)
                {
                    weldeRel.GUI.AldenoDrawerModel s = selectedItems[0] as weldeRel.GUI.AldenoDrawerModel;
                    if (s.HasMelreRaFolder)
                    {
                        // Permission checking
                        weldeRel.Classes.IDocPermissions idp = s as weldeRel.Classes.IDocPermissions;
                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
                else if (selectedItems.Count > 1)
                {
                    e.CanExecute = true;
                }
            }

            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the in-page editor for the mapping of the active MelreRa folder node. Usage is
        /// reported before the node is checked, so a command with no folder node active is counted
        /// too.
        /// </summary>
        public void ExecuteEditMelreRaFolderMappingCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            weldeRel.AppUsageTracker.Report("SDEditMapping", "");
            weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView = GetActiveTreeNode() as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
            if (melreRaFolderView != null)
            {
                System.Collections.Generic.List<System.Int64> cabinetIDs = new System.Collections.Generic.List<System.Int64>();

                cabinetIDs.Add(melreRaFolderView.CabID);
                // The driver is built from the node model's Folder, so the edit works on that
                // folder's mapping.
                melvaLia.GUI.Client.UserControls.UserControlMelreRaEditFolderMappingDriver userControlMelreRaEditDriver =
                    new melvaLia.GUI.Client.UserControls.UserControlMelreRaEditFolderMappingDriver(melreRaFolderView.Model.Folder);
                // The close handler is attached before the dialog starts, so it is in place when
                // the dialog closes. It runs whatever value the callback receives.
                userControlMelreRaEditDriver.CloseOutAction += ((c) =>
                {
                    // Both refreshes are queued through the Dispatcher, so they run on the UI
                    // thread whichever thread raises CloseOutAction.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        melreRaFolderView.Refresh();
                        _mainOutLookPage.RefreshOtherCabinetTreeView(melreRaFolderView.CabID);
                    }));
                });
                this.InitiateInPageDialog(userControlMelreRaEditDriver);
            }

            e.Handled = true;
        }
        
        /// <summary>
        /// Enabled only in a cabinet work area, when the active node is a MelreRa folder whose
        /// parent is a drawer tree view and that drawer's permissions grant UserCanEdit.
        /// </summary>
        public void CanExecuteEditMelreRaFolderMappingCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
            {
                weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView = GetActiveTreeNode() as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
                if (melreRaFolderView != null)
                {
                    weldeRel.GUI.AldenoDrawerTreeViewView drawerView = melreRaFolderView.Parent as weldeRel.GUI.AldenoDrawerTreeViewView;
                    if (drawerView != null)
                    {
                        // Rights come from the parent drawer's model, not from the folder node, so
                        // edit rights on the drawer govern its folder mapping.
                        weldeRel.Classes.IDocPermissions idp = drawerView.Drawer;
                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }

            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Clears the active folder's mapping after a Yes/No confirmation. The clear and the
        /// refresh run straight away on the UI thread, with no background task and no error list.
        /// </summary>
        public void ExecuteClearMelreRaFolderMappingCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView = GetActiveTreeNode() as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
            if (melreRaFolderView != null)
            {
                if (System.Windows.MessageBox.Show(this, StringExt.GetStringFromResource("winMainWindowClearMelreRaFolderMappingWarning"), StringExt.GetStringFromResource("winMainWindowClearMelreRaFolderMappingWarningTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question)
                    == MessageBoxResult.Yes)
                {
                    // Reported only after Yes, unlike the delete-folders command, which reports
                    // before it asks.
                    weldeRel.AppUsageTracker.Report("SDDeleteMapping", "");
                    // The mapping is cleared before the refresh, so the refreshed node already
                    // shows the cleared state.
                    melreRaFolderView.Model.ClearMapping();
                    melreRaFolderView.Refresh();
                }
                else
                {
                    return;
                }
            }

            e.Handled = true;
        }

        public void CanExecuteClearMelreRaFolderMappingCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndCabinetArea || ActiveWorkArea == ClientLastActiveWorkArea.ndMyCabinetArea)
            {
                weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView = GetActiveTreeNode() as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
                // Besides the parent-drawer edit check shared with the edit command, this needs a
                // mapping to exist: any state other than Unmapped enables clearing.
                if (melreRaFolderView != null && melreRaFolderView.Model.GetMappedState() != MappedState.Unmapped)
                {
                    weldeRel.GUI.AldenoDrawerTreeViewView drawerView = melreRaFolderView.Parent as weldeRel.GUI.AldenoDrawerTreeViewView;
                    if (drawerView != null)
                    {
                        weldeRel.Classes.IDocPermissions idp = drawerView.Drawer;
                        if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }

            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Syncing here means refreshing the active MelreRa folder node. Any other active node
        /// makes the command do nothing, though it is still marked handled.
        /// </summary>
        public void ExecuteSyncFromMelreRaCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView = GetActiveTreeNode() as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
            if (melreRaFolderView != null)
            {
                melreRaFolderView.Refresh();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Needs a MelreRa folder node whose parent drawer grants UserCanEdit. Unlike edit and
        /// clear, no work-area check is made first.
        /// </summary>
        public void CanExecuteSyncFromMelreRaCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView = GetActiveTreeNode() as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
            if (melreRaFolderView != null)
            {
                weldeRel.GUI.AldenoDrawerTreeViewView drawerView = melreRaFolderView.Parent as weldeRel.GUI.AldenoDrawerTreeViewView;
                if (drawerView != null)
                {
                    weldeRel.Classes.IDocPermissions idp = drawerView.Drawer;
                    if (idp != null && idp.Permissions != null && idp.Permissions.UserCanEdit)
                    {
                        e.CanExecute = true;
                    }
                }
            }

            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the share dialog for the current file selection and passes this window to the
        /// dialog as well.
        /// </summary>
        public void ExecuteShareFileToMelreRaCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            melvaLia.GUI.Client.UserControls.UserControlMelreRaFileShareDialogue userControlMelreRaFileShareDriver =
                new melvaLia.GUI.Client.UserControls.UserControlMelreRaFileShareDialogue(GetSelectedFiles(), this);
            this.InitiateInPageDialog(userControlMelreRaFileShareDriver);
            e.Handled = true;
        }
        
        public void CanExecuteShareFileToMelreRaCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Without a MelreRa auth token the command is disabled at once. This also skips
            // the window-wide gate and e.Handled.
            if (String.IsNullOrEmpty(AldenoUser.Current.MelreRaAccountData.AuthToken))
            {
                e.CanExecute = false;
                return;
            }
            else
            {
                // Every selected file must grant UserCanOpen. The loop does not stop at the first
                // failure, but any single failure leaves the result false. For example, three
                // files with one lacking open rights give false.
                System.Collections.Generic.List<weldeRel.GUI.AldenoFileModel> selectedItems = GetSelectedFiles();
                if (selectedItems.Count > 0)
                {
                    e.CanExecute = true;
                    // Have to have view permissions for a file in order to share it wtih MelreRa.
                    foreach (var efm in selectedItems)
                    {
                        // Permission checking
                        if (!((weldeRel.Classes.IDocPermissions)efm).Permissions.UserCanOpen)
                        {
                            e.CanExecute = false;
                        }
                    }
                }
                else
                {
                    // An empty selection disables sharing before the window-wide gate is
                    // consulted.
                    e.CanExecute = false;
                }
            }

            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Triggered from outside the login flow to bring every open window's MelreRa status line
        /// up to date.
        /// </summary>
        public void ExecuteUpdateMelreRaLoginStatusBarCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            UpdateMelreRaLoginInStatusBar();
            e.Handled = true;
        }

        /// <summary>
        /// Sends the selected files to MelreRa. When the command parameter is a MelreRa folder
        /// node, that folder is used as the destination. Any other parameter passes null, and the
        /// dialog opens without a preset folder.
        /// </summary>
        public void ExecuteSendToMelreRaCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Collections.Generic.List<weldeRel.GUI.AldenoFileModel> selectedItems = this.GetSelectedFiles();

            if (selectedItems != null)
            {
                var driver = e.Parameter as weldeRel.GUI.AldenoMelreRaFolderTreeViewView;
                this.ShowMelreRaDialog(selectedItems, driver);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Any null entry, or any file without UserCanOpen, disables the command at once and skips
        /// the window-wide gate. Otherwise the gate must pass and at least one file must be
        /// selected, so an empty selection gives false.
        /// </summary>
        public void CanExecuteSendToMelreRaCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            System.Collections.Generic.List<weldeRel.GUI.AldenoFileModel> files = this.GetSelectedFiles();

            foreach (var file in files)
            {
                // Permission checking
                if (file == null || !((weldeRel.Classes.IDocPermissions)file).Permissions.UserCanOpen)
                {
                    e.CanExecute = false;
                    e.Handled = true;
                    return;
                }
            }

            e.CanExecute = this.CanExecuteCommand() && files.Count > 0;

            e.Handled = true;
        }

        /// <summary>
        /// Takes its files from the command parameter, which must be a List of AldenoFileModel. Any
        /// other type, or null, opens nothing, though the command is still marked handled.
        /// </summary>
        public void ExecuteSendTaggedFilesToMelreRa(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Collections.Generic.List<weldeRel.GUI.AldenoFileModel> files = e.Parameter as System.Collections.Generic.List<weldeRel.GUI.AldenoFileModel>;

            if (files != null)
            {
                this.ShowMelreRaDialog(files, null);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Opens the upload dialog for the given files, with the folder node's model as the
        /// destination, or null when no node is given.
        /// </summary>
        private void ShowMelreRaDialog(System.Collections.Generic.List<weldeRel.GUI.AldenoFileModel> files, weldeRel.GUI.AldenoMelreRaFolderTreeViewView melreRaFolderView)
        {
            melvaLia.GUI.Client.UserControls.UserControlMelreRaFileUploadDriver userControlMelreRaShareDriver =
                new melvaLia.GUI.Client.UserControls.UserControlMelreRaFileUploadDriver(files, melreRaFolderView != null ? melreRaFolderView.Model : null);
            // Runs whatever value the dialog reports on close. The refresh is queued on a
            // background task, so closing the dialog does not wait for every MelreRa folder in
            // every tree view to refresh.
            userControlMelreRaShareDriver.CloseOutAction += ((c) =>
            {
                // Refresh the other treeViews
                System.Threading.Tasks.Task.Factory.StartNew(() => RefreshAllMelreRaFoldersInAllTreeViews());
            });
            this.InitiateInPageDialog(userControlMelreRaShareDriver);
        }

        /// <summary>
        /// This updates ALL windows that the user has open, as it's app wide, not window-only.
        /// </summary>
        private void UpdateMelreRaLoginInStatusBar()
        {
            // This window is updated first, then each non-null entry of _childWindows, in index
            // order.
            this.DisplayMelreRaLoginInStatusBar();
            for (int iCtr = 0; iCtr < _childWindows.Count; iCtr++)
            {
                if (_childWindows[iCtr] != null)
                {
                    _childWindows[iCtr].DisplayMelreRaLoginInStatusBar();
                }
            }
        }

        /// <summary>
        /// Shows or hides the login indicator and its separator together. While hidden, the text is
        /// cleared rather than left with the last username.
        /// </summary>
        private void DisplayMelreRaLoginInStatusBar(bool display)
        {
            this.statusMelreRaLogin.Visibility = display ? Visibility.Visible : Visibility.Collapsed;
            this.sepMelreRaLogin.Visibility = display ? Visibility.Visible : Visibility.Collapsed;
            // The username comes from the saved UserSettings, not from the token, so the line
            // shows whatever name was last stored.
            this.txtMelreRaLogin.Text = display == true ? string.Format(StringExt.GetStringFromResource("MelreRaCurrentlyLoggedInAs"), UserSettings.Instance.MelreRaUsername) : String.Empty;
        }

        private void DisplayMelreRaLoginInStatusBar()
        {
            // Only a null token hides the line. An empty token still shows it, while the share
            // command treats an empty token as not logged in.
            DisplayMelreRaLoginInStatusBar(AldenoUser.Current.MelreRaAccountData.AuthToken != null);
        }

        /// <summary>
        /// Opens the ShareFile login dialog. After a successful close, ShareFile folders are
        /// reloaded and the folder browser is refreshed.
        /// </summary>
        public void ExecuteLoginToShareFileCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            melvaLia.GUI.Client.UserControlShareFileLogin userControlMelreRaLogin =
                new melvaLia.GUI.Client.UserControlShareFileLogin();
            userControlMelreRaLogin.CloseOutAction += ((c) =>
            {
                // The callback flag tells whether the login succeeded. A false value skips the
                // reload, so cancelling the dialog triggers no network work.
                if (c)
                {
                    // Refresh the other treeViews
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // The folder list is fetched first, so the browser refresh that follows
                        // reads the freshly loaded folders.
                        ShareFileClientInstanceMaster.Instance.GetShareFileFolders();
                        _mainOutLookPage.ucCabinetFolderBrowser.RefreshAllShareFileFolders();
                    });
                }
            });
            this.InitiateInPageDialog(userControlMelreRaLogin);
            e.Handled = true;
        }

        /// <summary>
        /// Enabled only while ShareFile is logged out, and only when the window-wide gate allows
        /// it.
        /// </summary>
        public void CanExecuteLoginToShareFileCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();

            if (e.CanExecute && UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Logging out only clears the stored ShareFile token. No tree view is refreshed here.
        /// </summary>
        public void ExecuteLogoutOfShareFileCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Remove the share file access token
            UserSettings.Instance.ClearShareFileToken();
            e.Handled = true;
        }

        /// <summary>
        /// The reverse of the login check: enabled only while a ShareFile login exists.
        /// </summary>
        public void CanExecuteLogoutOfShareFileCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();

            if (e.CanExecute && !UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        public void ExecuteMapShareFileFoldersCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The active tree node's DocID tells the selector which directory to map. The node is
            // refreshed on a background task only after a successful close.
            melvaLia.GUI.Client.UserControlShareFileFolderSelect ucFolderSelect = new melvaLia.GUI.Client.UserControlShareFileFolderSelect(this.ActiveTreeNode.DocID);
            ucFolderSelect.CloseOutAction += ((c) =>
            {
                if (c)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        this.RefreshActiveTreeNode();
                    });
                }
            });
            this.InitiateInPageDialog(ucFolderSelect);

            e.Handled = true;
        }

        /// <summary>
        /// Needs an active node whose Doc is a directory, a ShareFile login and the window-wide
        /// gate. The login is checked only when the gate and node checks have passed.
        /// </summary>
        public void CanExecuteMapShareFileFoldersCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand();

            if (ActiveTreeNode == null || ActiveTreeNode.Doc == null || ActiveTreeNode.Doc.DocType != DocType.Directory)
            {
                e.CanExecute = false;
            }

            if (e.CanExecute)
            {
                if (!UserSettings.Instance.ShareFileLoggedIn())
                {
                    e.CanExecute = false;
                }
            }

            e.Handled = true;
        }

        public void ExecuteDeleteShareFileFoldersCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var active = this.GetActiveTreeNode() as weldeRel.GUI.AldenoDirectoryTreeViewView;
            var cab = active.Parent;

            // FirstOrDefault picks the first mapping whose DisplayId matches the active node's
            // DocID, and gives null when none matches.
            AldenoShareFileFolder folder = ShareFileClientInstanceMaster.Instance.ShareFileFolders.Where(folder_ => folder_.DisplayId == this.ActiveTreeNode.DocID).FirstOrDefault();
            // Only a successful removal triggers a refresh. A false result leaves the tree views
            // unchanged and shows no message.
            if (ShareFileClientInstanceMaster.Instance.DeleteShareFileFolderMapping(folder))
            {
                // The cabinet and drawer to refresh come from the removed mapping's own ALDENO
                // IDs, not from the tree node.
                RefreshCabinet(folder.ALDENOCabinetID, folder.ALDENODrawerID);
            }
        }
    }
}
