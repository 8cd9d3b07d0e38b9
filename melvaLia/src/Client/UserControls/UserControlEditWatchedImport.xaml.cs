using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Edits a watched import: the Windows folder the server watches, the drawer or folder the
    /// files are stored in, and whether existing files are imported and originals deleted. OK
    /// writes the values into Import and saves it on the server; the list then shows it.
    /// </summary>
    public partial class UserControlEditWatchedImport : UserControl, IClosableInPageControl
    {
        private long _destinationDocId;

        public event Action<bool> CloseOutAction = (b) => { };

        public AldenoWatchedImportModel Import { get; private set; }

        public UserControlEditWatchedImport(AldenoWatchedImportModel import)
        {
            InitializeComponent();

            Import = import;
            txtWindowsDirPath.Text = import.WindowsDirPath;
            _destinationDocId = import.Import.DestinationDocId;
            txtDestination.Text = _destinationDocId > 0 ? _destinationDocId.ToString() : string.Empty;
            chkImportExisting.IsChecked = import.Import.ImportExisting;
            chkDeleteOriginal.IsChecked = import.Import.DeleteOriginal;
        }

        private void btnBrowseWindowsDir_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = txtWindowsDirPath.Text;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                txtWindowsDirPath.Text = dlg.SelectedPath;
            }
        }

        private void btnBrowseDestination_Click(object sender, RoutedEventArgs e)
        {
            UserControlSelectDrawerFolder picker = new UserControlSelectDrawerFolder();
            picker.Title = "Select store location";
            WindowModalDialog dialog = new WindowModalDialog(picker);
            if (dialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault() && picker.SelectedDocId > 0)
            {
                _destinationDocId = picker.SelectedDocId;
                txtDestination.Text = picker.SelectedNode != null ? picker.SelectedNode.FullPath : _destinationDocId.ToString();
            }
        }

        /// <summary>
        /// The folder must exist on this machine (the server's, since watched imports are edited
        /// there) and a destination must be chosen.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string path = (txtWindowsDirPath.Text ?? string.Empty).Trim();
            if (path.Length == 0 || !Directory.Exists(path))
            {
                txtError.ShowText("Please choose an existing Windows folder.");
                return;
            }
            if (_destinationDocId <= 0)
            {
                txtError.ShowText("Please choose where the files are stored.");
                return;
            }

            Import.WindowsDirPath = path;
            Import.Import.DestinationDocId = _destinationDocId;
            Import.Import.ImportExisting = chkImportExisting.IsChecked.GetValueOrDefault();
            Import.Import.DeleteOriginal = chkDeleteOriginal.IsChecked.GetValueOrDefault();
            Import.Save();

            CloseOutAction(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Watched Import"; }
            set { }
        }

        #endregion
    }
}
