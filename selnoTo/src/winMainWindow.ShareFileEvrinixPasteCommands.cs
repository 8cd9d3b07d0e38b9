/*
 * Handles the main window's commands for sharing selected documents, sending PDF or TIFF files to
 * Evrinix packages, cut, copy and paste, refresh, new drawers and template dialogs. Each
 * CanExecute handler starts from CanExecuteCommand() and then checks login state, the selection,
 * permissions or server keys. Each Execute handler reads SelectedItems, GetSelectedFiles or
 * GetActiveItem and then opens an in-page dialog, calls the server client or works with
 * ClientFileManager's clipboard. Evrinix sends run on a background Task, and their results reach
 * the UI through Dispatcher.BeginInvoke. Cut and copy set MoveAction on every clipboard item, and
 * paste reads it back; paste also collects cabinet IDs in cabinetIDsOnPasteItem, which OnPasteItem
 * uses to refresh those trees and clear the wait dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Threading;
using selnoTo.Pages;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using GalaSoft.MvvmLight.Messaging;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Selection;
using System.Windows.Documents;
using Microsoft.Win32;
using melvaLia.GUI.Client.UserControls.Evrinix;
using weldeRel.Data.Evrinix;
using System.ServiceModel.Security;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for winMainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        #region Commands  

        /// <summary>
        /// Enabled only when the active tree node is a folder-style AldenoShareFileTreeViewView,
        /// with no Doc, whose parent is not itself an AldenoShareFileTreeViewView, and UserSettings
        /// reports a ShareFile login. The checks after the first one only ever clear CanExecute, so
        /// reordering them does not change the result.
        /// </summary>
        public void CanExecuteDeleteShareFileFoldersCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();

            // A null node, or a node that carries a Doc (a file rather than a folder), disables
            // the command.
            if (ActiveTreeNode == null || ActiveTreeNode.Doc != null)
            {
                e.CanExecute = false;
            }

            if (e.CanExecute && !UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            // This test runs even when CanExecute is already false. For example, a child folder
            // whose parent node is also an AldenoShareFileTreeViewView is rejected here.
            if (!(ActiveTreeNode is AldenoShareFileTreeViewView) || ActiveTreeNode.Parent is AldenoShareFileTreeViewView)
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Sends the selected Aldeno files to the ShareFile folder passed as the command parameter,
        /// then refreshes that node so it reloads its contents after the server call returns.
        /// </summary>
        public void ExecuteSendToShareFile(object sender, ExecutedRoutedEventArgs e)
        {
            var files = GetSelectedItems();

            // only files are sent to ShareFile
            foreach (var file in files.ToList())
            {
                if (file.DocType != DocType.aldenoFile)
                { files.Remove(file); }
            }

            // The command parameter is expected to be the destination tree node. Its
            // Model.FolderGUID names the target folder.
            var sender_tree_view_view = e.Parameter as AldenoShareFileTreeViewView;

            // The using block disposes the server client once DocSendToShareFile returns.
            using (var reference = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port))
            {
                reference.DocSendToShareFile(files.Select(file => file.DocID).ToArray(), sender_tree_view_view.Model.FolderGUID);
            }

            sender_tree_view_view.Refresh();
        }

        /// <summary>
        /// Gathers the underlying AldenoDoc of every selected item and opens the share-with-link
        /// control in the page.
        /// </summary>
        public void ExecuteShareFileWithLinkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedDocs = new List<AldenoDoc>();
            foreach (var item in SelectedItems)
            {
                selectedDocs.Add(item.GetDoc().Doc);
            }

            var window = new melvaLia.GUI.Client.UserControlShareFileWithLink(selectedDocs);
            window.CloseOutAction += (result) =>
                {
                    if (result)
                    {
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        { 
                        });
                    }
                };
            this.InitiateInPageDialog(window);
        }

        /// <summary>
        /// Enabled only when logged in and no selected item has a type other than aldenoFile.
        /// </summary>
        public void CanExecuteShareFileWithLinkCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();

            if (!UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            // With three files and one folder selected, the Where count is 1, so the command is
            // disabled. An empty selection yields 0 and is not rejected by this check.
            if (SelectedItems.Where(item => item.Type != DocType.aldenoFile).Count() > 0)
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Uses only the first selected item's ShareFileGUID.
        /// CanExecuteShareFileRequestWithLinkCommand enables the command only when that item is a
        /// ShareFile folder row.
        /// </summary>
        public void ExecuteShareFileRequestWithLinkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new melvaLia.GUI.Client.UserControlShareFileRequestWithLink((this.SelectedItems[0] as AldenoFolderContentShareFileDataGridViewView).doc.ShareFileGUID);
            window.CloseOutAction += (result) =>
            {
            };
            this.InitiateInPageDialog(window);
        }
        public void CanExecuteShareFileRequestWithLinkCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();

            if (!UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            // The empty-selection test comes first, so the else-if never indexes SelectedItems[0]
            // on an empty list. Only the first item is inspected; the rest of the selection is
            // ignored.
            if (SelectedItems.Count == 0)
            {
                // nothing selected
                e.CanExecute = false;
            }
            else if (!((SelectedItems[0] is AldenoFolderContentShareFileDataGridViewView) && (SelectedItems[0] as AldenoFolderContentShareFileDataGridViewView).doc.DocType == DocType.aldenoShareFileFolder))
            {
                // the selection is not valid (Either nothing or not a shareFileFolder)
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        public void ExecuteShareFileRequestWithEmailCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // a list of files - the existing SelectedItems List is not getting the shareFileWorkspaceGUID so passing with this version
            List<weldeRel.Data.AldenoDoc> selectedDocs = new List<AldenoDoc>();
            // The explicit cast in foreach throws if any selected item is not a
            // AldenoDocDataGridView.
            foreach (AldenoDocDataGridView item in this.SelectedItems)
            {
                selectedDocs.Add(item.GetDoc().Doc);
            }
            // As with the link request, the dialog receives only the first selected item's
            // ShareFileGUID. CanExecuteShareFileRequestWithEmailCommand requires that item to be a
            // ShareFile folder row.
            var window = new melvaLia.GUI.Client.UserControlShareFileRequestWithEmail((this.SelectedItems[0] as AldenoFolderContentShareFileDataGridViewView).doc.ShareFileGUID);
            window.CloseOutAction += (result) =>
            {
            };
            this.InitiateInPageDialog(window);
        }

        /// <summary>
        /// Same rules as the link request: logged in, at least one item selected, and the first
        /// item a folder row whose doc type is aldenoShareFileFolder.
        /// </summary>
        public void CanExecuteShareFileRequestWithEmailCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();

            if (!UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            if (SelectedItems.Count == 0)
            {
                // nothing selected
                e.CanExecute = false;
            }
            else if (!((SelectedItems[0] is AldenoFolderContentShareFileDataGridViewView) && (SelectedItems[0] as AldenoFolderContentShareFileDataGridViewView).doc.DocType == DocType.aldenoShareFileFolder))
            {
                // the selection is not valid (Either nothing or not a shareFileFolder)
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Gathers the AldenoDoc of each selected row and opens the share-by-email control in the
        /// page.
        /// </summary>
        public void ExecuteShareFileWithEmailCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedDocs = new List<AldenoDoc>();
            // Declaring the loop variable as AldenoDocDataGridView makes foreach cast each
            // selected item to that type.
            foreach (AldenoDocDataGridView item in this.SelectedItems)
            {
                selectedDocs.Add(item.GetDoc().Doc);
            }

            var window = new melvaLia.GUI.Client.UserControlShareFileWithEmail(selectedDocs);
            window.CloseOutAction += (result) =>
            {
                if (result)
                {
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                    });
                }
            };
            this.InitiateInPageDialog(window);
        }

        /// <summary>
        /// Same rules as sharing by link: logged in, and no selected item of a type other than
        /// aldenoFile.
        /// </summary>
        public void CanExecuteShareFileWithEmailCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();

            if (!UserSettings.Instance.ShareFileLoggedIn())
            {
                e.CanExecute = false;
            }

            if (SelectedItems.Where(item => item.Type != DocType.aldenoFile).Count() > 0)
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }
        
        /// <summary>
        /// Starts disabled and becomes enabled only when at least one file is selected and every
        /// file implements IDocPermissions, grants UserCanOpen and has a .pdf or .tif name. The
        /// loop stops at the first file that fails.
        /// </summary>
        public void CanExecuteSendToEvrinixCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var files = GetSelectedFiles();
            if(files.Count > 0)
            {
                e.CanExecute = true;

                foreach(var fileDoc in files)
                {
                    var permisions = fileDoc as IDocPermissions;
                    if(permisions == null || !permisions.Permissions.UserCanOpen || !IsEvriNixSafe(fileDoc.DisplayName))
                    {
                        e.CanExecute = false; break;
                    }
                }
            }
            
            // Combines the selection result with the server's Evrinix key and the general check.
            // For example, two valid PDFs with KeyEnabledEvrinix false still give false.
            e.CanExecute = ServerSettings.Instance.KeyEnabledEvrinix && this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }
        /// <summary>
        /// Collects the active document of each Evrinix-safe selected file, opens
        /// EvrinixPackageInfo in the page, and sends the chosen package when the dialog closes with
        /// true.
        /// </summary>
        public void ExecuteSendToEvrinixCommand(object sender, ExecutedRoutedEventArgs e)
        {
            List<AldenoFile> files = new List<AldenoFile>();
            GetSelectedFiles().ForEach(
                    i => 
                        {
                            // The extension filter is applied again, so only .pdf and .tif files
                            // enter the package even though CanExecute already checked them.
                            if (IsEvriNixSafe(i.DisplayName)) files.Add(i.GetActiveDoc());
                        });
            var window = new melvaLia.GUI.Client.UserControls.Evrinix.EvrinixPackageInfo(files);
            this.InitiateInPageDialog(window);

            // A close result of false (cancel) returns at once and nothing is sent.
            window.CloseOutAction += closeOutResult =>
            {
                if (!closeOutResult)
                    return;

                // The send runs on a background task. The continuation reads the bool result, and
                // ShowSendPackageResult posts to the dispatcher, so it can run off the UI thread.
                Task<bool>.Factory.StartNew(() => SendPackageToEvrinix(window.selectedPackage))
                            .ContinueWith((result) => ShowSendPackageResult(result.Result));
            };
            e.Handled = true;
        }

        /// <summary>
        /// Sends our packaged files to evrinix for sending and processing
        /// </summary>
        /// <param name="packageToSend">Package to send</param>
        /// <returns>Wheter the operation was a success or not.</returns>
        private bool SendPackageToEvrinix(EvrinixPackage packageToSend)
        {
            // The client is disposed by using after either the return or a catch block. Every
            // catch falls through to return false.
            using(var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Returns the server's own success flag for the package.
                    return client.EvrinixSendToSimpilfile(packageToSend);
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("UserControlSendToEvrinix", "Failed to send EvrinixPackage to Server");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> e)
                {
                    // Server-reported faults are handed to the shared handler with their
                    // AldenoServerError detail instead of being logged here.
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "UserControlSendToEvrinix");
                }
            }

            return false;
        }
        /// <summary>
        /// Shown for both the new-package and existing-package paths, as the bool overload.
        /// </summary>
        private void ShowSendPackageResult(bool resultToDisplay)
        {
            // BeginInvoke queues the message box on the window's dispatcher, because the caller
            // may be a background continuation.
            Dispatcher.BeginInvoke((System.Action)(() =>
            {
                MessageBox.Show(resultToDisplay ? "Sent to EvriNix Successfully" : "Send failure", "Evrinix");
            }));
        }

        /// <summary>
        /// Same rules as CanExecuteSendToEvrinixCommand: at least one selected file, each openable
        /// with a .pdf or .tif name, plus the Evrinix key and the general check.
        /// </summary>
        public void CanExecuteSendToEvrinixExsistingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            var files = GetSelectedFiles();
            if (files.Count > 0)
            {
                e.CanExecute = true;

                foreach (var fileDoc in files)
                {
                    var permisions = fileDoc as IDocPermissions;
                    if (permisions == null || !permisions.Permissions.UserCanOpen || !IsEvriNixSafe(fileDoc.DisplayName))
                    {
                        e.CanExecute = false; break;
                    }
                }
            }
            
            e.CanExecute = ServerSettings.Instance.KeyEnabledEvrinix && this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Same file gathering as the new-package command, but opens EvrinixPackageSelector so the
        /// files are added to a package the user picks.
        /// </summary>
        public void ExecuteSendToEvrinixExsistingCommand(object sender, ExecutedRoutedEventArgs e)
        {
            List<AldenoFile> files = new List<AldenoFile>();

            GetSelectedFiles().ForEach((i) => { if (IsEvriNixSafe(i.DisplayName)) files.Add(i.GetActiveDoc()); });

            var window = new EvrinixPackageSelector(files);
            this.InitiateInPageDialog(window);

            window.CloseOutAction += closeOutResult =>
            {
                if (!closeOutResult)
                    return;

                // The overload of ShowSendPackageResult that takes a EvrinixPackage is chosen
                // here by the task's result type; a null result is shown as a send failure.
                Task<EvrinixPackage>.Factory.StartNew(() => SendPackageToEvrinixExisting(window.selectedPackage))
                            .ContinueWith((result) => ShowSendPackageResult(result.Result));
            };

            e.Handled = true;
        }

        /// <summary>
        /// Sends our packaged files to evrinix for sending and processing
        /// </summary>
        /// <param name="packageToSend">Package to send</param>
        /// <returns>The package returned by the server, or null if the operation failed.</returns>
        private EvrinixPackage SendPackageToEvrinixExisting(EvrinixPackage packageToSend)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The returned package's ErrorMessage is what ShowSendPackageResult reports to
                    // the user.
                    return client.EvrinixAddFilesToExsistingPackage(packageToSend);
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("UserControlSendToEvrinix", "Failed to send EvrinixPackage to Server");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> e)
                {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "UserControlSendToEvrinix");
                }
            }

            // Reached only after one of the catch blocks. Null tells ShowSendPackageResult to
            // report a send failure.
            return null;
        }
        private void ShowSendPackageResult(EvrinixPackage resultToDisplay)
        {
            // Three outcomes: null gives "Send failure", an empty ErrorMessage gives "Operation
            // Successful", and an ErrorMessage of "X" gives "Error: X". The text is built before
            // BeginInvoke, so the queued lambda captures only the string.
            string resultMessage = resultToDisplay == null ? "Send failure" : String.IsNullOrEmpty(resultToDisplay.ErrorMessage) ? "Operation Successful" : "Error: " + resultToDisplay.ErrorMessage;
            Dispatcher.BeginInvoke((System.Action)(() =>
            {
                MessageBox.Show(resultMessage);
            }));
        }
        /// <summary>
        /// Accepts a name only by its lower-cased extension. "Scan.PDF" becomes ".pdf" and passes;
        /// "a.tiff" and names with no extension are rejected.
        /// </summary>
        private bool IsEvriNixSafe(String fName)
        {
            var ext = System.IO.Path.GetExtension(fName).ToLower();

            return ext == ".pdf" || ext == ".tif";
        }

        /// <summary>
        /// The log needs no selection, only the Evrinix key and the general command check.
        /// </summary>
        public void CanExecuteEvrinixLogCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ServerSettings.Instance.KeyEnabledEvrinix && this.CanExecuteCommand();
            e.Handled = true;
        }
        public void ExecuteEvrinixLogCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new melvaLia.GUI.Client.UserControls.Evrinix.EvrinixLog();
            this.InitiateInPageDialog(window);
            e.Handled = true;
        }

        /// <summary>
        /// A parameter that is not UpdateFileStatusArgs is ignored, but the event is still marked
        /// handled.
        /// </summary>
        public void ExecuteFileMoveStatusCommand(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateFileStatusArgs updateFileStatus = e.Parameter as UpdateFileStatusArgs;
            if (updateFileStatus != null)
            {
                this.UpdateFileStatus(updateFileStatus);
            }
            e.Handled = true;
        }

        public void CanExecuteCutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand() && this.CanCutCopyHomeCheck(MoveType.Move);
            e.Handled = true;
        }

        /// <summary>
        /// Marks every selected item with MoveType.Move before placing the items on the clipboard;
        /// paste later reads this flag to move rather than copy. An empty selection leaves the
        /// clipboard as it was.
        /// </summary>
        public void ExecuteCutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("cut", "");

            List<DocModelBase> items = GetSelectedItems();
            if (items.Count > 0)
            {
                items.ForEach(i => 
                    { 
                        i.MoveAction = MoveType.Move; 
                    });
                ClientFileManager.Instance.PutItemsOnClipboard(items);
            }
            
            e.Handled = true;
        }

        public void CanExecuteCopyCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand() && this.CanCutCopyHomeCheck(MoveType.Copy);
            e.Handled = true;
        }

        public void ExecuteCopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("copy", "");

            List<AldenoMelreRaFileModel> melreRaItems = GetSelectedMelreRaFiles();
            List<AldenoShareFileDocModel> shareFileItems = GetSelectedShareFileFiles();
            // Melrera files take priority; when ShareFile files are selected, nothing is put
            // on the clipboard.
            if (melreRaItems.Count > 0)
            {
                ClientFileManager.Instance.PutMelreRaFilesOnClipboard(melreRaItems);
            }
            else if (shareFileItems.Count <= 0)
            {
                 // Reached only when neither Melrera nor ShareFile files are selected. Each item
                 // is marked MoveType.Copy before it goes on the clipboard.
                 List<DocModelBase> items = GetSelectedItems();
                    if (items.Count > 0)
                    {
                        items.ForEach(i => 
                            { 
                                i.MoveAction = MoveType.Copy; 
                            });
                        
                        ClientFileManager.Instance.PutItemsOnClipboard(items);
                    }
            }
     
            
            e.Handled = true;
        }

        public void CanExecutePasteFolderCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            DocModelBase model = GetActiveItem();
            // What can be pasted depends on the target: directories accept files or folders,
            // cabinets accept only drawers, and secure drawers accept only Aldeno files.
            if (model is AldenoDirectoryModel)
            {
                AldenoDirectoryModel directory = model as AldenoDirectoryModel;
                // Directories check Doc.Permissions, while cabinets below check
                // EffectivePermissions.
                e.CanExecute = directory.Doc.Permissions.UserCanEdit && ClientFileManager.Instance.DoesClipboardHaveFilesOrFolders();
            }
            else if (model is AldenoCabinetModel)
            {
                AldenoCabinetModel cabinet = model as AldenoCabinetModel;
                e.CanExecute = cabinet.EffectivePermissions.UserCanEdit && ClientFileManager.Instance.DoesClipboardHaveDrawers();
            }
            else if (GetActiveMelreRaItem() != null)
            {
                e.CanExecute = ClientFileManager.Instance.DoesClipboardHaveAldenoFiles();
            }

            // The general command check is applied last, so it can only turn a true result into
            // false.
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        public void ExecutePasteFolderCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("paste", "");

            // Cleared at the start, so cabinets recorded by an earlier paste are not refreshed
            // again.
            cabinetIDsOnPasteItem.Clear();

            List<DocModelBase> clipboardItems = ClientFileManager.Instance.GetClipboardItems();
            
            AldenoMelreRaFolderTreeViewView viewMelreRa = GetActiveMelreRaItem();
            // A Melrera destination takes priority. Clipboard items are exported there instead of
            // pasted into a directory or cabinet.
            if (viewMelreRa != null && clipboardItems.Count > 0)
            {
                this.ExportFilesToMelreRa(viewMelreRa);
            }
            else if (clipboardItems.Count > 0)
            {
                // Records each source cabinet once. Items from cabinets 4, 4 and 7 leave the list
                // as [4, 7].
                foreach (DocModelBase item in clipboardItems)
                {
                    if (!cabinetIDsOnPasteItem.Contains(item.CabID))
                    {
                        cabinetIDsOnPasteItem.Add(item.CabID);
                    }
                }

                DocModelBase model = GetActiveItem();

                MoveType moveType = MoveType.Move;
                if (clipboardItems.Count > 0)
                {
                    // The first item's flag decides the whole paste. Cut and copy set the same
                    // MoveAction on every item they place on the clipboard.
                    moveType = clipboardItems[0].MoveAction;
                }

                // Shows the wait dialog with move or copy text. OnPasteItem later clears it with
                // an empty status and false.
                SetWaitDialogStatus(moveType == MoveType.Move ? StringExt.GetStringFromResource("WaitDialogStatusMovingItems") : StringExt.GetStringFromResource("WaitDialogStatusCopyingItems"), true);

                // The destination cabinet is recorded too, so its tree is refreshed along with the
                // sources.
                if (!cabinetIDsOnPasteItem.Contains(model.CabID))
                {
                    cabinetIDsOnPasteItem.Add(model.CabID);
                }
                
                if (model is AldenoDirectoryModel)
                {
                    ClientFileManager.Instance.PasteItemsToParent(model as AldenoDirectoryModel);
                }
                else if (model is AldenoCabinetModel)
                {
                    ClientFileManager.Instance.PasteDrawersToCabinet(model as AldenoCabinetModel);
                }
            }
            else if (ClientFileManager.Instance.GetClipboardMelreRaFiles().Count > 0)
            {
                var model = this.GetActiveItem();
                if (model.Doc.Permissions.UserCanEdit)
                {
                    if (!cabinetIDsOnPasteItem.Contains(model.CabID))
                    {
                        cabinetIDsOnPasteItem.Add(model.CabID);
                    }

                    ClientFileManager.Instance.PasteMelreRaFilesToParent(model as AldenoDirectoryModel);
                }
                else
                {
                    MessageBox.Show(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Keeps only the AldenoFileModel entries from the clipboard, ignoring other models such as
        /// folders or drawers, and exports them to the destination's Model only if at least one is
        /// found.
        /// </summary>
        private void ExportFilesToMelreRa(AldenoMelreRaFolderTreeViewView melreRaDestination)
        {
            List<DocModelBase> clipboardItems = ClientFileManager.Instance.GetClipboardItems();
            List<AldenoFileModel> clipboardFileItems = new List<AldenoFileModel>();
            foreach (DocModelBase item in clipboardItems)
            {
                if (item is AldenoFileModel)
                {
                    clipboardFileItems.Add(item as AldenoFileModel);
                }
            }

            if (clipboardFileItems.Count > 0)
            {
                this.ExportFilesToMelreRa(melreRaDestination.Model, clipboardFileItems);
            }
        }

        /// <summary>
        /// Queues work on the dispatcher that refreshes every cabinet recorded by the last paste
        /// and then hides the wait dialog, in that order.
        /// </summary>
        private void OnPasteItem()
        {
                        
            this.Dispatcher.BeginInvoke(new System.Action(() => 
            {
                foreach (long id in cabinetIDsOnPasteItem)
                {
                    _mainOutLookPage.RefreshOtherCabinetTreeView(id);
                }

                SetWaitDialogStatus(String.Empty, false);
            }));
        }

        /// <summary>
        /// Setting IsRefreshing makes CanExecuteRefreshItemCommand report false, which blocks a
        /// second refresh while it is true.
        /// </summary>
        public void ExecuteRefreshItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            IsRefreshing = true;
            AppUsageTracker.Report("refresh", "");
            this.RefreshActiveTreeNode();
            e.Handled = true;
        }

        public void CanExecuteRefreshItemCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            IRefreshable model = this.GetActiveTreeNode();
            // A non-null parameter lets refresh run even when CanExecuteCommand() is false, but an
            // active refreshable node and IsRefreshing being false are always required.
            e.CanExecute = (this.CanExecuteCommand() || e.Parameter != null) && model != null && !IsRefreshing;
            e.Handled = true;
        }

        /// <summary>
        /// Enabled only when the active item is a cabinet whose effective permissions allow
        /// editing, and the general check passes.
        /// </summary>
        public void CanExecuteNewDrawerCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoCabinetModel cabinet = GetActiveItem() as AldenoCabinetModel;
            if (cabinet != null)
            {
                ICabinetPermissions permissions = cabinet as ICabinetPermissions;
                e.CanExecute = permissions != null && permissions.EffectivePermissions.UserCanEdit;
            }
            else
            {
                e.CanExecute = false;
            }
            
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Builds an unsaved drawer tied to the active cabinet's ID and opens the profile editor
        /// for it. The OnSaveDoc handler is attached before DoEditProfile, so saving the profile
        /// triggers OnSaveNewDrawer.
        /// </summary>
        public void ExecuteNewDrawerCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("drawerAdd", "");

            CabinetTreeViewView cabinetView = GetActiveTreeNode() as CabinetTreeViewView;
            if (cabinetView != null)
            {
                var data = new AldenoDrawer();
                data.CabinetID = cabinetView.CabID;
                AldenoDrawerModel drawer = new AldenoDrawerModel(data);
                drawer.OnSaveDoc += (d) =>
                    {
                        OnSaveNewDrawer(drawer, cabinetView);
                    };
                DoEditProfile(drawer);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Selects and reveals the saved drawer in its cabinet node and applies permissions. It
        /// then queues a refresh of the other cabinet tree views and the template prompt on the
        /// dispatcher.
        /// </summary>
        private void OnSaveNewDrawer(AldenoDrawerModel drawer, CabinetTreeViewView cabinetView)
        {
            cabinetView.SelectedChildID = drawer.DocID;
            cabinetView.AddDummyIfEmpty();
            cabinetView.IsExpanded = true;
            this.ApplyPermissionsNewItem(drawer.Doc);
            // SearchFilter is cleared before Expand looks up the new drawer by its DisplayName.
            cabinetView.SearchFilter = String.Empty;
			cabinetView.Expand(new List<string>{drawer.DisplayName});

            this.Dispatcher.BeginInvoke(new System.Action(() => 
            {
                _mainOutLookPage.RefreshOtherCabinetTreeView(drawer.CabinetID);

                // Asking takes precedence: when AskApplyTemplateOnNewDrawer is set, the template
                // window opens only if the prompt returns true. ApplyTemplateOnNewDrawer opens it
                // without asking.
                if (UserSettings.Instance.AskApplyTemplateOnNewDrawer)
                {
                    WindowModalDialog dialog = new WindowModalDialog(new melvaLia.GUI.Client.UserControlApplyTemplateDialog());
                    bool? result = dialog.ShowDialog(this);
                    if (result != null && (bool)result == true)
                    {
                        this.ShowApplyTemplateWindow(drawer);
                    }
                }
                else if (UserSettings.Instance.ApplyTemplateOnNewDrawer)
                {
                    this.ShowApplyTemplateWindow(drawer);
                }
            }));
        }

        /// <summary>
        /// The currently active window serves both as the control's CurentWindow and as the owner
        /// of the modal dialog.
        /// </summary>
        private void ShowApplyTemplateWindow(AldenoDirectoryModel directory)
        {
            melvaLia.GUI.UserControlApplyTemplate diag = new melvaLia.GUI.UserControlApplyTemplate(directory);
            Window parent = GetActiveWindow();
            diag.CurentWindow = parent;
            WindowModalDialog dialog = new WindowModalDialog(diag, StringExt.GetStringFromResource("winMainWindowApplyTemplateDialogTitle"));
            dialog.ShowDialog(parent);
        }

        /// <summary>
        /// Cabinet overload: passes the cabinets to UserControlUnApplyTemplate and shows it modally
        /// over the active window.
        /// </summary>
        private void ShowRemoveTemplateWindow(List<AldenoCabinetModel> cabinet)
        {
            melvaLia.GUI.UserControlUnApplyTemplate diag = new melvaLia.GUI.UserControlUnApplyTemplate(cabinet);
            Window parent = GetActiveWindow();
            diag.CurentWindow = parent;
            WindowModalDialog dialog = new WindowModalDialog(diag, StringExt.GetStringFromResource("winMainWindowUnApplyTemplateDialogTitle"));
            dialog.ShowDialog(parent);
        }

        /// <summary>
        /// Directory overload: same dialog and title as the cabinet version, built from
        /// directories.
        /// </summary>
        private void ShowRemoveTemplateWindow(List<AldenoDirectoryModel> directories)
        {
            melvaLia.GUI.UserControlUnApplyTemplate diag = new melvaLia.GUI.UserControlUnApplyTemplate(directories);
            Window parent = GetActiveWindow();
            diag.CurentWindow = parent;
            WindowModalDialog dialog = new WindowModalDialog(diag, StringExt.GetStringFromResource("winMainWindowUnApplyTemplateDialogTitle"));
            dialog.ShowDialog(parent);
        }

        /// <summary>
        /// Returns the first window in Application.Current.Windows that reports IsActive, falling
        /// back to MainWindow when none is active.
        /// </summary>
        private Window GetActiveWindow()
        {
            Window active = Application.Current.MainWindow;

            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsActive == true)
                {
                    active = window;
                    break;
                }
            }

            return active;
        }
        #endregion Commands 
        #region Events (1) 

        /// <summary>
        /// Queued on the dispatcher, so it can be called from any thread. It does nothing until
        /// _mainOutLookPage exists, then refreshes Melrera folders in both folder browsers.
        /// </summary>
        private void RefreshAllMelreRaFoldersInAllTreeViews()
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (_mainOutLookPage == null)
                { return; }

                _mainOutLookPage.ucMyCabinetsFolderBrowser.RefreshAllMelreRaFolders();
                _mainOutLookPage.ucCabinetFolderBrowser.RefreshAllMelreRaFolders();
            }));
        }

        #endregion Events 
    }
}
