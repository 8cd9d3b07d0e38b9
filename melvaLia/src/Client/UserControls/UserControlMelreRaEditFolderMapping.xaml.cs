using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.GUI.Client.Views;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Maps a drawer or folder to a MelreRa folder. Select asks the driver for a destination, which
    /// comes back through SetSelectedDestination; Save stores the mapping on the server and closes
    /// with its result, Cancel closes with false.
    /// </summary>
    public partial class UserControlMelreRaEditFolderMapping : UserControl
    {
        public event Action<bool> Close = delegate { };
        public event Action Select = delegate { };

        private AldenoMelreRaFolderModel melreRaFolder;

        public UserControlMelreRaEditFolderMapping()
        {
            InitializeComponent();
        }

        public AldenoMelreRaFolderModel MelreRaFolder
        {
            get
            {
                return melreRaFolder;
            }
            set
            {
                melreRaFolder = value;
                txtMessage.Visibility = Visibility.Collapsed;
                ShowFolder();
            }
        }

        /// <summary>
        /// The chosen MelreRa folder becomes the mapping; nothing is stored before Save.
        /// </summary>
        public void SetSelectedDestination(MelreRaSearchResultView destination)
        {
            if (melreRaFolder == null || destination == null)
                return;

            melreRaFolder.MappedFolderId = destination.FolderId;
            melreRaFolder.MappedFolderName = destination.Name;
            melreRaFolder.MappedAccountUid = UserSettings.Instance.MelreRaAdminAccountUid;
            ShowFolder();
        }

        private void ShowFolder()
        {
            tbFolderName.Text = string.Empty;
            tbMappedFolderName.Text = melreRaFolder != null ? melreRaFolder.MappedFolderName : string.Empty;
            if (melreRaFolder == null)
                return;

            // The link holds only the drawer's id; its name is read from the server.
            long drawerId = melreRaFolder.Folder.ALDENODrawerID;
            Task.Factory.StartNew(() =>
            {
                string name = null;
                try
                {
                    using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                    {
                        AldenoDoc drawer = client.DocGetAldenoDoc(drawerId);
                        name = drawer != null ? drawer.DisplayName : null;
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                }
                Dispatcher.BeginInvoke(new Action(() => tbFolderName.Text = name ?? string.Empty));
            });
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            Select();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        /// <summary>
        /// Saved on a worker task; a failed save is shown and the control stays open.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (melreRaFolder == null || string.IsNullOrEmpty(melreRaFolder.MappedFolderName))
            {
                txtMessage.ShowText(StringExt.GetStringFromResource("PleaseSelectDrawerOrFolder"));
                return;
            }

            waitDlg.Visibility = Visibility.Visible;
            AldenoMelreRaFolderModel folder = melreRaFolder;
            Task.Factory.StartNew(() =>
            {
                bool saved = false;
                try
                {
                    saved = folder.SaveNewMapping();
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    waitDlg.Visibility = Visibility.Collapsed;
                    if (saved)
                        Close(true);
                    else
                        txtMessage.ShowText(string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToMap"), folder.MappedFolderName));
                }));
            });
        }
    }
}
