/*
 * Lets the user choose where retained documents go: a Windows folder, or another cabinet with
 * either the same path structure or a new archive drawer. The read-only properties read the radio
 * buttons, path text box and cabinet combo box directly, so the wizard gets current values
 * whenever it asks. On load, the cabinet list is fetched on a worker task, with cabinet ID 0 and
 * the current cabinet left out, and bound back on the UI thread; when none is left, the cabinet
 * option is hidden. CanGoNext checks the Windows folder only, and offers to create it when it is
 * missing.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System;

using weldeRel.Data;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.Util;
using System.Threading.Tasks;
using System.ServiceModel;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for PageRetentionMoveLocation.xaml
    /// </summary>
    public partial class PageRetentionMoveLocation : Page, IWizardPage
    {
        // Properties
        public Boolean MoveToWindows { get { return rdbWindows.IsChecked.GetValueOrDefault(); } }
        /// <summary>
        /// A radio button's IsChecked is a nullable bool; GetValueOrDefault turns null into false.
        /// </summary>
        public Boolean MoveToCabinet { get { return rdbCabinet.IsChecked.GetValueOrDefault(); } }
        public Boolean CreateArchiveDrawer { get { return rdbCreateNewArchiveDrawer.IsChecked.GetValueOrDefault(); } }
        public Boolean CopyPathStructure { get { return rdbCopyPathStructure.IsChecked.GetValueOrDefault(); } }
        public String StoragePath { get { return txtStoragePath.Text; } }
        /// <summary>
        /// Null when the list is empty or nothing is selected.
        /// </summary>
        public AldenoCabinet DestinationCabinet { get { return cmbCabinets.SelectedItem as AldenoCabinet; } }
        /// <summary>
        /// Set by the caller before loading so that this cabinet is left out of the choices.
        /// </summary>
        public Int64 CurrentCabinetId { get; set; }

        // IWizardPage
        public bool IsWorking { get; set; }

        public PageRetentionMoveLocation()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(PageRetentionMoveLocation_Loaded);
        }

        /// <summary>
        /// Fills the instruction text's placeholder with the lower-cased suggestion; any action
        /// other than Move or Copy leaves it empty.
        /// </summary>
        public PageRetentionMoveLocation(SuggestedRetentionAction action)
            : this()
        {
            String suggestion;
            switch (action)
            {
                case SuggestedRetentionAction.Move: suggestion = "SuggestedRetentionActionMove".GetStringFromResource(); break;
                case SuggestedRetentionAction.Copy: suggestion = "SuggestedRetentionActionCopy".GetStringFromResource(); break;
                default: suggestion = String.Empty; break;
            }
            
            txtInstruction.Text = String.Format(txtInstruction.Text, suggestion.ToLower());
        }

        public void RefreshCabinets()
        {
            // Runs the server call off the UI thread; the result comes back through the
            // dispatcher.
            Task.Factory.StartNew(() => ReloadCabinetsFromServer());
        }

        private void ReloadCabinetsFromServer()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoCabinet> cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, GetCabinetsOption.AllForUser));
                    // Find returns null when no cabinet matches, and Remove(null) then removes
                    // nothing.
                    cabinets.Remove(cabinets.Find(c => c.CabinetID == 0));
                    cabinets.Remove(cabinets.Find(c => c.CabinetID == CurrentCabinetId));

                    Dispatcher.BeginInvoke(new Action(() => {
                        // With no other cabinet left, the cabinet panel is replaced by the
                        // no-cabinet message and the combo box stays unbound.
                        if (cabinets.Count < 1)
                        {
                            HideCabinetOption();
                            return;
                        }

                        cmbCabinets.ItemsSource = cabinets;
                        // Selects the first cabinet so DestinationCabinet is not null after
                        // loading.
                        cmbCabinets.SelectedIndex = 0;
                    }));
                }
                catch (System.ServiceModel.EndpointNotFoundException ex) { DebugLogger.WriteException(ex); }
                catch (System.ServiceModel.FaultException<AldenoServerError> err) { err.Detail.RunServerErrorHandler(); }
                finally { client.Close(); }
            }
        }

        private void HideCabinetOption()
        {
            pnlCabinet.Visibility = Visibility.Collapsed;
            txtNoCabinet.Visibility = Visibility.Visible;
        }

        private void PageRetentionMoveLocation_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshCabinets();
        }

        private void btnBrowseRootPath_Click(object sender, RoutedEventArgs e)
        {
            // A Windows Forms folder dialog; the chosen path only replaces the text box when the
            // user clicks OK.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "SelectLocationToStoreFiles".GetStringFromResource();
            dlg.ShowNewFolderButton = true;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtStoragePath.Text = dlg.SelectedPath;
            }
        }

        #region IWizardPage Members

        public bool CanGoNext()
        {
            // Only the Windows destination is checked; the cabinet choice always passes.
            if (rdbWindows.IsChecked.GetValueOrDefault())
            {
                Boolean exists = false;
                String path = txtStoragePath.Text;
                // An empty path fails without a prompt and shows the error text.
                if (!String.IsNullOrEmpty(path))
                {
                    try
                    {
                        // A missing folder is offered for creation; whether the user says yes or
                        // no, the check below decides the result.
                        if (!System.IO.Directory.Exists(path))
                        {
                            var result = MessageBox.Show(Application.Current.MainWindow, "PageRetentionMoveLocationCreateDirectoryMessage".GetStringFromResource(), "PageRetentionMoveLocationCreateDirectory".GetStringFromResource(), MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                try { System.IO.Directory.CreateDirectory(path); }
                                catch (UnauthorizedAccessException) { MessageBox.Show(Application.Current.MainWindow, "UnableToCreateDirectoryMessage".GetStringFromResource(), "UnableToCreateDirectoryCaption".GetStringFromResource(), MessageBoxButton.OK, MessageBoxImage.Error); }
                            }
                        }
                        // Checked again after any creation attempt; any exception from the checks
                        // or the dialog counts as the folder not existing.
                        exists = System.IO.Directory.Exists(path);
                    }
                    catch (Exception) { exists = false; }
                }
                // The error text is shown only while the folder is missing, and hidden again once
                // it exists.
                txtErrorWindows.Visibility = exists ? Visibility.Collapsed : Visibility.Visible;
                return exists;
            }            
            return true;
        }

        public bool CanRevisit()
        {
            return true;
        }

        public event Action WorkStarted;

        public event Action<bool> WorkEnded;

        public event Action NextTriggered;

        public WizardItemStatus GetStatus()
        {
            return WizardItemStatus.Completed;
        }

        public string GetStatusText()
        {
            return String.Empty;
        }

        /// <summary>
        /// Starts no background work, so there is nothing to stop.
        /// </summary>
        public void Cancel()
        {
            // Nothing really to cancel here
        }

        #endregion
    }
}
