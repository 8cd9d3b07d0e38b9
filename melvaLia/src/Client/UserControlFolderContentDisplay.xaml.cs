using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// The main window's content grid: the drawers, folders and files of the tree node that is
    /// active (ActiveTreeNode). Double-click opens a folder (through the tree) or a file; rows
    /// can be dragged onto tree nodes or out to Windows, repository items dropped here move into
    /// the folder under the mouse (or the one shown), and Windows files dropped here are stored
    /// through the StoreItems command. Columns can be shown and hidden and the layout is kept in
    /// the user settings.
    /// </summary>
    public partial class UserControlFolderContentDisplay : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// A grid row with the status columns that only the content grid shows.
        /// </summary>
        public class ContentRow : AldenoDocDataGridView
        {
            private readonly AldenoDocModel _model;

            public ContentRow(AldenoDocModel doc) : base(doc)
            {
                _model = doc;
            }

            public string CheckOutStatus
            {
                get
                {
                    var file = _model as AldenoFileModel;
                    return file != null && (file.IsCheckedOut || file.IsCheckedOutOnServer) ? file.CheckedOutUserName : string.Empty;
                }
            }

            public bool Tagged
            {
                get { return _model.DocType == DocType.File && ClientFileManager.Instance.IsTagged(_model.DocID); }
            }

            public bool HasComments
            {
                get { return _model.HasComments; }
            }

            public string WorkflowStatus
            {
                get { return _model.UserAssignedName; }
            }
        }

        /// <summary>
        /// The fields of each column of the column menu.
        /// </summary>
        private static readonly Dictionary<ContentGridColumns, string> ColumnFields = new Dictionary<ContentGridColumns, string>
        {
            { ContentGridColumns.Name, "Name" },
            { ContentGridColumns.CheckOutStatus, "CheckOutStatus" },
            { ContentGridColumns.TagStatus, "Tagged" },
            { ContentGridColumns.HasComments, "HasComments" },
            { ContentGridColumns.WorkflowStatus, "WorkflowStatus" },
            { ContentGridColumns.DateCreated, "CreatedOn" },
            { ContentGridColumns.DateModified, "LastModified" },
            { ContentGridColumns.Size, "Size" },
            { ContentGridColumns.RetentionDate, "RetentionDate" },
        };

        /// <summary>
        /// The columns that only mean something for files.
        /// </summary>
        private static readonly ContentGridColumns[] FileColumns =
        {
            ContentGridColumns.CheckOutStatus, ContentGridColumns.TagStatus, ContentGridColumns.Size, ContentGridColumns.RetentionDate
        };

        private readonly Dictionary<ContentGridColumns, bool> _columnShown = new Dictionary<ContentGridColumns, bool>();
        private IAldenoTreeViewContentLoadable _activeTreeNode;
        private bool _fileColumnsShown = true;
        private long _docToSelect = -1;
        private Point _dragStart;
        private bool _dragArmed;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the cabinets touched by a drop onto this grid, so the host refreshes them.
        /// </summary>
        public event Action<List<long>> OnSuccessfulDragItems = (cabinetIDs) => { };

        public ObservableCollection<AldenoDocDataGridView> GridCollection { get; private set; }

        public Action<ClientLastActiveWorkArea> ActiveItemChange { get; set; }

        public Action<ClientLastActiveWorkArea> SelectedItemChange { get; set; }

        /// <summary>
        /// Opens a folder in the tree, given its full path (cabinet\drawer\folder).
        /// </summary>
        public Action<string> FolderViewExpanchionFunction { get; set; }

        public UserControlFolderContentDisplay()
        {
            GridCollection = new ObservableCollection<AldenoDocDataGridView>();
            InitializeComponent();
            DataContext = this;
            foreach (ContentGridColumns column in ColumnFields.Keys)
                _columnShown[column] = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            string customizations = UserSettings.Instance.FolderContentGridCustomizations;
            if (!string.IsNullOrEmpty(customizations))
                xamDataGridContents.LoadCustomizations(customizations);
        }

        #region Content

        /// <summary>
        /// The tree node whose content is shown; it is reloaded whenever the node refreshes.
        /// </summary>
        public IAldenoTreeViewContentLoadable ActiveTreeNode
        {
            get { return _activeTreeNode; }
            set
            {
                _activeTreeNode = value;
                if (value != null)
                    value.PostRefreshAction = LoadContent;
                LoadContent();
            }
        }

        /// <summary>
        /// Fills the grid from the active node; callable from any thread.
        /// </summary>
        private void LoadContent()
        {
            IAldenoTreeViewContentLoadable node = _activeTreeNode;
            var loadable = node as IContentGridDisplayLoadable;
            List<AldenoDocModel> children = loadable != null ? loadable.FilesAndDirectories ?? new List<AldenoDocModel>() : new List<AldenoDocModel>();

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // A later node replaced this one meanwhile.
                if (node != _activeTreeNode)
                    return;

                GridCollection.Clear();
                foreach (AldenoDocModel child in children)
                    GridCollection.Add(new ContentRow(child));
                txtEmpty.Visibility = node != null && GridCollection.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

                if (_docToSelect > 0)
                {
                    long docID = _docToSelect;
                    _docToSelect = -1;
                    SetGridRecordAsSelected(docID);
                }
                Changed("ActiveViewItem");
            }));
        }

        public List<AldenoDocDataGridView> AllItems
        {
            get { return GridCollection.ToList(); }
        }

        public List<AldenoDocDataGridView> SelectedItems
        {
            get
            {
                var selected = new List<AldenoDocDataGridView>();
                foreach (Record rec in xamDataGridContents.SelectedItems.Records)
                {
                    var item = (rec as DataRecord)?.DataItem as AldenoDocDataGridView;
                    if (item != null)
                        selected.Add(item);
                }
                return selected;
            }
        }

        /// <summary>
        /// The row the user works on: the active row, else the first selected one.
        /// </summary>
        public AldenoDocDataGridView ActiveViewItem
        {
            get
            {
                return xamDataGridContents.ActiveDataItem as AldenoDocDataGridView ?? SelectedItems.FirstOrDefault();
            }
        }

        /// <summary>
        /// Selects and shows the row of the document; when the content is still loading it is
        /// selected once it arrives.
        /// </summary>
        public void SetGridRecordAsSelected(long docID)
        {
            DataRecord record = xamDataGridContents.Records.OfType<DataRecord>()
                .FirstOrDefault(r => (r.DataItem as AldenoDocDataGridView)?.GetDoc()?.DocID == docID);
            if (record == null)
            {
                _docToSelect = docID;
                return;
            }

            foreach (Record selected in xamDataGridContents.SelectedItems.Records.ToList())
                selected.IsSelected = false;
            record.IsSelected = true;
            xamDataGridContents.ActiveRecord = record;
            xamDataGridContents.BringRecordIntoView(record);
        }

        #endregion

        #region Columns and layout

        public void ShowHideColumn(ContentGridColumns column, bool show)
        {
            _columnShown[column] = show;
            ApplyColumnVisibility(column);
        }

        /// <summary>
        /// Hides the file-only columns (for content without files) or shows them again as the
        /// user set them.
        /// </summary>
        public void ShowFileSpecificColumns(bool show)
        {
            _fileColumnsShown = show;
            foreach (ContentGridColumns column in FileColumns)
                ApplyColumnVisibility(column);
        }

        private void ApplyColumnVisibility(ContentGridColumns column)
        {
            string fieldName;
            if (!ColumnFields.TryGetValue(column, out fieldName) || xamDataGridContents.FieldLayouts.Count == 0)
                return;

            Field field = xamDataGridContents.FieldLayouts[0].Fields[fieldName];
            if (field == null)
                return;

            bool shown;
            _columnShown.TryGetValue(column, out shown);
            if (FileColumns.Contains(column) && !_fileColumnsShown)
                shown = false;
            field.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SaveUserLayout()
        {
            UserSettings.Instance.FolderContentGridCustomizations = xamDataGridContents.SaveCustomizations();
        }

        #endregion

        #region Selection and opening

        private void xamDataGridContents_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            Changed("ActiveViewItem");
            if (SelectedItemChange != null)
                SelectedItemChange(ClientLastActiveWorkArea.ndNavigation);
        }

        private void xamDataGridContents_RecordActivated(object sender, RecordActivatedEventArgs e)
        {
            Changed("ActiveViewItem");
            if (ActiveItemChange != null)
                ActiveItemChange(ClientLastActiveWorkArea.ndContentArea);
        }

        private void xamDataGridContents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            // Only a double-click on a row opens it; headers and empty space do nothing.
            var dep = e.OriginalSource as DependencyObject;
            if (dep == null || Infragistics.Windows.Utilities.GetAncestorFromType(dep, typeof(DataRecordPresenter), true) == null)
                return;

            OpenItem(ActiveViewItem);
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            OpenItem(ActiveViewItem);
        }

        /// <summary>
        /// A folder or drawer opens in the tree (which then shows its content here); a file opens
        /// in its program (AldenoFileModel has no OpenFile yet, so the grid opens the file itself).
        /// </summary>
        private void OpenItem(AldenoDocDataGridView item)
        {
            DocModelBase doc = item != null ? item.GetDoc() : null;
            if (doc == null)
                return;

            var file = doc as AldenoFileModel;
            if (file != null)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // A file this user has checked out opens from its local copy; any other
                        // opens as a read-only preview copy from the server.
                        CheckedOutItem checkedOut = ClientFileManager.Instance.CurrentlyCheckedOut.Find(i => i.DocID == file.DocID);
                        string path = checkedOut != null ? checkedOut.LocalFilePath : null;
                        if (path == null || !System.IO.File.Exists(path))
                        {
                            file.GetPreviewCopy();
                            path = file.File.LocalPath;
                        }
                        if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                            System.Diagnostics.Process.Start(path);
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.WriteExceptionWithComments(ex, "UserControlFolderContentDisplay opening " + file.DisplayName);
                    }
                });
            }
            else if (doc is AldenoDirectoryModel && FolderViewExpanchionFunction != null && _activeTreeNode != null)
            {
                FolderViewExpanchionFunction(System.IO.Path.Combine(_activeTreeNode.FullPath, doc.DisplayName));
            }
        }

        #endregion

        #region Drag and drop

        private void xamDataGridContents_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dep = e.OriginalSource as DependencyObject;
            _dragArmed = dep != null && Infragistics.Windows.Utilities.GetAncestorFromType(dep, typeof(DataRecordPresenter), true) != null;
            _dragStart = e.GetPosition(this);
        }

        /// <summary>
        /// Dragging selected rows hands them to DragDropHelper, which moves them onto a tree node
        /// or exports them to the Windows folder they are dropped in.
        /// </summary>
        private void xamDataGridContents_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragArmed || e.LeftButton != MouseButtonState.Pressed)
                return;

            Vector moved = e.GetPosition(this) - _dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            _dragArmed = false;
            List<DocModelBase> docs = SelectedItems.Select(i => i.GetDoc()).Where(d => d != null).ToList();
            if (docs.Count == 0)
                return;

            // The rows' parent is refreshed once they have moved away.
            docs.ForEach(d => { if (d.ParentFolder == null) d.ParentFolder = _activeTreeNode; });
            DragDropHelper.SetToDrag(xamDataGridContents, docs, DragDropEffects.Copy | DragDropEffects.Move);
        }

        private void xamDataGridContents_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropHelper.IsFileDrop(e) || DragDropHelper.IsFileGroupDescriptorDrop(e) ? DragDropEffects.Copy : DragDropEffects.None;
            if (e.Effects != DragDropEffects.None && DragDropHelper.SelectedItems != null)
                e.Effects = (e.KeyStates & DragDropKeyStates.ControlKey) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
            e.Handled = true;
        }

        private void xamDataGridContents_Drop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            DocModelBase target = GetDropTarget(e);
            if (target == null)
                return;

            List<string> files = DragDropHelper.GetFilesFromDrop(e);
            if (files == null || files.Count == 0)
                return;

            if (DragDropHelper.IsInternalDrop(files) && DragDropHelper.SelectedItems != null)
            {
                MoveType moveType = (e.KeyStates & DragDropKeyStates.ControlKey) != 0 ? MoveType.Copy : MoveType.Move;
                DropRepositoryItems(target, moveType);
            }
            else
            {
                // Windows files and folders are stored by the host.
                aldenoCommands.StoreItems.Execute(new StoreItemsArgs(files, target), this);
            }
        }

        /// <summary>
        /// The folder or drawer row under the mouse, else the node whose content is shown.
        /// </summary>
        private DocModelBase GetDropTarget(DragEventArgs e)
        {
            var dep = e.OriginalSource as DependencyObject;
            var presenter = dep != null
                ? Infragistics.Windows.Utilities.GetAncestorFromType(dep, typeof(DataRecordPresenter), true) as DataRecordPresenter
                : null;
            DocModelBase rowDoc = presenter != null && presenter.DataRecord != null
                ? (presenter.DataRecord.DataItem as AldenoDocDataGridView)?.GetDoc()
                : null;
            if (rowDoc is AldenoDirectoryModel)
                return rowDoc;
            return _activeTreeNode != null ? _activeTreeNode.Doc : null;
        }

        private void DropRepositoryItems(DocModelBase target, MoveType moveType)
        {
            if (target.Doc != null && target.Doc.Permissions != null && !target.Doc.Permissions.UserCanEdit)
            {
                MessageBox.Show(weldeRel.Ext.StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"),
                    weldeRel.Ext.StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));
                DragDropHelper.FinishDrop(false);
                return;
            }

            // The cabinets to refresh: the target's and those the items came from.
            List<long> cabinetIDs = new List<long> { target.CabID };
            cabinetIDs.AddRange(DragDropHelper.SelectedItems.Select(d => d.CabID).Where(c => !cabinetIDs.Contains(c)).Distinct());
            int port = UserSettings.Instance.MostRecentServer.Port;

            Task.Factory.StartNew(() => DragDropHelper.DropOnTarget(port, target, moveType)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    DebugLogger.WriteExceptionWithComments(t.Exception, "UserControlFolderContentDisplay drop");
                    return;
                }
                if (t.Result)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        LoadContent();
                        OnSuccessfulDragItems(cabinetIDs);
                    }));
                }
            });
        }

        #endregion

        private void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
