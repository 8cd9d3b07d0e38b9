using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using weldeRel.Commands;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// The recycle bin of one cabinet, drawer or folder: lists the items deleted in it and
    /// restores them (DocBatchRestoreDeletedItems) or purges them for good after the user's
    /// password (DocBatchPurgeDeletedItems). Deleted cabinets themselves are handled by
    /// UserControlDeletedCabinets.
    /// </summary>
    public partial class UserControlDeletedItems : UserControl, IClosableInPageControl
    {
        private readonly DocModelBase _container;
        private readonly ObservableCollection<AldenoDoc> _items = new ObservableCollection<AldenoDoc>();
        private readonly Dictionary<string, string> _errorMessages = new Dictionary<string, string>();

        public event Action<bool> CloseOutAction;

        public UserControlDeletedItems(DocModelBase container)
        {
            InitializeComponent();

            _container = container;
            xamDataGridDeletedItems.DataSource = _items;
            txtLocation.Text = container != null ? string.Format("Deleted items in {0}", container.DisplayName) : string.Empty;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDeletedItems();
        }

        #region Loading

        private void LoadDeletedItems()
        {
            _errorMessages.Clear();
            _items.Clear();
            SetWait(true, StringExt.GetStringFromResource("UserControlDeletedItemsLoadingDeletedItems"));

            var worker = new BackgroundWorker();
            worker.DoWork += (s, args) => { args.Result = GetDeletedItems(); };
            worker.RunWorkerCompleted += (s, args) =>
            {
                (args.Result as List<AldenoDoc>)?.ForEach(d => _items.Add(d));
                SetWait(false, null);
                ShowErrors();
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// A cabinet lists everything deleted in it; a drawer or folder what was deleted under it.
        /// </summary>
        private List<AldenoDoc> GetDeletedItems()
        {
            List<AldenoDoc> items = null;
            if (_container == null)
                return items;

            CallServer("GetDeletedItems", client =>
            {
                items = _container is AldenoCabinetModel
                    ? client.DocGetDeletedDocsByCabinet(_container.CabID)
                    : client.DocGetDeletedDocsUnderParent(_container.DocID);
            });
            return items;
        }

        #endregion

        #region Restore and purge

        private List<AldenoDoc> GetSelectedItems()
        {
            var selected = new List<AldenoDoc>();
            foreach (Record rec in xamDataGridDeletedItems.SelectedItems.Records)
            {
                var doc = (rec as DataRecord)?.DataItem as AldenoDoc;
                if (doc != null)
                    selected.Add(doc);
            }
            return selected;
        }

        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            List<AldenoDoc> selected = GetSelectedItems();
            if (selected.Count == 0)
                return;

            RunBatch(selected, StringExt.GetStringFromResource("UserControlDeletedItemsRestoringItems"),
                (client, ids) => client.DocBatchRestoreDeletedItems(ids),
                StringExt.GetStringFromResource("UserControlDeletedItemsUnableToRestore"),
                StringExt.GetStringFromResource("UserControlDeletedItemsRestoreError"));
        }

        private void Purge_Click(object sender, RoutedEventArgs e)
        {
            if (GetSelectedItems().Count > 0)
                SetPurgeWarning(true);
        }

        private void btnConfirmPurge_Click(object sender, RoutedEventArgs e)
        {
            ConfirmPurge();
        }

        private void txtPassword_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                ConfirmPurge();
        }

        private void ConfirmPurge()
        {
            // The purge needs the current user's password.
            if (PasswordHasher.ComputePasswordHash(txtPassword.Password) != AldenoUser.Current.PasswordHash)
            {
                txtPasswordError.Visibility = Visibility.Visible;
                return;
            }

            SetPurgeWarning(false);
            RunBatch(GetSelectedItems(), StringExt.GetStringFromResource("UserControlDeletedItemsPurgingItems"),
                (client, ids) => client.DocBatchPurgeDeletedItems(ids),
                StringExt.GetStringFromResource("UserControlDeletedItemsUnableToPurge"),
                StringExt.GetStringFromResource("UserControlDeletedItemsPurgeError"));
        }

        private void CancelPurge_Click(object sender, RoutedEventArgs e)
        {
            SetPurgeWarning(false);
        }

        /// <summary>
        /// Sends the selected items' IDs to the server in one call; on success they leave the list.
        /// </summary>
        private void RunBatch(List<AldenoDoc> selected, string waitMessage, Func<ServerTasksClient, List<long>, bool> call, string errorTitle, string errorText)
        {
            _errorMessages.Clear();
            List<long> ids = selected.Select(d => d.DocID).ToList();
            SetWait(true, waitMessage);

            var worker = new BackgroundWorker();
            worker.DoWork += (s, args) =>
            {
                bool result = false;
                CallServer("RunBatch", client => { result = call(client, ids); });
                if (!result)
                    AddErrorMessage(errorTitle, errorText);
                args.Result = result;
            };
            worker.RunWorkerCompleted += (s, args) =>
            {
                if (args.Result is bool && (bool)args.Result)
                    selected.ForEach(d => _items.Remove(d));
                SetWait(false, null);
                xamDataGridDeletedItems.SelectNone();
                ShowErrors();
            };
            worker.RunWorkerAsync();
        }

        #endregion

        #region Dialog parts

        private void SetWait(bool show, string message)
        {
            dpnlMain.IsEnabled = !show;
            grdWait.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            txtblkWaitMessage.Text = message ?? string.Empty;
        }

        private void SetPurgeWarning(bool show)
        {
            dpnlMain.IsEnabled = !show;
            grdPurgeWarning.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            txtPasswordError.Visibility = Visibility.Collapsed;
            txtPassword.Clear();
            if (show)
                txtPassword.Focus();
        }

        private void AddErrorMessage(string error, string message)
        {
            lock (_errorMessages)
            {
                if (!_errorMessages.ContainsKey(error))
                    _errorMessages.Add(error, message);
            }
        }

        private void ShowErrors()
        {
            if (_errorMessages.Count == 0)
                return;

            var sb = new StringBuilder();
            sb.Append(StringExt.GetStringFromResource("UserControlDeletedItemsErrorsOccurred"));
            foreach (KeyValuePair<string, string> pair in _errorMessages)
                sb.AppendFormat("\t- {0}:  {1}\n", pair.Key, pair.Value);

            weldeRel.GUI.Client.WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString());
        }

        private void CallServer(string caller, Action<ServerTasksClient> call)
        {
            try
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        call(client);
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteLine("UserControlDeletedItems", "Failed to talk to server in " + caller);
                        DebugLogger.WriteException(ex);
                        AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message);
                    }
                    catch (System.ServiceModel.FaultException<AldenoServerError> es)
                    {
                        AldenoUtil.RunServerErrorHandler(es.Detail);
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlDeletedItemsGeneralException"), ex.Message);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridDeletedItems.SelectAll();
        }

        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridDeletedItems.SelectNone();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        #endregion

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Deleted Items"; }
            set { }
        }

        #endregion
    }
}
