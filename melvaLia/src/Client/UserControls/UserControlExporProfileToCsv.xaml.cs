using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Writes the profile data of the drawers, folders and files of the chosen cabinets into a
    /// CSV file in a Windows folder (ExportProfileDataToCsv, one line per item, one column per
    /// attribute).
    /// </summary>
    public partial class UserControlExporProfileToCsv : UserControl, IClosableInPageControl
    {
        private List<CheckItem<AldenoCabinet>> _cabinets = new List<CheckItem<AldenoCabinet>>();
        private bool _exporting;

        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlExporProfileToCsv()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtStatus.Text = "Loading the cabinets...";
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
                    _cabinets = cabinets.Select(c => new CheckItem<AldenoCabinet> { Item = c }).ToList();
                    lstCabinets.ItemsSource = _cabinets;
                    txtStatus.Text = string.Empty;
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
            _cabinets.ForEach(c => c.IsChecked = true);
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            _cabinets.ForEach(c => c.IsChecked = false);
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
            List<AldenoCabinet> cabinets = _cabinets.Where(c => c.IsChecked).Select(c => c.Item).ToList();
            if (cabinets.Count == 0)
            {
                txtError.ShowText("Please choose at least one cabinet.");
                return;
            }

            bool drawers = chkDrawers.IsChecked.GetValueOrDefault();
            bool folders = chkFolders.IsChecked.GetValueOrDefault();
            bool files = chkFiles.IsChecked.GetValueOrDefault();

            SetExporting(true);
            Task.Factory.StartNew(() =>
            {
                List<string> errors = ExportProfileDataToCsv.ExportProfileData(directory, "Exported Profile Data.csv", cabinets, drawers, folders, files);
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    SetExporting(false);
                    if (errors != null && errors.Count > 0)
                    {
                        txtStatus.Text = string.Empty;
                        txtError.ShowText(string.Join(Environment.NewLine, errors));
                    }
                    else
                    {
                        txtStatus.Text = string.Format("The profile data was written to {0}.", directory);
                    }
                }));
            });
        }

        private void SetExporting(bool exporting)
        {
            _exporting = exporting;
            btnExport.IsEnabled = !exporting;
            btnClose.IsEnabled = !exporting;
            lstCabinets.IsEnabled = !exporting;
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
            get { return "Export Profile Data to CSV"; }
            set { }
        }

        #endregion
    }
}
