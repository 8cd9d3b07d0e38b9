using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Exports drawers of a cabinet, with their folders and files, into a Windows folder
    /// (AldenoImportExport.ExportToWindows, which downloads each file from the server).
    /// </summary>
    public partial class UserControlExportToWindows : UserControl, IClosableInPageControl
    {
        private List<CheckItem<AldenoDrawer>> _drawers = new List<CheckItem<AldenoDrawer>>();
        private bool _exporting;

        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlExportToWindows()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                List<AldenoCabinet> cabinets = new List<AldenoCabinet>();
                this.CallServer("UserControl_Loaded", client =>
                {
                    cabinets = (client.CabinetGetList(true, GetCabinetsOption.ExsitingCabinets) ?? new AldenoCabinet[0])
                        .OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToList();
                });
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    cmbCabinets.ItemsSource = cabinets;
                    if (cabinets.Count > 0)
                        cmbCabinets.SelectedIndex = 0;
                }));
            });
        }

        private void cmbCabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cabinet = cmbCabinets.SelectedItem as AldenoCabinet;
            lstDrawers.ItemsSource = null;
            if (cabinet == null)
                return;

            txtStatus.Text = "Loading the drawers...";
            Task.Factory.StartNew(() =>
            {
                List<AldenoDrawer> drawers = new List<AldenoDrawer>();
                this.CallServer("cmbCabinets_SelectionChanged", client =>
                {
                    AldenoDirectoriesAndFiles content = client.DocGetAllNonPurgedDrawersByCabinet(cabinet.CabinetID);
                    if (content != null && content.Drawers != null)
                        drawers = content.Drawers.OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase).ToList();
                });
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _drawers = drawers.Select(d => new CheckItem<AldenoDrawer> { Item = d, IsChecked = true }).ToList();
                    lstDrawers.ItemsSource = _drawers;
                    txtStatus.Text = string.Format("{0} drawer(s)", _drawers.Count);
                }));
            });
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = txtExportDirectory.Text;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                txtExportDirectory.Text = dlg.SelectedPath;
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _drawers.ForEach(d => d.IsChecked = true);
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            _drawers.ForEach(d => d.IsChecked = false);
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            txtError.Visibility = Visibility.Collapsed;
            string directory = (txtExportDirectory.Text ?? string.Empty).Trim();
            if (directory.Length == 0 || !Directory.Exists(directory))
            {
                txtError.ShowText("Please choose an existing Windows folder.");
                return;
            }
            List<AldenoDoc> docs = _drawers.Where(d => d.IsChecked).Select(d => (AldenoDoc)d.Item).ToList();
            if (docs.Count == 0)
            {
                txtError.ShowText("Please choose at least one drawer.");
                return;
            }

            bool exportMetaData = chkExportMetaData.IsChecked.GetValueOrDefault();
            bool overwrite = chkOverwrite.IsChecked.GetValueOrDefault();
            int port = UserSettings.Instance.MostRecentServer.Port;

            SetExporting(true);
            Task.Factory.StartNew(() =>
            {
                List<string> messages;
                try
                {
                    messages = AldenoImportExport.ExportToWindows(port, directory, docs, exportMetaData, overwrite,
                        p => Dispatcher.BeginInvoke((Action)(() => { pgbStatus.Value = p; })), false);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, "UserControlExportToWindows export");
                    messages = new List<string> { ex.Message };
                }

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetExporting(false);
                    if (messages != null && messages.Count > 0)
                    {
                        txtStatus.Text = "The export finished with errors.";
                        var sb = new StringBuilder();
                        sb.Append("UserControlExportToWindowsErrorsOccurred".GetStringFromResource());
                        messages.ForEach(m => sb.AppendFormat("\t- {0}\n", m));
                        weldeRel.GUI.Client.WindowExceptionViewer.Show(Window.GetWindow(this), sb.ToString());
                    }
                    else
                    {
                        txtStatus.Text = string.Format("The drawers were exported to {0}.", directory);
                    }
                }));
            });
        }

        private void SetExporting(bool exporting)
        {
            _exporting = exporting;
            btnExport.IsEnabled = !exporting;
            btnClose.IsEnabled = !exporting;
            cmbCabinets.IsEnabled = !exporting;
            lstDrawers.IsEnabled = !exporting;
            pgbStatus.Value = 0;
            pgbStatus.Visibility = exporting ? Visibility.Visible : Visibility.Collapsed;
            if (exporting)
                txtStatus.Text = "Exporting...";
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (!_exporting)
                CloseOutAction(true);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Export to Windows"; }
            set { }
        }

        #endregion
    }
}
