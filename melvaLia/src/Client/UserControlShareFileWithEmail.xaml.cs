/*
 * Lets the user choose a destination folder, recipients and sharing options for the given
 * documents, then sends them through the server in one synchronous call. The constructor loads the
 * top-level folders and the FileBox folder from the ShareFile API and fills the tree, with FileBox
 * added last and preselected. Choosing a folder swaps the input panel for the tree view and back
 * again, and tree items load their children when they are first shown. On Send, InputValid checks
 * the fields and may fill in the subject. SendFile then calls the server and records the outcome,
 * which the Send handler passes to CloseOutAction.
 */
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Util;
using aldenoShareFileApi.Api;
using aldenoShareFileApi.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlShareFileWithEmail.xaml
    /// </summary>
    public partial class UserControlShareFileWithEmail : UserControl, IClosableInPageControl
    {
        string selectedFolderId = ShareFileReservedItemModels.FileBox.Id;
        /// <summary>
        /// This is the same list instance the caller passed in, and SendFile clears it after
        /// sending, so the caller's list is emptied too.
        /// </summary>
        List<AldenoDoc> docs;
        string _title;
        Window _currentWindow;
        AldenoShareFileFolderViewModel selectedFolder;
        /// <summary>
        /// Set only by SendFile and read by the Send handler right after it, so it holds the result
        /// of the latest send attempt.
        /// </summary>
        bool sendSucceeded;

        public UserControlShareFileWithEmail(List<AldenoDoc> selectedDocs)
        {
            this.InitializeComponent();
            docs = selectedDocs;
            this.Title = "Share File with Email";
            // Display names are joined with commas and no spaces, for example "a.pdf,b.docx".
            this.FileNamesTxt.Content = String.Join(",", selectedDocs.Select(d => { return d.DisplayName; }).ToList());
            this.ExpirationListBox.SelectedIndex = 0;
            this.AccessListBox.SelectedIndex = 0;

            ShareFileApi api = new ShareFileApi();
            // Both API calls run synchronously in the constructor, so the control is not created
            // until ShareFile answers. The access token comes from user settings.
            ShareFileFolderModel folderWithChildren = api.GetShareFileFolderWithChildren(weldeRel.Settings.UserSettings.Instance.ShareFileAccessToken, "top");
            ShareFileFolderModel folderWithChildren2 = api.GetShareFileFolderWithChildren(weldeRel.Settings.UserSettings.Instance.ShareFileAccessToken, ShareFileReservedItemModels.FileBox.Id);
            List<AldenoShareFileFolderViewModel> childrenNodes = new List<AldenoShareFileFolderViewModel>();
            folderWithChildren.Children.ForEach(child => childrenNodes.Add(new AldenoShareFileFolderViewModel(child)));
            AldenoShareFileFolderViewModel fileBoxNode = new AldenoShareFileFolderViewModel(folderWithChildren2);
            // Assigning through the property also writes the folder name into FolderTxt, which
            // InputValid requires to be non-empty.
            this.SelectedFolder = fileBoxNode;
            childrenNodes.ForEach(model => this.TreeViewNodes.Items.Add(model));
            this.TreeViewNodes.Items.Add(fileBoxNode);
        }

        public string Title { get { return this._title; } set { this._title = value; } }
        public Window CurentWindow { get { return this._currentWindow; } set { this._currentWindow = value; } }
        public event Action<bool> CloseOutAction;

        AldenoShareFileFolderViewModel SelectedFolder
        {
            get { return selectedFolder; }
            // The setter dereferences the value, so callers must pass a non-null folder, as
            // FolderSelect_SelectButton_Click checks.
            set
            {
                selectedFolder = value;
                this.FolderTxt.Text = selectedFolder.DisplayName;
            }
        }

        public void CallClose(bool result)
        {
            if (this.CloseOutAction != null)
                this.CloseOutAction(result);
        }

        public int GetDownloadCount()
        {
            // Index 0 maps to -1, and any other index is returned as is.
            if (this.AccessListBox.SelectedIndex == 0)
                return -1;
            else
                return this.AccessListBox.SelectedIndex;
        }
        public int GetExpirationCount()
        {
            // Matched by reference before the switch, so the after-one-day item gives 1 regardless
            // of its index.
            if (this.ExpirationListBox.SelectedItem as ComboBoxItem == this.ExpirationOptionAfterOneDayListItem)
                return 1;

            switch (this.ExpirationListBox.SelectedIndex)
            {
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
                    // Unlike index 0, which gives -1, indexes outside 0 to 6 give 0 here.
                    return 0;
            }
        }

        /// <summary>
        /// Shows the folder tree in place of the input panel. The folder Select and Cancel handlers
        /// switch back.
        /// </summary>
        private void SendFile_SelectFolderButton_Click(object sender, RoutedEventArgs e)
        {
            this.FolderSelectTreeView.Visibility = Visibility.Visible;
            this.InputView.Visibility = Visibility.Collapsed;

        }
        private void SendFile_SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (InputValid())
            {
                SendFile();
                this.CallClose(sendSucceeded);
            }
        }
        private bool InputValid()
        {
            bool isValid = true;
            // Only one '@' is required anywhere in the whole text, not one per address.
            if (string.IsNullOrEmpty(this.EmailTxt.Text) || !this.EmailTxt.Text.Contains("@"))
                isValid = false;
            if (string.IsNullOrEmpty(this.FolderTxt.Text))
                isValid = false;
            // An empty subject is replaced here, before SendFile reads SubjectTxt, so the default
            // text is what gets sent.
            if (string.IsNullOrEmpty(this.SubjectTxt.Text))
                this.SubjectTxt.Text = "sybeLix File has been shared with you via ShareFile!";

            return isValid;
        }

        private void SendFile()
        {
            List<long> docIds = new List<long>();
            string subject = this.SubjectTxt.Text;
            string message = this.BodyTxtBox.Text;
            List<string> recipients = this.EmailTxt.Text.Replace(" ", "").Split(new char[] { ';', ',' }).ToList();
            int downloads = this.GetDownloadCount();
            bool security = this.SecurityCheckBox.IsChecked.Value;
            bool notifyEmail = this.EmailNotificationCheck.IsChecked.Value;
            int expirationMinutes = this.GetExpirationCount();
            ShareFileDataModel shareFileSettings = new ShareFileDataModel();

            for (int i = 0; i < this.docs.Count; i++)
                docIds.Add(docs[i].DocID);
            using (ServerTasksClient client = ServerTasksClient.CreateClient(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Address, weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port))
            {
                // This is a synchronous call on the UI thread. A false result is logged and shown
                // to the user, and the Send handler closes the dialog with false.
                bool sendResults = client.ShareFileSendFileWithEmail(subject, message, recipients, downloads, security, notifyEmail, expirationMinutes, docIds.ToArray(), this.SelectedFolder.FolderGUID);
                sendSucceeded = sendResults;
                if (!sendResults)
                {
                    DebugLogger.WriteException(new Exception("Failed to send files through ShareFile!"));
                    MessageBox.Show("Failed to send files through ShareFile!", this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                recipients.Clear();
                docIds.Clear();
                // This clears the list shared with the caller, so a later send from this control
                // would pass no document ids.
                docs.Clear();
            }
        }

        private void SendFile_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.CallClose(false);
        }

        private void FolderSelect_CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.FolderSelectTreeView.Visibility = Visibility.Collapsed;
            this.InputView.Visibility = Visibility.Visible;
        }

        private void FolderSelect_SelectButton_Click(object sender, RoutedEventArgs e)
        {
            this.FolderSelectTreeView.Visibility = Visibility.Collapsed;
            this.InputView.Visibility = Visibility.Visible;
            // An empty selection, or one that is not a folder model, keeps the previous folder but
            // still returns to the input panel.
            AldenoShareFileFolderViewModel folder = this.TreeViewNodes.SelectedItem as AldenoShareFileFolderViewModel;
            if (folder != null)
                this.SelectedFolder = folder;
        }

        private void UIElementChildrenChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Recomputes the tree layout whenever a folder's child collection changes, so children
            // loaded later become visible.
            this.TreeViewNodes.UpdateLayout();
        }

        private void OnTreeViewItemLoaded_Event(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            if (tvi != null)
            {
                AldenoShareFileFolderViewModel model = tvi.DataContext as AldenoShareFileFolderViewModel;
                // The handler is attached before loading, so any change that GetChildren makes to
                // Children triggers a layout update.
                model.Children.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.UIElementChildrenChanged);
                // Children are fetched only when the collection is empty, so a folder whose
                // children are already present is not reloaded.
                if (model.Children.Count == 0)
                {
                    model.GetChildren();
                }
            }
        }
    }
}
