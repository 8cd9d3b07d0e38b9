/*
 * Shows the full-text-search queue from the server in a grid with a total count, and lets the user
 * remove selected entries or open one in a detail dialog. Loading, refreshing and removing all end
 * in RefreshItems. RefreshItems shows a wait overlay and runs LoadItems on a worker task, and
 * LoadItems then calls LoadItemCount. Every change to the UI is passed back through the
 * Dispatcher. The overlay is changed only through SetWaitDialogStatus, which can be called from
 * any thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;

using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Data;
using weldeRel.Classes;
using weldeRel.Commands;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlListFtsQueue : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Starts with a no-op handler, so it can be raised without a null check. The close button
        /// raises it with true.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlListFtsQueue()
        {
            InitializeComponent();
            // The first fetch runs on Loaded, not in the constructor, so it starts once the
            // control is shown. It runs again each time the control is loaded again.
            this.Loaded += new RoutedEventHandler(UserControlListFtsQueue_Loaded);
        }

        /// <summary>
        /// Runs on the worker task started by RefreshItems, so grid and overlay changes go through
        /// the Dispatcher. Entries whose Doc is null are dropped, so five items with one null Doc
        /// give four rows. A null result leaves the grid's previous rows in place.
        /// </summary>
        private void LoadItems()
        {
            using (var serverTasks = this.GetServerTaskClient())
            {
                try
                {
                    var items = serverTasks.DocGetFtsQueueItems();
                    if (items != null)
                    {
                        List<AldenoFtsQueueItemModel> dataItems = new List<AldenoFtsQueueItemModel>();
                        foreach (AldenoFtsQueueItem ocrQueueItem in items)
                        {
                            if (ocrQueueItem.Doc != null)
                                dataItems.Add(new AldenoFtsQueueItemModel(new AldenoDocModel(ocrQueueItem.Doc), ocrQueueItem));
                        }
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.xamDgOcrItems.DataSource = dataItems;
                            // The wait overlay is also hidden in the finally below, so a null
                            // list or a caught exception does not leave it showing.
                            SetWaitDialogStatus(string.Empty, false);
                        }));
                    }
                }

                catch (EndpointNotFoundException ex)
                {
                    // An unreachable server is only logged, and the grid keeps what it showed
                    // before.
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // The fault's AldenoServerError detail goes to the shared server-error handler
                    // instead of being logged here.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    SetWaitDialogStatus(string.Empty, false);
                }
            }
            // Runs after the using block with its own client, and is reached after success or a
            // caught exception. Any other exception skips it and faults the task instead.
            LoadItemCount();
        }

        /// <summary>
        /// Also runs on the worker thread. The count comes from a separate server call and is not
        /// worked out from the grid rows, so it need not equal their number.
        /// </summary>
        private void LoadItemCount()
        {
            using (var serverTasks = this.GetServerTaskClient())
            {
                try
                {
                    var totalCount = serverTasks.DocGetFtsQueueCount();

                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The resource string is used as a composite format string with the count
                        // as its only argument.
                        txtItemCount.Text = string.Format(StringExt.GetStringFromResource("ListQueueItemsCount"), totalCount);
                    }));
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread and removes the selected rows one server call at a time. If a call
        /// throws, the rows after it are not removed. The list is refreshed afterwards either way,
        /// so the grid shows what the server now holds.
        /// </summary>
        private void RemoveItems()
        {
            using (var serverTasks = this.GetServerTaskClient())
            {
                try
                {
                    foreach (var selectedItem in this.xamDgOcrItems.SelectedItems.Records)
                    {
                        var editModel = (selectedItem as DataRecord).DataItem as AldenoFtsQueueItemModel;
                        serverTasks.DocRemoveFtsQueueItem(editModel.Doc.DocID);
                    }
                }

                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
            RefreshItems();
        }

        /// <summary>
        /// Shows the overlay at once, then loads in the background. The continuation runs only when
        /// LoadItems throws something it does not catch: it logs the exception and hides the
        /// overlay. On success or a caught error, LoadItems hides the overlay itself.
        /// </summary>
        private void RefreshItems()
        {
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlQueueLoadingItems"), true);
            System.Threading.Tasks.Task.Factory.StartNew(LoadItems).ContinueWith(t =>
            {
                DebugLogger.WriteException(t.Exception);
                SetWaitDialogStatus(string.Empty, false);
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        private void SetWaitDialogStatus(String statusText, bool show)
        {
            SetWaitDialogStatus(statusText, -1, show);
        }

        /// <summary>
        /// A progress of -1 means an indeterminate wait: the animated image is shown and the
        /// progress bar collapsed. Any value of 0 or more shows the bar, and values above 100
        /// display as 0, so 150 shows 0. The image sits at index 2 of spnlWaitContent, and the
        /// Count &lt; 3 check keeps at most one. It is removed on hide or once progress rises above
        /// 0. A progress of exactly 0 neither adds nor removes it.
        /// </summary>
        private void SetWaitDialogStatus(String statusText, int progress, bool show)
        {
            // The whole update is queued with BeginInvoke, so callers on any thread can use it.
            // Queued calls apply in the order they were made.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (show && this.spnlWaitContent.Children.Count < 3 && progress < 0)
                    this.spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));

                else if ((!show || progress > 0) && this.spnlWaitContent.Children.Count > 2)
                    this.spnlWaitContent.Children.RemoveAt(2);
                this.pgbWaitStatus.Visibility = progress > -1 ? Visibility.Visible : Visibility.Collapsed;
                this.pgbWaitStatus.Value = progress >= 0 && progress <= 100 ? progress : 0;

                this.waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

                txtWaitStatus.Text = statusText;
            }));
        }

        //============================================================================
        // Event Handlers
        //============================================================================

        /// <summary>
        /// Load the queue items from the server when this control appears.
        /// </summary>
        private void UserControlListFtsQueue_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshItems();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        private void btnRemoveItem_Click(object sender, RoutedEventArgs e)
        {
            RemoveItems();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshItems();
        }

        private void xamDgOcrItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The grid's active item is cast to the queue model, and the cast yields null for any
            // other type. The dialog is modal over the main window.
            var windowModalDialog = new WindowModalDialog(new UserControlFtsQueueItemDetail(this.xamDgOcrItems.ActiveDataItem as AldenoFtsQueueItemModel));
            windowModalDialog.ShowDialog(Application.Current.MainWindow);
        }

        /// <summary>
        /// Part of IClosableInPageControl. This control neither reads nor sets it.
        /// </summary>
        public Window CurentWindow { get; set; }

        public string Title
        {
            // Read from resources on each get. The setter below discards any assigned value.
            get { return StringExt.GetStringFromResource("FtsQueueItemsTitle"); }
            set {}
        }
    }
}
