/*
 * Loads usage statistics for each cabinet from the server on a background task and lists them in a
 * combo box, headed by an all-cabinets entry summed from the others. When the control loads,
 * RefreshStatistics shows the wait overlay, runs LoadStatisticsFromServer off the UI thread and
 * hides the overlay once the task ends. Every UI change made from the worker goes through
 * Dispatcher.BeginInvoke, because WPF controls may only be touched on the thread that owns them.
 * The close button raises CloseOutAction(true), and the event starts with an empty handler so it
 * can be raised without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using weldeRel.Ext;
using System.Threading.Tasks;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Commands;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlStatistics.xaml
    /// </summary>
    public partial class UserControlStatistics : UserControl, IClosableInPageControl
    {
        #region Events

        /// <summary>
        /// Occurs when close out action.
        /// </summary>
        public event Action<Boolean> CloseOutAction = (b) =>
        {
            //Empty so that null handler can never occur
        };

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public UserControlStatistics()
        {
            this.InitializeComponent();
            // The fetch starts from Loaded rather than from the constructor, so it runs once the
            // control is in the visual tree.
            Loaded += UserControlStatistics_Loaded;
        }

        private void RefreshStatistics()
        {
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlStatisticsLoading"));
            // ContinueWith with default options runs whether the task completes or faults, so the
            // overlay is hidden after a failed load as well; an empty status means hide.
            Task.Factory.StartNew(LoadStatisticsFromServer).ContinueWith((Task t) => { SetWaitDialogStatus(string.Empty); });
        }

        private void LoadStatisticsFromServer()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // load all cabinet statitics
                    List<AldenoCabinetStatistics> cabStatList = client.CabinetGetAllStatistics();

                    // add combined statitics (all cabinets)
                    List<AldenoCabinetStatisticsModel> statList = new List<AldenoCabinetStatisticsModel>();
                    // Added first so it sits at index 0, the entry selected below. For example,
                    // two cabinets with 3 and 5 drawers add 8 to its drawer count.
                    AldenoCabinetStatistics combined = new AldenoCabinetStatistics(0, StringExt.GetStringFromResource("AllCabinets"));
                    statList.Add(new AldenoCabinetStatisticsModel(combined));
                    foreach (AldenoCabinetStatistics stat in cabStatList)
                    {
                        combined.Drawers += stat.Drawers;
                        combined.DrawersDeleted += stat.DrawersDeleted;
                        combined.Folders += stat.Folders;
                        combined.FoldersDeleted += stat.FoldersDeleted;
                        combined.Files += stat.Files;
                        combined.FilesDeleted += stat.FilesDeleted;
                        combined.FilesDiskSpaceBytes += stat.FilesDiskSpaceBytes;
                        statList.Add(new AldenoCabinetStatisticsModel(stat));
                    }

                    // refresh grid
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The list is fully built on the worker before it is handed to the UI
                        // thread, so the combo box never sees it half filled.
                        this.cmbCabinets.ItemsSource = statList;
                        this.cmbCabinets.SelectedIndex = 0;
                    }));
                }
                catch (EndpointNotFoundException exp)
                {
                    // An unreachable server is only logged, so the combo box stays as it was and
                    // the overlay is still cleared by the continuation.
                    DebugLogger.WriteException(exp);
                }
                catch (FaultException<AldenoServerError> faultExp)
                {
                    // The fault detail sent by the server is passed to the shared server error
                    // handler.
                    AldenoUtil.RunServerErrorHandler(faultExp.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        private void SetWaitDialogStatus(string statusText)
        {
            // A progress of -1 means show the wait animation rather than the progress bar.
            SetWaitDialogStatus(statusText, -1);
        }

        /// <summary>
        /// The markup is expected to hold two children in spnlWaitContent, and the animation is
        /// kept as a third. Example: with status text, progress -1 and 2 children, the gif is
        /// added; a later empty status finds 3 children and removes index 2. A positive progress
        /// also removes the gif and shows the bar, while a progress of 0 neither adds the gif nor
        /// shows the bar.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, int progress)
        {
            // Computed before the dispatch, so the lambda captures a fixed bool instead of testing
            // the text again.
            bool show = !string.IsNullOrEmpty(statusText);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // show/hide animation
                if (show && this.spnlWaitContent.Children.Count < 3 && progress < 0)
                {
                    // add animation
                    this.spnlWaitContent.Children.Add(new GifImage(new System.Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if ((!show || progress > 0) && this.spnlWaitContent.Children.Count > 2)
                {
                    // remove animation
                    this.spnlWaitContent.Children.RemoveAt(2);
                }

                // show/hide progress bar
                this.pgbWaitStatus.Visibility = (progress > 0 ? Visibility.Visible : Visibility.Collapsed);
                // Values outside 0 to 100 fall back to 0, so 150 shows an empty bar.
                this.pgbWaitStatus.Value = (progress >= 0 && progress <= 100 ? progress : 0);

                // show/hide dialog
                this.waitDlg.Visibility = (show ? Visibility.Visible : Visibility.Collapsed);

                // set status text
                this.txtWaitStatus.Text = statusText;
            }));
        }

        void UserControlStatistics_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshStatistics();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the CurentWindow to which this user Control is added.
        /// </summary>
        /// <value>The curent window.</value>
        public Window CurentWindow { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public String Title { get { return StringExt.GetStringFromResource("SystemUsage"); } set { } }

        #endregion

        #region Events

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The statistics view has nothing to confirm, so it always closes with true.
            this.CloseOutAction(true);
        }

        #endregion
    }
}
