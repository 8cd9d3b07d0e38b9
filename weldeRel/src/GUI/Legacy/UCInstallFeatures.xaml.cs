/*
 * A WPF control that lines up one check box per optional feature with what is actually installed.
 * On load it detects each feature, mirrors the detected state into the check boxes, and enables
 * Apply only while some box differs from it. Applying copies the box values into plain bool fields
 * on the UI thread. A BackgroundWorker then installs or uninstalls each feature that differs and
 * returns the names of failed actions. On completion the control hides the wait dialog and reports
 * the outcome, then either closes out through CloseOutAction or reloads the detected state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Windows.Media.Animation;

using weldeRel.Ext;
using weldeRel.Install;
using weldeRel.Settings;

namespace weldeRel.GUI.Legacy
{
    public partial class UCInstallFeatures : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Snapshots of the check boxes taken by UpdateCrossThreadVariables before the worker
        /// starts, because the worker thread cannot read WPF controls.
        /// </summary>
        private bool InstallPrinter;
        private bool InstallScanner;
        private bool InstallOfficeAddin;
        private bool InstallSendTo;
        private bool InstallFoxitReader;
        private bool InstallQuickBooks;

        /// <summary>
        /// DoWork runs on a pool thread. RunWorkerCompleted comes back on the UI thread, which is
        /// where ApplyChanges starts it.
        /// </summary>
        private BackgroundWorker bgwApplyChanges = new BackgroundWorker();

        /// <summary>
        /// Set only by SetAllInstalled and never cleared here; while true, a finished apply skips
        /// the success box and closes out instead of reloading.
        /// </summary>
        private bool closeOnComplete;
        public event Action<bool> CloseOutAction;
        public Window CurentWindow { get; set; }
        /// <summary>
        /// The setter discards its value, so the title always comes from the resource.
        /// </summary>
        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("InstallFeaturesTitle");
            }
            set
            { }
        }

        public UCInstallFeatures()
        {
            InitializeComponent();
            // The QuickBooks row is only hidden. Its check box is still filled from detection and
            // compared, so it can still be acted on.
            if (ServerSettings.GetInstance(
                    UserSettings.Instance.MostRecentServer.Port).KeyEnabledQuickBooks)
            {
                spnlQuickBooks.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                spnlQuickBooks.Visibility = System.Windows.Visibility.Collapsed;
            }

            bgwApplyChanges.DoWork += bgwApplyChanges_DoWork;
            bgwApplyChanges.RunWorkerCompleted += bgwApplyChanges_RunWorkerCompleted;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            AldenoInstalls.Instance.Client.DetectInstall();
            LoadInitialState();
            UpdateAldenoDirDat();
        }

        /// <summary>
        /// Mirroring detection into the boxes leaves Apply disabled, unless the second detection
        /// inside HasUserChangedState reports something different.
        /// </summary>
        private void LoadInitialState()
        {
            DetectInstalls();
            chkPrinter.IsChecked = AldenoInstalls.Instance.Printer.Installed;
            chkScanner.IsChecked = AldenoInstalls.Instance.Scanner.Installed;
            chkOfficeAddin.IsChecked = AldenoInstalls.Instance.OfficeAddin.Installed;
            chkSendTo.IsChecked = AldenoInstalls.Instance.SendTo.Installed;
            chkFoxit.IsChecked = AldenoInstalls.Instance.FoxitPdfReader.Installed;
            chkQuickBooks.IsChecked = AldenoInstalls.Instance.QuickBooks.Installed;
            UpdateDisplay();
        }

        private void DetectInstalls()
        {
            AldenoInstalls.Instance.Printer.DetectInstall();
            AldenoInstalls.Instance.Scanner.DetectInstall();
            AldenoInstalls.Instance.OfficeAddin.DetectInstall();
            AldenoInstalls.Instance.SendTo.DetectInstall();
            AldenoInstalls.Instance.FoxitPdfReader.DetectInstall();
            AldenoInstalls.Instance.QuickBooks.DetectInstall();
        }

        /// <summary>
        /// Detection runs again so the comparison uses current system state. A null (indeterminate)
        /// box counts as changed: null != false is true.
        /// </summary>
        private bool HasUserChangedState()
        {
            DetectInstalls();

            if (chkPrinter.IsChecked != AldenoInstalls.Instance.Printer.Installed)
            {
                return true;
            }

            if (chkScanner.IsChecked != AldenoInstalls.Instance.Scanner.Installed)
            {
                return true;
            }

            if (chkOfficeAddin.IsChecked != AldenoInstalls.Instance.OfficeAddin.Installed)
            {
                return true;
            }

            if (chkSendTo.IsChecked != AldenoInstalls.Instance.SendTo.Installed)
            {
                return true;
            }

            if (chkFoxit.IsChecked != AldenoInstalls.Instance.FoxitPdfReader.Installed)
            {
                return true;
            }

            if (chkQuickBooks.IsChecked != AldenoInstalls.Instance.QuickBooks.Installed)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each call runs full detection on the UI thread.
        /// </summary>
        private void UpdateDisplay()
        {
            btnApply.IsEnabled = HasUserChangedState();
        }

        /// <summary>
        /// The QuickBooks box is left as it was unless the server enables that feature.
        /// </summary>
        private void SetProgramsChecked(bool isChecked)
        {
            chkPrinter.IsChecked = isChecked;
            chkScanner.IsChecked = isChecked;
            chkOfficeAddin.IsChecked = isChecked;
            chkSendTo.IsChecked = isChecked;
            chkFoxit.IsChecked = isChecked;
            if (ServerSettings.GetInstance(
                    UserSettings.Instance.MostRecentServer.Port).KeyEnabledQuickBooks)
            {
                chkQuickBooks.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// The guard re-detects, so Apply does nothing if the boxes already match the system. If
        /// the worker is still busy, RunWorkerAsync throws InvalidOperationException.
        /// </summary>
        private void ApplyChanges()
        {
            if (HasUserChangedState())
            {
                SetWaitDialogStatus(ResourceUtility.RetrieveResource("UCInstallFeaturesApplyingStatus"));
                UpdateCrossThreadVariables();
                bgwApplyChanges.RunWorkerAsync();
            }
        }

        /// <summary>
        /// GetValueOrDefault turns an indeterminate box into false, i.e. "not wanted". Combined
        /// with the null-counts-as-changed rule, a null box on an uninstalled feature enables
        /// Apply, yet the worker then does nothing for it.
        /// </summary>
        private void UpdateCrossThreadVariables()
        {
            InstallPrinter = chkPrinter.IsChecked.GetValueOrDefault();
            InstallScanner = chkScanner.IsChecked.GetValueOrDefault();
            InstallOfficeAddin = chkOfficeAddin.IsChecked.GetValueOrDefault();
            InstallSendTo = chkSendTo.IsChecked.GetValueOrDefault();
            InstallFoxitReader = chkFoxit.IsChecked.GetValueOrDefault();
            InstallQuickBooks = chkQuickBooks.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Writes the client install directory to the aldenoDir file
        /// when the client is installed
        /// </summary>
        private void UpdateAldenoDirDat()
        {
            try {
                // The file lives under CommonApplicationData\sybeLix\5. WriteAllText does not
                // create missing folders. That error, like any other here, is only logged.
                string fileLocal = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "sybeLix", "5");

                fileLocal = Path.Combine(fileLocal, "aldenoDir.dat");

                // The client is detected again so this method stands on its own. The file is
                // overwritten only when the client is found, otherwise it is left untouched.
                AldenoInstalls.Instance.Client.DetectInstall();
                if (AldenoInstalls.Instance.Client.Installed) {
                    File.WriteAllText(fileLocal, AldenoInstalls.Instance.Client.InstallDir);
                }
            } catch (Exception e) {
                Util.DebugLogger.WriteExceptionWithComments(e, "UpdateAldenoDirDat");
            }
        }

        #region Public Methods

        /// <summary>
        /// If every box already matches the system, ApplyChanges starts nothing, so no close
        /// happens, while closeOnComplete stays set for later applies.
        /// </summary>
        public void SetAllInstalled(bool install)
        {
            SetProgramsChecked(install);
            // Close after successful install 
            closeOnComplete = true;
            ApplyChanges();
        }

        #endregion Public Methods
        #region Privates

        #region UI Event Handlers

        /// <summary>
        /// A progress of -1 selects the animated bar instead of the determinate progress bar.
        /// </summary>
        private void SetWaitDialogStatus(string statusText)
        {
            SetWaitDialogStatus(statusText, -1);
        }

        /// <summary>
        /// Show or hide the wait dialog
        /// </summary>
        /// <param name="statusText">Blank string = hide</param>
        private void SetWaitDialogStatus(string statusText, int progress)
        {
            // The update is queued with BeginInvoke, so it can be requested from either thread but
            // runs later, not before this method returns.
            bool show = !String.IsNullOrEmpty(statusText);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The gif goes in as a third child only when fewer than three exist, and only
                // child index 2 is removed. For example, progress 50 removes the gif and shows the
                // bar at 50, while progress 0 with text changes neither and collapses the bar.
                if (show && (spnlWaitContent.Children.Count < 3) && progress < 0)
                {
                    spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/wait_bar.gif")));
                }
                else if ((!show) || progress > 0)
                {
                    if (spnlWaitContent.Children.Count > 2)
                    {
                        spnlWaitContent.Children.RemoveAt(2);
                    }
                }

                pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
                // Out-of-range values show as 0; the default -1 becomes 0 on the hidden bar.
                pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;
                waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                txtWaitStatus.Text = statusText;
                waitDlg.Refresh();
            }));
        }

        #endregion UI Event Handlers

        #region BackgroundWorker Event Handlers

        /// <summary>
        /// The wait dialog is hidden before any message box. An exception thrown by DoWork becomes
        /// a one-item list holding its message.
        /// </summary>
        private void bgwApplyChanges_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetWaitDialogStatus(String.Empty);

            List<string> resultList = e.Error != null ? new List<string> { e.Error.Message } : e.Result as List<string>;
            if (resultList != null)
            {
                // Failures are reported even when closing. For example, a failed printer install
                // shows the resource prefix followed by "Install Printer".
                if (resultList.Count == 0 && !closeOnComplete)
                {
                    MessageBox.Show(Application.Current.MainWindow, ResourceUtility.RetrieveResource("AllFeaturesAppliedSuccessfully"), ResourceUtility.RetrieveResource("SybeLix"));
                }
                else if (resultList.Count > 0)
                {
                    string failedActions = ResourceUtility.RetrieveResource("TheFollowingActionsFailed");
                    failedActions += String.Join("\n", resultList.ToArray());
                    MessageBox.Show(Application.Current.MainWindow, failedActions, ResourceUtility.RetrieveResource("SybeLix"));
                }
            }

            // Reloading re-detects, so after partial failures the boxes show what actually ended
            // up installed.
            if (closeOnComplete)
            {
                CloseOut(true);
            }
            else
            {
                LoadInitialState();
            }
        }

        /// <summary>
        /// Features run in a fixed order: printer, scanner, Office add-in, SendTo, Foxit reader,
        /// QuickBooks. Each is installed when wanted and absent, uninstalled when unwanted and
        /// present, and otherwise left alone. A false return records a fixed English action name
        /// and the loop goes on. An exception ends the run and arrives as e.Error.
        /// </summary>
        private void bgwApplyChanges_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string> resultList = new List<string>();
            DetectInstalls();

            if (InstallPrinter)
            {
                if (!AldenoInstalls.Instance.Printer.Installed)
                {
                    if (!AldenoInstalls.Instance.Printer.Install())
                    {
                        resultList.Add("Install Printer");
                    }
                }
            }
            else
            {
                if (AldenoInstalls.Instance.Printer.Installed)
                {
                    if (!AldenoInstalls.Instance.Printer.Uninstall())
                    {
                        resultList.Add("Uninstall Printer");
                    }
                }
            }

            if (InstallScanner)
            {
                if (!AldenoInstalls.Instance.Scanner.Installed)
                {
                    if (!AldenoInstalls.Instance.Scanner.Install())
                    {
                        resultList.Add("Install Scanner");
                    }
                }
            }
            else
            {
                if (AldenoInstalls.Instance.Scanner.Installed)
                {
                    if (!AldenoInstalls.Instance.Scanner.Uninstall())
                    {
                        resultList.Add("Uninstall Scanner");
                    }
                }
            }

            if (InstallOfficeAddin)
            {
                if (!AldenoInstalls.Instance.OfficeAddin.Installed)
                {
                    if (!AldenoInstalls.Instance.OfficeAddin.Install())
                    {
                        resultList.Add("Install Office Addin");
                    }
                }
            }
            else
            {
                if (AldenoInstalls.Instance.OfficeAddin.Installed)
                {
                    if (!AldenoInstalls.Instance.OfficeAddin.Uninstall())
                    {
                        resultList.Add("Uninstall Office Addin");
                    }
                }
            }

            if (InstallSendTo)
            {
                if (!AldenoInstalls.Instance.SendTo.Installed)
                {
                    if (!AldenoInstalls.Instance.SendTo.Install())
                    {
                        resultList.Add("Install SendTo");
                    }
                }
            }
            else
            {
                if (AldenoInstalls.Instance.SendTo.Installed)
                {
                    if (!AldenoInstalls.Instance.SendTo.Uninstall())
                    {
                        resultList.Add("Uninstall SendTo");
                    }
                }
            }

            if (InstallFoxitReader)
            {
                if (!AldenoInstalls.Instance.FoxitPdfReader.Installed)
                {
                    if (!AldenoInstalls.Instance.FoxitPdfReader.Install())
                    {
                        resultList.Add("Install Foxit PDF Reader");
                    }
                }
            }
            else
            {
                if (AldenoInstalls.Instance.FoxitPdfReader.Installed)
                {
                    if (!AldenoInstalls.Instance.FoxitPdfReader.Uninstall())
                    {
                        resultList.Add("Uninstall Foxit PDF Reader");
                    }
                }
            }

            if (InstallQuickBooks)
            {
                if (!AldenoInstalls.Instance.QuickBooks.Installed)
                {
                    if (!AldenoInstalls.Instance.QuickBooks.Install())
                    {
                        resultList.Add("Install QuickBooks Integration");
                    }
                }
            }
            else
            {
                if (AldenoInstalls.Instance.QuickBooks.Installed)
                {
                    if (!AldenoInstalls.Instance.QuickBooks.Uninstall())
                    {
                        resultList.Add("Uninstall QuickBooks Integration");
                    }
                }
            }

            // Read back in bgwApplyChanges_RunWorkerCompleted, where an empty list means every
            // action succeeded.
            e.Result = resultList;
        }

        #endregion BackgroundWorker Event Handlers

        #region User Event Handlers

        /// <summary>
        /// Closes without applying pending changes, still passing true.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseOut(true);
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// The boxes are changed in code, so Apply's enabled state is recomputed explicitly.
        /// </summary>
        private void btnNone_Click(object sender, RoutedEventArgs e)
        {
            SetProgramsChecked(false);
            UpdateDisplay();
        }

        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            SetProgramsChecked(true);
            UpdateDisplay();
        }

        /// <summary>
        /// Recomputes Apply's enabled state from the current boxes against fresh detection.
        /// </summary>
        private void setting_Checked(object sender, RoutedEventArgs e)
        {
            UpdateDisplay();
        }

        #endregion User Event Handlers

        #endregion Privates

        #region InPageEditor Implementation

        /// <summary>
        /// Does nothing without subscribers; the result is handed to each one.
        /// </summary>
        private void CloseOut(bool result)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction.Invoke(result);
            }
        }

        #endregion InPageEditor Implementation
    }
}
