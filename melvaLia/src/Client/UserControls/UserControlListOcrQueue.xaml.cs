/*
 * Shows the OCR queue in a grid with its total count and the remaining page allowance, and lets
 * the user remove selected entries or open one in a detail dialog. RefreshItems shows a wait
 * overlay and starts LoadItems on a worker task. LoadItems makes three server calls in turn on one
 * client and posts each result to the UI through the Dispatcher. The overlay is changed only
 * through SetWaitDialogStatus, which can be called from any thread.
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
using weldeRel.GUI.Client;
using weldeRel.Commands;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlListOcrQueue : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Starts with a no-op handler, so it can be raised without a null check. The close button
        /// raises it with true.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlListOcrQueue()
        {
            InitializeComponent();
            // The first load waits for Loaded, and it repeats each time the control is loaded
            // again.
            this.Loaded += new RoutedEventHandler(UserControlListOcrQueue_Loaded);
        }

        /// <summary>
        /// Fetches the items, the total count and the remaining page count, in that order. An
        /// exception in any call skips the calls after it, so a failed item fetch leaves both
        /// counters as they were. A null item list skips only the grid update; both counts are
        /// still fetched.
        /// </summary>
        private void LoadItems()
        {
            using (var serverTasks = this.GetServerTaskClient())
            {
                try
                {
                    var items = serverTasks.DocGetOcrQueueItems();
                    if (items != null)
                    {
                        List<AldenoOcrQueueItemModel> dataItems = new List<AldenoOcrQueueItemModel>();
                        foreach (AldenoOcrQueueItem ocrQueueItem in items)
                        {
                            // Every entry is kept. A Doc that is not a AldenoFile reaches the
                            // model as null.
                            dataItems.Add(new AldenoOcrQueueItemModel(new AldenoFileModel(ocrQueueItem.Doc as AldenoFile), ocrQueueItem));
                        }
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.xamDgOcrItems.DataSource = dataItems;
                            // The overlay is hidden when a list arrives, and again once loading
                            // ends on any path.
                            SetWaitDialogStatus(string.Empty, false);
                        }));
                    }
                    // Fetched on its own, not counted from the grid rows, so it need not match
                    // their number.
                    long totalCount = serverTasks.DocGetOcrQueueCount();

                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        txtItemCount.Text = string.Format(StringExt.GetStringFromResource("ListQueueItemsCount"), totalCount);
                    }));

                    // Handed to UpdatePagesRemaining, where -1 and values of 0 or less have their
                    // own meanings.
                    long remainingCount = serverTasks.OcrGetRemainingCount();
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        UpdatePagesRemaining(remainingCount);
                    }));
                }

                catch (EndpointNotFoundException ex)
                {
                    // An unreachable server is only logged, and the grid and counters keep their
                    // earlier values.
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // The fault's AldenoServerError detail goes to the shared server-error
                    // handler.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    // Hides the overlay on every exit path, including exceptions not caught above.
                    SetWaitDialogStatus(string.Empty, false);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread and removes each selected row by the DocID of its file document,
        /// with one server call per row. A call that throws stops the loop, and the list is
        /// refreshed either way.
        /// </summary>
        private void RemoveItems()
        {
            using (var serverTasks = this.GetServerTaskClient())
            {
                try
                {
                    foreach (var selectedItem in this.xamDgOcrItems.SelectedItems.Records)
                    {
                        var editModel = (selectedItem as DataRecord).DataItem as AldenoOcrQueueItemModel;
                        serverTasks.DocRemoveOcrQueueItem(editModel.FileDoc.DocID);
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

        private void RefreshItems()
        {
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlQueueLoadingItems"), true);
            // No continuation is attached. An exception of another type stays on the returned
            // task, while the finally in LoadItems still hides the overlay.
            System.Threading.Tasks.Task.Factory.StartNew(LoadItems);
        }

        /// <summary>
        /// Called on the UI thread. Positive counts are formatted with N0, so 12500 shows as 12,500
        /// under an English culture. -1 selects the not-active message, and 0 and every other
        /// negative value select the limit-reached message.
        /// </summary>
        private void UpdatePagesRemaining(long remainingCount)
        {
            if (remainingCount > 0)
            {
                txtPagesRemaining.Text = string.Format(StringExt.GetStringFromResource("ListQueueItemsPageLimit"), remainingCount.ToString("N0"));
            }
            else if (remainingCount == -1)
                txtPagesRemaining.Text = StringExt.GetStringFromResource("ListQueueItemsOcrNotActive");
            else
                txtPagesRemaining.Text = StringExt.GetStringFromResource("ListQueueItemsPageLimitReached");
        }

        private void SetWaitDialogStatus(String statusText, bool show)
        {
            SetWaitDialogStatus(statusText, -1, show);
        }

        /// <summary>
        /// A progress of -1 shows the animated image and collapses the progress bar. A progress of
        /// 0 to 100 shows the bar with that value, and larger values show it at 0. The image is
        /// kept at index 2 of spnlWaitContent, added at most once by the Count &lt; 3 check. It is
        /// removed on hide or once progress is above 0. The update is queued with BeginInvoke, so
        /// any thread may call this.
        /// </summary>
        private void SetWaitDialogStatus(String statusText, int progress, bool show)
        {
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
        private void UserControlListOcrQueue_Loaded(object sender, RoutedEventArgs e)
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
            // The active item is cast to the OCR queue model; anything else becomes null. The
            // dialog is modal over the main window.
            var windowModalDialog = new WindowModalDialog(new UserControlOcrQueueItemDetail(this.xamDgOcrItems.ActiveDataItem as AldenoOcrQueueItemModel));
            windowModalDialog.ShowDialog(Application.Current.MainWindow);
        }

        /// <summary>
        /// Part of IClosableInPageControl; it is not used inside this control.
        /// </summary>
        public Window CurentWindow { get; set; }

        public string Title
        {
            // Read from resources on each get, and assigned values are discarded.
            get { return StringExt.GetStringFromResource("OcrQueueItemsTitle"); }
            set {}
        }
   }
}
