using System;
using System.Collections.Generic;
using System.Linq;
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
    /// The server's OCR settings (when and how the OCR service runs), its status with run/pause,
    /// and queuing every file of a cabinet for OCR. OK saves the settings as OcrSettings.
    /// Without an OCR licence key the settings cannot be turned on.
    /// </summary>
    public partial class UserControlEditOcrSettings : UserControl, IClosableInPageControl
    {
        private ServerSettingsValues _settings;

        public event Action<bool> CloseOutAction = (b) => { };

        /// <summary>
        /// The cabinets offered for queuing (the ones in the main window's cabinet tree).
        /// </summary>
        public List<AldenoCabinetModel> Cabinets { get; set; }

        public UserControlEditOcrSettings()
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
            cmbCabinets.ItemsSource = Cabinets ?? new List<AldenoCabinetModel>();
            if (cmbCabinets.Items.Count > 0)
                cmbCabinets.SelectedIndex = 0;

            _settings = new ServerSettingsValues();
            chkOcrEnabled.IsChecked = _settings.GetBool(SettingsServer.OcrEnabled);
            chkAlwaysOn.IsChecked = _settings.GetBool(SettingsServer.OcrAlwaysOn);
            cmbStartHour.SelectedItem = _settings.GetInt(SettingsServer.OcrStartHour, 18);
            cmbEndHour.SelectedItem = _settings.GetInt(SettingsServer.OcrEndHour, 6);
            txtDocumentAge.Text = _settings.GetInt(SettingsServer.OcrDocumentAgeMinutes, 0).ToString();
            chkMultiCore.IsChecked = _settings.GetBool(SettingsServer.OcrUseMultiCoreSupport);
            chkEngineLog.IsChecked = _settings.GetBool(SettingsServer.OcrOutputEngineLog);
            pnlHours.IsEnabled = !chkAlwaysOn.IsChecked.GetValueOrDefault();

            if (!IsOcrLicensed())
            {
                txtNotLicensed.Visibility = Visibility.Visible;
                chkOcrEnabled.IsChecked = false;
                chkOcrEnabled.IsEnabled = false;
                btnRun.IsEnabled = false;
                btnQueueCabinet.IsEnabled = false;
            }

            RefreshStatus();
        }

        private static bool IsOcrLicensed()
        {
            ServerSettings s = ServerSettings.Instance;
            return s.KeyEnabledOCR120K || s.KeyEnabledOCR300K || s.KeyEnabledOCR600K
                || s.KeyEnabledOCR12M || s.KeyEnabledOCR18M || s.KeyEnabledOCR24M;
        }

        private void chkAlwaysOn_Changed(object sender, RoutedEventArgs e)
        {
            pnlHours.IsEnabled = !chkAlwaysOn.IsChecked.GetValueOrDefault();
        }

        #region Status

        private void RefreshStatus()
        {
            txtStatus.Text = "Reading the OCR status...";
            Task.Factory.StartNew(() =>
            {
                string text = "The OCR status could not be read.";
                OcrStatus status = OcrStatus.NoService;
                this.CallServer("RefreshStatus", client =>
                {
                    status = client.OcrGetStatus();
                    long remaining = client.OcrGetRemainingCount();
                    text = string.Format("{0}; {1} page(s) remaining in the queue.", StatusText(status), remaining);
                });
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    txtStatus.Text = text;
                    btnPause.IsEnabled = status == OcrStatus.Running;
                    btnRun.IsEnabled = status != OcrStatus.Running && IsOcrLicensed();
                }));
            });
        }

        private static string StatusText(OcrStatus status)
        {
            switch (status)
            {
                case OcrStatus.Running: return "OCR is running";
                case OcrStatus.Paused: return "OCR is paused";
                case OcrStatus.NotRunning: return "OCR is not running";
                default: return "The OCR service cannot be reached";
            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            this.CallServer("btnRun_Click", client => client.OcrRun());
            RefreshStatus();
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            this.CallServer("btnPause_Click", client => client.OcrPause());
            RefreshStatus();
        }

        #endregion

        private void btnQueueCabinet_Click(object sender, RoutedEventArgs e)
        {
            var cabinet = cmbCabinets.SelectedItem as AldenoCabinetModel;
            if (cabinet == null)
                return;

            bool queued = false;
            this.CallServer("btnQueueCabinet_Click", client => { queued = client.CabinetAddAllFilesToOcrQueue(cabinet.CabinetID); });
            MessageBox.Show(Window.GetWindow(this),
                queued ? string.Format("The files of {0} were added to the OCR queue.", cabinet.DisplayName)
                       : string.Format("The files of {0} could not be added to the OCR queue.", cabinet.DisplayName));
            RefreshStatus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int age;
            if (!int.TryParse(txtDocumentAge.Text, out age) || age < 0)
            {
                txtError.ShowText("The file age must be a whole number of minutes, 0 or more.");
                return;
            }

            _settings.Set(SettingsServer.OcrEnabled, chkOcrEnabled.IsChecked.GetValueOrDefault() && IsOcrLicensed());
            _settings.Set(SettingsServer.OcrAlwaysOn, chkAlwaysOn.IsChecked.GetValueOrDefault());
            _settings.Set(SettingsServer.OcrStartHour, cmbStartHour.SelectedItem ?? 0);
            _settings.Set(SettingsServer.OcrEndHour, cmbEndHour.SelectedItem ?? 0);
            _settings.Set(SettingsServer.OcrDocumentAgeMinutes, age);
            _settings.Set(SettingsServer.OcrUseMultiCoreSupport, chkMultiCore.IsChecked.GetValueOrDefault());
            _settings.Set(SettingsServer.OcrOutputEngineLog, chkEngineLog.IsChecked.GetValueOrDefault());

            bool saved = false;
            this.CallServer("btnOk_Click", client => { saved = _settings.Save(client, AldenoServerSettingsType.OcrSettings); });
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
            get { return "OCR Settings"; }
            set { }
        }

        #endregion
    }
}
