/*
 * Pairs a cabinet/folder tree (ucCabinetFolderBrowser) with a grid that lists the files and
 * directories of the node chosen in the tree. The tree's SelectedItemChanged records the chosen
 * node and its IDs and path. ActiveItemChanged then fills GridCollection on the dispatcher, and
 * double-clicking a directory row steers the tree to that directory. Routed commands for new
 * drawer, new folder, apply template and unapply template build models or controls and pass them
 * to the host through the ShowDialog callback. When a new item is saved, the control stores
 * permissions for it on the server and raises OnSaveNewItem. Column widths and grid customizations
 * are restored from UserSettings on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Settings;

using Infragistics.Windows;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.OutlookBar;
using System.ComponentModel;

namespace melvaLia.GUI.Client.UserControls
{
  public partial class UserControlFileBrowser : UserControl, INotifyPropertyChanged
  {
    #region Events
    /// <summary>
    /// Raised with the CabID of a newly saved drawer or folder. It starts with an empty delegate,
    /// so raising it works with no subscribers.
    /// </summary>
    public event Action<long> OnSaveNewItem = delegate(long c) { };
    /// <summary>
    /// Host-supplied callback that shows in-page controls. InitializeInPage calls it directly, so
    /// it must be assigned before any command or profile edit runs.
    /// </summary>
    public Action<IClosableInPageControl> ShowDialog;
    #endregion

    private string _selectedName;
    private string _selectedPath;
    #region Properties

    /// <summary>
    /// Gets or sets the in the grid selected parentID (next parent in tree)
    /// </summary>
    /// <value>The selected ParentID.</value>
    public long SelectedParentID { get; set; }

    /// <summary>
    /// True when the node captured in Browser_SelectedItemChanged is a CabinetTreeViewView.
    /// </summary>
    public bool IsParentCabinet { get; set; }

    /// <summary>
    /// Write-only. The value is forwarded to the tree control and not kept here.
    /// </summary>
    public bool HideMelreRaFolders { set { ucCabinetFolderBrowser.HideMelreRaFolders = value; } }

    public bool HideShareFileFolders { set { ucCabinetFolderBrowser.HideShareFileFolders = value; } }

    public long SelectedCabinetID { get; set; }

    /// <summary>
    /// Model of the first selected grid record. It is reset to null whenever the tree selection or
    /// active item changes, so it never points at the previous folder's contents.
    /// </summary>
    public AldenoDocModel SelectedDoc { get; private set; }
    
    public ObservableCollection<AldenoDocDataGridView> GridCollection { get; set; }

    /// <summary>
    /// Raises PropertyChanged only on an actual change. The XAML bindings resolve against this
    /// control because DataContext is set to this.
    /// </summary>
    public string SelectedName
    {
      get
      {
        return _selectedName;
      }

      set
      {
        if (_selectedName != value)
        {
          _selectedName = value;
          Changed( "SelectedName");
        }
      }
    }

    public string SelectedPath
    {
      get
      {
        return _selectedPath;
      }
      set
      {
        if (_selectedPath != value)
        {
          _selectedPath = value;
          Changed("SelectedPath");
        }
      }
    }

    /// <summary>
    /// Tree node whose contents the grid shows. It stays null until the tree first raises
    /// SelectedItemChanged.
    /// </summary>
    public IAldenoTreeViewContentLoadable selectedItem { get; set; }
    #endregion

    public UserControlFileBrowser()
    {
      InitializeComponent();

      // Each command gets a handler pair. Unapply reuses the apply template CanExecute handler, so
      // both commands share one enable rule.
      CommandBindings.Add(new CommandBinding(aldenoCommands.NewDrawer, ExecuteNewDrawerCommand, CanExecuteNewDrawerCommand));
      CommandBindings.Add(new CommandBinding(aldenoCommands.NewFolder, ExecuteNewFolderCommand, CanExecuteNewFolderCommand));
      CommandBindings.Add(new CommandBinding(aldenoCommands.ApplyTemplate, ExecuteApplyTemplateCommand, CanExecuteApplyTemplateCommand));
      CommandBindings.Add(new CommandBinding(aldenoCommands.UnapplyTemplate, ExecuteUnapplyTemplateCommand, CanExecuteApplyTemplateCommand));

      DataContext = this; // <-- We need this for binding

      this.GridCollection = new ObservableCollection<AldenoDocDataGridView>();
      this.IsParentCabinet = false;
      // -1 marks that no parent has been chosen yet.
      this.SelectedParentID = -1;

      // SelectedItemChanged captures the node, and ActiveItemChanged loads its children. Loading
      // depends on selectedItem already being set.
      this.ucCabinetFolderBrowser.ActiveItemChanged += new Action<ClientLastActiveWorkArea>(Browser_ActiveItemChanged);
      this.ucCabinetFolderBrowser.SelectedItemChanged += new Action<ClientLastActiveWorkArea>(Browser_SelectedItemChanged);
    }

    /// <summary>
    /// The layout is restored before the tree loads its cabinets. Pointing ContextMenuCommandTarget
    /// at this control routes the tree's context menu commands to the bindings made in the
    /// constructor, so the CanExecute handlers here decide which items are enabled.
    /// </summary>
    void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      LoadLayout();

      ucCabinetFolderBrowser.ContextMenuCommandTarget = this;
      ucCabinetFolderBrowser.RefreshCabinetList(true);
    }

    #region Layout
    /// <summary>
    /// Width.Value holds the star factor, and LoadLayout reads it back as a star width.
    /// </summary>
    private void SaveLayout()
    {
      UserSettings.Instance.StoreDialogCabinetTreeWidth = columnCabinetTree.Width.Value;
      UserSettings.Instance.StoreDialogFolderContentWidth = columnFolderContent.Width.Value;

      UserSettings.Instance.StoreDialogGridCustomizations = this.xamDataGridContents.SaveCustomizations();
    }

    private void LoadLayout()
    {
      double cabinetTreeWidth = UserSettings.Instance.StoreDialogCabinetTreeWidth;
      double iniDestinationHeight = UserSettings.Instance.StoreDialogDestinationHeight;
      double iniFileInfoHeight = UserSettings.Instance.StoreDialogFileInfoHeight;
      double iniFileNameWidth = UserSettings.Instance.StoreDialogFileNameWidth;
      double iniFolderContentWidth = UserSettings.Instance.StoreDialogFolderContentWidth;
      double iniProfileWidth = UserSettings.Instance.StoreDialogProfileWidth;
      // A stored value above -1 becomes a star width; -1 or less keeps the XAML width. For
      // example, 2 for the tree and 3 for the content split the space 2:3.
      this.columnCabinetTree.Width = cabinetTreeWidth > -1 ? new GridLength(cabinetTreeWidth, GridUnitType.Star) : this.columnCabinetTree.Width;
      this.columnFolderContent.Width = iniFolderContentWidth > -1 ? new GridLength(iniFolderContentWidth, GridUnitType.Star) : this.columnFolderContent.Width;

      //Gridlayouts
      string customizations = UserSettings.Instance.StoreDialogGridCustomizations;

      // With no saved customizations, the grid keeps its default field layout.
      if (!string.IsNullOrEmpty(customizations))
      {
        this.xamDataGridContents.LoadCustomizations(customizations);
      }
    }
    #endregion Layout

    /// <summary>
    /// Only file models update SelectedName. Selecting a directory keeps the name of the last
    /// selected file.
    /// </summary>
    private void xamDataGridContents_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
    {
      SelectedDoc = GetSelectedAldenoDoc();
      if(SelectedDoc is AldenoFileModel)
      {
        SelectedName = SelectedDoc.DisplayName;
      }
    }

    private void xamDataGridContents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Only left-button double-clicks on cells, images or text blocks count. Other elements are
      // ignored.
      if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
      {

        DependencyObject dep = e.OriginalSource as DependencyObject;

        if (dep == null)
          return;

        if (dep is CellValuePresenter || dep is Image || dep is TextBlock)
        {
          // The clicked element must sit inside a DataRecordPresenter. Text blocks outside data
          // rows, such as labels, do not trigger navigation.
          if (Infragistics.Windows.Utilities.GetAncestorFromType(dep, typeof(DataRecordPresenter), true) as DataRecordPresenter == null)
            return;
          
          SelectedDoc = GetSelectedAldenoDoc();
          if (SelectedDoc is AldenoDirectoryModel)
          {
            ChangeDirectory(SelectedDoc as AldenoDirectoryModel);
          }
        }
      }
    }

    /// <summary>
    /// Browser_s the selected item changed.
    /// </summary>
    /// <param name="ignore">The ignore.</param>
    void Browser_SelectedItemChanged(ClientLastActiveWorkArea ignore)
    {
      // Setting PostRefreshAction to LoadChildren makes the grid reload whenever this node
      // finishes refreshing, such as after iNode.Refresh in the save handlers.
      SelectedDoc = null;
      selectedItem = ucCabinetFolderBrowser.SelectedNode;
      if(selectedItem != null)
      {
        selectedItem.PostRefreshAction = LoadChildren;
        IsParentCabinet = selectedItem is CabinetTreeViewView;
        SelectedParentID = selectedItem.DocID;
        SelectedPath = selectedItem.FullPath;
        SelectedCabinetID = selectedItem.CabID;
      }
    }

    /// <summary>
    /// Browser_s the active item changed.
    /// </summary>
    /// <param name="ignore">The ignore.</param>
    void Browser_ActiveItemChanged(ClientLastActiveWorkArea ignore)
    {
      // The wait cursor is set synchronously. LoadChildren later queues the reset to Arrow after
      // the grid fill, so both run in order on the dispatcher.
      SelectedDoc = null;
      if (selectedItem != null)
      {
        Dispatcher.Invoke(new Action(() => { Cursor = System.Windows.Input.Cursors.Wait; }));
        LoadChildren();
      }
    }

    private AldenoDocModel GetSelectedAldenoDoc()
    {
      // Only the first selected record is used; further selected records are ignored.
      if (this.xamDataGridContents.SelectedItems.Records.Count > 0)
        return ((this.xamDataGridContents.SelectedItems.Records[0] as DataRecord).DataItem as AldenoDocDataGridView).GetDoc() as AldenoDocModel;

      return null;
    }

    private void ChangeDirectory(AldenoDirectoryModel aldenoDirectory)
    {
      // A worked example: SelectedPath "Cab\Drawer" and display name "Sub" give "Cab\Drawer\Sub".
      // The grid follows once the tree reports the new node.
      string fullpath = System.IO.Path.Combine(SelectedPath, aldenoDirectory.DisplayName);

      ucCabinetFolderBrowser.ExpandToNode(fullpath);
    }

    /// <summary>
    /// Loads the children into the grid
    /// </summary>
    private void LoadChildren()
    {
      LoadChildrenIntoGrid();

      Dispatcher.BeginInvoke(new Action(() => { Cursor = System.Windows.Input.Cursors.Arrow; }));
    }

    private void RefreshTreeviewChildren()
    {
      selectedItem.Refresh();
    }

    private void LoadChildrenIntoGrid()
    {
      // A node that is not IContentGridDisplayLoadable leaves the grid as it was, not cleared.
      IContentGridDisplayLoadable loadable = selectedItem as IContentGridDisplayLoadable;

      if (loadable != null)
      {
        // The list is read on the calling thread. Clearing and refilling the bound collection is
        // queued on the dispatcher.
        List<AldenoDocModel> childs = loadable.FilesAndDirectories;

        Dispatcher.BeginInvoke(new Action(() =>
          {
            this.GridCollection.Clear();

            childs.ForEach(d =>
            {
              this.GridCollection.Add(new AldenoDocDataGridView(d));
            });
          }));
      }
    }

    #region Command Handlers

    public void CanExecuteNewFolderCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      AldenoDirectoryTreeViewView iNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

      // Melrera folders are excluded. Otherwise the user needs edit permission on the
      // selected folder.
      if (iNode != null && !(iNode is AldenoMelreRaFolderTreeViewView))
      {
        IDocPermissions docPermissions = iNode;

        e.CanExecute = docPermissions != null && docPermissions.Permissions.UserCanEdit;
      }
      else
      {
        e.CanExecute = false;
      }

      e.Handled = true;
    }
    
    public void ExecuteNewFolderCommand(object sender, ExecutedRoutedEventArgs e)
    {
      // Only a directory model is created here; nothing is stored yet. The OnSaveDoc handler runs
      // only when the profile editor saves it.
      AldenoDirectoryTreeViewView iNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

      if (iNode != null)
      {
        AldenoDirectory d = new AldenoDirectory();
        d.CabinetID = iNode.CabID;
        d.ParentID = iNode.DocID;

        AldenoDirectoryModel directory = new AldenoDirectoryModel(d);
        // On save, the handler selects the new child, ensures a child placeholder, expands the
        // node and applies permissions. It then moves the go-to marker to the last child,
        // refreshes (which reloads the grid through PostRefreshAction) and raises OnSaveNewItem.
        directory.OnSaveDoc += delegate(AldenoDoc doc)
        {
          iNode.SelectedChildID = directory.DocID;
          iNode.AddDummyIfEmpty();
          iNode.IsExpanded = true;

          //Apply permissions
          ApplyPermissionsNewItem(doc);

          // This step takes the last entry in Children to be the new folder.
          iNode.Children[iNode.Children.Count - 1].IsGoToLocation = true;
          iNode.IsGoToLocation = false;
          iNode.Refresh();
          
          if (OnSaveNewItem != null)
            OnSaveNewItem(directory.CabID);
        };

        DoEditProfile(directory);
      }

      e.Handled = true;
    }

    public void CanExecuteNewDrawerCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      CabinetTreeViewView iNode = GetActiveTreeNode() as CabinetTreeViewView;

      if (iNode != null)
      {
        // The check reads EffectivePermissions on the cabinet, whereas folders check Permissions
        // on the document.
        ICabinetPermissions cabinetPermissions = iNode;

        // Creating a drawer requires edit permission on the cabinet, as in the main window.
        e.CanExecute = cabinetPermissions != null && cabinetPermissions.EffectivePermissions.UserCanEdit;
      }
      else
      {
        e.CanExecute = false;
      }

      e.Handled = true;
    }
    
    public void ExecuteNewDrawerCommand(object sender, ExecutedRoutedEventArgs e)
    {
      CabinetTreeViewView iNode = GetActiveTreeNode() as CabinetTreeViewView;

      if (iNode != null)
      {
        AldenoDrawer d = new AldenoDrawer();
        d.CabinetID = iNode.CabID;

        AldenoDrawerModel drawer = new AldenoDrawerModel(d);
        // The drawer save handler mirrors the folder one, plus an optional template step and a
        // filtered re-expand.
        drawer.OnSaveDoc += delegate(AldenoDoc doc)
        {
          iNode.SelectedChildID = drawer.DocID;
          iNode.AddDummyIfEmpty();
          iNode.IsExpanded = true;

          //Apply permissions
          ApplyPermissionsNewItem(doc);

          //Apply Template if has one
          Dispatcher.BeginInvoke(new Action(() =>
          {
            if (weldeRel.Settings.UserSettings.Instance.AskApplyTemplateOnNewDrawer)
            {
              UserControlApplyTemplateDialog applyTemplateDialogControl = new UserControlApplyTemplateDialog();
              WindowModalDialog dialog = new WindowModalDialog(applyTemplateDialogControl);

              Window parentWindow = GetParentWindow();
              bool? response = dialog.ShowDialog(parentWindow);

              if (response == true)
              {
                ShowApplyTemplateWindow(drawer, parentWindow);
              }
            }
            else
            {
              if (weldeRel.Settings.UserSettings.Instance.ApplyTemplateOnNewDrawer)
                ShowApplyTemplateWindow(drawer, GetParentWindow());
            }
          }));

          // The search filter is cleared so the new drawer is not hidden. The node then refreshes
          // on another thread and expands by the drawer's display name.
          iNode.SearchFilter = string.Empty;
          iNode.RefreshOnNewThread();
          iNode.Expand(new List<string> { drawer.DisplayName });

          if (OnSaveNewItem != null)
            OnSaveNewItem(drawer.CabID);
        };

        DoEditProfile(drawer);
      }

      e.Handled = true;
    }

    /// <summary>
    /// The walk starts at the grandparent and climbs the logical tree until a type whose direct
    /// base class is Window. A class deriving from a Window subclass would not match.
    /// </summary>
    Window GetParentWindow()
    {
      DependencyObject parent = this.Parent;

      do
      {
        parent = LogicalTreeHelper.GetParent(parent);
      }
      while (parent.GetType().BaseType != typeof(Window));

      return parent as Window;
    }

    /// <summary>
    /// Opens the template control modally, owned by currentWindow, with a title read from
    /// resources.
    /// </summary>
    void ShowApplyTemplateWindow(AldenoDirectoryModel directory, Window currentWindow)
    {
      UserControlApplyTemplate control = new UserControlApplyTemplate(directory);
      control.CurentWindow = currentWindow;

      WindowModalDialog dialog = new WindowModalDialog(control, StringExt.GetStringFromResource("winMainWindowApplyTemplateDialogTitle"));
      dialog.ShowDialog(currentWindow);
    }

    /// <summary>
    /// The rule matches new folder: a non-Melrera directory node where the user can edit.
    /// </summary>
    public void CanExecuteApplyTemplateCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      AldenoDirectoryTreeViewView iNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

      if (iNode != null && !(iNode is AldenoMelreRaFolderTreeViewView))
      {
        IDocPermissions docPermissions = iNode;

        e.CanExecute = docPermissions != null && docPermissions.Permissions.UserCanEdit;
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
        // If the node's Doc is not a directory model, the command does nothing beyond marking
        // itself handled.
        AldenoDirectoryModel directory = iNode.Doc as AldenoDirectoryModel;

        if (directory != null)
        {
          var control = new UserControlApplyTemplate(directory);
          control.CurentWindow = GetParentWindow();
          this.InitializeInPage(control);
        }
      }

      e.Handled = true;
    }

    public void ExecuteUnapplyTemplateCommand(object sender, ExecutedRoutedEventArgs e)
    {
      AldenoDirectoryTreeViewView iNode = GetActiveTreeNode() as AldenoDirectoryTreeViewView;

      if (iNode != null)
      {
        AldenoDirectoryModel directory = iNode.Doc as AldenoDirectoryModel;

        if (directory != null)
        {
          // Unapply takes a list; here it always holds just the selected directory.
          var control = new UserControlUnApplyTemplate(new List<AldenoDirectoryModel> { directory });
          control.CurentWindow = GetParentWindow();
          this.InitializeInPage(control);
        }
      }

      e.Handled = true;
    }

    private IAldenoTreeViewContentLoadable GetActiveTreeNode()
    {
      return this.ucCabinetFolderBrowser.SelectedNode;
    }

    /// <summary>
    /// The save callbacks wired in the Execute handlers fire only if this editor saves the profile.
    /// </summary>
    private void DoEditProfile(IProfileEditable iNode)
    {
      if (iNode != null)
      {
        UserControlEditDocProfile editControl = new UserControlEditDocProfile();
        editControl.ProfileInfo = iNode;

        InitializeInPage(editControl);
      }
    }

    private void InitializeInPage(IClosableInPageControl control)
    {
      this.ShowDialog(control);
    }

    /// <summary>
    /// The permission set for a new item is computed from the parent ID and the current user,
    /// through the manager for the most recent server's port. It is then saved for the new document
    /// ID. An unreachable endpoint is only logged, and server faults go to the shared error
    /// handler; other exceptions propagate.
    /// </summary>
    private void ApplyPermissionsNewItem(AldenoDoc doc)
    {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
      {
        try
        {
          List<AldenoDocPermissions> permissions = ClientPermissionsManager.GetInstance(UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(doc.ParentID, AldenoUser.Current.UserID);

          client.DocSavePermissions(doc.DocID, permissions);
        }
        catch (EndpointNotFoundException e)
        {
          DebugLogger.WriteLine("UserControlStoreDialog", "Failed to talk to server in ApplySecurityToStoredDoc");
          DebugLogger.WriteException(e);
        }
        catch (FaultException<AldenoServerError> detail)
        {
          AldenoUtil.RunServerErrorHandler(detail.Detail);
        }
        finally
        {
          if (client != null)
            client.Close();
        }
      }
    }
    #endregion



    /// <summary>
    /// Raises PropertyChanged for the bound properties SelectedName and SelectedPath.
    /// </summary>
    private void Changed(string name)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(name));
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
