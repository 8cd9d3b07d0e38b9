using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using weldeRel.Classes.Data;
using weldeRel.Classes.Data.Backup;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls.Administration
{
    /// <summary>
    /// What the server's online (cloud) backup is doing: whether the first full backup runs, and
    /// the queue of files waiting to be backed up, a page at a time. Queue items can be retried
    /// or removed, the whole queue retried or cleared, a full backup started again, and the file
    /// of an item shown in the main window (goToFile).
    /// </summary>
    public partial class UserControlOnlineBackUpDetails : UserControl, IClosableInPageControl
    {
        public delegate void GoToFileLocation(long docID);

        /// <summary>
        /// Raised with the document ID of a queue item the user wants to see.
        /// </summary>
        public event GoToFileLocation goToFile;

        public event Action<bool> CloseOutAction = (b) => { };

        private const int PageSize = 100;
        private readonly ObservableCollection<BackupQueueItem> _queue = new ObservableCollection<BackupQueueItem>();
        private int _page;
        private int _queueCount;

        public UserControlOnlineBackUpDetails()
        {
            InitializeComponent();
            xamDataGridQueue.DataSource = _queue;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        private void RefreshAll()
        {
            IsEnabled = false;
            int page = _page;
            Task.Factory.StartNew(() =>
            {
                bool initialRunning = false;
                InitBackupResult initialResult = null;
                int count = 0;
                int auditCount = 0;
                List<BackupQueueItem> items = null;
                this.CallServer("RefreshAll", client =>
                {
                    initialRunning = client.IsInitialBackupRunning();
                    initialResult = initialRunning ? null : client.GetInitialBackupResult();
                    count = client.GetBackupQueueCount();
                    auditCount = client.GetBackUpAuditLogCount();
                    items = client.GetCurrentBackupQueue(page, PageSize);
                });

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _queueCount = count;
                    _queue.Clear();
                    (items ?? new List<BackupQueueItem>()).ForEach(i => _queue.Add(i));

                    if (initialRunning)
                        txtInitialBackupStatus.Text = "The full backup is running.";
                    else if (initialResult != null && !initialResult.InitializeSuccess)
                        txtInitialBackupStatus.Text = "The last full backup could not be started.";
                    else if (initialResult != null && !initialResult.ClearPreviousBackupsSuccess)
                        txtInitialBackupStatus.Text = "The previous backup could not be cleared.";
                    else
                        txtInitialBackupStatus.Text = "No full backup is running.";

                    txtQueueStatus.Text = string.Format("{0} file(s) wait to be backed up; {1} backup log entries.", count, auditCount);
                    int pages = Math.Max(1, (int)Math.Ceiling(count / (double)PageSize));
                    txtPage.Text = string.Format("Page {0} of {1}", _page + 1, pages);
                    btnPreviousPage.IsEnabled = _page > 0;
                    btnNextPage.IsEnabled = _page + 1 < pages;
                    btnStartFullBackup.IsEnabled = !initialRunning;
                    IsEnabled = true;
                }));
            });
        }

        private List<BackupQueueItem> SelectedItems()
        {
            var selected = new List<BackupQueueItem>();
            foreach (Record rec in xamDataGridQueue.SelectedItems.Records)
            {
                var item = (rec as DataRecord)?.DataItem as BackupQueueItem;
                if (item != null)
                    selected.Add(item);
            }
            return selected;
        }

        #region Buttons

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            List<BackupQueueItem> selected = SelectedItems();
            if (selected.Count == 0)
                return;
            this.CallServer("btnRetry_Click", client => selected.ForEach(i => client.RetryBackupQueuedItem(i.ID)));
            RefreshAll();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            List<BackupQueueItem> selected = SelectedItems();
            if (selected.Count == 0)
                return;
            this.CallServer("btnRemove_Click", client => selected.ForEach(i => client.RemoveQueuedItem(i.ID)));
            RefreshAll();
        }

        private void btnRetryAll_Click(object sender, RoutedEventArgs e)
        {
            this.CallServer("btnRetryAll_Click", client => client.RetryAllBackupQueuedItems());
            RefreshAll();
        }

        private void btnClearQueue_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(Window.GetWindow(this), "Remove every file from the backup queue? They will not be backed up until they change again.",
                    "Clear queue", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            this.CallServer("btnClearQueue_Click", client => client.ClearBackupQueue());
            _page = 0;
            RefreshAll();
        }

        private void btnStartFullBackup_Click(object sender, RoutedEventArgs e)
        {
            bool clean = chkCleanPrevious.IsChecked.GetValueOrDefault();
            if (clean && MessageBox.Show(Window.GetWindow(this), "The files already backed up online are removed before everything is backed up again. Continue?",
                    "Back up everything", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;
            this.CallServer("btnStartFullBackup_Click", client => client.InitializeCloudViewBackup(clean));
            RefreshAll();
        }

        private void btnGoToFile_Click(object sender, RoutedEventArgs e)
        {
            GoToSelectedFile();
        }

        private void xamDataGridQueue_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GoToSelectedFile();
        }

        private void GoToSelectedFile()
        {
            var item = xamDataGridQueue.ActiveDataItem as BackupQueueItem ?? SelectedItems().FirstOrDefault();
            if (item != null && goToFile != null)
            {
                goToFile(item.docID);
                CloseOutAction(true);
            }
        }

        private void btnPreviousPage_Click(object sender, RoutedEventArgs e)
        {
            if (_page > 0)
            {
                _page--;
                RefreshAll();
            }
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            if ((_page + 1) * PageSize < _queueCount)
            {
                _page++;
                RefreshAll();
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshAll();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        #endregion

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Online Backup"; }
            set { }
        }

        #endregion
    }
}
