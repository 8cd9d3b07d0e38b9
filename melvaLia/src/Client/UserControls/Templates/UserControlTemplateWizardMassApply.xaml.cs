/*
 * Lets the user tick drawers in a cabinet tree and applies the selected templates to all of them
 * in one server job. The constructor fetches the cabinets and queues one tree view per cabinet
 * onto the dispatcher. The checkbox handlers keep DrawersToApplyTemplateTo and the cabinet ticks
 * in step. Apply sends selectedTemplateIds with that drawer list to the server, then polls the
 * job's progress once a second on a pool thread while a nested dispatcher frame keeps the UI
 * responsive, and raises Apply only after polling ends.
 */
#pragma warning disable 1591

namespace melvaLia.GUI.Client.UserControls.Templates
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using weldeRel.Ext;
    using aldenoShareFileApi.Models.Items;
    using Infragistics.Controls.Menus;
    using weldeRel.GUI;
    using weldeRel.Util;
    using System.ServiceModel;
    using weldeRel.Commands;
    using System.Collections.Generic;
    using weldeRel.Data;
    using System.Collections.ObjectModel;
    using weldeRel.Data.FolderTemplates;
    /// <summary>
    /// Interaction logic for UserControlTemplateWizardMassApply.xaml
    /// </summary>
    public partial class UserControlTemplateWizardMassApply : UserControl
    {
        #region Fields
        /// <summary>
        /// Raised only after the bulk job has been polled to 100 percent or has failed, because
        /// StartMassApplyProcess does not return until then.
        /// </summary>
        public event Action Apply;
        public event Action Cancel;
        public event Action Back;
        /// <summary>
        /// Drawer DocIDs gathered by the checkbox handlers; adding does not filter duplicates, and
        /// List.Remove drops one occurrence per call.
        /// </summary>
        public List<long> DrawersToApplyTemplateTo;
        /// <summary>
        /// Read only when the cabinet views are built during construction, so setting
        /// HideMelreRaFolders afterwards has no effect on cabinets already loaded.
        /// </summary>
        private bool _hideMelreRaFolders = true;
        private IAldenoTreeViewContentLoadable _selectedNode;
        #endregion

        #region Properties

        /// <summary>
        /// Template IDs sent to the server with the drawer list; nothing in this class writes to
        /// it.
        /// </summary>
        public List<long> selectedTemplateIds = new List<long>();

        public bool HideMelreRaFolders
        {
            set { _hideMelreRaFolders = value; }
        }
        public ObservableCollection<CabinetTreeViewView> CabinetCollection { get; set; }

        public IAldenoTreeViewContentLoadable SelectedNode
        {
            get { return _selectedNode; }

        }
        #endregion

        #region C'Tor

        public UserControlTemplateWizardMassApply()
        {
            InitializeComponent();
            DrawersToApplyTemplateTo = new List<long>();
            CabinetCollection = new ObservableCollection<CabinetTreeViewView>();
            // The cabinet views are queued with BeginInvoke, so they join CabinetCollection after
            // the constructor returns and reach the bindings through the collection's change
            // notifications.
            LoadCabinetsFromServer();
            this.DataContext = this;
        }

        private void LoadCabinetsFromServer()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var cabinets = client.CabinetGetList(true, GetCabinetsOption.List);
                    if (cabinets.Count() > 0)
                    {
                        foreach (var cabinet in cabinets)
                        {
                            if (cabinet.CabinetID > 0)
                            {
                                Dispatcher.BeginInvoke(new Action<AldenoCabinet>(c =>
                               {
                                   var cabVeiw = new CabinetTreeViewView(c, _hideMelreRaFolders);
                                   cabVeiw.LoadContentFromServer(false);
                                   CabinetCollection.Add(cabVeiw);
                               }), cabinet);
                            }
                        }
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    // A missing endpoint is only logged and leaves the tree empty; exception types
                    // other than the two caught here propagate out of the constructor.
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> fx)
                {
                    fx.Detail.RunServerErrorHandler();
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }
        #endregion

        #region Event Handling
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Back();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // With no drawers ticked the click does nothing; otherwise Apply is raised after
            // StartMassApplyProcess returns, whether the job finished or an error was shown.
            if (DrawersToApplyTemplateTo.Count() > 0)
            {
                StartMassApplyProcess();
                Apply();
            }
        }

        /// <summary>
        /// Runs on the UI thread and waits, while still pumping it, until the server reports 100
        /// percent; Refresh is called first so the wait overlay is drawn before the loop starts.
        /// </summary>
        private void StartMassApplyProcess()
        {
            try
            {
                waitDlg.Visibility = Visibility.Visible;

                txtWaitStatus.Text = string.Format("Applying Templates to {0} Drawers...", DrawersToApplyTemplateTo.Count());

                waitDlg.Refresh();

                var jobCode = string.Empty;

                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    jobCode = client.DocMassApplyTemplatesByDrawerID(selectedTemplateIds, DrawersToApplyTemplateTo, true, true);
                }
                int progress = 0;

                var frame = new DispatcherFrame();
                // Each pass waits one second and then asks the server; the loop ends at the first
                // reading of 100 or more, and a failed call ends the task with that exception.
                var poll = Task.Run(() =>
                {
                    while (progress < 100)
                    {
                        Thread.Sleep(1000);
                        progress = UpdateJobStatus(jobCode);
                    }
                });
                // Clearing Continue ends the nested frame whether the poll finished or threw, so
                // PushFrame returns in both cases.
                poll.ContinueWith(t => { frame.Continue = false; });
                // PushFrame runs a nested message loop, so the UI keeps redrawing and handling
                // input while this method is still on the stack.
                Dispatcher.PushFrame(frame);
                // Rethrows any exception from the poll task so the catch below logs it and shows
                // the error message.
                poll.GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                DebugLogger.WriteException(ex);
                MessageBox.Show("ErrorApplyingTemplates".GetStringFromResource());
            }

        }

        /// <summary>
        /// Runs on the poll task, off the UI thread, with a new client per poll; once the job
        /// reports 100 it asks SetWaitDialogStatus to hide the wait overlay.
        /// </summary>
        private int UpdateJobStatus(string jobCode)
        {
            var progress = 0;
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                progress = client.DocGetMassApplyTemplateByDrawerIDsProgress(jobCode);
                if (progress == 100)
                    SetWaitDialogStatus("Applying Templates ......", progress, false);
            }
            return progress;
        }

        /// <summary>
        /// Marshals every control change to the UI thread. The third child of spnlWaitContent is
        /// the animated bar image, added only when showing with progress of 0 or less and removed
        /// when hiding or when progress is positive. Example: the final call with 100 and show
        /// false removes the image, sets the bar to 100 and collapses waitDlg.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (show && spnlWaitContent.Children.Count < 3 && progress <= 0)
                {
                    spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if ((!show || (progress > 0)) && spnlWaitContent.Children.Count > 2)
                {
                    spnlWaitContent.Children.RemoveAt(2);
                }

                // A progress of -1 or lower hides the bar; values outside 0 to 100 show it at 0.
                pgbWaitStatus.Visibility = (progress > -1) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;

                waitDlg.Visibility = ((show) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
                txtWaitStatus.Text = statusText;
            }));
        }

        private void CabinetCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = (sender as CheckBox);
            var node = treeViewCabinetAndFolders.ActiveNode.Data as CabinetTreeViewView;

            if (cb.IsChecked.Value)
            {
                // The cabinet comes from the tree's active node, not the sender. Ticking it ticks
                // and adds all of its drawers only when none is already ticked; otherwise the
                // partial choice is left as it is.
                if (node.Children.Where(x => x.IsChecked == true).FirstOrDefault() == null)
                {
                    foreach (var child in node.Children)
                    {
                        child.IsChecked = true;
                        DrawersToApplyTemplateTo.Add(child.DocID);
                    }
                }
            }
            else
            {
                foreach (var child in node.Children)
                {
                    child.IsChecked = false;
                    DrawersToApplyTemplateTo.Remove(child.DocID);
                }
            }

        }

        private void DrawerCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var cb = (sender as CheckBox);
            var temp = treeViewCabinetAndFolders.ActiveNode.Data as AldenoDrawerTreeViewView;
            var node = CabinetCollection.Where(d => d.CabID == temp.CabID).FirstOrDefault();
            if (cb.IsChecked.Value)
            {
                DrawersToApplyTemplateTo.Add(temp.DocID);
                if (node.IsChecked.Value == false)
                {
                    node.IsChecked = true;
                }
                    
            }
            else
            {
                DrawersToApplyTemplateTo.Remove(temp.DocID);
                // The cabinet is cleared only when none of its drawers is still ticked. Example:
                // with drawers A and B ticked, clearing A leaves the cabinet ticked, and clearing
                // B then clears it.
                if (CabinetCollection.Where(c => c.CabID == temp.CabID).Select(d => d.Children.Where(b => b.IsChecked == true).FirstOrDefault()).FirstOrDefault() == null)
                {
                    node.IsChecked = false;
                }
            }

            
        }
        #endregion

        #region Helper Functions

        internal void ReOrderCabinetsByName()
        {
            // ToList takes the sorted snapshot before Clear, because OrderBy is evaluated lazily
            // and would otherwise read the emptied collection; refilling the same instance keeps
            // bindings attached.
            var tempCabs = CabinetCollection.OrderBy(x => x.DisplayName).ToList();
            CabinetCollection.Clear();
            foreach(var cab in tempCabs)
                CabinetCollection.Add(cab);
        }
        #endregion
    }
}
#pragma warning restore 1591
