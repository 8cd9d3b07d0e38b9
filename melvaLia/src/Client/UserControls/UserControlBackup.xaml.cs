/*
 * Shows the server's backup settings, lets the user edit them and sends them back. On load,
 * outside design mode, LoadSettingsFromServer is queued at background priority and fills the
 * checkbox, start time, path and schedule buttons from one server call. The save button checks the
 * start time, then queues SaveBackupSettings, which rebuilds the settings from the controls and
 * raises CloseOutAction(true) only when the server reports success. The other button raises
 * CloseOutAction(false).
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.ServiceModel;

using weldeRel.Util;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls {
	/// <summary>
	/// Interaction logic for UserControlBackup.xaml
	/// </summary>
	public partial class UserControlBackup : UserControl, IClosableInPageControl {
		public Window CurentWindow { get; set; }
		public String Title {	get { return StringExt.GetStringFromResource("BackupTitle"); }	set {	} }
		/// <summary>
		/// Starts as an empty delegate, so raising it needs no null check even with no subscribers.
		/// </summary>
		public event Action<bool> CloseOutAction = delegate (bool b) { };

		public UserControlBackup()	{
			this.InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			bool inDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
			if (!inDesignMode) {
				// Queued rather than run inline, so loading finishes before the server call is
				// made.
				this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(LoadSettingsFromServer));
			} 
		}

		private void LoadSettingsFromServer() {
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
				try {
					BackupSettings bk = client.BackupGetSettings();
					chkEnabled.IsChecked = bk.BackupEnabled;
					// "t" is the current culture's short time pattern, such as 9:30 AM, which the
					// pattern in IsInfoValid accepts.
					BackupStartTime.Text = bk.BackupStartTime.ToString("t");
					BackupPath.Text = bk.BackupPath;
					int backupPeriod = bk.BackupPeriod;
					// Hourly mode is told apart only by BackupHours above 0. A period that is
					// neither 24 nor 168 leaves every radio button as it was.
					if (bk.BackupHours > 0) {
						rbHour.IsChecked = true;
						txtblkHours.Text = bk.BackupHours.ToString();
					} else if (backupPeriod == 24) {
						rbDay.IsChecked = true;
					} else if (backupPeriod == 168) {
						rbWeek.IsChecked = true;
					}
					// Runs after the checkbox is set, so the options panel's enabled state matches
					// the loaded value.
					EnableOptions();

				} catch (EndpointNotFoundException e) {
					DebugLogger.WriteLine("UserControlBackup", "Failed to talk to server in LoadSettingsFromServer");
					DebugLogger.WriteException(e);
				} catch (FaultException<AldenoServerError> error) {
					AldenoUtil.RunServerErrorHandler(error.Detail);
				}
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e) {
			if (IsInfoValid()) {
				this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(SaveBackupSettings));
			} 
		}

		private void Button_Click_1(object sender, RoutedEventArgs e) {
			CloseOutAction(false);
		}

		private bool IsInfoValid() {
			bool isValid = true;
			// Both error labels are hidden first, so a message from an earlier attempt does not
			// stay on screen.
			lblStartTimeError.Visibility = Visibility.Hidden;
			lblStartTimeFormatError.Visibility = Visibility.Hidden;

			if (String.IsNullOrEmpty(BackupStartTime.Text)) {
				isValid = false;
				lblStartTimeError.Visibility = Visibility.Visible;
			} else if (!Regex.IsMatch(BackupStartTime.Text, @"^[1][0-2]:[0-5][0-9][ ]?(am|pm|AM|PM)$|^[0]?[0-9]:[0-5][0-9][ ]?(am|pm|AM|PM)$|^[0-1]?[0-9]:[0-5][0-9]$|^[2][0-3]:[0-5][0-9]$")) {
				isValid = false;
				lblStartTimeFormatError.Visibility = Visibility.Visible;
			}

			return isValid;
		}

		private void SaveBackupSettings() {
			int backupPeriod = 0;

			BackupSettings bk = new BackupSettings() { BackupPath = BackupPath.Text, BackupEnabled = chkEnabled.IsChecked.Value, };
			if (BackupStartTime.Text != "") {
				// When only a time is given, Convert.ToDateTime fills in today's date.
				bk.BackupStartTime = Convert.ToDateTime(BackupStartTime.Text);
			}

			// The period is in hours: 24 for daily, 168 for weekly, or the typed count for hourly.
			// Daily and weekly set BackupHours to 0 so the loader does not read them as hourly.
			// With no button checked, the period is sent as 0.
			if (rbHour.IsChecked == true) {
				// Empty or non-numeric text in txtblkHours leaves the panel open without saving.
				if (!int.TryParse(txtblkHours.Text, out backupPeriod)) {
					return;
				}
				bk.BackupHours = backupPeriod;
			} else if (rbDay.IsChecked == true) {
				backupPeriod = 24;
				bk.BackupHours = 0;
			} else if (rbWeek.IsChecked == true) {
				backupPeriod = 168;
				bk.BackupHours = 0;
			}
			bk.BackupPeriod = backupPeriod;
			bool success = false;
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
				try {
					success = client.BackupSaveSettings(bk);
				} catch (EndpointNotFoundException e) {
					DebugLogger.WriteLine("UserControlBackup", "Failed to talk to server in SaveBackupSettings");
					DebugLogger.WriteException(e);
				} catch (FaultException<AldenoServerError> error) {
					AldenoUtil.RunServerErrorHandler(error.Detail);
				}
			}

			// A failed or faulted call leaves the panel open so the user can try again.
			if (success) {
				CloseOutAction(true);
			}
		}

		private void EnableOptions() {
			spnlBackupOptions.IsEnabled = chkEnabled.IsChecked.Value;
		}

		private void chkEnabled_Checked(object sender, RoutedEventArgs e) {
			EnableOptions();
		}

		private void chkEnabled_Unchecked(object sender, RoutedEventArgs e) {
			EnableOptions();
		}

		private void rbHour_Checked(object sender, RoutedEventArgs e) {
			// The hours box accepts input only while hourly mode is selected.
			txtblkHours.IsEnabled= true;
			txtblkHours.Focus();
		}

		private void rbHour_Unchecked(object sender, RoutedEventArgs e) {
			txtblkHours.IsEnabled = false;
		}

	}
}
