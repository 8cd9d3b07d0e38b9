using System;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// The server's full-text indexing settings (when the indexer runs, how many files per job,
    /// how often the index is compacted). OK saves them as FullTextIndexingSettings.
    /// </summary>
    public partial class UserControlEditFtsSettings : UserControl, IClosableInPageControl
    {
        private ServerSettingsValues _settings;

        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlEditFtsSettings()
        {
            InitializeComponent();

            for (int hour = 0; hour < 24; hour++)
            {
                cmbStartHour.Items.Add(hour);
                cmbEndHour.Items.Add(hour);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _settings = new ServerSettingsValues();
            chkFtsEnabled.IsChecked = _settings.GetBool(SettingsServer.FtsEnabled);
            chkAlwaysOn.IsChecked = _settings.GetBool(SettingsServer.FtsAlwaysOn);
            cmbStartHour.SelectedItem = _settings.GetInt(SettingsServer.FtsStartHour, 18);
            cmbEndHour.SelectedItem = _settings.GetInt(SettingsServer.FtsEndHour, 6);
            txtDocumentAge.Text = _settings.GetInt(SettingsServer.FtsDocumentAgeMinutes, 0).ToString();
            txtJobSize.Text = _settings.GetInt(SettingsServer.FtsJobSize, 100).ToString();
            txtCompressionInterval.Text = _settings.GetInt(SettingsServer.FtsCompressionInterval, 24).ToString();
            pnlHours.IsEnabled = !chkAlwaysOn.IsChecked.GetValueOrDefault();

            Task.Factory.StartNew(() =>
            {
                long count = -1;
                this.CallServer("UserControl_Loaded", client => { count = client.DocGetFtsQueueCount(); });
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    txtQueueCount.Text = count >= 0 ? string.Format("{0} file(s) wait to be indexed.", count) : string.Empty;
                }));
            });
        }

        private void chkAlwaysOn_Changed(object sender, RoutedEventArgs e)
        {
            pnlHours.IsEnabled = !chkAlwaysOn.IsChecked.GetValueOrDefault();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int age, jobSize, compression;
            if (!int.TryParse(txtDocumentAge.Text, out age) || age < 0)
            {
                txtError.ShowText("The file age must be a whole number of minutes, 0 or more.");
                return;
            }
            if (!int.TryParse(txtJobSize.Text, out jobSize) || jobSize < 1)
            {
                txtError.ShowText("The files per job must be a whole number, 1 or more.");
                return;
            }
            if (!int.TryParse(txtCompressionInterval.Text, out compression) || compression < 0)
            {
                txtError.ShowText("The compaction interval must be a whole number of hours, 0 or more.");
                return;
            }

            _settings.Set(SettingsServer.FtsEnabled, chkFtsEnabled.IsChecked.GetValueOrDefault());
            _settings.Set(SettingsServer.FtsAlwaysOn, chkAlwaysOn.IsChecked.GetValueOrDefault());
            _settings.Set(SettingsServer.FtsStartHour, cmbStartHour.SelectedItem ?? 0);
            _settings.Set(SettingsServer.FtsEndHour, cmbEndHour.SelectedItem ?? 0);
            _settings.Set(SettingsServer.FtsDocumentAgeMinutes, age);
            _settings.Set(SettingsServer.FtsJobSize, jobSize);
            _settings.Set(SettingsServer.FtsCompressionInterval, compression);

            bool saved = false;
            this.CallServer("btnOk_Click", client => { saved = _settings.Save(client, AldenoServerSettingsType.FullTextIndexingSettings); });
            if (!saved)
            {
                txtError.ShowText("The settings could not be saved on the server.");
                return;
            }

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
            get { return "Full-Text Indexing Settings"; }
            set { }
        }

        #endregion
    }
}
