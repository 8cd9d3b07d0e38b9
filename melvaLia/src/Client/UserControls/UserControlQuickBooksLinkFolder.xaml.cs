/*
 * Lets the user pick a drawer or folder in a cabinet tree as a link target, and create drawers and
 * folders or apply templates from the tree's context menu. Each selection change in the browser is
 * copied into SelectedParentID, SelectedPath, SelectedCabinetID and IsParentCabinet, which the
 * host reads once CloseOutAction reports true. Creating a drawer or folder builds an unsaved
 * model, attaches an OnSaveDoc handler and opens the profile editor in-page. When that handler
 * runs, server permissions are applied, the parent node is refreshed and expanded, and
 * OnSaveNewItem is raised with the cabinet ID. OK closes with true only when a drawer or folder
 * node is selected.
 */
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.Util;
using weldeRel.Classes;
using weldeRel.GUI;
using Infragistics.Controls.Menus;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlQuickBooksLinkFolder.xaml
    /// </summary>
    public partial class UserControlQuickBooksLinkFolder : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        private string _selectedPath;
        /// <summary>
        /// DocID of the selected tree node, or -1 until a node has been selected.
        /// </summary>
        public long SelectedParentID { get; set; }
        public bool IsParentCabinet { get; set; }
        public long SelectedCabinetID { get; set; }
        /// <summary>
        /// Reads the checkbox live; an indeterminate (null) state counts as false.
        /// </summary>
        public bool UpdateProfile { get { return cbxUpdateProfile.IsChecked.GetValueOrDefault(); } }        

        public string SelectedPath
        {
            get { return _selectedPath; }
            set
            {
                // Equal values are skipped, so bindings get PropertyChanged only on a real change.
                if (_selectedPath != value)
                {
                    _selectedPath = value;
                    Changed("SelectedPath");
                }
            }
        }

        /// <summary>
        /// The last node reported by the browser; it stays null until the first selection, and
        /// RefreshTreeviewChildren needs it to be set.
        /// </summary>
        public IAldenoTreeViewContentLoadable selectedItem { get; set; }

        /// <summary>
        /// Raised with the cabinet ID of a newly saved drawer or folder; the empty delegate lets it
        /// be invoked without a null check.
        /// </summary>
        public event Action<long> OnSaveNewItem = delegate { };

        public UserControlQuickBooksLinkFolder()
        {
            InitializeComponent();
            // These bindings answer the browser's context menu commands because Loaded sets this
            // control as their ContextMenuCommandTarget.
            CommandBindings.Add(new CommandBinding(aldenoCommands.NewDrawer, ExecuteNewDrawerCommand, CanExecuteNewDrawerCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.NewFolder, ExecuteNewFolderCommand, CanExecuteNewFolderCommand));
            CommandBindings.Add(new CommandBinding(aldenoCommands.ApplyTemplate, ExecuteApplyTemplateCommand, CanExecuteApplyTemplateCommand));
            // Binds the XAML to this control's own properties, such as SelectedPath.
            DataContext = this;
            IsParentCabinet = false;
            SelectedParentID = -1; //select an invalid item
            // Melrera and ShareFile folders are hidden, so they can never be chosen as the
            // link target.
            ucCabinetFolderBrowser.SelectedItemChanged += Browser_SelectedItemChanged;
            ucCabinetFolderBrowser.HideMelreRaFolders = true;
            ucCabinetFolderBrowser.HideShareFileFolders = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadLayout();
            // Set on load so the context menu commands route to the bindings added in the
            // constructor.
            ucCabinetFolderBrowser.ContextMenuCommandTarget = this;
            ucCabinetFolderBrowser.RefreshCabinetList(false);
        }

        private void LoadLayout()
        {
            _ = UserSettings.Instance.StoreDialogCabinetTreeWidth;
            _ = UserSettings.Instance.StoreDialogDestinationHeight;
            _ = UserSettings.Instance.StoreDialogFileInfoHeight;
            _ = UserSettings.Instance.StoreDialogFileNameWidth;
            _ = UserSettings.Instance.StoreDialogFolderContentWidth;
            _ = UserSettings.Instance.StoreDialogProfileWidth;
        }

        private void Browser_SelectedItemChanged(ClientLastActiveWorkArea ignore)
        {
            // If the new node is null, the previous values of the selection properties are kept.
            selectedItem = ucCabinetFolderBrowser.SelectedNode;
            if (selectedItem != null)
            {
                // True only for a cabinet node; drawer and folder nodes set it to false.
                IsParentCabinet = selectedItem is CabinetTreeViewView;
                SelectedParentID = selectedItem.DocID;
                SelectedPath = selectedItem.FullPath;
                SelectedCabinetID = selectedItem.CabID;
            }
        }

        private void ChangeDirectory(AldenoDirectoryModel aldenoDirectory)
        {
            // Builds the child's path under the current selection, e.g. SelectedPath "Cab\Drawer"
            // and DisplayName "Sub" give "Cab\Drawer\Sub", and expands the tree to it.
            string path = System.IO.Path.Combine(SelectedPath, aldenoDirectory.DisplayName);
            ucCabinetFolderBrowser.ExpandToNode(path);
        }

        private void RefreshTreeviewChildren()
        {
            // Needs a selection; selectedItem is null until the browser reports one.
            selectedItem.Refresh();
        }

        public void CanExecuteNewFolderCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // New folder is offered only on directory nodes the user can edit; every other node
            // type answers false.
            AldenoDirectoryTreeViewView dNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            if (dNode != null)
            {
                IDocPermissions fNode = dNode;
                e.CanExecute = fNode != null && fNode.Permissions.UserCanEdit;
            }
            else
            {
                e.CanExecute = false;
            }
            // Marking the query handled keeps it from routing further up the element tree.
            e.Handled = true;
        }

        public void ExecuteNewFolderCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AldenoDirectoryTreeViewView iNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            if (iNode != null)
            {
                // The new directory goes in the selected node's cabinet, with the selected node as
                // its parent.
                AldenoDirectory newDir = new AldenoDirectory();
                newDir.CabinetID = iNode.CabID;
                newDir.ParentID = iNode.DocID;
                AldenoDirectoryModel directoryModel = new AldenoDirectoryModel(newDir);
                // Once the profile is saved, the node records the new child's ID before Refresh
                // reloads its children, and a dummy child is added so an empty node can still
                // expand.
                directoryModel.OnSaveDoc += d =>
                {
                    iNode.SelectedChildID = directoryModel.DocID;
                    iNode.AddDummyIfEmpty();
                    iNode.IsExpanded = true;
                    ApplyPermissionsNewItem(d);
                    iNode.Refresh();
                    OnSaveNewItem(directoryModel.CabID);
                };
                // The model is handed to the in-page profile editor, and the handler above is
                // attached to its OnSaveDoc.
                DoEditProfile(directoryModel);
            }
            e.Handled = true;
        }

        /// <summary>
        /// New drawer is offered only on cabinet nodes the user can edit, as in the main window.
        /// </summary>
        public void CanExecuteNewDrawerCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CabinetTreeViewView node = GetActiveTreeNode() as CabinetTreeViewView;
            if (node != null)
            {
                ICabinetPermissions cNode = node;
                e.CanExecute = cNode != null && cNode.EffectivePermissions.UserCanEdit;
            }
            else
            {
                e.CanExecute = false;
            }
            e.Handled = true;
        }

        public void ExecuteNewDrawerCommand(object sender, ExecutedRoutedEventArgs e)
        {
            CabinetTreeViewView cNode = GetActiveTreeNode() as CabinetTreeViewView;
            if (cNode != null)
            {
                // A drawer takes only the cabinet ID; unlike a folder it gets no ParentID.
                AldenoDrawer newDrawer = new AldenoDrawer();
                newDrawer.CabinetID = cNode.CabID;
                AldenoDrawerModel drawerModel = new AldenoDrawerModel(newDrawer);
                drawerModel.OnSaveDoc += d =>
                {
                    cNode.SelectedChildID = drawerModel.DocID;
                    cNode.AddDummyIfEmpty();
                    cNode.IsExpanded = true;
                    ApplyPermissionsNewItem(d);
                    // BeginInvoke queues the template prompt, so the filter reset, refresh, expand
                    // and OnSaveNewItem below run before it.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // With asking on, a confirmation dialog comes first. With it off,
                        // ApplyTemplateOnNewDrawer decides alone: true opens the template window
                        // at once, and false does nothing.
                        if (UserSettings.Instance.AskApplyTemplateOnNewDrawer == true)
                        {
                            WindowModalDialog newfolderdlg = new WindowModalDialog(new UserControlApplyTemplateDialog());
                            Window currentWindow = GetParentWindow();
                            if (newfolderdlg.ShowDialog(currentWindow).GetValueOrDefault())
                            {
                                // Accepted as a AldenoDirectoryModel, so the drawer model
                                // derives from it.
                                ShowApplyTemplateWindow(drawerModel, currentWindow);
                            }
                        }
                        else
                        {
                            if (UserSettings.Instance.ApplyTemplateOnNewDrawer)
                            {
                                ShowApplyTemplateWindow(drawerModel, GetParentWindow());
                            }
                        }
                    }));
                    // The filter is cleared before the refresh, and Expand is given the new
                    // drawer's display name.
                    cNode.SearchFilter = string.Empty;
                    cNode.RefreshOnNewThread();
                    cNode.Expand(new List<string> { drawerModel.DisplayName });
                    OnSaveNewItem(drawerModel.CabID);
                };
                DoEditProfile(drawerModel);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Walks up the logical tree from the parent until it reaches a Window. If the logical tree
        /// ends first, the window hosting the control is used.
        /// </summary>
        private Window GetParentWindow()
        {            
            DependencyObject parent = this;
            do
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            while (parent != null && !(parent is Window));
            return parent as Window ?? Window.GetWindow(this);
        }

        private void ShowApplyTemplateWindow(AldenoDirectoryModel directory, Window currentWindow)
        {
            // Shows the template editor modally, owned by currentWindow and titled from a resource
            // string.
            new WindowModalDialog(new UserControlApplyTemplate(directory) { CurentWindow = currentWindow },
                StringExt.GetStringFromResource("winMainWindowApplyTemplateDialogTitle")).ShowDialog(currentWindow);
        }

        public void CanExecuteApplyTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoDirectoryTreeViewView dNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            if (dNode != null)
            {
                IDocPermissions fNode = dNode;
                e.CanExecute = fNode != null && fNode.Permissions.UserCanEdit;
            }
            else
            {
                e.CanExecute = false;
            }
            e.Handled = true;
        }

        public void ExecuteApplyTemplateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AldenoDirectoryTreeViewView iNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;
            if (iNode != null)
            {
                // If the node's Doc is not an AldenoDirectoryModel, nothing opens, though the
                // command is still marked handled.
                AldenoDirectoryModel doc = iNode.Doc as AldenoDirectoryModel;
                if (doc != null)
                {
                    UserControlApplyTemplate ucApplyTemplate = new UserControlApplyTemplate(doc);
                    ucApplyTemplate.CurentWindow = GetParentWindow();
                    // Shown in-page rather than as a separate modal window.
                    InitializeInPage(ucApplyTemplate);
                }
            }
            e.Handled = true;
        }

        private IAldenoTreeViewContentLoadable GetActiveTreeNode()
        {
            return ucCabinetFolderBrowser.SelectedNode;
        }

        /// <summary>
        /// A null model opens nothing.
        /// </summary>
        private void DoEditProfile(IProfileEditable iNode)
        {
            if (iNode != null)
            {
                UserControlEditDocProfile ucEditDocProfile = new UserControlEditDocProfile();
                ucEditDocProfile.ProfileInfo = iNode;
                InitializeInPage(ucEditDocProfile);
            }
        }

        private void InitializeInPage(IClosableInPageControl control)
        {
            InPageDlg.Show(control);
        }

        private void ApplyPermissionsNewItem(AldenoDoc doc)
        {
            // Gets the permission set for a new item from its parent and the current user, using
            // the manager for the most recent server's port, and saves it on the server for the
            // new document.
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoDocPermissions> newPerms = ClientPermissionsManager.GetInstance(UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(doc.ParentID, AldenoUser.Current.UserID);
                    client.DocSavePermissions(doc.DocID, newPerms);
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("UserControlStoreDialog", "Failed to talk to server in ApplySecurityToStoredDoc");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> se)
                {
                    // Server faults go to the shared error handler; any other exception propagates
                    // to the caller.
                    AldenoUtil.RunServerErrorHandler(se.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        // Closed in finally so the channel is released on success and on either
                        // caught failure.
                        client.Close();
                    }
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Cabinet nodes and an empty selection are rejected; only drawer and directory nodes
            // close the dialog with true.
            if (selectedItem != null && (selectedItem is AldenoDrawerTreeViewView || selectedItem is AldenoDirectoryTreeViewView))
            {
                CallClosing(true);
            }
            else
            {
                MessageBox.Show(StringExt.GetStringFromResource("PleaseSelectDrawerOrFolder"));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void Changed(string name)
        {
            // Without subscribers, PropertyChanged is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }            
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        private void CallClosing(bool result)
        {
            // Invoked only if the host has subscribed to CloseOutAction.
            if (CloseOutAction != null)
            {
                CloseOutAction(result);
            }
        }

        public Window CurentWindow
        {
            get;
            set;
        }

        /// <summary>
        /// The title is fixed; values given to the setter are ignored.
        /// </summary>
        public string Title
        {
            get
            {
                return "Choose Drawer Link";
            }
            set
            {
            }
        }

        #endregion
    }
}
