/*
 * Shows the user's ShareFile folders as a tree, lets the user tick folders, and maps each ticked
 * folder to the drawer document whose id the constructor receives. The constructor refreshes an
 * expired access token and then fetches two folders: the children of "top" and the reserved file
 * box. Both become root nodes. As each tree item loads, its view model is wired to two handlers.
 * One keeps _selectedItems in step with IsSelected, and the other refreshes the layout when the
 * item's children arrive. The children are fetched lazily the first time an empty item loads. Save
 * maps every item in _selectedItems through the shared client master and raises CloseOutAction
 * with true, or with false if anything throws; Cancel raises false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using pelvaLia;
using aldenoShareFileApi;
using aldenoShareFileApi.Api;
using aldenoShareFileApi.Classes;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlShareFileFolderSelect.xaml
    /// </summary>
    public partial class UserControlShareFileFolderSelect : UserControl, IClosableInPageControl
    {
        string _title;
        Window _currentWindow;
        /// <summary>
        /// Every folder mapping built on Save is tied to this id.
        /// </summary>
        private long _drawerDocId;
        /// <summary>
        /// Holds the view models that are currently ticked, in the order they were ticked, and Save
        /// walks this list.
        /// </summary>
        private List<AldenoShareFileFolderViewModel> _selectedItems = new List<AldenoShareFileFolderViewModel>();

        public ObservableCollection<AldenoShareFileFolderViewModel> ShareFileFolders = new ObservableCollection<AldenoShareFileFolderViewModel>();

        public UserControlShareFileFolderSelect(long docId)
        {
            InitializeComponent();

            Title = "Map Folders";

            _drawerDocId = docId;

            ShareFileApi api = new ShareFileApi();

            // The token is checked before the first API call so that both fetches below use a
            // current token; the expiry is compared against local time.
            if (UserSettings.Instance.ShareFileAccessToken.TokenExpiration < DateTime.Now)
            {
                UserSettings.Instance.RefreshShareFileAccessToken();
            }

            // Only the children of "top" become root nodes, not the "top" folder itself.
            var userFolders = api.GetShareFileFolderWithChildren(UserSettings.Instance.ShareFileAccessToken, "top");
            ShareFileFolderModel shFileBox = api.GetShareFileFolderWithChildren(UserSettings.Instance.ShareFileAccessToken, ShareFileReservedItemModels.FileBox.Id);
            List<AldenoShareFileFolderViewModel> models = new List<AldenoShareFileFolderViewModel>();
            userFolders.Children.ForEach(child => models.Add(new AldenoShareFileFolderViewModel(child)));
            AldenoShareFileFolderViewModel fileBox = new AldenoShareFileFolderViewModel(shFileBox);
            // The roots end up ordered with the children of "top" first and the file box last.
            models.ForEach(model => TreeViewNodes.Items.Add(model));
            TreeViewNodes.Items.Add(fileBox);

        } // Constructor

        #region Event Handlers
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The loop stops at the first exception, so any items after it are not mapped.
                foreach (AldenoShareFileFolderViewModel model in _selectedItems)
                    weldeRel.Classes.Data.ShareFileClientInstanceMaster.Instance.MapShareFileFolder(new AldenoShareFileFolder(model, _drawerDocId));
                CallClose(true);
            }
            catch (Exception ex)
            {
                // The exception is logged, and the control closes with false so the parent can
                // tell that the save did not complete.
                weldeRel.Util.DebugLogger.WriteException(ex);
                CallClose(false);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CallClose(false);
        } // CancelButton_Click

        private void ShareFileFolderSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AldenoShareFileFolderViewModel model = sender as AldenoShareFileFolderViewModel;
            // Other property changes on the view model are ignored.
            if (e.PropertyName == "IsSelected")
            {
                if (model.IsSelected == true)
                    _selectedItems.Add(model);
                else // Has been checked and is now not checked
                    _selectedItems.Remove(model);
            }
        }

        private void UIElementChildrenChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Forces the tree to lay out again when a node's children collection changes, so that
            // lazily fetched children appear.
            TreeViewNodes.UpdateLayout();
        }

        private void OnTreeViewItemLoaded_Event(object sender, RoutedEventArgs e)
        {
            // If the sender is not a TreeViewItem, the cast yields null and nothing is wired.
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                (tvi.DataContext as AldenoShareFileFolderViewModel).PropertyChanged += new PropertyChangedEventHandler(ShareFileFolderSelect_PropertyChanged);
                (tvi.DataContext as AldenoShareFileFolderViewModel).Children.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(UIElementChildrenChanged);
                // Children are fetched only while the collection is empty, which loads each level
                // on demand the first time its item loads.
                if ((tvi.DataContext as AldenoShareFileFolderViewModel).Children.Count == 0)
                {
                    (tvi.DataContext as AldenoShareFileFolderViewModel).GetChildren();
                }
            }
        } // OnTreeViewItemLoaded_Event
        #endregion Event Handlers

        #region Properties
        public String Title { get { return this._title; } set { this._title = value; } }
        public Window CurentWindow { get { return this._currentWindow; } set { this._currentWindow = value; } }

        #endregion Propeties

        #region Events
        // Create the OnCloseOut event method. It gets called by other lower level sub user controls. 
        public event Action<Boolean> CloseOutAction;
        /// <summary>
        /// With no subscriber attached, nothing happens.
        /// </summary>
        public void CallClose(Boolean result)
        {   // fire the OnClooseOut Event to tell the parent user control that it is time to close.
            if (CloseOutAction != null)
                CloseOutAction(result);
        }
        #endregion Events
    }
}
