/*
 * A WPF control for editing one template's tree of folders and predefined names, which then hands
 * the template back to its host for saving. The template's ChildNodes list holds the root nodes,
 * and nested nodes hang off their parent folder. Nodes move in three ways: a left-drag moves at
 * once, a right-drag opens a copy/move menu, and the clipboard supports cut, copy and paste. Drag
 * and clipboard data are packed as DataObjects under two custom format strings. Nodes added to the
 * root through InsertItemToTop get a handler that drops them from the root list once they gain a
 * parent. Saving fills TemplatesToSave and raises CloseOutAction(true), cancelling raises it with
 * false, and profiles are fetched from the server on Loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.Classes.Data;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using melvaLia.GUI.Client.Utilities;
using Microsoft.Windows.Themes;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlEditTemplate.xaml
    /// </summary>
    public partial class UserControlEditTemplate: IClosableInPageControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Owner for most input dialogs and message boxes opened here; the template rename and
        /// folder security dialogs use the application's main window instead.
        /// </summary>
        public Window CurentWindow { get; set; }
        public bool NoSave { set; get; }
        /// <summary>
        /// Stays null until LoadProfiles succeeds; index 0 is then a blank entry with ProfileID -1
        /// that stands for "no profile".
        /// </summary>
        public List<AldenoProfile> Profiles { get; set; }
        /// <summary>
        /// Binds the profile combo box to the selected defined name's ProfileId. If no defined name
        /// is selected, the setter does nothing and the getter returns null. Find returns the first
        /// profile with a matching id, so a name whose ProfileId is -1 maps to the blank entry at
        /// index 0.
        /// </summary>
        public AldenoProfile SelectedNameProfile
        {
            set
            {
                var selName = SelectedDefinedName;
                if (selName != null)
                {
                    if (value != null)
                    {
                        selName.ProfileId = value.ProfileID;
                    }
                    else
                    {
                        // -1 is the same id that LoadProfiles gives the blank entry, so clearing
                        // the combo box and choosing the blank row store the same value.
                        selName.ProfileId = -1;
                    }
                    OnChange("SelectedNameProfile");
                }
            }
            get
            {
                var selectedName = SelectedDefinedName;
                if (selectedName != null)
                {
                    return Profiles.Find(p => p.ProfileID == selectedName.ProfileId);
                }
                return null;
            }
        }
        /// <summary>
        /// Null when nothing is selected or when the selection is a folder, which is why
        /// SelectedNameProfile ignores folders.
        /// </summary>
        public AldenoTemplateDefinedNameTreeViewView SelectedDefinedName
        {
            get
            {
                if (TemplateTreeView != null)
                {
                    return TemplateTreeView.SelectedItem as AldenoTemplateDefinedNameTreeViewView;
                }
                return null;
            }
        }
        /// <summary>
        /// Recorded relative to the window root (GetPosition(null)) on a left press; later moves
        /// are measured against it to decide when a drag begins.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Armed only by a left press on a tree item. Any right press, and a left press on a Grid
        /// or on scroll chrome, disarm it.
        /// </summary>
        private bool _DoDrag = true;
        /// <summary>
        /// True for the whole of the blocking DoDragDrop call, so mouse moves during the drag
        /// cannot start a nested drag.
        /// </summary>
        private bool _IsDragging;
        /// <summary>
        /// Node read by the last drop; kept so the copy/move menu handlers can still act on it
        /// after the drop event has returned.
        /// </summary>
        private BasicTreeViewBase _toDrop;
        /// <summary>
        /// Header of the folder that was dropped on; null means the drop hit the tree background,
        /// and the menu handlers then target the root.
        /// </summary>
        private ContentPresenter _targetDropFolderGui;
        /// <summary>
        /// Holds the single template to save; it is cleared and refilled just before
        /// CloseOutAction(true) is raised.
        /// </summary>
        public List<AldenoTemplateModel> TemplatesToSave = new List<AldenoTemplateModel>();
        /// <summary>
        /// Root model and DataContext. Its ChildNodes collection is the root list that every
        /// insert, delete and duplicate check works against.
        /// </summary>
        private AldenoTemplateModel _activeTemplate;
        /// <summary>
        /// Node marked by CutItem and still awaiting paste. While it is set, a paste counts as a
        /// move, and afterwards the original is detached from its old place. CopyItem clears it.
        /// </summary>
        private BasicTreeViewBase _CutNode;
        /// <summary>
        /// Tag strings that mnuItemDate_Click inserts into the name box; the menu item's Tag "1",
        /// "2" or "3" picks one.
        /// </summary>
        public const string DateFormat1 = "[date]yyyy-mm-dd[/date]";
        public const string DateFormat2 = "[date]yyyy-Mmm-dd[/date]";
        public const string DateFormat3 = "[date]yyyy-Mmmm-dd[/date]";

        /// <summary>
        /// Leaves DataContext and _activeTemplate unset, so PopulateWithTemplate must run before
        /// anything that touches the root list. Unlike the other constructor, it also collapses
        /// StackPanel_4.
        /// </summary>
        public UserControlEditTemplate()
        {
            InitializeComponent();
            NoSave = false;
            StackPanel_4.Visibility = Visibility.Collapsed;

            TemplateTreeView.PreviewMouseLeftButtonDown += TemplateTreeView_PreviewMouseLeftButtonDown;
            TemplateTreeView.PreviewMouseMove += TemplateTreeView_PreviewMouseMove;
            TemplateTreeView.PreviewMouseRightButtonDown += TemplateTreeView_PreviewMouseRightButtonDown;
            Loaded += UserControlEditTemplate_Loaded;
        }


        /// <summary>
        /// Calls UpdateSelectedItem so the name box starts disabled and shows the placeholder
        /// prompt until a node is selected.
        /// </summary>
        public UserControlEditTemplate(AldenoTemplateModel deq)
        {
            InitializeComponent();
            _activeTemplate = deq;
            DataContext = _activeTemplate;
            NoSave = false;
            TemplateTreeView.PreviewMouseLeftButtonDown += TemplateTreeView_PreviewMouseLeftButtonDown;
            TemplateTreeView.PreviewMouseMove += TemplateTreeView_PreviewMouseMove;
            TemplateTreeView.PreviewMouseRightButtonDown += TemplateTreeView_PreviewMouseRightButtonDown;
            UpdateSelectedItem();
            Loaded += UserControlEditTemplate_Loaded;
        }

        /// <summary>
        /// Only swaps the model and DataContext. It does not reset the selection or the name box,
        /// and it does not attach root handlers to the existing nodes.
        /// </summary>
        public void PopulateWithTemplate(AldenoTemplateModel deq)
        {
            _activeTemplate = deq;
            DataContext = _activeTemplate;
        }

        /// <summary>
        /// Used for drags. No clone is made and Parent is kept, so the drop handlers get the live
        /// node and can compare its Parent with the target.
        /// </summary>
        DataObject PackageToDataObject(object sender)
        {
            return PackageToDataObject(sender,false,false);
        }
        /// <summary>
        /// The format names "aldenoTDNINA" and "aldenoTFINA" must match those read in the drop,
        /// CanPast and paste handlers. With doCopy a clone is packaged, so the tree keeps the
        /// original. For the clipboard or a copy, Parent is cleared so the payload arrives
        /// detached. Returns null when sender is neither node type, and then no drag starts.
        /// </summary>
        DataObject PackageToDataObject(object sender, bool doCopy, bool forClipboard)
        {
            DataObject dataToReturn = null;
            if (sender is AldenoTemplateDefinedNameTreeViewView)
            {
                AldenoTemplateDefinedNameTreeViewView AldenoTDNINA = sender as AldenoTemplateDefinedNameTreeViewView;
                if (doCopy)
                {
                    AldenoTDNINA = (AldenoTemplateDefinedNameTreeViewView)AldenoTDNINA.Clone();
                }
                if (forClipboard || doCopy)
                {
                    AldenoTDNINA.Parent = null;
                }
                dataToReturn = new DataObject("aldenoTDNINA", AldenoTDNINA);
            }
            else if (sender is AldenoTemplateFolderTreeViewView)
            {
                AldenoTemplateFolderTreeViewView AldenoTFINA = sender as AldenoTemplateFolderTreeViewView;
                if (doCopy)
                {
                    AldenoTFINA = (AldenoTemplateFolderTreeViewView)AldenoTFINA.Clone();
                }
                if (forClipboard || doCopy)
                {
                    AldenoTFINA.Parent = null;
                }
                dataToReturn = new DataObject("aldenoTFINA", AldenoTFINA);
            }
            return dataToReturn;
        }

        /// <summary>
        /// Returns the entered name, or an empty string on cancel. Empty input is refused by the
        /// dialog itself.
        /// </summary>
        string GetDefaultName()
        {
            string returnString = string.Empty;
            var inputDialog = new UserControlInputDialog
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlEditTemplateAddNameImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlEditTemplateAddNameImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlEditTemplateAddNameImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlEditTemplateAddNameImpTitelText"),
                ImpInputText = StringExt.GetStringFromResource("UserControlEditTemplateAddNameImpInputText"),
                EmptyInputErrorMessage = StringExt.GetStringFromResource("InputDialogPleaseEnterPredefinedName"),
                AllowEmptyInput = false
            };
            WindowModalDialog dlg = new WindowModalDialog(inputDialog, inputDialog.ImpTitelText);
            // The check runs against defined names in the selected folder, or at the root when
            // nothing is selected.
            inputDialog.validateInput = CheckDuplicatePredefinedNames;
            dlg.ShowDialog(CurentWindow);

            if (inputDialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                returnString = inputDialog.ImpInputText;
            }
            return returnString;
        }

        /// <summary>
        /// The new folder goes under the selected folder. If a defined name or nothing is selected,
        /// it goes to the root instead.
        /// </summary>
        void AddNewFolder()
        {
            var newFolder = new AldenoTemplateFolderTreeViewView(StringExt.GetStringFromResource("UserControlEditTemplateDefaultNewFolder"));
            var tfv = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;

            if (tfv != null)
            {
                newFolder.Parent = tfv;
                InsertItemToNode(newFolder, tfv, true);
            }
            else
            {
                InsertIntoTopOfTree(newFolder);
            }

            // Selecting the new node binds txtItemName to it through UpdateSelectedItem, and
            // focusing the box lets the user type the real name straight away.
            newFolder.IsSelected = true;
            Keyboard.Focus(txtItemName);
        }
        /// <summary>
        /// Same placement rules as AddNewFolder, but for a predefined name.
        /// </summary>
        void AddNewName()
        {
            var newName = new AldenoTemplateDefinedNameTreeViewView(StringExt.GetStringFromResource("UserControlEditTemplateDefaultNewName"));
            var tfv = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
            if (tfv != null)
            {
                InsertItemToNode(newName, tfv, true);
            }
            else
            {
                InsertIntoTopOfTree(newName);
            }
            newName.IsSelected = true;
            Keyboard.Focus(txtItemName);
        }

        /// <summary>
        /// Prefilled with the current name and checked by ValidateRenameTemplate. Returns an empty
        /// string on cancel, which callers treat as "no name given".
        /// </summary>
        string GetNewTemplateName(string InputDisp)
        {
            string returnString = string.Empty;
            var inputDialog = new UserControlInputDialog
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlEditTemplateGetNewTemplateNameImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlEditTemplateGetNewTemplateNameImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlEditTemplateGetNewTemplateNameImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlEditTemplateGetNewTemplateNameImpTitelText"),
                ImpInputText = InputDisp,
                validateInput = TemplatesUtility.ValidateRenameTemplate
            };
            WindowModalDialog dlg = new WindowModalDialog(inputDialog, inputDialog.ImpTitelText);
            dlg.ShowDialog(CurentWindow);

            if (inputDialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                returnString = inputDialog.ImpInputText;
            }
            return returnString;
        }

        /// <summary>
        /// A left-only drag offers just Move, so the drop handlers move the node directly. When the
        /// right button is held, All is offered, AllowedEffects is then not exactly Move, and the
        /// drop handlers open the copy/move menu instead.
        /// </summary>
        void StartDrag(MouseEventArgs e)
        {
            _IsDragging = true;
            // Resolves the node from the DataContext of the element under the pointer. A null
            // result makes PackageToDataObject return null, and no drag starts.
            var _treeViewItem = GetViewFromDescendant(e.OriginalSource);
            var dataToDrop = PackageToDataObject(_treeViewItem);

            if (dataToDrop != null)
            {
                DragDropEffects desEff = DragDropEffects.Move;
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    desEff = DragDropEffects.All;
                }
                DragDrop.DoDragDrop(TemplateTreeView, dataToDrop, desEff);
            }
            _IsDragging = false;
        }

        /// <summary>
        /// Opens the copy/move menu at the drop target. Its items run DoDragCopy, DoDragMove or
        /// DoDragCancle, which read _toDrop and _targetDropFolderGui as saved by the drop handler.
        /// </summary>
        void getDesiredEffect()
        {
            var dragDropMenu = Resources["dragDropMenu"] as ContextMenu;
            dragDropMenu.PlacementTarget = _targetDropFolderGui;
            dragDropMenu.IsOpen = true;
        }
        /// <summary>
        /// Works because elements inside an item template inherit the node as their DataContext.
        /// Sources that are not FrameworkElements yield null.
        /// </summary>
        BasicTreeViewBase GetViewFromDescendant(object originalSource)
        {
            var source = originalSource as FrameworkElement;
            if (source != null)
            {
                return source.DataContext as BasicTreeViewBase;
            }
            return null;
        }

        void ShowNameCollisionErrorMessage()
        {
            MessageBox.Show(CurentWindow, StringExt.GetStringFromResource("UserControlEditTemplateChildNameColisions"),
                            Application.Current.MainWindow.Title);
        }
        /// <summary>
        /// Picks a name free among the siblings under potentialParent, or at the root when it is
        /// null. It tries each candidate from GetNextVersionName in order and keeps the first that
        /// matches no sibling, ignoring case. If none is free, the original name comes back.
        /// </summary>
        string GetNewName(BasicTreeViewBase newView, AldenoTemplateFolderTreeViewView potentialParent)
        {
            var retVal = newView.DisplayName;
            var childnodesof = new List<BasicTreeViewBase>(potentialParent == null ? _activeTemplate.ChildNodes : potentialParent.ChildNodes);
            if (potentialParent == newView.Parent)
            {
                // When the node stays under the same parent, the first sibling with exactly its
                // name is left out of the check. Find returns null if there is none, and removing
                // null changes nothing.
                childnodesof.Remove(childnodesof.Find((t) => t.DisplayName == newView.DisplayName));
            }

            foreach (var newName in AldenoImportExport.GetNextVersionName(retVal, " "))
            {
                // Case-insensitive, so "invoice" collides with an existing "Invoice".
                if (!childnodesof.Exists(t => String.Compare(t.DisplayName, newName, true) == 0))
                {
                    retVal = newName;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Checks run in this order: cycles, then renaming, then removal from the root, then the
        /// add. The target folder is expanded so the inserted node is visible.
        /// </summary>
        void InsertItemToNode(BasicTreeViewBase item, AldenoTemplateFolderTreeViewView tree, bool isNewItem)
        {
            // Refuses to put a node inside its own subtree, which would form a cycle.
            if (item.IsAncestor(tree))
            {
                MessageBox.Show(CurentWindow, StringExt.GetStringFromResource("UserControlCoEditTemplateFolderIsAnsestorOfTargetError"),
                                Application.Current.MainWindow.Title);
                return;
            }
            if (tree.HasChildConflict(item))
            {
                item.DisplayName = GetNewName(item, tree);
            }
            // Root nodes have a null Parent, and not every root node carries the handler that
            // removes it when Parent changes. So an existing root node being moved is taken out of
            // the root list explicitly. New items and clipboard clones skip this or find nothing
            // to remove.
            if (item.Parent == null && !isNewItem)
            {
                RemoveItemFromChildNodes(item);
            }
            tree.AddItemToNode(item);
            tree.IsExpanded = true;
        }

        /// <summary>
        /// The root duplicate check ignores case through ToLower, matching the case-insensitive
        /// test in GetNewName.
        /// </summary>
        void InsertIntoTopOfTree(BasicTreeViewBase toPast)
        {
            if (_activeTemplate.ChildNodes.ToList().Exists(c => c.DisplayName.ToLower() == toPast.DisplayName.ToLower()))
            {
                toPast.DisplayName = GetNewName(toPast,null);
            }
            InsertItemToTop(toPast);
        }
        /// <summary>
        /// Parent is cleared before the handler is attached, so this change never reaches
        /// folder_PropertyChanged. From then on, giving the node a non-null Parent removes it from
        /// the root list.
        /// </summary>
        void InsertItemToTop(BasicTreeViewBase item)
        {
            item.Parent = null;
            AtachPropertyChangeEventHander(item);
            _activeTemplate.ChildNodes.Add(item);
        }
        /// <summary>
        /// Returns an error message, or null when the name is acceptable. File-name characters are
        /// checked first, using Path.GetInvalidFileNameChars, so "a/b" is rejected before any
        /// duplicate test. After that, only sibling folders with exactly the same name count; the
        /// folder itself and defined names are skipped. Keeping the name "Reports" unchanged
        /// therefore passes.
        /// </summary>
        string ValidateRenameFolder(string folderName)
        {
            var errGUIMess = "Folder name already exists";
            var errCharsMess = "Folder name contains invalid characters";
            var selectedFolder = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (var ch in folderName.ToCharArray())
            {
               if(invalidChars.Contains(ch)) return errCharsMess;
            }
            // Root siblings have no parent object, so they are found by scanning the template's
            // root list for nodes with a null Parent.
            if (selectedFolder.Parent == null)
            {
                foreach (var templateChild in _activeTemplate.ChildNodes)
                {
                    if (templateChild.Parent == null &&
                        templateChild != selectedFolder &&
                        templateChild is AldenoTemplateFolderTreeViewView &&
                        templateChild.DisplayName == folderName)
                    {
                        return errGUIMess;
                    }
                }
            }
            else
            {
                foreach (var templateFolderChild in (selectedFolder.Parent as AldenoTemplateFolderTreeViewView).ChildNodes)
                {
                    if (templateFolderChild != selectedFolder &&
                        templateFolderChild is AldenoTemplateFolderTreeViewView &&
                        templateFolderChild.DisplayName == folderName)
                    {
                        return errGUIMess;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Validator for a new folder. The scope is the root when nothing is selected, or the
        /// selected folder's children. If a defined name is selected, nothing is checked and null
        /// is returned. Matching is case-sensitive, unlike the automatic renaming in GetNewName.
        /// </summary>
        string CheckDuplicateFolderNames(string folderName)
        {
            var errMess = "Folder name already exists";
            if (TemplateTreeView.SelectedItem == null)
            {
                foreach (var templateChild in _activeTemplate.ChildNodes)
                {
                    if (templateChild.Parent == null &&
                        templateChild is AldenoTemplateFolderTreeViewView &&
                        templateChild.DisplayName == folderName)
                    {
                        return errMess;
                    }
                }
            }
            else
            {
                var selectedFolder = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
                if (selectedFolder != null)
                {
                    foreach (var templateFolderChild in selectedFolder.ChildNodes)
                    {
                        if (templateFolderChild is AldenoTemplateFolderTreeViewView &&
                            templateFolderChild.DisplayName == folderName)
                        {
                            return errMess;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same scopes as CheckDuplicateFolderNames, but it compares against defined names only;
        /// the parameter holds the name being entered.
        /// </summary>
        string CheckDuplicatePredefinedNames(string folderName)
        {
            var errMess = "Predefined name already exists";
            if (TemplateTreeView.SelectedItem == null)
            {
                foreach (var templateChild in _activeTemplate.ChildNodes)
                {
                    if (templateChild.Parent == null &&
                        templateChild is AldenoTemplateDefinedNameTreeViewView &&
                        templateChild.DisplayName == folderName)
                    {
                        return errMess;
                    }
                }
            }
            else
            {
                var selectedFolder = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
                if (selectedFolder != null)
                {
                    foreach (var templateFolderChild in selectedFolder.ChildNodes)
                    {
                        if (templateFolderChild is AldenoTemplateDefinedNameTreeViewView &&
                            templateFolderChild.DisplayName == folderName)
                        {
                            return errMess;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null on cancel, whereas GetDefaultName returns an empty string.
        /// </summary>
        string GetFolderName()
        {
            var inputDialog = new UserControlInputDialog
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlEditTemplateAddFolderImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlEditTemplateAddFolderImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlEditTemplateAddFolderImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlEditTemplateAddFolderImpTitelText"),
                ImpInputText = StringExt.GetStringFromResource("UserControlEditTemplateAddFolderImpInputText"),
                EmptyInputErrorMessage = StringExt.GetStringFromResource("InputDialogPleaseEnterTemplateFolderName"),
                AllowEmptyInput = false
            };
            WindowModalDialog dlg = new WindowModalDialog(inputDialog, inputDialog.ImpTitelText);
            inputDialog.validateInput = CheckDuplicateFolderNames;
            dlg.ShowDialog(CurentWindow);

            string returnString = null;
            if (inputDialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                returnString = inputDialog.ImpInputText;
            }
            return returnString;
        }

        /// <summary>
        /// Points the name box at the selected node. With nothing selected, it shows a throwaway
        /// folder whose name is a prompt, and the box is disabled. The date button and the
        /// suggested-name text appear only for defined names. SelectedNameProfile is raised so the
        /// combo box re-reads it.
        /// </summary>
        public void UpdateSelectedItem()
        {
            var view = TemplateTreeView.SelectedItem as BasicTreeViewBase;
            txtItemName.DataContext = view != null ? view : new AldenoTemplateFolderTreeViewView(StringExt.GetStringFromResource("UserControlEditTemplateSelectNameToEdit"));
            txtItemName.IsEnabled = view != null;
            ShowInsertDateButton(TemplateTreeView.SelectedItem is AldenoTemplateDefinedNameTreeViewView);
            tbSuggestedName.Visibility = view is AldenoTemplateDefinedNameTreeViewView ? Visibility.Visible : Visibility.Collapsed;
            OnChange("SelectedNameProfile");
        }

        private void ShowInsertDateButton(bool show)
        {
            // Hidden rather than Collapsed, so the button keeps its space and the layout does not
            // shift as the selection changes.
            btnInsertDateStamp.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        private void ShowInsertDateMenu()
        {
            var ctxMenu = FindResource("cxmInsertDate") as ContextMenu;
            if (ctxMenu != null)
            {
                ctxMenu.PlacementTarget = btnInsertDateStamp;
                ctxMenu.IsOpen = true;
                Keyboard.Focus(ctxMenu);
            }
        }
        /// <summary>
        /// Runs when Enter is pressed in the name box. It selects the parent folder, or clears the
        /// selection for a root node, and then returns focus to the tree for keyboard navigation.
        /// </summary>
        private void ReturnToParent()
        {
            var selectedItem = TemplateTreeView.SelectedItem as BasicTreeViewBase;
            if (selectedItem != null)
            {
                if (selectedItem.Parent != null)
                {
                    selectedItem.Parent.IsSelected = true;
                }
                else
                {
                    TreeViewExt.ClearSelection(TemplateTreeView);
                }
                Keyboard.Focus(TemplateTreeView);
            }
        }
        /// <summary>
        /// Deselects through the node's IsSelected property rather than through the tree control.
        /// </summary>
        void ClearSelection()
        {
            var selectedItem = TemplateTreeView.SelectedItem as BasicTreeViewBase;
            if (selectedItem != null)
            {
                selectedItem.IsSelected = false;
            }
        }

        /// <summary>
        /// The blank entry is inserted at index 0 so the combo box can show and store "no profile".
        /// If the endpoint is missing, the error is only logged, and Profiles and the combo box
        /// stay as they were. Server faults are logged and passed to the shared error handler. Any
        /// other exception propagates.
        /// </summary>
        private void LoadProfiles()
        {
            using (var cli = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    Profiles = cli.DocGetAllProfiles();
                    Profiles.Insert(0, new AldenoProfile() { ProfileID = -1, DisplayName = string.Empty });
                    cmbProfiles.ItemsSource = Profiles;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    DebugLogger.WriteException(ex);
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (cli != null)
                    {
                        cli.Close();
                    }
                }
            }
        }

        #region UI Events

        private void UserControlEditTemplate_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(TemplateTreeView);
            // Keeps the designer from calling the server.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                LoadProfiles();
            }
        }

        private void btnNewFolder_Click(object sender, RoutedEventArgs e)
        {
            AddNewFolder();
        }

        private void btnNewPredefinedName_Click(object sender, RoutedEventArgs e)
        {
            AddNewName();
        }

        /// <summary>
        /// Selects the node under the pointer so the context menu acts on it; clicks on scrollbar
        /// chrome leave the selection alone. This also disarms dragging, so a right press alone
        /// never starts a drag.
        /// </summary>
        void TemplateTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is ScrollChrome))
            {
                var item = GetViewFromDescendant(e.OriginalSource);
                if (item != null)
                {
                    item.IsSelected = true;
                }
            }
            _DoDrag = false;
        }

        /// <summary>
        /// A drag starts only after an armed left press, when no drag is running and the pointer
        /// has moved past the system drag threshold on either axis. For example, if the threshold
        /// is 4 pixels, a move 5 pixels sideways starts the drag.
        /// </summary>
        void TemplateTreeView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
            {
                if (_DoDrag && !_IsDragging)
                {
                    Point currentPoint = e.GetPosition(null);
                    if ((Math.Abs(currentPoint.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                         Math.Abs(currentPoint.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        StartDrag(e);
                    }
                }
            }
        }

        /// <summary>
        /// Dragging is disarmed first and re-armed only for presses on items. A press on a Grid
        /// clears the selection instead.
        /// </summary>
        private void TemplateTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _DoDrag = false;
            if (!(e.OriginalSource is ScrollChrome))
            {
                if (e.OriginalSource is Grid)
                {
                    ClearSelection();
                }
                else
                {
                    _DoDrag = true;
                    _startPoint = e.GetPosition(null);
                }
            }
        }
        /// <summary>
        /// Handles drops on the tree background, where the target is the root. Only nodes that
        /// currently have a parent are handled, so dropping a root node here does nothing. A
        /// Move-only drag goes straight to the root; anything else opens the copy/move menu.
        /// </summary>
        private void TreeView_Drop(object sender, DragEventArgs e)
        {
            // Cleared so the menu handlers treat this drop as targeting the root.
            _targetDropFolderGui = null;
            if (e.KeyStates != DragDropKeyStates.RightMouseButton)
            {
                var iDataObject = e.Data;
                if (iDataObject.GetDataPresent("aldenoTDNINA"))
                {
                    _toDrop = (AldenoTemplateDefinedNameTreeViewView)iDataObject.GetData("aldenoTDNINA");
                }
                else if (iDataObject.GetDataPresent("aldenoTFINA"))
                {
                    _toDrop = (AldenoTemplateFolderTreeViewView)iDataObject.GetData("aldenoTFINA");
                }
                if (_toDrop != null && _toDrop.Parent != null)
                {
                    if (e.AllowedEffects == DragDropEffects.Move)
                    {
                        InsertIntoTopOfTree(_toDrop);
                    }
                    else
                    {
                        getDesiredEffect();
                    }
                }
            }
        }
        /// <summary>
        /// Handles drops on a folder header. Drops onto the node itself or onto a non-folder are
        /// ignored, as is a move into the folder that already holds the node. Marking the event
        /// handled stops it from also bubbling to the tree as a drop on the root.
        /// </summary>
        private void PART_Header_Drop(object sender, DragEventArgs e)
        {
            if (e.KeyStates != DragDropKeyStates.RightMouseButton)
            {
                _targetDropFolderGui = sender as ContentPresenter;
                if (_targetDropFolderGui != null)
                {
                    IDataObject iDataObject = e.Data;
                    if (iDataObject.GetDataPresent("aldenoTDNINA"))
                    {
                        _toDrop = (AldenoTemplateDefinedNameTreeViewView)iDataObject.GetData("aldenoTDNINA");
                    }
                    else if (iDataObject.GetDataPresent("aldenoTFINA"))
                    {
                        _toDrop = (AldenoTemplateFolderTreeViewView)iDataObject.GetData("aldenoTFINA");
                    }
                    if (_toDrop != null)
                    {
                        var target = _targetDropFolderGui.Content as AldenoTemplateFolderTreeViewView;
                        if (target != null && _toDrop != target)
                        {
                            if (e.AllowedEffects == DragDropEffects.Move)
                            {
                                if (_toDrop.Parent != target)
                                {
                                    InsertItemToNode(_toDrop, target, false);
                                }
                            }
                            else
                            {
                                getDesiredEffect();
                            }
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void TemplateTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UpdateSelectedItem();
        }

        /// <summary>
        /// Inserts a clone, so the original stays where it was. The clone counts as a new item and
        /// does not touch the root list.
        /// </summary>
        void DoDragCopy(object sender, RoutedEventArgs e)
        {
            var newView = _toDrop.Clone() as BasicTreeViewBase;
            if (_targetDropFolderGui == null)
            {
                InsertIntoTopOfTree(newView);
                return;
            }
            var targetFolder = _targetDropFolderGui.Content as AldenoTemplateFolderTreeViewView;

            InsertItemToNode(newView, targetFolder, true);
        }

        /// <summary>
        /// Moves the original node. For the root target, InsertIntoTopOfTree clears its Parent and
        /// puts it in the root list.
        /// </summary>
        void DoDragMove(object sender, RoutedEventArgs e)
        {
            if (_targetDropFolderGui == null)
            {
                InsertIntoTopOfTree(_toDrop);
                return;
            }

            var targetFolder = _targetDropFolderGui.Content as AldenoTemplateFolderTreeViewView;
            if (_toDrop.Parent != targetFolder)
            {
                InsertItemToNode(_toDrop, targetFolder, false);
            }
        }

        /// <summary>
        /// Choosing cancel leaves the tree unchanged.
        /// </summary>
        void DoDragCancle(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears any pending cut mark and puts a detached clone on the clipboard, so a later paste
        /// inserts a copy and the original stays in place.
        /// </summary>
        void CopyItem(object sender, RoutedEventArgs e)
        {
            if (_CutNode != null)
            {
                _CutNode.IsCut = false;
            }
            var selectedItem = TemplateTreeView.SelectedItem;
            _CutNode = null;
            Clipboard.SetDataObject(PackageToDataObject(selectedItem, true, true));
        }
        /// <summary>
        /// Root nodes are removed from the root list. Nested nodes are handled only by clearing
        /// their Parent.
        /// </summary>
        void DeleteItem(object sender, RoutedEventArgs e)
        {
            var item = TemplateTreeView.SelectedItem as BasicTreeViewBase;
            if (item.Parent == null)
            {
                _activeTemplate.ChildNodes.Remove(item);
            }
            item.Parent = null;
        }

        /// <summary>
        /// The clipboard holds a detached clone, and it is this clone that paste inserts. The
        /// marked original is detached in PastToNode after the paste.
        /// </summary>
        void CutItem(object sender, RoutedEventArgs e)
        {
            if (_CutNode != null)
            {
                _CutNode.IsCut = false;
            }
            var selectedItem = TemplateTreeView.SelectedItem;
            _CutNode = selectedItem as BasicTreeViewBase;
            _CutNode.IsCut = true;
            Clipboard.SetDataObject(PackageToDataObject(selectedItem, true, true));
        }

        /// <summary>
        /// Paste is enabled only while the clipboard holds one of the two node formats.
        /// </summary>
        void CanPast(object sender, CanExecuteRoutedEventArgs e)
        {
            var iDataObject = Clipboard.GetDataObject();
            e.CanExecute = iDataObject != null
                ? (iDataObject.GetDataPresent("aldenoTDNINA") || iDataObject.GetDataPresent("aldenoTFINA"))
                : false;
            e.Handled = true;
        }

        /// <summary>
        /// The target is the selected folder. If a defined name or nothing is selected, the target
        /// is the root. After a cut, pasting into the cut node or one of its descendants is
        /// refused. A copy is inserted as a new item; a cut is not.
        /// </summary>
        void PastToNode(object sender, ExecutedRoutedEventArgs e)
        {
            var iDataObject = Clipboard.GetDataObject();
            BasicTreeViewBase clipBoardData = null;
            if (iDataObject.GetDataPresent("aldenoTDNINA"))
            {
                clipBoardData = (AldenoTemplateDefinedNameTreeViewView)iDataObject.GetData("aldenoTDNINA");
            }
            else if (iDataObject.GetDataPresent("aldenoTFINA"))
            {
                clipBoardData = (AldenoTemplateFolderTreeViewView)iDataObject.GetData("aldenoTFINA");
                (clipBoardData as AldenoTemplateFolderTreeViewView).ReatachEventsToChildren();
            }
            var dataWasPasted = false;
            var selectedGUI = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
            if (selectedGUI != null)
            {
                if (_CutNode != null && (_CutNode == selectedGUI || _CutNode.IsAncestor(selectedGUI)))
                {
                    MessageBox.Show(CurentWindow, StringExt.GetStringFromResource("UserControlCoEditTemplateFolderIsAnsestorOfTargetError"),
                                    Application.Current.MainWindow.Title);
                    return;
                }
                // The payload's Parent was cleared when it was packaged, so this normally holds.
                if (clipBoardData.Parent != selectedGUI)
                {
                    InsertItemToNode(clipBoardData, selectedGUI, _CutNode == null);
                }
                dataWasPasted = true;
            }
            else
            {
                InsertIntoTopOfTree(clipBoardData);
                dataWasPasted = true;
            }
            // After a cut, the original node is detached from its old place and the clipboard is
            // cleared.
            if (dataWasPasted && _CutNode != null)
            {
                if (_CutNode.Parent == null)
                {
                    // A top-level cut node is taken out of the root list directly, since not every
                    // root item has the Parent-change handler, and is given a throwaway parent.
                    // The next line then detaches it, and clearing the clipboard keeps the
                    // cut payload from being pasted a second time.
                    RemoveItemFromChildNodes(_CutNode);
                    _CutNode.Parent = new AldenoTemplateFolderTreeViewView("test"); ;
                }
                _CutNode.Parent = null;
                Clipboard.Clear();
            }
        }
        void AddName(object sender, RoutedEventArgs e)
        {
            AddNewName();
        }

        void AddFolder(object sender, RoutedEventArgs e)
        {
            AddNewFolder();
        }

        /// <summary>
        /// Writes the new name only on OK. ValidateRenameFolder, which reads the tree's selection,
        /// checks the input first.
        /// </summary>
        void RenameFolder(object sender, RoutedEventArgs e)
        {
            var item = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
            var folderName = item.DisplayName;

            var inputDialog = new UserControlInputDialog
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlEditTemplateRenameFolderImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlEditTemplateRenameFolderImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlEditTemplateRenameFolderImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlEditTemplateRenameFolderImpTitelText"),
                ImpInputText = folderName,
                EmptyInputErrorMessage = StringExt.GetStringFromResource("InputDialogPleaseEnterTemplateFolderName"),
                AllowEmptyInput = false,
                validateInput = ValidateRenameFolder
            };

            WindowModalDialog dlg = new WindowModalDialog(inputDialog, inputDialog.ImpTitelText);
            dlg.ShowDialog(CurentWindow);

            if (inputDialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                item.DisplayName = inputDialog.ImpInputText;
            }
        }

        /// <summary>
        /// Unlike RenameFolder, no validator or empty-input setting is passed to this dialog; the
        /// name is written only on OK.
        /// </summary>
        void ChangeName(object sender, RoutedEventArgs e)
        {
            var item = TemplateTreeView.SelectedItem as AldenoTemplateDefinedNameTreeViewView;
            string predName = item.DisplayName;

            var inputDialog = new UserControlInputDialog
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlEditTemplateChangeNameImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlEditTemplateChangeNameImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlEditTemplateChangeNameImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlEditTemplateChangeNameImpTitelText"),
                ImpInputText = predName
            };
            WindowModalDialog dlg = new WindowModalDialog(inputDialog, inputDialog.ImpTitelText);
            dlg.ShowDialog(CurentWindow);

            if (inputDialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                item.DisplayName = inputDialog.ImpInputText;
            }
        }

        /// <summary>
        /// Closes with false and leaves TemplatesToSave untouched.
        /// </summary>
        void CancelTemplateEdir(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        void SaveTemplateAs(object sender, RoutedEventArgs e)
        {
            SaveTemplateWithSpecifiedName();
        }

        /// <summary>
        /// An empty name, which includes a cancelled dialog, shows a message and keeps the editor
        /// open. The same name on a stored template (TemplateId not -1) saves it in place. Any
        /// other name saves a clone with TemplateId -1, which shares the edited template's
        /// ChildNodes. For example, template 12 "Invoices" saved as "Invoices" is updated, while
        /// saving it as "Invoices 2" adds a new template.
        /// </summary>
        public void SaveTemplateWithSpecifiedName()
        {
            var t = this.DataContext as AldenoTemplateModel;
            string templName = GetNewTemplateName(t.DisplayName);
            TemplatesToSave.Clear();
            if (string.IsNullOrEmpty(templName))
            {
                MessageBox.Show("Template name cannot be empty");
            }
            else if ((templName == t.DisplayName) && (t.TemplateId != -1))
            {
                TemplatesToSave.Add(t);
                CallClosing(true);
            }
            else
            {
                AldenoTemplateModel temp = t.CloneTemplate();
                //reattach all children
                temp.ChildNodes = t.ChildNodes;
                temp.DisplayName = templName;
                temp.TemplateId = -1;
                TemplatesToSave.Add(temp);
                CallClosing(true);
            }
        }
        /// <summary>
        /// Rename Template
        /// </summary>
        /// <param name="tPlate"></param>
        /// <returns></returns>
        bool tempRename(AldenoTemplateModel tPlate)
        {
            var inputDialog = new UserControlInputDialog
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpTitelText"),
                ImpInputText = tPlate.DisplayName,
                validateInput = TemplatesUtility.ValidateRenameTemplate
            };
            var dlg = new WindowModalDialog(inputDialog, inputDialog.ImpTitelText);
            dlg.ShowDialog(Application.Current.MainWindow);
            if (inputDialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                tPlate.DisplayName = inputDialog.ImpInputText;
                return true;
            }
            return false;
        }

        void SaveTemplate(object sender, RoutedEventArgs e)
        {
            SaveEditedTemplate();
        }

        /// <summary>
        /// Only a template with TemplateId -1 is asked for a name. Cancelling keeps its current
        /// DisplayName, so it is still saved if that name is non-empty. The editor stays open only
        /// when DisplayName ends up empty.
        /// </summary>
        public void SaveEditedTemplate()
        {

            var t = this.DataContext as AldenoTemplateModel;
            if (t.TemplateId == -1)
            {
                string templName = GetNewTemplateName(t.DisplayName);
                if (!string.IsNullOrEmpty(templName))
                {
                    t.DisplayName = templName;
                }
            }
            if (!string.IsNullOrEmpty(t.DisplayName))
            {
                TemplatesToSave.Clear();
                TemplatesToSave.Add(t);
                CallClosing(true);
            }
        }

        void AddFolderTop(object sender, RoutedEventArgs e)
        {
            AddNewFolder();
        }

        void AddNameTop(object sender, RoutedEventArgs e)
        {
            AddNewName();
        }
        #endregion
        #region handle delete
        /// <summary>
        /// Paired with RemoveItemFromChildNodes, which unsubscribes the same handler.
        /// </summary>
        public void AtachPropertyChangeEventHander(BasicTreeViewBase child)
        {
            child.PropertyChanged += folder_PropertyChanged;
        }

        /// <summary>
        /// Reacts only when a node gains a non-null Parent. It then takes the node out of the root
        /// list and unsubscribes, so clearing Parent in InsertItemToTop has no effect here.
        /// </summary>
        void folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Parent" && (sender as BasicTreeViewBase).Parent != null)
            {
                RemoveItemFromChildNodes(sender as BasicTreeViewBase);
            }
        }

        /// <summary>
        /// Unsubscribing a handler that was never attached has no effect, so this is also called
        /// for nodes that never had it.
        /// </summary>
        void RemoveItemFromChildNodes(BasicTreeViewBase folder)
        {
            _activeTemplate.ChildNodes.Remove(folder);
            folder.PropertyChanged -= folder_PropertyChanged;
        }
        #endregion
        /// <summary>
        /// A right click on blank tree space, meaning one whose source is not an image or text,
        /// deselects the current node, so the context menu then acts on the root.
        /// </summary>
        private void TemplateTreeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                if (!(e.OriginalSource is Image) && !(e.OriginalSource is TextBlock))
                {
                    var selectedTVI = TemplateTreeView.SelectedItem as BasicTreeViewBase;
                    if (selectedTVI != null)
                    {
                        TemplateTreeView.Focus();
                        selectedTVI.IsSelected = false;
                    }
                }
            }
        }

        private void TreeMenuOpen(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs only for folders; defined names return at once. The permissions dialog edits the
        /// selected folder.
        /// </summary>
        void EditSecurity_Click(object sender, RoutedEventArgs e)
        {
            AldenoTemplateFolderTreeViewView selectedItem = TemplateTreeView.SelectedItem as AldenoTemplateFolderTreeViewView;
            if (selectedItem == null)
                return;

            WindowModalDialog dlg = new WindowModalDialog(new UserControlEditDocPermissions(selectedItem), "Edit Folder Security");
            dlg.ShowDialog(Application.Current.MainWindow);
        }

        /// <summary>
        /// Collapses the template part named OverflowGrid, which hides the overflow button. If the
        /// template has no such part, nothing changes.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            var toolBar = sender as ToolBar;
            //Gets the ToolBar template's part called OverFlowGrid.
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Selecting the whole text on focus lets typing replace it, such as the default name of a
        /// newly added node.
        /// </summary>
        private void txtItemName_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (txtItemName.IsKeyboardFocused)
            {
                txtItemName.SelectAll();
            }
        }

        private void btnInsertDateStamp_Click(object sender, RoutedEventArgs e)
        {
            ShowInsertDateMenu();
        }

        /// <summary>
        /// The chosen tag replaces the current selection or is inserted at the caret. For example,
        /// with "Report " and the caret at the end, Tag "2" gives "Report
        /// [date]yyyy-Mmm-dd[/date]". A missing or unknown Tag inserts an empty string.
        /// </summary>
        private void mnuItemDate_Click(object sender, RoutedEventArgs e)
        {
            string textToInsert = string.Empty;
            string tagStr = (sender as MenuItem).Tag as string;
            if (tagStr != null)
            {
                switch (tagStr)
                {
                    case "1":
                        textToInsert = DateFormat1;
                        break;
                    case "2":
                        textToInsert = DateFormat2;
                        break;
                    case "3":
                        textToInsert = DateFormat3;
                        break;
                }
            }
            txtItemName.SelectedText = textToInsert;
        }

        /// <summary>
        /// Enter sends the user back to the parent node in the tree.
        /// </summary>
        private void txtItemName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                ReturnToParent();
            }
        }

        private void thisControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F && Keyboard.Modifiers == ModifierKeys.Control)
            {
                AddNewFolder();
            }
            else if (e.Key == Key.N && Keyboard.Modifiers == ModifierKeys.Control)
            {
                AddNewName();
            }
            else if (e.Key == Key.I && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (btnInsertDateStamp.Visibility == Visibility.Visible)
                    ShowInsertDateMenu();
            }
            else if (e.Key == Key.F2 && TemplateTreeView.SelectedItem != null)
            {
                // allow the user to change the name of the selected template or folder
                Keyboard.Focus(txtItemName);
            }
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        /// <summary>
        /// With no subscriber, nothing happens and the control stays open.
        /// </summary>
        private void CallClosing(bool dialogResult)
        {
            if (CloseOutAction != null)
                CloseOutAction(dialogResult);
        }
        /// <summary>
        /// Always the EditTemplate resource string; assignments are ignored.
        /// </summary>
        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("EditTemplate");
            }
            set
            {
            }
        }
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised here only for SelectedNameProfile, whose value depends on the tree selection and
        /// is not stored in a field.
        /// </summary>
        private void OnChange(string propertyName)
        {
             if (PropertyChanged != null)
                 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
