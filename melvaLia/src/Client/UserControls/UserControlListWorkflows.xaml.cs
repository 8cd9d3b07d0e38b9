/*
 * Displays workflows in a data grid, with a wait overlay shown while they load. On Loaded,
 * RefreshWorkflows loads them on a background task, then rebinds the grid and clears the overlay.
 * Because UI work runs off the UI thread, every grid or overlay change is queued through the
 * Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Infragistics.Windows.DataPresenter;
using weldeRel.Util;
using System.Threading.Tasks;
using System.Windows.Input;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlListWorkflows.xaml
    /// </summary>
    public partial class UserControlListWorkflows : UserControl
    {
        #region SelectedWorkflow

        public WorkflowModel SelectedWorkflow
        {
            get
            {
                if (this.xamDataGridWorkflows.SelectedItems.Records.Count > 0)
                {
                    // With several rows selected, only the first selected record's item is
                    // returned.
                    return (this.xamDataGridWorkflows.SelectedItems.Records[0] as DataRecord).DataItem as WorkflowModel;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region Constructor

        public UserControlListWorkflows()
        {
            InitializeComponent();
            this.Loaded += UserControlListWorkflows_Loaded;
        }

        #endregion

        #region Methods

        #region Public

        public void RefreshWorkflows()
        {
            SetWaitDialogStatus("Loading workflows...");
            // Each continuation runs whether or not the previous task faulted, so the overlay is
            // cleared even when loading throws.
            Task.Factory.StartNew(() => WorkflowModel.LoadAllWorkflows())
                .ContinueWith((t) =>
                {
                    // This only queues the rebind; the overlay clear queued afterwards then runs
                    // after it on the UI thread.
                    RefreshWorkflowList();
                    return;
                }).ContinueWith((t) =>
                {
                    SetWaitDialogStatus(string.Empty);
                    return;
                });
        }

        #endregion
        #region Private

        private void RefreshWorkflowList()
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    try
                    {
                        // Clearing first forces the grid to rebind even when AllWorkflows is the
                        // same collection instance as before.
                        this.xamDataGridWorkflows.DataSource = null;
                        this.xamDataGridWorkflows.DataSource = WorkflowModel.AllWorkflows;
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.WriteExceptionWithComments(ex, "Attempting to bind workflow list");
                    }
                }));
        }

        private void SetWaitDialogStatus(string statusText)
        {
            // An empty string hides the overlay; any text shows it with progress -1, meaning the
            // animated bar instead of a percentage.
            this.SetWaitDialogStatus(statusText, -1, !string.IsNullOrEmpty(statusText));
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            this.SetWaitDialogStatus(statusText, -1, show);
        }

        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    try
                    {
                        // The animation is the third child, so it is added only while fewer than
                        // three exist, and repeated calls never stack copies.
                        if (show && this.spnlWaitContent.Children.Count < 3 && progress < 0)
                        {
                            GifImage gifImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
                            this.spnlWaitContent.Children.Add(gifImage);
                        }
                        else if (!show || progress > 0)
                        {
                            // Hiding, or switching to a percentage, removes the third child, which
                            // is the animation.
                            if (this.spnlWaitContent.Children.Count > 2)
                                this.spnlWaitContent.Children.RemoveAt(2);
                        }

                        this.pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
                        // Out-of-range values fall back to 0, e.g. 150 or -1 both give 0, while
                        // the bar itself appears only for progress above 0.
                        this.pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;

                        this.waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                        this.txtWaitStatus.Text = statusText;
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.WriteExceptionWithComments(ex, "Why would there be an exception here!?!?! It doesn't make sense!!!");
                    }
                }));
        }

        #endregion

        #endregion

        #region Events

        private void UserControlListWorkflows_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshWorkflows();
        }

        private void xamDataGridWorkflows_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click routes the edit command with this control as its target and no
            // parameter.
            weldeRel.GUI.aldenoCommands.EditWorkflow.Execute(null, this);
        }

        #endregion
    }
}
