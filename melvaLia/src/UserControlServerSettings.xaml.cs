/*
 * Edits the server configuration held in the shared ServerSettings.Instance object, which is the
 * page's DataContext, so bound controls change it directly while the page is open. The constructor
 * records several values at open time: OCR key state, previewer, workflow port, database provider
 * and audit tracking. OK_Click compares those values with the current ones to decide on restart
 * notices, the OCR switch and the argument to the save call. Feature-key strings from the add,
 * delete and download dialogs pass through UpdateFeatureKeys into UpdateKeyEnabledStuff, which
 * rewrites the KeyEnabled flags and refreshes the grid. Profile lists and SQL connection tests run
 * on thread-pool tasks and return their results to the UI through Dispatcher.BeginInvoke. OK saves
 * the tab contents and sends the settings to the server, Cancel reloads them from the server, and
 * both end in CallClosing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using weldeRel.Classes;
using weldeRel.Classes.AldenoTool;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Install;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client.UserControls;
using weldeRel.Classes.Util;

namespace melvaLia.GUI
{
	/// <summary>
	/// Interaction logic for UserControlServerSettings.xaml
	/// </summary>
	public partial class UserControlServerSettings : UserControl, IClosableInPageControl, System.ComponentModel.INotifyPropertyChanged
	{
        #region Call backs
		/// <summary>
		/// Receives true when the page closes through OK and false when it closes through Cancel.
		/// </summary>
		public event Action<bool> CloseOutAction;
		public delegate void DialogClosingDelegate();
		public event DialogClosingDelegate DialogClosing;
		/// <summary>
		/// Raises DialogClosing first and then CloseOutAction with the result; each is null-checked
		/// because a host may subscribe to only one of them.
		/// </summary>
		private void CallClosing(bool result)
		{
			if (DialogClosing != null)
			{
				DialogClosing();
			}
			if(CloseOutAction != null)
			{
				CloseOutAction(result);
			}

		}
		#endregion

		#region IClosablePageControl Members
		public Window CurentWindow { get; set; }

		/// <summary>
		/// The text always comes from the resource table, and the empty setter silently discards
		/// any assigned value.
		/// </summary>
		public string Title
		{
			get { return StringExt.GetStringFromResource("ServerSettingsTitle"); }
			set { }
		}
		#endregion

        #region Properties

		/// <summary>
		/// Previewer chosen when the page opened; OK_Click compares against it to decide whether to
		/// show the restart notice.
		/// </summary>
		private AldenoPreviewProvider _currentPreviewer;
		/// <summary>
		/// Workflow port at open time, compared in OK_Click for the same restart notice.
		/// </summary>
		private int _currentWorkflowPort;
		/// <summary>
		/// Whether audit tracking was possible at open (or at the last refresh); OK_Click passes
		/// true to the save only when this was true and tracking is no longer possible.
		/// </summary>
		private bool trackedAuditLogs;
		/// <summary>
		/// True when any of the six OCR tier keys was enabled at open, so OK_Click switches OCR on
		/// only when an OCR key is newly added.
		/// </summary>
		private bool ocrWasKeyEnabled;
        
        /// <summary>
        /// This handles whether the radio button should be enabled to track user activity within HIPAA
        /// </summary>
        public bool CanTrackUserActions
        {
            get { return ServerSettings.Instance.KeyEnabledHIPAACompliance; }
            set
            {
                bool keyChanged = ServerSettings.Instance.KeyEnabledHIPAACompliance != value;
                ServerSettings.Instance.KeyEnabledHIPAACompliance = value;
                Changed("CanTrackUserActions");
                // Tracking follows the key when the key changes; setting the same value again keeps
                // the user's checkbox choice.
                if (keyChanged)
                    TrackUserActions = value;
            }
        }

		/// <summary>
		/// This handles whether this can use Active Directory grants you permission to enter AD config values. Note the KeyEnabled functions fo rthe other properties does this
		/// </summary>
		public bool CanUseActiveDirectory { get { return ServerSettings.Instance.KeyEnabledActiveDirectory; } }

		public bool CanUseZonalOCR { get { return ServerSettings.Instance.KeyEnabledZonalOCR; } }

		public bool CanUseQuickBooks { get { return ServerSettings.Instance.KeyEnabledQuickBooks; } }

		/// <summary>
        /// This handles whether we should be logging user data into the database. This is specific to a HIPAA org.
        /// </summary>
        public bool TrackUserActions
        {
            get { return ServerSettings.Instance.TrackUserActionsInAuditLogs; }
            set
            {
                ServerSettings.Instance.TrackUserActionsInAuditLogs = value;
                Changed("TrackUserActions");
            }
        }

		/// <summary>
		/// This functionality limits the number of folders/files we show in a client cabinet based on what permission a group has to access a folder.
		/// </summary>
		public bool InheritOnlyParentDirectoryPermissions
		{
			get { return ServerSettings.Instance.InheritOnlyParentDirectoryPermissions; }
			set
			{
				ServerSettings.Instance.InheritOnlyParentDirectoryPermissions = value;
				Changed("InheritOnlyParentDirectoryPermissions");
			}
		}
		
		#endregion

		/// <summary>
		/// The parameterless form opens the page in wizard mode.
		/// </summary>
		public UserControlServerSettings():this(true){ }

		/// <summary>
		/// Starts as an empty lambda, so the ?.Invoke in the migration checkbox handler runs
		/// something even when no host replaces it.
		/// </summary>
		public Action OnTeldarixMigrationRollback = () => { };

		/// <summary>
		/// The snapshot fields must be read here, before any key dialog changes the settings,
		/// because OK_Click compares against them. The wizard flag selects which buttons and panels
		/// are available.
		/// </summary>
		public UserControlServerSettings(bool isServerWizard)
		{
			InitializeComponent();
			this.SetControlAppearance(isServerWizard);
			DataContext = ServerSettings.Instance;
			// Recorded once here and refreshed only by RefreshServerSettings, so later key changes
			// on this page do not move the baseline.
			this.trackedAuditLogs = ServerSettings.Instance.CanTrackAuditLogs();

			this.ConfigurePreviewerOptions();
			this.ConfigureMsSqlAuthenticationMethods();

			// Example: a page opened with only the 300K tier key gives true, and OK_Click will
			// then leave OcrEnabled alone while any tier key remains.
			this.ocrWasKeyEnabled = ServerSettings.Instance.KeyEnabledOCR120K || ServerSettings.Instance.KeyEnabledOCR300K || ServerSettings.Instance.KeyEnabledOCR600K || ServerSettings.Instance.KeyEnabledOCR12M || ServerSettings.Instance.KeyEnabledOCR18M || ServerSettings.Instance.KeyEnabledOCR24M;
            //Locks the path if we are not the server
            txtNewCabinetDefaultPath.IsEnabled = ServerTaskClientExt.CheckIfServer();
            btnBrowseRootPath.IsEnabled = ServerTaskClientExt.CheckIfServer();

			xamDataGridFeatureKeys.DataSource = ServerSettings.Instance.FetureKeyDecorators;
			// The integration tab appears only when the configured folder path exists as a
			// directory; an empty or missing path collapses it.
			this.tabAccpacIntegration.Visibility = StringExt.IsExistingDirectoryPath(ServerSettings.Instance.AccpacFolderPath) ? Visibility.Visible : Visibility.Collapsed;

			// Compared in SaveDatabaseTab; when the selection differs at save time, the restart
			// notice is shown and the administrator move runs.
			this._originalDbSelection = ServerSettings.Instance.SelectedDatabaseProvider;
			this._currentWorkflowPort = ServerSettings.Instance.WorkflowServerPort;

			this.SetupDatabaseProvidersCombobox();

			ShowSubscriptionDaysRemaining();

			// In wizard mode the migration checkbox is shown, and the cache is reloaded from the
			// database before it is read, so the box shows the stored flag rather than a cached
			// one.
			if(isServerWizard)
			{
				this.chkMigrationCompleteFlag.Visibility = System.Windows.Visibility.Visible;
				ServerSettings.Instance.PopulateCacheFromDB();
				this.chkMigrationCompleteFlag.IsChecked = ServerSettings.Instance.TeldarixMigrationCompleted;
			}
        }

		/// <summary>
		/// In wizard mode the key-assignment button is hidden (it still takes up layout space) and
		/// the workflow settings are editable; otherwise the reverse applies.
		/// </summary>
		private void SetControlAppearance(bool isServerWizard)
		{
			if (isServerWizard)
			{
				this.btnAssignKeys.Visibility = Visibility.Hidden;
				this.spWorkflowSettings.IsEnabled = true;
			}
			else
			{
				this.btnAssignKeys.Visibility = Visibility.Visible;
				this.spWorkflowSettings.IsEnabled = false;
			}
		}

		/// <summary>
		/// Shows exactly one of the legacy and Adobe radio buttons, depending on whether the legacy
		/// viewer is usable. When this machine is the server it checks locally; otherwise it asks
		/// the server over the task client.
		/// </summary>
		private void ConfigurePreviewerOptions()
		{
			var isRunningCommands = ServerTaskClientExt.CheckIfServer();
			this._currentPreviewer = ServerSettings.Instance.SelectedPreviewProvider;
			this.DrarivanInstallBtn.IsEnabled = isRunningCommands;

			// On a client machine the installer button stays disabled, and the check goes through
			// the server.
			if (!isRunningCommands)
			{
				using (var client = ServerTaskClientExt.GetServerTaskClient())
				{
                    // Without a client, only the legacy option is hidden; the Adobe button keeps
                    // whatever state the XAML gave it.
                    if (client != null)
					{
						if (client.ServerLegacyViewerValid())
						{
							this.radioLegacyBtn.IsEnabled = true;
							this.radioLegacyBtn.Visibility = Visibility.Visible;

							this.radioAdobeBtn.IsEnabled = false;
							this.radioAdobeBtn.Visibility = Visibility.Collapsed;
						}
						else
						{
							this.radioLegacyBtn.IsEnabled = false;
							this.radioLegacyBtn.Visibility = Visibility.Collapsed;

							this.radioAdobeBtn.IsEnabled = true;
							this.radioAdobeBtn.Visibility = Visibility.Visible;
						}
					}
					else
					{
					    this.radioLegacyBtn.IsEnabled = false;
					    this.radioLegacyBtn.Visibility = Visibility.Collapsed;							
					}
				}
			}
            else
            {
				if (DirectoryExt.LegacyViewerValid())
				{
					this.radioLegacyBtn.IsEnabled = true;
					this.radioLegacyBtn.Visibility = Visibility.Visible;

					this.radioAdobeBtn.IsEnabled = false;
					this.radioAdobeBtn.Visibility = Visibility.Collapsed;
				}
				else
				{
					this.radioLegacyBtn.IsEnabled = false;
					this.radioLegacyBtn.Visibility = Visibility.Collapsed;

					this.radioAdobeBtn.IsEnabled = true;
					this.radioAdobeBtn.Visibility = Visibility.Visible;
				}
            }
		}

		/// <summary>
		/// The radio pairs are set from the two authentication flags instead of being bound, so
		/// each pair starts with exactly one button checked. Their Checked handlers then write the
		/// flags back.
		/// </summary>
		private void ConfigureMsSqlAuthenticationMethods()
		{
			this.rdbMsSqlIntegratedAuthentication.IsChecked = ServerSettings.Instance.MsSqlIntegratedAuthentication;
			this.rdbMsSqlUseSqlAuthentication.IsChecked = !ServerSettings.Instance.MsSqlIntegratedAuthentication;
			this.rdbMsSqlIntegratedAuthenticationWF.IsChecked = ServerSettings.Instance.WorkflowMsSqlIntegratedAuthentication;
			this.rdbMsSqlUseSqlAuthenticationWF.IsChecked = !ServerSettings.Instance.WorkflowMsSqlIntegratedAuthentication;
		}
        /// <summary>
        /// Returns true only when more than two installed services have display names containing
        /// the fixed text. For example, three matches give true and two give false.
        /// </summary>
        private bool IsDrarivanInstalled()
		{
			if (ServiceController.GetServices().Where(s => s.DisplayName.Contains("Prizm")).Count() > 2)
				return true;

			return false;
        }

		/// <summary>
		/// A null list is ignored. Otherwise the keys are joined with commas, so ["A","B"] becomes
		/// "A,B", and the string overload is called.
		/// </summary>
		private void UpdateFeatureKeys(List<string> keys)
		{
			if(keys != null)
				this.UpdateFeatureKeys(string.Join(",", keys.ToArray()));
		}

        /// <summary>
        /// Stores the string, re-derives every KeyEnabled flag from it, and then rebinds the grid
        /// so the decorator list reflects the new keys.
        /// </summary>
        private void UpdateFeatureKeys(string keys)
		{
			ServerSettings.Instance.FeatureKeys = keys;
			this.UpdateKeyEnabledStuff(keys);
			this.xamDataGridFeatureKeys.DataSource = ServerSettings.Instance.FetureKeyDecorators;
			this.SetupDatabaseProvidersCombobox();
		}

		/// <summary>
		/// Rewrites the licence-driven flags on the settings object. A valid, unexpired T key
		/// grants a fixed full set; any other licence key is decoded together with the feature-key
		/// string.
		/// </summary>
		private void UpdateKeyEnabledStuff(string keys)
		{
			var keyVerifier = new RegKeyVerifier();
			// Check if the T key is valid so we can set the complete settings.
			if (keyVerifier.CheckTKey(ServerSettings.Instance.LicenseKey) && !keyVerifier.CheckTKeyExpired(ServerSettings.Instance.LicenseKey))
			{
				// With the T key, the client licence count is fixed at 100 regardless of the
				// feature keys.
				ServerSettings.Instance.ClientLicenses = 100;
				ServerSettings.Instance.KeyEnabledOCR120K = true;
				ServerSettings.Instance.KeyEnabledEncryptionFiles = true;
				ServerSettings.Instance.KeyEnabledLogging = true;
				ServerSettings.Instance.KeyEnabledEvrinix = true;
				ServerSettings.Instance.KeyEnabledXLink = true;
				ServerSettings.Instance.KeyEnabledRetention = true;
				ServerSettings.Instance.KeyEnabledWorkflow = true;
				ServerSettings.Instance.KeyEnabledActiveDirectory = true;
				ServerSettings.Instance.KeyEnabledZonalOCR = true;
				ServerSettings.Instance.KeyEnabledQuickBooks = true;
				ServerSettings.Instance.KeyEnabledFishbowl = true;
				ServerSettings.Instance.KeyEnabledAWorkflow = true;
				ServerSettings.Instance.KeyEnabledRBSecurity = true;
				ServerSettings.Instance.KeyEnabledVersioning = true;
				ServerSettings.Instance.KeyEnabledAlerts = true;
				ServerSettings.Instance.KeyEnabledSQLServer = true;
                this.CanTrackUserActions = true;
			}
			else
			{
				// The decoder reads both the comma-joined feature keys and the licence key; each
				// flag below copies one decoder property, and both encryption and logging follow
				// the same HIPAA bit.
				KeyDecode decoder = new KeyDecode(keys, ServerSettings.Instance.LicenseKey);
				ServerSettings.Instance.ClientLicenses = decoder.ClientLicenses;
				ServerSettings.Instance.KeyEnabledOCR120K = decoder.OCR;
				ServerSettings.Instance.KeyEnabledEncryptionFiles = decoder.HIPAA;
				ServerSettings.Instance.KeyEnabledLogging = decoder.HIPAA;
				ServerSettings.Instance.KeyEnabledEvrinix = decoder.Evrinix;
				ServerSettings.Instance.KeyEnabledOCR300K = decoder.OCR300K;
				ServerSettings.Instance.KeyEnabledXLink = decoder.XLink;
				ServerSettings.Instance.KeyEnabledRetention = decoder.Retention;
				ServerSettings.Instance.KeyEnabledWorkflow = decoder.Workflow;
				ServerSettings.Instance.KeyEnabledActiveDirectory = decoder.ActiveDirectory;
				ServerSettings.Instance.KeyEnabledZonalOCR = decoder.ZonalOcr;
				ServerSettings.Instance.KeyEnabledQuickBooks = decoder.QuickBooks;
				ServerSettings.Instance.KeyEnabledFishbowl = decoder.Fishbowl;
				ServerSettings.Instance.KeyEnabledAWorkflow = decoder.AWorkflow;
				ServerSettings.Instance.KeyEnabledRBSecurity = decoder.RBSecurity;
				ServerSettings.Instance.KeyEnabledVersioning = decoder.Versioning;
				ServerSettings.Instance.KeyEnabledAlerts = decoder.Alerts;
				ServerSettings.Instance.KeyEnabledSQLServer = decoder.SQLServer;
				ServerSettings.Instance.KeyEnabledOCR600K = decoder.OCR600K;
				ServerSettings.Instance.KeyEnabledOCR12M = decoder.OCR12M;
				ServerSettings.Instance.KeyEnabledOCR18M = decoder.OCR18M;
				ServerSettings.Instance.KeyEnabledOCR24M = decoder.OCR24M;
				// Only this branch copies the subscription text box into the settings.
				ServerSettings.Instance.SubscriptionKey = this.txtSubscriptionKey.Text;
				ServerSettings.Instance.ZonalLicenses = decoder.ZonalLicenses;
				ServerSettings.Instance.KeyEnabledAutomatedWorkflow = decoder.AutomatedWorkflow;
				ServerSettings.Instance.AutomatedWorkflowLicensesCount = decoder.AutomatedWorkflowLicenses;
				// Assigned through the property so its setter runs: when the key state changes,
				// TrackUserActions follows it and both change notifications fire.
				CanTrackUserActions = decoder.HIPAA;
			}
			// CanUseActiveDirectory has no setter of its own, so bindings learn of the new key
			// state only through this explicit notification.
			Changed("CanUseActiveDirectory");
		}

		/// <summary>
		/// Re-reads everything from the shared settings object after it has been replaced or
		/// reloaded, and resets the open-time baselines used by OK_Click.
		/// </summary>
		public void RefreshServerSettings()
		{
			// Assigning the same instance again would not refresh the bindings, so the context is
			// cleared first to force every binding to re-evaluate.
			this.DataContext = null;
			this.DataContext = ServerSettings.Instance;
			this.trackedAuditLogs = ServerSettings.Instance.CanTrackAuditLogs();

			ocrWasKeyEnabled = ServerSettings.Instance.KeyEnabledOCR120K || ServerSettings.Instance.KeyEnabledOCR300K || ServerSettings.Instance.KeyEnabledOCR600K || ServerSettings.Instance.KeyEnabledOCR12M || ServerSettings.Instance.KeyEnabledOCR18M || ServerSettings.Instance.KeyEnabledOCR24M;

			//Locks the path if we are not the server
			txtNewCabinetDefaultPath.IsEnabled = ServerTaskClientExt.CheckIfServer();
			btnBrowseRootPath.IsEnabled = ServerTaskClientExt.CheckIfServer();

			// Cleared first for the same reason, so that the grid rebinds even when the decorator
			// list is the same object.
			xamDataGridFeatureKeys.DataSource = null;
			xamDataGridFeatureKeys.DataSource = ServerSettings.Instance.FetureKeyDecorators;

			// Re-derives the key flags from the stored feature-key string; this also rebinds the
			// grid and calls the combobox setup again.
			UpdateFeatureKeys(ServerSettings.Instance.FeatureKeys);
			this.SetupDatabaseProvidersCombobox();
			ShowSubscriptionDaysRemaining();
		}

		/// <summary>
		/// Only ever enables the provider combobox; once the SQL Server key is absent, the combobox
		/// keeps whatever state it already had.
		/// </summary>
		private void SetupDatabaseProvidersCombobox()
		{
			if (ServerSettings.Instance.KeyEnabledSQLServer)
			{
				cmbDatabaseProvider.IsEnabled = true;
			}
		}
		
		/// <summary>
		/// This method hides the OK, and cancel buttons. 
		/// </summary>
		public void HideControlButtons()
		{
			pnlControlButtons.IsEnabled = false;
			pnlControlButtons.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Null and empty names fail, but a name of only spaces passes. On failure it shows the
		/// error, switches to the General tab and focuses the name box.
		/// </summary>
		public bool IsServerNameValid()
		{
			bool serverNameValid = !string.IsNullOrEmpty(ServerSettings.Instance.ServerName);
			serverNameError.Visibility = serverNameValid ? Visibility.Collapsed : Visibility.Visible;

			if (!serverNameValid)
			{
				tabGeneral.IsSelected = true;
				txtServerName.Focus();
			}

			return serverNameValid;
		}

		/// <summary>
		/// The subscription key is loaded from the server before the check so that
		/// IsSubscriptionKeyLoaded reflects the server's state. Both errors can be shown at once.
		/// </summary>
		public bool IsRegistrationKeyValid()
		{
			bool regKeyValid = true;
			bool subKeyValid = true;
			string regKey = this.txtRegistrationKey.Text;
			
			SubscriptionManager.Instance.LoadKeyFromServer();
			regKeyValid = new RegKeyVerifier().CheckRegKey(regKey);
			subKeyValid = SubscriptionManager.Instance.IsSubscriptionKeyLoaded();

			// A key that fails the registration check still counts as valid when the T-key check
			// reports it as not expired.
			if (!regKeyValid)
			{
				regKeyValid = !new RegKeyVerifier().CheckTKeyExpired(regKey);
			}
			txtRegistrationKeyError.Visibility = regKeyValid ? Visibility.Collapsed : Visibility.Visible;

			if (!regKeyValid)
			{
				tabGeneral.IsSelected = true;
				txtRegistrationKey.Focus();
				txtRegistrationKey.SelectAll();
			}

			// When both keys fail, focus ends in the subscription box because this block runs
			// last.
			txtSubscriptionKeyError.Visibility = subKeyValid ? Visibility.Collapsed : Visibility.Visible;
			if (!subKeyValid)
			{
				tabGeneral.IsSelected = true;
				txtSubscriptionKey.Focus();
				txtSubscriptionKey.SelectAll();
			}

			return regKeyValid && subKeyValid;
		}

		#region Legacy api drawer field mapping

		/// <summary>
		/// Set before the background load starts, so repeated Loaded events do not start more
		/// loads; a failed load is not retried.
		/// </summary>
		private bool legacyApiTabLoaded;

		/// <summary>
		/// Runs on a thread-pool task started from the tab's Loaded handler. It fetches the
		/// profiles there and returns to the UI thread only to fill the combobox.
		/// </summary>
		private void LoadLegacyApiTab()
		{
			List<AldenoProfileModel> profiles;
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				// EndpointNotFoundException and FaultException<T> both derive from
				// CommunicationException, so they must be caught before it; any other
				// communication failure is ignored without logging.
				try
				{
					profiles = client.DocGetAllProfiles().ConvertAll(p => new AldenoProfileModel(p));

					Dispatcher.BeginInvoke((Action)(() =>
						{
							cmbLegacyDrawerProfile.DisplayMemberPath = "Name";
							cmbLegacyDrawerProfile.ItemsSource = profiles;
							// The handler is attached before the saved selection is restored, so
							// restoring it also loads that profile's field mappings into the list.
							cmbLegacyDrawerProfile.SelectionChanged += cmbLegacyDrawerProfile_SelectionChanged;
							
							// Find returns null when no profile has the saved ID, which leaves the
							// combobox empty.
							cmbLegacyDrawerProfile.SelectedItem = profiles.Find(p => p.Profile.ProfileID == ServerSettings.Instance.LegacyDrawerProfileId);
						}));
				}
				catch (EndpointNotFoundException ex)
				{
					DebugLogger.WriteException(ex);
				}
				catch (FaultException<AldenoServerError> ex)
				{
					AldenoUtil.RunServerErrorHandler(ex.Detail);
				}
				catch (CommunicationException)
				{
				}
				catch (Exception ex)
				{
					DebugLogger.WriteExceptionWithComments(ex, "Attempting to load legacy api tab");
				}
				finally
				{
					if(client != null )
						client.Close();
				}
			}
		}

		/// <summary>
		/// Does nothing when no profile is selected. Otherwise it records the profile ID and
		/// rebuilds the attribute-ID to drawer-field map from the current choices.
		/// </summary>
		private void SaveLegacyApiTab()
		{
			AldenoProfileModel profile = cmbLegacyDrawerProfile.SelectedItem as AldenoProfileModel;
			if (profile != null)
			{
                ServerSettings.Instance.LegacyDrawerProfileId = profile.Profile.ProfileID;

				var attributeMappings = new Dictionary<long, DrawerField>();
				foreach (AldenoAttributeModel attribute in profile.Attributes)
				{
					// Each drawer field is kept once, and the first attribute wins. For example,
					// 10→A, 11→A and 12→None produce {10: A}.
					if (attribute.LegacyDrawerField != DrawerField.None && !attributeMappings.ContainsValue(attribute.LegacyDrawerField))
					{
						attributeMappings[attribute.Attribute.AttributeID] = attribute.LegacyDrawerField;
					}
				}
                ServerSettings.Instance.LegacyDrawerAttributeMappings = attributeMappings;
			}
		}

		/// <summary>
		/// When an attribute takes a drawer field, every other attribute in the selected profile
		/// that had the same field is reset to None, so each field stays assigned to at most one
		/// attribute.
		/// </summary>
		private void CheckDuplicateDrawerFieldMapping(AldenoAttributeModel attribute)
		{
			if (attribute != null && attribute.LegacyDrawerField != DrawerField.None)
			{
				AldenoProfileModel profile = cmbLegacyDrawerProfile.SelectedItem as AldenoProfileModel;
				if (profile != null)
				{
					foreach (AldenoAttributeModel a in profile.Attributes)
					{
						if(a != attribute && a.LegacyDrawerField == attribute.LegacyDrawerField)
						{
							a.LegacyDrawerField = DrawerField.None;
						}
					}
				}
			}
		}
	
		#endregion


		#region Accpac integration tab

		/// <summary>
		/// Guards the integration tab's one-time background load, as the legacy API tab flag does.
		/// </summary>
		private bool accpacIntegrationTabLoaded;

		/// <summary>
		/// Uses the same background pattern as the legacy API tab: profiles are fetched off the UI
		/// thread, then the combobox is filled and the saved AP profile is selected through the
		/// dispatcher.
		/// </summary>
		private void LoadAccpacIntegrationTab()
		{
			List<AldenoProfileModel> profiles;
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					profiles = client.DocGetAllProfiles().ConvertAll(p => new AldenoProfileModel(p));

					Dispatcher.BeginInvoke((Action)(() =>
					{
						cmbAccpacApProfile.DisplayMemberPath = "Name";
						cmbAccpacApProfile.ItemsSource = profiles;
						cmbAccpacApProfile.SelectionChanged += cmbAccpacApProfile_SelectionChanged;

						cmbAccpacApProfile.SelectedItem = profiles.Find(p => p.Profile.ProfileID == ServerSettings.Instance.AccpacApProfileId);
					}));
				}
				catch (EndpointNotFoundException ex)
				{
					DebugLogger.WriteException(ex);
				}
				catch (FaultException<AldenoServerError> ex)
				{
					AldenoUtil.RunServerErrorHandler(ex.Detail);
				}
				catch (CommunicationException)
				{
				}
				catch (Exception ex)
				{
					DebugLogger.WriteExceptionWithComments(ex, "Attempting to load accpac tab");
				}
				finally
				{
					if(client != null)
						client.Close();
				}
			}
		}

		/// <summary>
		/// Stores the selected profile ID; with nothing selected, the setting keeps its previous
		/// value.
		/// </summary>
		private void SaveAccpacIntegrationTab()
		{
			AldenoProfileModel profile = cmbAccpacApProfile.SelectedItem as AldenoProfileModel;
			if (profile != null)
			{
                ServerSettings.Instance.AccpacApProfileId = profile.Profile.ProfileID;
			}
		}

		/// <summary>
		/// Asks for the error text of the selected AP profile and shows it under the combobox.
		/// </summary>
		private void VerifyAccpacIntegrationTab()
		{
			AldenoProfileModel profile = cmbAccpacApProfile.SelectedItem as AldenoProfileModel;
            if (profile != null)
            {
                string profileErrors = AccpacIntegration.GetApProfileErrors (profile.Profile.ProfileID);
                txtAccpacApProfileError.Text = profileErrors;
                // A null or empty error string hides the message; any text makes it visible.
                txtAccpacApProfileError.Visibility = string.IsNullOrEmpty (profileErrors) ? Visibility.Collapsed : Visibility.Visible;
            }
		}

		#endregion

		#region Database selection

		/// <summary>
		/// Provider selected when the page opened, and the server's live provider as last fetched.
		/// </summary>
		private AldenoDatabaseProviderSelection _originalDbSelection;
		private AldenoDatabaseProviderSelection _currentDbProvider;
		/// <summary>
		/// Read as the "already fetched" test in ShowHideDbRestartRequired.
		/// </summary>
		private bool _currentProviderChecked;

		/// <summary>
		/// The MSSQL option group is visible only while SQL Server is the selected provider.
		/// </summary>
		private void ShowHideMSSQLDatabaseOptions()
		{
			this.gbxDatabaseOptionsMSSQL.Visibility = ServerSettings.Instance.SelectedDatabaseProvider == AldenoDatabaseProviderSelection.SqlServer ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Shows the restart notice when the selected provider differs from the one the server is
		/// running. The check is skipped entirely when logging out is not allowed.
		/// </summary>
		private void ShowHideDbRestartRequired()
		{
			if (aldenoCommands.LogOutAlowed)
			{
				//use last known value if available
				if (!this._currentProviderChecked)
				{
					// A failed server call leaves _currentDbProvider with its previous value, and
					// that value is used in the comparison below.
					using (var client = ServerTaskClientExt.GetServerTaskClient())
					{
						try
						{
							this._currentDbProvider = client.GetCurrentDatabaseProvider();
						}
						catch (EndpointNotFoundException ex)
						{
							DebugLogger.WriteException(ex);
						}
						catch (FaultException<AldenoServerError> ex)
						{
							AldenoUtil.RunServerErrorHandler(ex.Detail);
						}
						finally
						{
							if(client != null )
								client.Close();
						}
					}
				}

				bool restartRequired = this._currentDbProvider != ServerSettings.Instance.SelectedDatabaseProvider;

				this.txtDatabaseRestartRequired.Text = StringExt.GetStringFromResource("RestartToUseNewDatabaseProvider");
				this.txtDatabaseRestartRequired.Visibility = restartRequired ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The PasswordBox is filled by hand because its Password property is not a dependency
		/// property and cannot be bound.
		/// </summary>
		private void LoadDatabaseTab()
		{
			this.pwdMsSqlPassword.Password = ServerSettings.Instance.MsSqlUserPassword;
			this.ShowHideDbRestartRequired();
		}

		/// <summary>
		/// PasswordBox values must be copied back into the settings by hand before the save.
		/// </summary>
		private void SaveDatabaseTab()
		{
			ServerSettings.Instance.MsSqlUserPassword = this.pwdMsSqlPassword.Password;
		    ServerSettings.Instance.WorkflowMsSqlUserPassword = this.pwdMsSqlPasswordWF.Password;
			// A changed provider triggers the restart notice and the administrator move. Both
			// happen during OK, before the settings are sent to the server.
			if (this._originalDbSelection != ServerSettings.Instance.SelectedDatabaseProvider)
			{
				this.DatabaseProviderChanged();
			}
		}

		/// <summary>
		/// The notice is modal, so the administrator move starts only after the user dismisses it.
		/// </summary>
		private void DatabaseProviderChanged()
		{
			MessageBox.Show(Window.GetWindow(this), StringExt.GetStringFromResource("RestartServer"), "Server Restart Required", MessageBoxButton.OK, MessageBoxImage.Information);
			this.MoveAdminToNewDB();
		}

		/// <summary>
		/// Any exception from creating the client or from the move is logged and shown as the fixed
		/// failure message; it never reaches the OK handler.
		/// </summary>
		private void MoveAdminToNewDB()
		{
			try
			{
				using (var client = ServerTaskClientExt.GetServerTaskClient())
				{
					client.MoveAdminToNewDB();
				}
			}
			catch (Exception ex)
			{
				DebugLogger.WriteException(ex);
				MessageBox.Show(
					Window.GetWindow(this),
					adminErrorMessage,
					"Failure",
					MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		private const string adminErrorMessage = "  Failed while attempting to move Administrator User to new database.\r\nWe recommend you switch back to your original database and try again.\r\n(Error information has been written to the debug logs)";

		/// <summary>
		/// Holds connection values read on the UI thread, so the background test never touches
		/// controls.
		/// </summary>
		private class MsSqlConnectionSettings
		{
			public MsSqlConnectionSettings(string msSqlServerAddress, string msSqlServerDatabaseName, bool msSqlIntegratedAuthentication, string msSqlUserName, string msSqlUserPassword, string msSqlCustomConnectionString)
			{
				this.MsSqlServerAddress = msSqlServerAddress;
				this.MsSqlServerDatabaseName = msSqlServerDatabaseName;
				this.MsSqlIntegratedAuthentication = msSqlIntegratedAuthentication;
				this.MsSqlUserName = msSqlUserName;
				this.MsSqlUserPassword = msSqlUserPassword;
				this.MsSqlCustomConnectionString = msSqlCustomConnectionString;
			}

			public string MsSqlServerAddress { get; set; }
			public string MsSqlServerDatabaseName { get; set; }
			public bool MsSqlIntegratedAuthentication { get; set; }
			public string MsSqlUserName { get; set; }
			public string MsSqlUserPassword { get; set; }
			public string MsSqlCustomConnectionString { get; set; }
		}

		/// <summary>
		/// Runs on a thread-pool task. It shows the wait panel, runs the test, and always clears
		/// the panel and reports the result in the finally block. An empty result means success;
		/// any exception is turned into result text.
		/// </summary>
		private void TestMsSqlConnection(MsSqlConnectionSettings settings)
		{
			this.SetWaitDialogStatus("Testing connection on server...");
			string result = string.Empty;
			using (var client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
                    // When a wizard host sets ServerWizardTestMsSqlConnection, that delegate
                    // replaces the server call, with the same argument order.
                    if (ServerWizardTestMsSqlConnection == null)
                    {
                        result = client.TestMsSqlConnection(settings.MsSqlServerAddress, settings.MsSqlServerDatabaseName, settings.MsSqlIntegratedAuthentication, settings.MsSqlUserName, settings.MsSqlUserPassword, settings.MsSqlCustomConnectionString);
                    }
                    else
                    {
                        result = ServerWizardTestMsSqlConnection.Invoke(settings.MsSqlServerAddress, settings.MsSqlServerDatabaseName, settings.MsSqlIntegratedAuthentication, settings.MsSqlUserName, settings.MsSqlUserPassword, settings.MsSqlCustomConnectionString);
                    }
				}
				catch (EndpointNotFoundException ex)
				{
					result = "Error Endpoint Not Found \n" + ex.Message;
					DebugLogger.WriteException(ex);
				}
				catch (FaultException<AldenoServerError> ex)
				{
					result = "Server Error: \n" + ex.Message;
					AldenoUtil.RunServerErrorHandler(ex.Detail);
				}
				catch (Exception ex)
				{
					result = "General Exception Thrown\nMessage: " + ex.Message + "\nStackTrace: " + ex.StackTrace;
					DebugLogger.WriteException(ex);
				}
				finally
				{
					// The finally block runs on success and on every caught failure, so the wait
					// panel is always cleared and exactly one result is shown.
					client.CloseOrAbort();
					SetWaitDialogStatus(string.Empty);
					this.ReportTestConnectionResults(result);
				}
			}
		}

		/// <summary>
		/// Marshals to the UI thread. A blank result reports success; text containing "Login
		/// failed" gets a short credentials message; anything else opens the exception viewer with
		/// the full text.
		/// </summary>
		private void ReportTestConnectionResults(string result)
		{
			Dispatcher.BeginInvoke((Action)(
				() =>
				{
					if (string.IsNullOrWhiteSpace(result))
					{
						MessageBox.Show(Window.GetWindow(this), "Successfully connected to SQL Server!", "Connection Successful", MessageBoxButton.OK, MessageBoxImage.Information);
					}
					else
					{
						if (result.Contains("Login failed"))
						{
							MessageBox.Show("Username or password was incorrect", "Login Failed");
						}
						else
						{
							WindowExceptionViewer exceptionViewer = new WindowExceptionViewer();
							exceptionViewer.Owner = Window.GetWindow(this);
							exceptionViewer.ShowDialog(result);
						}
					}
				}));
		}

		#endregion

		#region WaitViewer  

		/// <summary>
		/// Uses -1 as the progress value, which means a spinner instead of a progress bar.
		/// </summary>
		private void SetWaitDialogStatus(string statusText)
		{
			this.SetWaitDialogStatus(statusText, -1);
		}
		/// <summary>
		/// The wait panel appears to hold two fixed children, and the spinner is added as a third
		/// at index 2. Example: ("Testing…", -1) adds the spinner and hides the bar; ("x", 50)
		/// removes the spinner and shows the bar at 50; ("", -1) removes the spinner and hides the
		/// panel.
		/// </summary>
		private void SetWaitDialogStatus(string statusText, int progress)
		{
			Dispatcher.BeginInvoke((Action)(
				() =>
				{
					bool visible = !string.IsNullOrWhiteSpace(statusText);
					// The count check stops a second spinner from being added while one is already
					// showing.
					if (visible && this.spnlWaitContent.Children.Count < 3 && progress < 0)
					{
						GifImage spinner = new GifImage(new Uri("pack://application:,,,/melvaLia;component/GUI/Client/Resource/wait_bar.gif"));
						this.spnlWaitContent.Children.Add(spinner);
					}
					else if (!visible || progress > 0)
					{
						if (this.spnlWaitContent.Children.Count > 2)
						{
							this.spnlWaitContent.Children.RemoveAt(2);
						}
					}
					this.pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
					// Values outside 0–100, including the -1 spinner marker, are shown as 0.
					this.pgbWaitStatus.Value = progress >= 0 && progress <= 100 ? progress : 0.0;
					this.waitDlg.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
					this.txtWaitStatus.Text = statusText;
				}));
		}

		#endregion

        #region IUserControl members
        /// <summary>
        /// Copies the PasswordBox values into the settings; the main password is copied only when
        /// SQL Server is the selected provider.
        /// </summary>
        public void SaveSettings()
        {
	       if (ServerSettings.Instance.SelectedDatabaseProvider == AldenoDatabaseProviderSelection.SqlServer)
				ServerSettings.Instance.MsSqlUserPassword = this.pwdMsSqlPassword.Password;
	       ServerSettings.Instance.WorkflowMsSqlUserPassword = this.pwdMsSqlPasswordWF.Password;
		}

        #endregion

		#region Dialog buttons
		/// <summary>
		/// Reloads the settings from the server, which drops the edits bound controls made to the
		/// shared object, and then closes with false.
		/// </summary>
		private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			ServerSettings.RefreshFromServer();
			this.CallClosing(false);
		}

		/// <summary>
		/// The order matters: OCR and the restart notices use the open-time snapshots, the tab
		/// saves write into the settings, the flags are re-derived, and then everything is sent to
		/// the server.
		/// </summary>
		private void OK_Click(object sender, RoutedEventArgs e)
		{
			// Enable OCR if a key was added, otherwise if the Key was disabled, disable OCR.
			if (ServerSettings.Instance.KeyEnabledOCR120K || ServerSettings.Instance.KeyEnabledOCR300K ||
				ServerSettings.Instance.KeyEnabledOCR600K || ServerSettings.Instance.KeyEnabledOCR12M ||
				ServerSettings.Instance.KeyEnabledOCR18M || ServerSettings.Instance.KeyEnabledOCR24M)
            {
				// A key present now but absent at open turns OCR on; a key present at both times
				// leaves the user's OCR choice alone.
				if (!this.ocrWasKeyEnabled)
					ServerSettings.Instance.OcrEnabled = true;
            }
			else if (!(ServerSettings.Instance.KeyEnabledOCR120K || ServerSettings.Instance.KeyEnabledOCR300K ||
				ServerSettings.Instance.KeyEnabledOCR600K || ServerSettings.Instance.KeyEnabledOCR12M ||
				ServerSettings.Instance.KeyEnabledOCR18M || ServerSettings.Instance.KeyEnabledOCR24M))
                ServerSettings.Instance.OcrEnabled = false;

			// The restart notices only inform the user; the save below continues either way.
			if(ServerSettings.Instance.SelectedPreviewProvider != this._currentPreviewer)
			{
				MessageBox.Show("Server needs to be restarted for previewer changes to complete.");
			}

			if(ServerSettings.Instance.WorkflowServerPort != this._currentWorkflowPort)
			{
				MessageBox.Show("Server needs to be restarted for Workflow changes to complete.");
			}

			// The current user is saved through a separate server call before the settings
			// themselves are saved.
			using(var client = ServerTaskClientExt.GetServerTaskClient())
			{
				client.UserSaveToDB(AldenoUser.Current);
			}

			SaveLegacyApiTab();
			SaveAccpacIntegrationTab();
			SaveDatabaseTab();

			// Flags are re-derived from the stored keys right before the save. The save then gets
			// true only when audit tracking was possible at open and is no longer possible; for
			// example, a removed HIPAA key gives true.
			this.UpdateKeyEnabledStuff(ServerSettings.Instance.FeatureKeys);

			// Save the settings to the server.
			ServerSettings.Instance.SaveSettingsToServer(this.trackedAuditLogs && !ServerSettings.Instance.CanTrackAuditLogs());

			// Runs only when every step above returned without throwing.
			this.CallClosing(true);
		}
		#endregion

		#region Events
		/// <summary>
		/// After a confirmed dialog with a chosen server, the page takes that server's registration
		/// key and feature keys and then re-checks the subscription; cancelling or choosing nothing
		/// changes nothing.
		/// </summary>
		private void btnDownloadKeys_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			UserControlDownloadKeys userControl = new UserControlDownloadKeys();

			Window window = new WindowModalDialog(userControl);
			window.Owner = Application.Current.MainWindow;
			if (window.ShowDialog() == true)
			{
				AldenoServerRegistration reg = userControl.SelectedServer;
				if (reg != null)
				{
					// The key is formatted before display; the feature keys arrive as a list and
					// go through the list overload.
					this.txtRegistrationKey.Text = StringExt.FormatRegistrationKey(reg.RegistrationKey);
					UpdateFeatureKeys(reg.FeatureKeys);
					this.UpdateSubscriptionStatus();
				}
			}
		}

		/// <summary>
		/// Updates the subscription from the dash-free licence key. An expired activation shows the
		/// error and focuses the subscription box; otherwise the box is refreshed from the
		/// settings.
		/// </summary>
		private void UpdateSubscriptionStatus()
		{
			SubscriptionManager.UpdateSubscriptionKey(ServerSettings.Instance.LicenseKeyNoDash);
			if (SubscriptionManager.Instance.IsSubscriptionActivationExpired())
			{
				this.txtSubscriptionKeyError.Visibility = Visibility.Visible;
				this.tabGeneral.IsSelected = true;
				this.txtSubscriptionKey.Focus();
				this.txtSubscriptionKey.SelectAll();
			}
			else
			{
				this.txtSubscriptionKey.Text = ServerSettings.Instance.SubscriptionKey;
				this.txtSubscriptionKeyError.Visibility = Visibility.Collapsed;
			}
			this.ShowSubscriptionDaysRemaining();
		}

		/// <summary>
		/// The days-remaining label is shown only when a subscription key is loaded; the resource
		/// string supplies the format for the day count.
		/// </summary>
		private void ShowSubscriptionDaysRemaining()
		{
			if (SubscriptionManager.Instance.IsSubscriptionKeyLoaded())
			{
				this.SubscriptionDaysRemaining.Content = string.Format(StringExt.GetStringFromResource("SubscriptionDaysRemaining"), SubscriptionManager.Instance.DaysRemaining);
				this.SubscriptionDaysRemaining.Visibility = Visibility.Visible;
			}
			else
			{
				this.SubscriptionDaysRemaining.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The chained assignment puts the chosen folder into both the text box and the setting;
		/// cancelling the dialog leaves both unchanged.
		/// </summary>
		private void btnBrowseRootPath_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog browser = new System.Windows.Forms.FolderBrowserDialog();
			browser.Description = StringExt.GetStringFromResource("UserControlServerSettingsSelectDefaultCabinetPath");
			browser.ShowNewFolderButton = true;
			if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ServerSettings.Instance.NewCabinetDefaultDir = this.txtNewCabinetDefaultPath.Text = browser.SelectedPath;
			}
		}

		/// <summary>
		/// The dialog is shown with this page's window as its owner.
		/// </summary>
		private void btnAssignKeys_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			UserControlAssignKeys userControl = new UserControlAssignKeys(true);
			WindowModalDialog window = new WindowModalDialog(userControl);
			window.ShowDialog(Window.GetWindow(this));
		}
		#endregion

		#region MsSql Database Config
		/// <summary>
		/// Values are read on the UI thread because the PasswordBox cannot be read from the
		/// background task. The test then runs on the thread pool so the page stays responsive.
		/// </summary>
		private void btnTestMsSqlConnection_Click(object sender, RoutedEventArgs e)
		{
			var settings = new MsSqlConnectionSettings(
				ServerSettings.Instance.MsSqlServerAddress,
				ServerSettings.Instance.MsSqlServerDatabaseName,
				ServerSettings.Instance.MsSqlIntegratedAuthentication,
				ServerSettings.Instance.MsSqlUserName,
				this.pwdMsSqlPassword.Password,
				ServerSettings.Instance.MsSqlCustomConnectionString);
			Task.Factory.StartNew(() => this.TestMsSqlConnection(settings));
		}

		/// <summary>
		/// Same as the main connection test, but using the workflow database settings and password
		/// box.
		/// </summary>
		private void btnTestWFMsSqlConnection_Click(object sender, RoutedEventArgs e)
		{
			var settings = new MsSqlConnectionSettings(
				ServerSettings.Instance.WorkflowMsSqlServerAddress,
				ServerSettings.Instance.WorkflowMsSqlServerDatabaseName,
				ServerSettings.Instance.WorkflowMsSqlIntegratedAuthentication,
				ServerSettings.Instance.WorkflowMsSqlUserName,
				this.pwdMsSqlPasswordWF.Password,
				ServerSettings.Instance.WorkflowMsSqlCustomConnectionString);
			Task.Factory.StartNew(() => this.TestMsSqlConnection(settings));
		}
		#endregion

		#region Tab loading events
		/// <summary>
		/// Loaded can fire each time the tab is shown, so the flag limits the profile fetch to the
		/// first time.
		/// </summary>
		private void tabLegacyApi_Loaded(object sender, RoutedEventArgs e)
		{
			if (!this.legacyApiTabLoaded)
			{
				this.legacyApiTabLoaded = true;
				Task.Factory.StartNew(this.LoadLegacyApiTab);
			}
		}

		private void tabAccpacIntegration_Loaded(object sender, RoutedEventArgs e)
		{
			if (!this.accpacIntegrationTabLoaded)
			{
				this.accpacIntegrationTabLoaded = true;
				Task.Factory.StartNew(this.LoadAccpacIntegrationTab);
			}
		}

		/// <summary>
		/// Unlike the profile tabs, this runs on every Loaded, so the password box is refilled from
		/// the setting each time the tab is shown.
		/// </summary>
		private void tabDatabase_Loaded(object sender, RoutedEventArgs e)
		{
			this.LoadDatabaseTab();
		}

		private void tabWFDatabase_Loaded(object sender, RoutedEventArgs e)
		{
			this.pwdMsSqlPasswordWF.Password = ServerSettings.Instance.WorkflowMsSqlUserPassword;
		}
		#endregion

		#region Misc control events
		/// <summary>
		/// Each provider change updates both the visibility of the MSSQL options and the restart
		/// notice.
		/// </summary>
		private void cmbDatabaseProvider_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.ShowHideMSSQLDatabaseOptions();
			this.ShowHideDbRestartRequired();
		}        

		/// <summary>
		/// Applies the saved mappings to the attributes of the newly selected profile; attributes
		/// without a saved mapping keep their current field. The list is then bound to those
		/// attributes.
		/// </summary>
		private void cmbLegacyDrawerProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			AldenoProfileModel profile = cmbLegacyDrawerProfile.SelectedItem as AldenoProfileModel;
			if (profile != null)
			{
				var fieldMappings = ServerSettings.Instance.LegacyDrawerAttributeMappings; ;
				foreach (AldenoAttributeModel ac in profile.Attributes)
				{
					if (fieldMappings.ContainsKey(ac.Attribute.AttributeID))
					{
						ac.LegacyDrawerField = fieldMappings[ac.Attribute.AttributeID];
					}
				}

				itemsControlLegacyDrawerFields.ItemsSource = profile.Attributes;
			}
		}

		/// <summary>
		/// The sender is the row's field selector; its DataContext is the attribute whose field
		/// just changed.
		/// </summary>
		private void DrawerFieldMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			FrameworkElement c = sender as FrameworkElement;
			AldenoAttributeModel ac = c.DataContext as AldenoAttributeModel;
			CheckDuplicateDrawerFieldMapping(ac);
		}

		/// <summary>
		/// Re-validates whenever a non-null AP profile is chosen, including when the saved one is
		/// restored on load.
		/// </summary>
		private void cmbAccpacApProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			AldenoProfileModel profile = cmbAccpacApProfile.SelectedItem as AldenoProfileModel;
			if (profile != null)
			{
				VerifyAccpacIntegrationTab();
			}
		}

		/// <summary>
		/// Appends the entered keys to the stored key string after a comma, then re-derives the
		/// flags and grid through UpdateFeatureKeys.
		/// </summary>
		private void btnAddKeys_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			UserControlFeatureKeyList userControl = new UserControlFeatureKeyList();
			Window window = new WindowModalDialog(userControl);
			window.Owner = Application.Current.MainWindow;
			if (window.ShowDialog() == true)
			{
				// The cleaned copy only decides whether anything usable was entered; for example,
				// input made only of dashes cleans to empty and nothing is added.
				string cleanKeys = Regex.Replace(userControl.FeatureKeyString, @"[^A-Za-z0-9 ,\r\n]", string.Empty);
				if (!string.IsNullOrEmpty(cleanKeys))
				{
					// concat keys
					string keys = string.Format("{0},{1}", ServerSettings.Instance.FeatureKeys, userControl.FeatureKeyString);

					// Update the grid
					UpdateFeatureKeys(keys);
				}
			}
		}

		/// <summary>
		/// Shows the stored keys one per line by putting a line break after each comma, e.g. "A,B"
		/// becomes "A,\nB".
		/// </summary>
		private void btnViewKeys_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			UserControlFeatureKeyList userControl = new UserControlFeatureKeyList(true);
			userControl.FeatureKeyString = ServerSettings.Instance.FeatureKeys.Replace(",", ",\n"); ;
			Window window = new WindowModalDialog(userControl);
			window.Owner = Application.Current.MainWindow;
			window.ShowDialog();
		}

		/// <summary>
		/// After confirmation, each selected grid record's key is removed from the decorator list
		/// by its key text. The remaining keys are then joined and applied.
		/// </summary>
		private void btnDeleteKeys_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			SelectedRecordCollection selectedRecords = xamDataGridFeatureKeys.SelectedItems.Records;
			if (selectedRecords != null && selectedRecords.Count > 0)
			{
				MessageBoxResult result = MessageBox.Show(Application.Current.MainWindow, StringExt.GetStringFromResource("DeleteKeysQuestion"), StringExt.GetStringFromResource("ConfirmDeletion"), MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					// The list is edited in place and then turned back into key strings for
					// UpdateFeatureKeys.
					List<AldenoFeatureKeyClientDecorator> keys = ServerSettings.Instance.FetureKeyDecorators;
					foreach (Record r in selectedRecords)
					{
						DataRecord record = r as DataRecord;
						AldenoFeatureKeyClientDecorator aldenoKey = record.DataItem as AldenoFeatureKeyClientDecorator;
						if (aldenoKey != null)
						{
							// Find returns null when no decorator has that key, and
							// List.Remove(null) then does nothing.
							keys.Remove(keys.Find(k => k.Key == aldenoKey.Key));
						}
					}
					UpdateFeatureKeys(keys.ConvertAll<string>(k => k.Key));
				}
			}
		}
		#endregion

		#region Preview selector event controls
		/// <summary>
		/// The preview choice is made exclusive in code: checking one option clears the others it
		/// names and stores the matching provider.
		/// </summary>
		private void radioAdobeBtn_Checked(object sender, RoutedEventArgs e)
		{
			this.radioLegacyBtn.IsChecked = false;
			this.radioDrarivanBtn.IsChecked = false;
			this.radioCefSharpBtn.IsChecked = false;

			ServerSettings.Instance.SelectedPreviewProvider = AldenoPreviewProvider.Adobe;
		}

		private void radioLegacyBtn_Checked(object sender, RoutedEventArgs e)
		{
			this.radioAdobeBtn.IsChecked = false;
			this.radioDrarivanBtn.IsChecked = false;
			this.radioCefSharpBtn.IsChecked = false;

			ServerSettings.Instance.SelectedPreviewProvider = AldenoPreviewProvider.Classic;
		}

		private void radioCefSharpBtn_Checked(object sender, RoutedEventArgs e)
		{
			this.radioAdobeBtn.IsChecked = false;
			this.radioDrarivanBtn.IsChecked = false;

			ServerSettings.Instance.SelectedPreviewProvider = AldenoPreviewProvider.CefSharp;
		}

		private void radioDrarivanBtn_Checked(object sender, RoutedEventArgs e)
		{
			this.radioLegacyBtn.IsChecked = false;
			this.radioAdobeBtn.IsChecked = false;
			this.radioCefSharpBtn.IsChecked = false;

			ServerSettings.Instance.SelectedPreviewProvider = AldenoPreviewProvider.Drarivan;
		}
		#endregion

		#region Database server authentication options
		/// <summary>
		/// The radio pair is cleared by hand; the flag is written only while SQL Server is the
		/// selected provider, so with another provider the setting is left unchanged.
		/// </summary>
		private void rdbMsSqlIntegratedAuthentication_Checked(object sender, RoutedEventArgs e)
		{
			this.rdbMsSqlUseSqlAuthentication.IsChecked = false;
			if (ServerSettings.Instance.SelectedDatabaseProvider == AldenoDatabaseProviderSelection.SqlServer)
			{
				ServerSettings.Instance.MsSqlIntegratedAuthentication = true;
			}
		}

		private void rdbMsSqlUseSqlAuthentication_Checked(object sender, RoutedEventArgs e)
		{
			this.rdbMsSqlIntegratedAuthentication.IsChecked = false;
			if (ServerSettings.Instance.SelectedDatabaseProvider == AldenoDatabaseProviderSelection.SqlServer)
			{
				ServerSettings.Instance.MsSqlIntegratedAuthentication = false;
			}
		}

		/// <summary>
		/// The workflow pair writes its flag whatever the selected main provider is.
		/// </summary>
		private void rdbMsSqlIntegratedAuthenticationWF_Checked(object sender, RoutedEventArgs e)
		{
			this.rdbMsSqlUseSqlAuthenticationWF.IsChecked = false;
			ServerSettings.Instance.WorkflowMsSqlIntegratedAuthentication = true;
		}

		private void rdbMsSqlUseSqlAuthenticationWF_Checked(object sender, RoutedEventArgs e)
		{
			this.rdbMsSqlIntegratedAuthenticationWF.IsChecked = false;
			ServerSettings.Instance.WorkflowMsSqlIntegratedAuthentication = false;
		}

		/// <summary>
		/// Static information about machine-account logins for Windows authentication.
		/// </summary>
		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			MessageBox.Show("The application correctly connects as the server machine account. This account is set up with Active Directory and the change password policy is set by a IT Engineer. Processes running as LocalSystem or as Network Service authenticate over the network as the machine,domain\\machine$. You can grant domain\\server$ login rights into SQL as needed. Or you can change the application to run under a different account", "Windows Authentication Info");
		}

		#endregion

		private void DrarivanLink_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://support.docvault.example/customer/portal/articles/2820368-configuring-drarivan-previewer/");
		}

		#region INotify Members
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Button events
		/// <summary>
		/// Launches the installer from the server's install directory. The button is enabled only
		/// when this machine is the server (see ConfigurePreviewerOptions).
		/// </summary>
		private void DrarivanInstallBtn_Click(object sender, RoutedEventArgs e)
		{
			string drarivanInstaller = Path.Combine(AldenoInstalls.Instance.Server5.InstallDir, "aldenoPrizmDocInstaller.exe");
            var process = new System.Diagnostics.Process
                          	{
                          		StartInfo = new ProcessStartInfo(drarivanInstaller)
                          		            	{
                          		            	}
                          	};
            process.Start();
        }
		#endregion

		
		/// <summary>
		/// Raises PropertyChanged for a named property of this control; CanTrackUserActions and
		/// TrackUserActions use it for their bindings.
		/// </summary>
		protected virtual void Changed(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Optional override for connection tests, taking address, database name, integrated flag,
		/// user, password and custom connection string. It returns result text, where blank means
		/// success.
		/// </summary>
		public System.Func<string, string, bool, string, string, string, string> ServerWizardTestMsSqlConnection;

        /// <summary>
        /// Handles the migration checkbox; every click ends with a server restart and the box
        /// showing the stored flag.
        /// </summary>
        private void chkMigrationCompleteFlag_Click(object sender, RoutedEventArgs e)
        {
            // Undoes the toggle the click has already applied, so IsChecked again shows the state
            // from before the click.
            this.chkMigrationCompleteFlag.IsChecked = !this.chkMigrationCompleteFlag.IsChecked;
            // Reloads the cache so the comparison uses the database value and not a stale cached
            // one.
            ServerSettings.Instance.PopulateCacheFromDB();
            // The flag changes only when the stored value still matches what the box showed before
            // the click.
            if (ServerSettings.Instance.TeldarixMigrationCompleted == this.chkMigrationCompleteFlag.IsChecked)
            {
                bool completed = ServerSettings.Instance.TeldarixMigrationCompleted;

                // Clearing a completed migration needs a Yes answer; after the flag is cleared,
                // the rollback action runs. A No answer leaves the flag set.
                if (completed && MessageBox.Show("You should export any changes made in Teldarix Private Cloud prior to making this change. Are you sure you want to make this change?", null, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    ServerSettings.Instance.TeldarixMigrationCompleted = false;

                    OnTeldarixMigrationRollback?.Invoke();

                }
                else if (!completed)
                    ServerSettings.Instance.TeldarixMigrationCompleted = true;
            }

            // The in-progress flag is cleared whatever path was taken above.
            ServerSettings.Instance.TeldarixMigrationInProgress = false;

            // The restart happens even when the flag did not change, for example after a No
            // answer.
            StartStopServerUtil.RestartServer();

            // Copies the stored flag back into the box, so a declined change shows the unchanged
            // state.
            this.chkMigrationCompleteFlag.IsChecked = ServerSettings.Instance.TeldarixMigrationCompleted;
        }
    }
}
