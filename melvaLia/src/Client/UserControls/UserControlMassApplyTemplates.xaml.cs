/*
 * Applies chosen folder templates to one cabinet in bulk through a server job. On Loaded, a
 * BackgroundWorker fetches the active templates of every passed cabinet into a dictionary keyed by
 * cabinet ID, then selects the preset or first cabinet and closes if nothing came back. Changing
 * the cabinet refills the template list from that dictionary. OK copies the selection and options
 * into fields, then a second worker starts the job and polls its progress while
 * SetWaitDialogStatus updates the wait overlay through the dispatcher. On completion, the selected
 * cabinet is refreshed and the control closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Data.FolderTemplates;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMassApplyTemplates.xaml
    /// </summary>
    public partial class UserControlMassApplyTemplates : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Filled once from the constructor's list and used as the cabinet combo box's items.
        /// </summary>
        public ObservableCollection<AldenoCabinetModel> Cabinets { get; set; }
        /// <summary>
        /// Templates of the currently selected cabinet, rebuilt on every selection change.
        /// </summary>
        public ObservableCollection<Template> CabinetTemplates { get; set; }

        /// <summary>
        /// -1 means no preselection; after that it follows the combo box and names the job's target
        /// cabinet.
        /// </summary>
        private long selectedCabinetId;
        /// <summary>
        /// Maps cabinet ID to its active templates; a cabinet without an entry shows the
        /// noActiveTemplates placeholder.
        /// </summary>
        Dictionary<long, List<Template>> templates = new Dictionary<long, List<Template>>();
        /// <summary>
        /// Rebuilt in btnOk_Click just before the worker starts, and read by the worker thread.
        /// </summary>
        List<long> selectedTemplateIds = new List<long>();
        bool checkForExistingFolders;
        bool allCabinetsHaveActiveTemplates = true;

        /// <summary>
        /// Placeholder entry with ID -1; btnOk_Click recognises it by reference, not by value.
        /// </summary>
        private Template noActiveTemplates = new Template(-1, StringExt.GetStringFromResource("NoActiveTemplates"), "", -1, false, 0);

        public UserControlMassApplyTemplates(List<AldenoCabinetModel> cabinetList, long selectedCabinetId)
        {
            InitializeComponent();
            this.Cabinets = new ObservableCollection<AldenoCabinetModel>();
            this.CabinetTemplates = new ObservableCollection<Template>();

            foreach (var cabinet in cabinetList)
            {
                if (cabinet.ActiveTemplates.Count < 1)
                    allCabinetsHaveActiveTemplates = false;
                this.Cabinets.Add(cabinet);
            }

            this.selectedCabinetId = selectedCabinetId;

            // DataContext is set last, after both collections exist, so bindings see the filled
            // collections.
            this.DataContext = this;
        }


        /// <summary>
        /// Runs on the worker thread from UserControl_Loaded. On failure it logs the error and
        /// shows a message, leaving templates as it was.
        /// </summary>
        public void LoadTemplates()
        {
            List<long> cabinetIds = new List<long>();
            foreach (AldenoCabinetModel cabinetModel in Cabinets)
            {
                cabinetIds.Add(cabinetModel.CabID);
            }

            using (ServerTasksClient svc = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // With no cabinets the server is not called and templates stays the empty
                    // dictionary.
                    if (cabinetIds.Count > 0)
                        templates = svc.TemplateGetActiveTemplates(cabinetIds);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                    MessageBox.Show(StringExt.GetStringFromResource("ErrorLoadingTemplates"));
                }
            }
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            // A progress of -1 means no percentage is known, so the bar stays hidden.
            SetWaitDialogStatus(statusText, -1, show);
        }

        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            // Work is posted through the dispatcher, so this can be called from the worker thread,
            // as UpdateJobStatus does.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // configure content of dialog, but do it once...
                if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
                {
                    spnlWaitContent.Children.Add(new weldeRel.GUI.GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if (!show || progress > 0)
                {
                    if (spnlWaitContent.Children.Count > 2)
                        spnlWaitContent.Children.RemoveAt(2);
                }

                // Progress 0 shows an empty bar, and values above 100 are drawn as 0.
                pgbWaitStatus.Visibility = (progress > -1 ? Visibility.Visible : Visibility.Collapsed);
                pgbWaitStatus.Value = (progress >= 0 && progress <= 100 ? progress : 0);
                waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                txtWaitStatus.Text = statusText;
            }));
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetWaitDialogStatus(StringExt.GetStringFromResource("LoadingTemplates") + "...", true);
            BackgroundWorker getTemplatesWorker = new BackgroundWorker();
            getTemplatesWorker.DoWork += (s, a) =>
            {
                LoadTemplates();
            };
            // BackgroundWorker raises this on the UI thread when it was started there, so the
            // combo box and message box can be touched directly.
            getTemplatesWorker.RunWorkerCompleted += (s, a) =>
            {
                if (Cabinets.Count > 0)
                {
                    if(selectedCabinetId != -1)
                    {
                        // selectedCabinetId must match a cabinet in the list, because First throws
                        // when none does.
                        AldenoCabinetModel selectedCabinet = Cabinets.First(cabinet => cabinet.CabID == selectedCabinetId);
                        // Setting SelectedItem raises cbxCabinets_SelectionChanged, which fills
                        // CabinetTemplates.
                        this.cbxCabinets.SelectedItem = selectedCabinet;
                    }
                    else
                    {
                        this.cbxCabinets.SelectedItem = Cabinets[0];
                    }
                    // An empty dictionary means the server returned no templates or loading
                    // failed; either way the control closes with true after the message.
                    if (templates.Count < 1)
                    {
                        MessageBox.Show(CurentWindow, StringExt.GetStringFromResource("UserControlApplyTemplateOnLoadNoActiveTemplatesMessageBox"), Application.Current.MainWindow.Title, MessageBoxButton.OK);

                        CallClosing(true);
                    }
                }
                SetWaitDialogStatus(string.Empty, false);
            };
            getTemplatesWorker.RunWorkerAsync();
        }

        private void cbxCabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CabinetTemplates.Clear();
            txtErrorMessage.Visibility = Visibility.Hidden;

            AldenoCabinetModel selectedCab = this.cbxCabinets.SelectedItem as AldenoCabinetModel;
            // Assumes a cabinet is selected; the ID set here is the target that
            // bgWorker_ApplyTemplate later sends.
            selectedCabinetId = selectedCab.CabID;

            List<Template> cabTemplates = null;

            if (templates.TryGetValue(selectedCab.CabID, out cabTemplates))
            {
                cabTemplates.ForEach(template =>
                {
                    CabinetTemplates.Add(template);
                });
            }
            else
            {
                CabinetTemplates.Add(noActiveTemplates);
            }

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (lbxTemplates.SelectedItems.Count == 0)
            {
                txtErrorMessage.Text = StringExt.GetStringFromResource("NoTemplateSelected");
                txtErrorMessage.Visibility = Visibility.Visible;
                return;
            }

            // A cabinet with no templates lists only the placeholder, and selecting it passes the
            // first check, so this second check stops it.
            if (CabinetTemplates.Count == 1 && CabinetTemplates[0] == noActiveTemplates)
            {
                txtErrorMessage.Text = StringExt.GetStringFromResource("NoTemplateSelected");
                txtErrorMessage.Visibility = Visibility.Visible;
                return;
            }

            txtErrorMessage.Visibility = Visibility.Hidden;

            selectedTemplateIds.Clear();
            // Only TIDs are kept, so the worker thread never touches list box items.
            foreach (var item in lbxTemplates.SelectedItems)
            {
                Template tmp = item as Template;
                selectedTemplateIds.Add(tmp.TID);
            }

            // Progress 0 shows the bar at zero instead of the animated image.
            SetWaitDialogStatus(StringExt.GetStringFromResource("ApplyingTemplates") + "...", 0, true);

            // The first entry of the permissions combo box means overwrite; the flag reaches the
            // worker as its argument.
            bool overwritePermissions = cbxApplyPermisionsMethod.SelectedIndex == 0;
            // An unchecked or indeterminate box counts as false.
            checkForExistingFolders = chkCheckForExistingFolders.IsChecked.GetValueOrDefault();

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += bgWorker_ApplyTemplate;
            worker.RunWorkerCompleted += bgWorker_ApplyTemplateCompleted;
            worker.RunWorkerAsync(overwritePermissions);
        }

        /// <summary>
        /// Runs on the UI thread even after a failed apply, because bgWorker_ApplyTemplate handles
        /// its own exceptions.
        /// </summary>
        private void bgWorker_ApplyTemplateCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AldenoCabinetModel cabinetModel = this.cbxCabinets.SelectedItem as AldenoCabinetModel;

            cabinetModel.Refresh();
            cabinetModel.RefreshDrawerView();

            CallClosing(true);
        }

        /// <summary>
        /// Starts the server job, keeps its job code, then polls with a fresh client every five
        /// seconds until the reported progress reaches at least 100.
        /// </summary>
        private void bgWorker_ApplyTemplate(object sender, DoWorkEventArgs e)
        {
            try
            {
                string jobCode = string.Empty;
                using (ServerTasksClient svc = ServerTaskClientExt.GetServerTaskClient())
                {
                    // e.Argument is the boxed overwritePermissions flag passed to RunWorkerAsync.
                    jobCode = svc.DocMassApplyTemplates(selectedTemplateIds, selectedCabinetId, (bool)e.Argument, checkForExistingFolders);
                }

                int jobProgress = 0;
                while (jobProgress < 100)
                {
                    // The first poll comes only after a wait, so even a job that finishes at once
                    // costs five seconds.
                    System.Threading.Thread.Sleep(5000);
                    jobProgress = UpdateJobStatus(jobCode);
                }
            }
            catch (Exception ex)
            {
                DebugLogger.WriteException(ex);
                MessageBox.Show(StringExt.GetStringFromResource("ErrorApplyingTemplates"));
            }
        }

        /// <summary>
        /// Opens its own client for each poll, pushes the value to the overlay, and returns it to
        /// end or continue the polling loop.
        /// </summary>
        private int UpdateJobStatus(string jobCode)
        {
            int jobProgress = 0;

            using (ServerTasksClient svc = ServerTaskClientExt.GetServerTaskClient())
            {
                jobProgress = svc.DocGetMassApplyTemplatesProgress(jobCode);
                SetWaitDialogStatus(StringExt.GetStringFromResource("ApplyingTemplates") + "...", jobProgress, true);
            }

            return jobProgress;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        #region IClosableInPageControl Members

        /// <summary>
        /// Unlike the other controls, this has no default handler, so CallClosing checks for null
        /// before raising it.
        /// </summary>
        public event Action<bool> CloseOutAction;
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }
        public string Title { get { return StringExt.GetStringFromResource("MassApplyTemplates"); } set { } }

        #endregion


    }
}
