/*
 * Collects the options for sending the selected documents as a link (download limit, expiration,
 * security, e-mail notice and a destination folder) and hands them to a server call. The
 * constructor loads the top-level folders and the reserved FileBox folder synchronously through
 * the API with the stored access token, and preselects FileBox. The folder buttons swap between
 * the input view and a tree view whose nodes fetch their children lazily when they load. Sending
 * checks that a folder is shown, then runs the server call on a background task, and failures come
 * back to the UI thread as a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Settings;

using aldenoShareFileApi.Api;
using aldenoShareFileApi.Classes;
using aldenoShareFileApi.Models.Items;

using System.Threading.Tasks;
using weldeRel.Ext;
using Infragistics.Windows;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlShareFileWithLink.xaml
    /// </summary>
    public partial class UserControlShareFileWithLink : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// The documents to share; their DisplayName values fill the label and their DocID values
        /// are sent to the server.
        /// </summary>
        List<AldenoDoc> docs;
        string selectedFolderId = ShareFileReservedItemModels.FileBox.Id;
        AldenoShareFileFolderViewModel selectedFolder;

        /// <summary>
        /// The setter also copies DisplayName into FolderTxt, which InputValid checks, so the value
        /// must not be null.
        /// </summary>
        private AldenoShareFileFolderViewModel SelectedFolder {
            get {
                return selectedFolder;
            }
            set {
                selectedFolder = value;
                FolderTxt.Text = selectedFolder.DisplayName;
            }
        }

        public UserControlShareFileWithLink(List<AldenoDoc> selectedDocs)
        {
            InitializeComponent();
            docs = selectedDocs;
            #region Closeable Interface
            Title = "Share File with Link";
            #endregion Closeable Interface
            // Names are joined with a bare comma and no space, for example "a.pdf,b.docx".
            FileNamesTxt.Content = string.Join(",",(docs.Select(d=>d.DisplayName)).ToList());
            // Index 0 means unlimited downloads, and expiration index 4 maps to 30 days in
            // GetExpirationCount.
            AccessListBox.SelectedIndex = 0;
            ExpirationListBox.SelectedIndex = 4;
            ShareFileApi api = new ShareFileApi();
            // Both calls block the UI thread while the panel is being built.
            ShareFileFolderModel rootFolder = api.GetShareFileFolderWithChildren(UserSettings.Instance.ShareFileAccessToken, "top");
            ShareFileItemModel grandparentFolder = api.GetFolder(UserSettings.Instance.ShareFileAccessToken, ShareFileReservedItemModels.FileBox.Id);
            List<AldenoShareFileFolderViewModel> shareFileFolderrModels = new List<AldenoShareFileFolderViewModel>();
            // Each top-level child becomes a tree root, and the FileBox folder is added last as
            // its own root and is also the initial selection.
            rootFolder.Children.ForEach(child => {
                shareFileFolderrModels.Add(new AldenoShareFileFolderViewModel(child));
            });
            var selectedFolder = new AldenoShareFileFolderViewModel(grandparentFolder);
            SelectedFolder = selectedFolder;
            shareFileFolderrModels.ForEach(model=>{
                TreeViewNodes.Items.Add(model);
            });
            TreeViewNodes.Items.Add(selectedFolder);
        }

        /// <summary>
        /// Apart from index 0, the selected index itself is the download count, for example index 3
        /// gives 3, so the list order must match the counts.
        /// </summary>
        public int GetDownloadCount() {
            if (AccessListBox.SelectedIndex == 0) {
                //This is hard coded to return -1 which is the value for unlimited
                return -1 ;
            }
            return AccessListBox.SelectedIndex;
        }

        public int GetExpirationCount() {
            // This item is matched by reference first, so it yields 1 wherever it sits in the
            // list; otherwise the index is mapped, for example the default 4 gives 30, and index 0
            // or any index past 6 gives -1.
            if (ExpirationListBox.SelectedItem as ComboBoxItem == ExpirationOptionAfterOneDayListItem) {
                return 1;
            }
            switch (ExpirationListBox.SelectedIndex) {
                case 0:
                    return -1;
                case 1:
                    return 365;
                case 2:
                    return 183;
                case 3:
                    return 91;
                case 4:
                    return 30;
                case 5:
                    return 7;
                case 6:
                    return 1;
                default:
                    return -1;
            }
        }

        #region Closeable Interface
        public string Title { get; set; }
        public Window CurentWindow { get; set; }

        public event Action<bool> CloseOutAction;

        public void CallClose(bool result) {
            if (CloseOutAction != null) {
                CloseOutAction(result);
            }
        }
        #endregion Closeable Interface

        #region Action Buttons
        /// <summary>
        /// Hides the inputs and shows the folder tree; both FolderSelect buttons reverse this.
        /// </summary>
        private void SendFile_SelectFolderButton_Click(object sender, RoutedEventArgs e) {
            FolderSelectTreeView.Visibility = Visibility.Visible;
            InputView.Visibility = Visibility.Hidden;
        }

        private void SendFile_SendButton_Click(object sender, RoutedEventArgs e) {
            if (InputValid()) {
                SendFile();
                CallClose(true);
            }
        }

        /// <summary>
        /// Only the folder text is checked, and because the constructor always sets FileBox, it is
        /// normally non-empty.
        /// </summary>
        private bool InputValid() {
            var result = true;
            var folder = FolderTxt.Text;
            if (string.IsNullOrEmpty(folder)) {
                result = false;
            }
            return result;
        }

        private void SendFile() {
            List<long> docIds = new List<long>();
            var maxDownloads = GetDownloadCount();
            // Control values are read here on the UI thread; IsChecked.Value needs a non-null
            // check state.
            var requireSecurity = SecurityCheckBox.IsChecked.Value;
            var notify = EmailNotificationCheck.IsChecked.Value;
            var expiration = GetExpirationCount();
            docs.ForEach(doc => {
                docIds.Add(doc.DocID);
            });
            // The server call runs off the UI thread so the panel can close without waiting. Its
            // result is shown through the client task channel; only a failure is reported here.
            var sendFileTask = new Task(() => {
                using (var context = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port)) {
                    // SelectedFolder is read when the task runs, and the returned result is passed
                    // straight to ShowMessage on the client task channel.
                    var result = context.ShareFileSendFileWithLink(maxDownloads, requireSecurity, notify, expiration, docIds.ToArray(), SelectedFolder.FolderGUID);
                    using (var clientContext = ServerTaskClientExt.GetClientTaskClient()) {
                        clientContext.ShowMessage(result, true);
                    }
                }
            });
            sendFileTask.Start();
            // Runs only when the task faults, and on the synchronization context captured here, so
            // the message box appears on the UI thread; GetBaseException gives the innermost
            // exception inside the AggregateException.
            sendFileTask.ContinueWith(t => System.Windows.MessageBox.Show(t.Exception.GetBaseException().Message, Title),
                System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
            CallClose(true);
        }


        private void SendFile_CancelButton_Click(object sender, RoutedEventArgs e) {
            CallClose(false);
        }


        private void FolderSelect_CancelButton_Click(object sender, RoutedEventArgs e) {
            FolderSelectTreeView.Visibility = Visibility.Hidden;
            InputView.Visibility = Visibility.Visible;
        }

        private void FolderSelect_SelectButton_Click(object sender, RoutedEventArgs e) {
            FolderSelectTreeView.Visibility = Visibility.Hidden;
            InputView.Visibility = Visibility.Visible;
            // The result is null when no node is selected, and the previous folder is then kept.
            var folder = TreeViewNodes.SelectedItem as AldenoShareFileFolderViewModel;
            if (folder != null) {
                SelectedFolder = folder;
            }
        }
        #endregion Action Buttons
        /// <summary>
        /// The DataContext must be a folder view model, because each cast is used without a check;
        /// children are fetched only for a node that has none yet.
        /// </summary>
        private void OnTreeViewItemLoaded_Event(object sender, RoutedEventArgs e) {
            if (sender is TreeViewItem ) {
                var tvItem = sender as TreeViewItem;
                (tvItem.DataContext as AldenoShareFileFolderViewModel).Children.CollectionChanged += new NotifyCollectionChangedEventHandler(UIElementChildrenChanged);
                if ((tvItem.DataContext as AldenoShareFileFolderViewModel).Children.Count == 0) {
                    (tvItem.DataContext as AldenoShareFileFolderViewModel).GetChildren();
                }
            }       
        }

        private void UIElementChildrenChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Forces a layout pass so that children added to a node after it loaded show up in the
            // tree.
            TreeViewNodes.UpdateLayout();
        }
    }
}
