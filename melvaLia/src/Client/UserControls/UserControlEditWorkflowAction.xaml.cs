/*
 * Edits one workflow action in a WPF panel, showing only the sections that match the action's
 * type. When the control loads, the type's data is fetched on a background task (server profile,
 * user and action lists, retention, permissions, alerts) and every UI update is posted back
 * through the Dispatcher. Profile routes are kept in an observable collection that the add, delete
 * and move handlers change in place. For route-on-profile actions, the profile list and the action
 * list must both be loaded before the saved routes, because route XML is resolved against those
 * lists. Save validates, copies type-specific UI state onto the action and raises
 * CloseOutAction(true). Cancel restores the action's backed-up properties and raises
 * CloseOutAction(false).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using System.Xml.Linq;

namespace melvaLia.GUI.Client.UserControls
{
	/// <summary>
	/// Interaction logic for UserControlEditWorkflowAction.xaml
	/// </summary>
	public partial class UserControlEditWorkflowAction : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, weldeRel.GUI.IClosableInPageControl
	{
		#region Properties

		/// <summary>
		/// The change notification is raised only when a different reference is assigned; because
		/// DataContext is this control, XAML bindings that go through Action refresh on that
		/// notification.
		/// </summary>
		public WorkflowActionModel Action
		{
			get { return _action; }
			set
			{
				if (_action != value)
				{
					_action = value;
					this.Changed("Action");
				}
			}
		}
		private WorkflowActionModel _action;


		/// <summary>
		/// Returns a new list on each call, so callers cannot change the bound collection through
		/// it; the route objects themselves are shared, not copied.
		/// </summary>
		public List<WorkflowProfileRoutingModel> ProfileRoutes
		{
			get { return _profileRoutes.ToList(); }
		}
		/// <summary>
		/// Bound to itemsProfileRoutes once LoadExistingRoutes has run; the add, delete, move and
		/// load paths all change it on the UI thread, since a bound ObservableCollection must be
		/// changed on its dispatcher thread.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<WorkflowProfileRoutingModel> _profileRoutes = new System.Collections.ObjectModel.ObservableCollection<WorkflowProfileRoutingModel>();

		/// <summary>
		/// Filled by GetProfileListFromServer; after InitializeProfileSelection it also holds the
		/// "Select a profile..." entry at index 0, and LoadExistingRoutes resolves saved routes
		/// against this list.
		/// </summary>
		private List<AldenoProfileModel> _allProfiles = new List<AldenoProfileModel>();
		/// <summary>
		/// Every workflow action except the one being edited, with a "Select action..." entry at
		/// index 0; it feeds cmbActions and route resolution in LoadExistingRoutes.
		/// </summary>
		private List<WorkflowActionModel> _allActions = new List<WorkflowActionModel>();

		/// <summary>
		/// Created only inside LoadPermissionsInformation's dispatcher callback, so it stays null
		/// until that callback runs and for action types other than SetPermissions.
		/// </summary>
		private UserControlEditDocPermissions ucEditPermissions;

		/// <summary>
		/// Reads the combo box directly, so it must be called on the UI thread.
		/// </summary>
		public WorkflowActionModel DefaultRouteAction
		{
			get { return cmbDefaultRouteAction.SelectedItem as WorkflowActionModel; }
		}
		/// <summary>
		/// Id given to the placeholder entries at the top of both action drop-downs; IsInfoValid
		/// treats a default route with this id as no selection.
		/// </summary>
		private const int SelectActionPromptId = -2;

		/// <summary>
		/// Set when the background load ends with an error, so Save does not store partly loaded data.
		/// </summary>
		private volatile bool _loadFailed;

		#endregion Properties



		#region Constructor

		/// <summary>
		/// Type-specific loading waits for the Loaded event, so the named XAML parts exist before
		/// the background task touches them.
		/// </summary>
		public UserControlEditWorkflowAction()
		{
			InitializeComponent();

			this.DataContext = this;
			this.ucManageAlerts.IsManagingForTemplate = true;
			this.Loaded += this.UserControlEditWorkflowAction_Loaded;
		}


		/// <summary>
		/// The backup taken here is what txtCancel_MouseDown restores, undoing edits written
		/// directly onto the action, such as the store location from the browse dialog.
		/// </summary>
		public UserControlEditWorkflowAction(WorkflowActionModel action) : this()
		{
			this.Action = action;
			this.Action.BackupProperties();
		}

		#endregion Constructor



		#region Private Methods

		/// <summary>
		/// Checks the name, then one rule for the action's type; the first failure posts its
		/// message and returns false. Because SetErrorText queues its work, the clearing call at
		/// the top runs before any later message, so the message stays shown. Types with no case
		/// here, such as AssignUser or SetAlert, pass on the name check alone.
		/// </summary>
		private bool IsInfoValid()
		{
			this.SetErrorText(string.Empty);

			if (string.IsNullOrWhiteSpace(this.Action.Name))
			{
				this.SetErrorText("Please specify a name");
				return false;
			}

			switch (this.Action.Type)
			{
				case WorkflowActionType.Store:
					// Document ids below 1 mean no drawer or folder was picked; the id is set by
					// BrowseForStoreLocation, not by a text field.
					if (this.Action.StoreLocationDocId < 1)
					{
						this.SetErrorText("Please select a Drawer or Folder for the store location.");
						return false;
					}
				break;

				case WorkflowActionType.Copy:
					if (this.Action.StoreLocationDocId < 1)
					{
						this.SetErrorText("Please select a Drawer or Folder to copy to.");
						return false;
					}
				break;

				case WorkflowActionType.Move:
					if (this.Action.StoreLocationDocId < 1)
					{
						this.SetErrorText("Please select a Drawer or Folder to move to.");
						return false;
					}
				break;

				case WorkflowActionType.SendMessage:
					string msg;
					if (!(this.ucEditMessageRecipients.IsInfoValid(out msg)))
					{
						this.SetErrorText(msg);
						return false;
					}
				break;

				case WorkflowActionType.RouteOnProfile:
					// A null selection happens before GetAllOtherActions has filled the combo; the
					// placeholder id means the user left the prompt selected.
					if ((null == this.DefaultRouteAction) || (SelectActionPromptId == this.DefaultRouteAction.Id))
					{
						this.SetErrorText("Please select a default action to route to.");
						return false;
					}
				break;

				case WorkflowActionType.AddComment:
					if (string.IsNullOrWhiteSpace(this.Action.CommentText))
					{
						this.SetErrorText("Please enter a comment to be applied.");
						return false;
					}
				break;

			}

			return true;
		}

		/// <summary>
		/// Only ever makes sections visible and never collapses one, so every section not named for
		/// the type keeps the visibility it already had. Copy and Move reuse the store-location box
		/// with their own title, while Store keeps the existing title and also shows the profile
		/// picker.
		/// </summary>
		private void SetVisibleSections()
		{
			switch (this.Action.Type)
			{
				case WorkflowActionType.Store:
					this.gbxStoreLocation.Visibility = Visibility.Visible;
					this.gbxStoreProfile.Visibility = Visibility.Visible;
				break;
				
				case WorkflowActionType.AssignUser:
					this.gbxAssignUser.Visibility = Visibility.Visible;
				break;
				
				case WorkflowActionType.Copy:
					this.txtStoreLocationTitle.Text = "Select location to copy to:";
					this.gbxStoreLocation.Visibility = Visibility.Visible;
				break;
				
				case WorkflowActionType.Move:
					this.txtStoreLocationTitle.Text = "Select location to move to:";
					this.gbxStoreLocation.Visibility = Visibility.Visible;
				break;

				case WorkflowActionType.SendMessage:
					this.pnlSendMessage.Visibility = Visibility.Visible;
					break;

				case WorkflowActionType.RouteOnProfile:
					this.gbxProfileRouting.Visibility = Visibility.Visible;
				break;
				
				case WorkflowActionType.SetRetention:
					// The retention editor is embedded here, so its own buttons and date picker
					// are hidden, and retention is switched on, because the action only carries
					// relative day, month and year offsets.
					this.ucEditRetention.HideControlButtons();
					this.ucEditRetention.ForceEnableRetention();
					this.ucEditRetention.HideRetentionDatePicker();
					this.gbxSetRetention.Visibility = Visibility.Visible;
				break;
				
				case WorkflowActionType.SetPermissions:
					this.gbxSetPermissions.Visibility = Visibility.Visible;
				break;

				case WorkflowActionType.StartProfile:
				    // Hidden rather than Collapsed, so the checkbox keeps its layout space.
				    this.chkAllowUserOverrideAction.Visibility = Visibility.Hidden;
					this.pnlSetProfile.Visibility = Visibility.Visible;
				break;

				case WorkflowActionType.AddComment:
					this.pnlComment.Visibility = Visibility.Visible;
				break;

				case WorkflowActionType.UpdateIndex:
					break;
					
				case WorkflowActionType.SetAlert:
					this.pnlSetAlerts.Visibility = Visibility.Visible;
					break;
			}
			
			return;
		}

		/// <summary>
		/// Only six types copy extra UI state here. Copy, Move and AssignUser already had their
		/// values written onto the action by the browse dialog and the user selection handler.
		/// </summary>
		private void SaveTypeSpecificInformation()
		{
			switch (this.Action.Type)
			{
				case WorkflowActionType.Store:
					SaveStoreInformation();
				break;
				
				case WorkflowActionType.SendMessage:
					SaveSendMessageRecipients();
				break;
				
				case WorkflowActionType.RouteOnProfile:
					SaveProfileRoutingInformation();
				break;
				
				case WorkflowActionType.SetRetention:
					SaveRetentionInformation();
				break;
				
				case WorkflowActionType.SetPermissions:
					SavePermissionsInformation();
				break;

				case WorkflowActionType.SetAlert:
				    this.SaveAlerts();
				    break;
			}
		}

		private void SaveStoreInformation()
		{
			// With no selection, StoreProfileId keeps its previous value; picking the "Select
			// profile..." entry stores its ProfileID of -1.
			var profile = this.cmbStoreProfile.SelectedItem as weldeRel.GUI.Client.AldenoProfileModel;
			if (null != profile)
			{
				this.Action.StoreProfileId = profile.Profile.ProfileID;
			}
		}

		private void SaveRetentionInformation()
		{
			// Doc is the stand-alone model that LoadRetentionInformation handed to the editor; its
			// six retention fields are copied back onto the action one by one.
			var retDoc = this.ucEditRetention.Doc;
			if (null != retDoc)
			{
				this.Action.RetentionDateDays = retDoc.RetentionDateDays;
				this.Action.RetentionDateMonths = retDoc.RetentionDateMonths;
				this.Action.RetentionDateYears = retDoc.RetentionDateYears;
				this.Action.RetentionProtectDelete = retDoc.RetentionProtectDelete;
				this.Action.RetentionProtectModify = retDoc.RetentionProtectModify;
				this.Action.RetentionSuggestedAction = retDoc.RetentionSuggestedAction;
			}
		}

		private void SavePermissionsInformation()
		{
			// The model is the one built in LoadPermissionsInformation; SavePermissions runs on it
			// before its Xml is copied onto the action.
			var doc = this.ucEditPermissions.TemplateDocPermissions as WorkflowPermissionsEditableModel;

			if (null != doc)
			{
				doc.SavePermissions();
				this.Action.PermissionsXml = doc.Xml;
			}
		}

		private void SaveProfileRoutingInformation()
		{
			List<WorkflowProfileRoutingModel> routes = null;

			// reading from UI, so need to go through dispatcher if not able to access directly (in action's thread)
			this.Dispatcher.Invoke(new System.Action(() => routes = this._profileRoutes.ToList()));

			// Invoke is synchronous, so routes has already been filled by the time this line runs.
			this.Action.SaveProfileRoutes(routes);

			if (this.DefaultRouteAction != null)
			{
				// Both ids are stored because GetAllOtherActions finds the saved default again by
				// comparing a model built from this Id and TemporaryId pair.
				Action.DefaultRouteActionId = DefaultRouteAction.Id;
				Action.DefaultRouteActionTemporaryId = DefaultRouteAction.TemporaryId;
			}
		}

		private void SaveSendMessageRecipients()
		{
			this.ucEditMessageRecipients.SaveSendMessageRecipients();
		}

		private void SaveAlerts()
		{
		    Action.AlertsXml = this.ucManageAlerts.GetCurrentAlerts();
		}

		/// <summary>
		/// Runs on a background task started in the Loaded handler, so server calls do not block
		/// the UI; each method it calls posts its UI writes through the Dispatcher. The location
		/// prompt is refreshed first, so an empty location shows its prompt even for types that
		/// load no path.
		/// </summary>
		private void LoadTypeSpecificInformation()
		{
			this.UpdateLocationTextPromptVisible();

			switch (this.Action.Type)
			{
				case WorkflowActionType.Store:
					LoadStoreLocationFullPath();
					LoadStoreProfiles();
				break;
				
				case WorkflowActionType.AssignUser:
					LoadAssignableUserList();
				break;
				
				case WorkflowActionType.Copy:
					LoadStoreLocationFullPath();
				break;
				
				case WorkflowActionType.Move:
					LoadStoreLocationFullPath();
				break;
				
				case WorkflowActionType.SendMessage:
					LoadSendMessageRecipients();
				break;
				
				case WorkflowActionType.RouteOnProfile:
					LoadProfileRoutingInformation();
				break;
				
				case WorkflowActionType.SetRetention:
					LoadRetentionInformation();
				break;
				
				case WorkflowActionType.SetPermissions:
					LoadPermissionsInformation();
				break;

				case WorkflowActionType.SetAlert:
				    this.LoadAlerts();
				    break;
			}
		}

		private void LoadStoreLocationFullPath()
		{
			// When the path is empty nothing is posted, so the location text stays empty and the
			// prompt set earlier stays visible.
			string path = this.Action.GetStoreLocationFullPath();

			if (!(string.IsNullOrEmpty(path)))
			{
				// System.Action is written out in full because, inside this class, the simple name
				// Action resolves to the Action property.
				this.Dispatcher.BeginInvoke(new System.Action(() =>
				{
					this.txtStoreLocation.Text = path;
					this.UpdateLocationTextPromptVisible();
				}));
			}
		}

		private void LoadStoreProfiles()
		{
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					// An EndpointNotFoundException is only logged, so the task still ends
					// normally: _loadFailed stays false and the combo is left empty. Other
					// exception types escape the task and trip the OnlyOnFaulted continuation.
					List<AldenoProfile> profiles = client.DocGetAllProfiles();

					// convert to models
					var models = profiles.ConvertAll(p => new AldenoProfileModel(p));

					// Placeholder with ProfileID -1 at index 0. When StoreProfileId is -1 the
					// placeholder is selected; when it matches no profile, Find returns null and
					// the combo shows no selection.
					models.Insert(0, new AldenoProfileModel(new AldenoProfile() { ProfileID = -1, DisplayName = "Select profile..." }));

					var selectedModel = models.Find(p => p.Profile.ProfileID == this.Action.StoreProfileId);

					this.Dispatcher.BeginInvoke(new System.Action(() =>
					                                              	{
					                                              		this.cmbStoreProfile.ItemsSource = models;
					                                              		this.cmbStoreProfile.SelectedItem = selectedModel;
					                                              	}));
				}
				catch (EndpointNotFoundException e)
				{
					DebugLogger.WriteException(e);
				}
				catch (FaultException<AldenoServerError> ex)
				{
					AldenoUtil.RunServerErrorHandler(ex.Detail);
				}
				finally
				{
					if (null != client)
					{
						client.Close();
					}
				}
			}
		}

		private void LoadAssignableUserList()
		{
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					// Only active users are offered.
					List<AldenoUser> users = new List<AldenoUser>(client.UserGetList(GetUserOptions.ActiveOnly, false));

					// convert to models
					var models = users.ConvertAll<AldenoUserModel>(u => new AldenoUserModel(u));

					// Sorting happens before the prompt entry is inserted, so the prompt always
					// stays at index 0.
					models.Sort();

					models.Insert(0, new AldenoUserModel(new AldenoUser()
					{
						Name = "WorkflowUserThatStartedWorkflowAssignPrompt".GetStringFromResource(),
						UserID = -3,
					}));

					// Find returns null when AutoAssignUserId matches no listed user, leaving the
					// combo empty.
					var selectedAutoAssignUser = models.Find(u => u.User.UserID == this.Action.AutoAssignUserId);

					this.Dispatcher.BeginInvoke(new System.Action(() =>
					{
						this.cmbUsers.ItemsSource = models;
						this.cmbUsers.SelectedItem = selectedAutoAssignUser;
					}));

				}
				catch (EndpointNotFoundException e)
				{
					DebugLogger.WriteException(e);
				}
				catch (FaultException<AldenoServerError> ex)
				{
					AldenoUtil.RunServerErrorHandler(ex.Detail);
				}
				finally
				{
					if (null != client)
					{
						client.Close();
					}
				}
			}
		}

		private void LoadRetentionInformation()
		{
			// The retention editor works on a document model, so a throwaway model around an empty
			// AldenoFile carries the action's six retention values into it.
			AldenoDocModel doc = new AldenoDocModel(new AldenoFile());
			doc.RetentionDateDays = this.Action.RetentionDateDays;
			doc.RetentionDateMonths = this.Action.RetentionDateMonths;
			doc.RetentionDateYears = this.Action.RetentionDateYears;
			doc.RetentionProtectDelete = this.Action.RetentionProtectDelete;
			doc.RetentionProtectModify = this.Action.RetentionProtectModify;
			doc.RetentionSuggestedAction = this.Action.RetentionSuggestedAction;
			
			this.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				this.ucEditRetention.Doc = doc;
			}));
		}

		private void LoadPermissionsInformation()
		{
			var model = new WorkflowPermissionsEditableModel();
			model.DisplayName = this.Action.Name;

			var xml = this.Action.PermissionsXml;
			// An empty or whitespace string leaves the new model's own Xml untouched rather than
			// assigning it.
			if (!string.IsNullOrWhiteSpace(xml))
			{
				model.Xml = xml;
			}

			this.Dispatcher.BeginInvoke(new System.Action(() =>
			                                              	{
																// The permissions control is created inside the
																// callback so it belongs to the UI thread, which WPF
																// requires before it can be added to
																// grdSetPermissions.
																this.ucEditPermissions = new UserControlEditDocPermissions(model);
																this.ucEditPermissions.HideControlButtons();
																this.ucEditPermissions.HideNameSection();
			                                              		this.grdSetPermissions.Children.Add(this.ucEditPermissions);
			                                              	}));
		}

		/// <summary>
		/// The order matters: LoadExistingRoutes looks up profiles and actions in _allProfiles and
		/// _allActions, which the first two calls fill. If the profile call only logs an endpoint
		/// error, _allProfiles stays as it was.
		/// </summary>
		private void LoadProfileRoutingInformation()
		{
			this.GetProfileListFromServer();
			this.GetAllOtherActions();
			this.LoadExistingRoutes();
		}

		private void LoadSendMessageRecipients()
		{
			this.ucEditMessageRecipients.Action = this.Action;
			this.ucEditMessageRecipients.LoadSendMessageRecipients();
		}

		private void LoadAlerts()
		{
			this.ucManageAlerts.SetCurrentAlerts(this.Action.AlertsXml);
		}

		private void GetProfileListFromServer()
		{
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					List<AldenoProfile> profiles = client.DocGetAllProfiles();

					// convert to models
					_allProfiles = profiles.ConvertAll(p => new AldenoProfileModel(p));

					// InitializeProfileSelection inserts its placeholder into this same list
					// object, so _allProfiles also carries the placeholder at index 0.
					this.InitializeProfileSelection(_allProfiles);
				}
				catch (EndpointNotFoundException e)
				{
					DebugLogger.WriteException(e);
				}
				catch (FaultException<AldenoServerError> ex)
				{
					AldenoUtil.RunServerErrorHandler(ex.Detail);
				}
				finally
				{
					if (null != client)
					{
						client.Close();
					}
				}
			}
		}

		private void InitializeProfileSelection(List<AldenoProfileModel> profiles)
		{
			profiles.Insert(0, new AldenoProfileModel(new AldenoProfile() { ProfileID = -1, DisplayName = "Select a profile..." }));

			this.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				this.cmbProfiles.ItemsSource = profiles;
				this.cmbProfiles.SelectedIndex = 0;
			}));
		}

		private void GetAllOtherActions()
		{
			// Works on a copy of the workflow's action list and removes the action being edited,
			// so a route can never point back at its own action.
			_allActions = new List<WorkflowActionModel>(this.Action.Workflow.Actions);
			_allActions.Remove(this.Action);

			var defaultActionList = new List<WorkflowActionModel>(_allActions);

			var selectDefaultAction = new WorkflowActionModel(new WorkflowAction() { Id = SelectActionPromptId, Name = "Select the default action..." });

			// for drop down to select default route action
			defaultActionList.Insert(0, selectDefaultAction);

			// for drop down while creating individual routes
			_allActions.Insert(0, new WorkflowActionModel(new WorkflowAction() { Id = SelectActionPromptId, Name = "Select action..." }));

			// A model built only from the saved Id and TemporaryId, used as a key; the match
			// therefore depends on WorkflowActionModel.Equals. With no match, the prompt is
			// selected and IsInfoValid blocks Save until a default is chosen.
			var tmpDefaultAction = new WorkflowActionModel(new WorkflowAction()
			{
				Id = Action.DefaultRouteActionId,
			});
			tmpDefaultAction.TemporaryId = Action.DefaultRouteActionTemporaryId;
			var selectedDefaultAction = defaultActionList.FirstOrDefault(a => a.Equals(tmpDefaultAction)) ?? selectDefaultAction;

			this.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				this.cmbActions.ItemsSource = _allActions;
				this.cmbActions.SelectedIndex = 0;

				this.cmbDefaultRouteAction.ItemsSource = defaultActionList;
				this.cmbDefaultRouteAction.SelectedItem = selectedDefaultAction;
			}));
		}

		private void LoadExistingRoutes()
		{
			var routesList = new List<WorkflowProfileRoutingModel>();

			// Each child element of the routes XML becomes one route model, resolved against the
			// profile and action lists loaded just before.
			foreach (var xmlRouteElement in Action.ProfileRoutesRootXmlNode.Elements())
			{
				var route = new WorkflowProfileRoutingModel();

				route.LoadFromXml(xmlRouteElement, _allProfiles, _allActions);

				routesList.Add(route);
			}

			this.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				// Routes are parsed off the UI thread, but adding them to the bound collection has
				// to happen on the dispatcher.
				routesList.ForEach(r => this._profileRoutes.Add(r));
				this.itemsProfileRoutes.ItemsSource = _profileRoutes;
			}));
		}

		/// <summary>
		/// Runs on the UI thread from cmbProfiles_SelectionChanged. A null selection or the
		/// placeholder (ID -1) clears the attribute combo and collapses the attribute panel.
		/// </summary>
		private void LoadAttributesForProfile()
		{
			List<AldenoAttributeModel> attrs = null;
			bool hasProfileSelection = false;

			var selectedProfile = this.cmbProfiles.SelectedItem as AldenoProfileModel;
			if ((null != selectedProfile) && (selectedProfile.Profile.ProfileID > 0))
			{
				// make a copy, so modifications are just on the weak route model
				attrs = new List<AldenoAttributeModel>(selectedProfile.Attributes);
				// Entry with AttributeID -1 at index 0; AddNewProfileRoute treats index 0 as "no
				// attribute" and stores a null Attribute.
				attrs.Insert(0, new AldenoAttributeModel(new AldenoAttribute()
				{
					AttributeID = -1,
					DisplayName = "Don't route on attribute.",
				}));

				hasProfileSelection = true;
			}

			this.cmbAttributes.ItemsSource = null;
			if (null != attrs)
			{
				this.cmbAttributes.ItemsSource = attrs;
				// Selecting index 0 fires cmbAttributes_SelectionChanged, which hides every value
				// panel for the "don't route" entry.
				this.cmbAttributes.SelectedIndex = 0;
			}

			this.pnlRouteAttribute.Visibility = hasProfileSelection ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// All value panels are collapsed first, then at most one is shown. Year and Currency share
		/// the number panel, and CheckBox shares the text panel.
		/// </summary>
		private void ToggleAttributeValueVisible()
		{
			var selectedAttr = this.cmbAttributes.SelectedItem as AldenoAttributeModel;
			this.HideAllAttributeValuePanels();

			if ((null != selectedAttr) && (selectedAttr.Attribute.AttributeID > 0))
			{
				switch (selectedAttr.Type)
				{
					case AldenoAttributeType.Text:
						this.pnlRouteAttributeText.Visibility = Visibility.Visible;
						break;

					case AldenoAttributeType.Number:
						this.pnlRouteAttributeNumber.Visibility = Visibility.Visible;
						break;
					
					case AldenoAttributeType.Date:
						this.pnlRouteAttributeDate.Visibility = Visibility.Visible;
						break;
					
					case AldenoAttributeType.List:
						this.pnlRouteAttributeList.Visibility = Visibility.Visible;
						this.cmbAttributeCompareValueList.ItemsSource = selectedAttr.ListDataLinesSource;
						// List entry 0 counts as no value: IsProfileRouteValid requires index 1 or
						// higher for list attributes.
						this.cmbAttributeCompareValueList.SelectedIndex = 0;
						break;

					case AldenoAttributeType.Year:
						this.pnlRouteAttributeNumber.Visibility = Visibility.Visible;
						break;
					
					case AldenoAttributeType.Currency:
						this.pnlRouteAttributeNumber.Visibility = Visibility.Visible;
						break;

					case AldenoAttributeType.CheckBox:
						this.pnlRouteAttributeText.Visibility = Visibility.Visible;
						break;
				}
			}
		}

		private void HideAllAttributeValuePanels()
		{
			this.pnlRouteAttributeDate.Visibility = Visibility.Collapsed;
			this.pnlRouteAttributeList.Visibility = Visibility.Collapsed;
			this.pnlRouteAttributeNumber.Visibility = Visibility.Collapsed;
			this.pnlRouteAttributeText.Visibility = Visibility.Collapsed;
		}

		private void AddNewProfileRoute()
		{
			// Nothing is added when validation fails; the message and keyboard focus are already
			// set by the validator.
			if (!(IsProfileRouteValid()))
				return;

			var route = new WorkflowProfileRoutingModel();

			route.Action = this.cmbActions.SelectedItem as WorkflowActionModel;
			route.Profile = this.cmbProfiles.SelectedItem as AldenoProfileModel;
			route.Attribute = (this.cmbAttributes.SelectedIndex > 0) ? this.cmbAttributes.SelectedItem as AldenoAttributeModel : null;

			if (null != route.Attribute)
			{
				switch (route.Attribute.Type)
				{
					case AldenoAttributeType.Text:
						// Text and CheckBox combos map their index straight to the enum, so index
						// 0 gives enum value 0.
						route.CompareMethod = (WorkflowAttributeCompareMethod)this.cmbAttributeCompareMethodText.SelectedIndex;
						route.CompareValue = this.txtAttributeCompareValue.Text;
						break;

					case AldenoAttributeType.Number:
						// Number, Date, Year and Currency combos are offset by one: index 0 gives
						// (WorkflowAttributeCompareMethod)1, index 1 gives 2, and so on.
						route.CompareMethod = (WorkflowAttributeCompareMethod)(this.cmbAttributeCompareMethodNumber.SelectedIndex + 1);
						// double.ToString uses the current culture, so the stored text follows the
						// machine's number format.
						route.CompareValue = ((double)(this.txtAttributeCompareValueNumber.Value)).ToString();
						break;

					case AldenoAttributeType.Date:
						route.CompareMethod = (WorkflowAttributeCompareMethod)(this.cmbAttributeCompareMethodDate.SelectedIndex + 1);
						// The date is stored as the picker's displayed text, not as a parsed
						// DateTime.
						route.CompareValue = this.dtpAttributeCompareValueDate.Text;
						break;

					case AldenoAttributeType.List:
						route.CompareMethod = WorkflowAttributeCompareMethod.Equal;
						route.CompareValue = this.cmbAttributeCompareValueList.SelectedValue as string;
						break;

					case AldenoAttributeType.Year:
						route.CompareMethod = (WorkflowAttributeCompareMethod)(this.cmbAttributeCompareMethodNumber.SelectedIndex + 1);
						route.CompareValue = ((double)(this.txtAttributeCompareValueNumber.Value)).ToString();
						break;

					case AldenoAttributeType.Currency:
						route.CompareMethod = (WorkflowAttributeCompareMethod)(this.cmbAttributeCompareMethodNumber.SelectedIndex + 1);
						route.CompareValue = ((double)(this.txtAttributeCompareValueNumber.Value)).ToString();
						break;

					case AldenoAttributeType.CheckBox:
						route.CompareMethod = (WorkflowAttributeCompareMethod)this.cmbAttributeCompareMethodText.SelectedIndex;
						route.CompareValue = this.txtAttributeCompareValue.Text;
						break;
				}
			}

			// Added to the bound collection, so the new route appears at the bottom of the list at
			// once.
			this._profileRoutes.Add(route);

			this.ClearNewRouteForm();
		}

		/// <summary>
		/// Checks run in a fixed order (profile, then attribute value, then action); the first
		/// failure sets the message, moves keyboard focus to that control and returns false.
		/// CheckBox attributes have no case here, so an empty compare text passes for them.
		/// </summary>
		private bool IsProfileRouteValid()
		{
			this.SetErrorText(string.Empty);

			// validate couple of things

			if (this.cmbProfiles.SelectedIndex == 0)
			{
				this.SetErrorText("You must select a profile to route on.");
				System.Windows.Input.Keyboard.Focus(this.cmbProfiles);
				return false;
			}

			if (this.cmbAttributes.SelectedIndex > 0)
			{
				var selectedAttr = this.cmbAttributes.SelectedItem as AldenoAttributeModel;
				bool hasNoCompareValue = false;

				switch (selectedAttr.Type)
				{
					case AldenoAttributeType.Text:
						if (string.IsNullOrEmpty(txtAttributeCompareValue.Text))
						{
							Keyboard.Focus(this.txtAttributeCompareValue);
							hasNoCompareValue = true;
						}
						break;

					case AldenoAttributeType.Number:
						if (string.IsNullOrEmpty(this.txtAttributeCompareValueNumber.Text))
						{
							Keyboard.Focus(this.txtAttributeCompareValueNumber);
							hasNoCompareValue = true;
						}
						break;

					case AldenoAttributeType.Date:
						if (string.IsNullOrEmpty(this.dtpAttributeCompareValueDate.Text))
						{
							Keyboard.Focus(this.dtpAttributeCompareValueDate);
							hasNoCompareValue = true;
						}
						break;

					case AldenoAttributeType.List:
						if (this.cmbAttributeCompareValueList.SelectedIndex < 1)
						{
							Keyboard.Focus(this.cmbAttributeCompareValueList);
							hasNoCompareValue = true;
						}
						break;

					case AldenoAttributeType.Year:
						if (string.IsNullOrEmpty(this.txtAttributeCompareValueNumber.Text))
						{
							Keyboard.Focus(this.txtAttributeCompareValueNumber);
							hasNoCompareValue = true;
						}
						break;

					case AldenoAttributeType.Currency:
						if (string.IsNullOrEmpty(this.txtAttributeCompareValueNumber.Text))
						{
							Keyboard.Focus(this.txtAttributeCompareValueNumber);
							hasNoCompareValue = true;
						}
						break;
				}

				if (hasNoCompareValue)
				{
					this.SetErrorText("You must enter a value to compare for the selected attribute.");
					return false;
				}
			}

			if (this.cmbActions.SelectedIndex == 0)
			{
				this.SetErrorText("You must select an action to route to.");
				Keyboard.Focus(this.cmbActions);
				return false;
			}

			return true;
		}

		private void ClearNewRouteForm()
		{
			// Resetting the profile to the placeholder fires LoadAttributesForProfile, which
			// clears the attribute list and collapses its panel.
			cmbProfiles.SelectedIndex = 0;
			cmbAttributes.SelectedIndex = 0;
			cmbActions.SelectedIndex = 0;
			cmbAttributeCompareMethodText.SelectedIndex = 0;
			cmbAttributeCompareMethodNumber.SelectedIndex = 0;
			cmbAttributeCompareMethodDate.SelectedIndex = 0;
			txtAttributeCompareValue.Text = string.Empty;
			txtAttributeCompareValueNumber.Text = string.Empty;
			dtpAttributeCompareValueDate.Text = string.Empty;
		}

		private void DeleteRoute(WorkflowProfileRoutingModel route)
		{
			if (null != route)
			{
				// The prompt is owned by the window that hosts this control; any answer other than
				// Yes leaves the route in place.
				var result = MessageBox.Show(Window.GetWindow(this), "Are you certain you want to delete this route?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);

				if (MessageBoxResult.Yes == result)
				{
					this._profileRoutes.Remove(route);
				}
			}
		}

		private void MoveRouteUp(WorkflowProfileRoutingModel route)
		{
			if (null != route)
			{
				var curIndex = this._profileRoutes.IndexOf(route);
				var newIndex = curIndex - 1;

				// The first route has no slot above it, so newIndex -1 makes this a no-op.
				if (newIndex >= 0)
				{
					this._profileRoutes.Move(curIndex, newIndex);
				}
			}
		}

		private void MoveRouteDown(WorkflowProfileRoutingModel route)
		{
			if (null != route)
			{
				var curIndex = this._profileRoutes.IndexOf(route);
				var newIndex = curIndex + 1;

				// The last route has no slot below it, so newIndex equal to Count makes this a
				// no-op.
				if (newIndex < this._profileRoutes.Count)
				{
					this._profileRoutes.Move(curIndex, newIndex);
				}
			}
		}

		private void BrowseForStoreLocation()
		{
			var browser = new UserControlSelectDrawerFolder();
			browser.Title = "Select store location";
			var dlg = new WindowModalDialog(browser)
						{
							MinHeight = 300,
							MinWidth = 300,
							Height = 300,
							Width = 300,
							ResizeMode = ResizeMode.CanResize,
							SizeToContent = SizeToContent.Manual,
						};

			var result = dlg.ShowDialog(Window.GetWindow(this));

			// A null or false dialog result changes nothing.
			if (result ?? false)
			{
				// Written to the action at once rather than on Save; Cancel relies on
				// RestoreProperties to undo it.
				this.Action.StoreLocationDocId = browser.SelectedDocId;
				// With no selected node the text becomes empty, so the prompt reappears.
				this.txtStoreLocation.Text = (null != browser.SelectedNode) ? browser.SelectedNode.FullPath : string.Empty;
				UpdateLocationTextPromptVisible();
			}
		}

		private void SetSelectedUserId()
		{
			var loginUser = this.cmbUsers.SelectedItem as AldenoUserModel;

			if (null != loginUser)
			{
				this.Action.AutoAssignUserId = loginUser.User.UserID;
			}
			else
			{
				// With no selection, -1 is stored as the auto-assign user.
				this.Action.AutoAssignUserId = -1;
			}
		}

		private void UpdateLocationTextPromptVisible()
		{
			// The visibility check is queued, so it reads the text after any text update queued
			// before it; LoadStoreLocationFullPath calls it inside its own callback for that
			// reason.
			this.Dispatcher.BeginInvoke(new System.Action(() => 
				this.txtStoreLocationPrompt.Visibility = string.IsNullOrWhiteSpace(this.txtStoreLocation.Text) ? Visibility.Visible : Visibility.Collapsed ));
		}

		private void SetErrorText(string error)
		{
			// Queued on the dispatcher so background code such as the load continuation can call
			// it, and messages apply in the order they were posted; an empty string hides the
			// error block.
			this.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				this.txtError.Visibility = (string.IsNullOrEmpty(error)) ? Visibility.Collapsed : Visibility.Visible;
				this.txtError.Text = error;
			}));
		}

		#endregion Private Methods



		#region Event Handlers

		private void UserControlEditWorkflowAction_Loaded(object sender, RoutedEventArgs e)
		{
			Keyboard.Focus(this.txtName);
			this.txtName.SelectAll();
			this.SetVisibleSections();
			// Reset before the task starts, so only a failure from this load blocks Save.
			this._loadFailed = false;

			var queueTask = Task.Factory.StartNew(LoadTypeSpecificInformation);
			// Runs only when the load task faults; GetBaseException unwraps the innermost
			// exception from the task's AggregateException before logging it.
			queueTask.ContinueWith(t =>
			{
				this._loadFailed = true;
				DebugLogger.WriteException(t.Exception.GetBaseException());
				this.SetErrorText("The action's details could not be loaded.");
			}, TaskContinuationOptions.OnlyOnFaulted);
		}




		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			// A failed load would leave some sections empty, so Save stops here instead of writing
			// them back.
			if (this._loadFailed)
			{
				this.SetErrorText("The action's details could not be loaded.");
				return;
			}

			if (this.IsInfoValid())
			{
				this.SaveTypeSpecificInformation();
				this.CloseOutAction(true);
			}
		}

		private void txtCancel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Reverts every property captured by BackupProperties, including values that browsing
			// or user selection wrote directly onto the action.
			this.Action.RestoreProperties();
			this.CloseOutAction(false);
		}

		private void btnBrowseStoreLocation_Click(object sender, RoutedEventArgs e)
		{
			this.BrowseForStoreLocation();
		}

		/// <summary>
		/// Clicking the location border opens the same folder browser as the Browse button.
		/// </summary>
		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.BrowseForStoreLocation();
		}

		private void cmbUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetSelectedUserId();
		}


		private void btnAddProfileRoute_Click(object sender, RoutedEventArgs e)
		{
			this.AddNewProfileRoute();
		}

		private void cmbProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.LoadAttributesForProfile();
		}

		private void cmbAttributes_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.ToggleAttributeValueVisible();
		}

		private void RouteDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked element's DataContext is the route row it sits in; DeleteRoute ignores
			// anything that is not a route model.
			this.DeleteRoute((e.OriginalSource as FrameworkElement).DataContext as WorkflowProfileRoutingModel);
		}

		private void RouteMoveUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveRouteUp((e.OriginalSource as FrameworkElement).DataContext as WorkflowProfileRoutingModel);
		}

		private void RouteMoveDown_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.MoveRouteDown((e.OriginalSource as FrameworkElement).DataContext as WorkflowProfileRoutingModel);
		}

		#endregion Event Handlers



		#region Changed Handlers, INotifyPropertyChanged, Etc

		/// <summary>
		/// Raises PropertyChanged for the given property name; with no subscribers nothing is
		/// raised.
		/// </summary>
		protected virtual void Changed(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion


        public System.Windows.Window CurentWindow { get; set; }

        /// <summary>
        /// Fixed title; assignments are ignored.
        /// </summary>
        public string Title { 
            get { return "Edit Workflow Action"; }
            set { }
        }

        /// <summary>
        /// Starts with an empty handler, so invoking it never fails even when nothing has
        /// subscribed; the bool is true after Save and false after Cancel.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };

	}
}
