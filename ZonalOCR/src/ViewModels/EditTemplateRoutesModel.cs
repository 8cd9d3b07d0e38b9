using BusinessLogic.Enums;
using DataAccess.EntityModel;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ZonalOCR.DataAccess;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// View model for the routes of one form template: account, cabinet, drawer, nested folders,
    /// file naming and a fallback location. Every route is persisted through the data service, and
    /// the server lists are loaded to pick from.
    /// </summary>
    public class EditTemplateRoutesModel : MenuItemViewModel
    {
        #region fields
        private IValidatableView validatableView;
        private bool alreadyInitialized;

        /// <summary>
        /// DB data service object.
        /// </summary>
        private IDataService dataService;

        private FormView currentForm;
        #endregion

        /// <summary>
        /// Initializes new model view.
        /// </summary>
        /// <param name="dataService">DB data service object.</param>
        /// <param name="currentForm">The form that has the routes.</param>
        public EditTemplateRoutesModel(IDataService dataService, FormView currentForm)
        {
            this.dataService = dataService;
            this.currentForm = currentForm;

            // The account setting is read once at construction and decides whether an account
            // route is created, loaded and linked.
            UseAccounts = dataService.IsAccountUsed();
            InitModelView = new RelayCommand<IValidatableView>(InitModelViewCommand);
            AddFolder = new RelayCommand(AddFolderCommand);
            DeleteFolder = new RelayCommand<ActionEditorModel>(DeleteFolderCommand);
            AvaliableFieldsForFileDoubleClick = new RelayCommand<ListBox>(AvaliableFieldsForFileDoubleClickCommand);
            SelectDefaultLocation = new RelayCommand(SelectDefaultLocationCommand);
            Refresh = new RelayCommand(RefreshCommand);
            RouteFolders = new RelatedCollection<ActionEditorModel>();
            // This keeps FirstFolder and HasFolders in step with every add, remove or clear.
            RouteFolders.CollectionChanged += RouteFolders_CollectionChanged;

            // register to AldenoRouteChanged message event
            Messenger.Default.Register<AldenoRouteChanged>(this, HandleRouteChanged);
            // register to refresh received message event
            Messenger.Default.Register<RefreshReceived>(this, (f) => RefreshAfterProfiles(f));
        }

        #region properties
        /// <summary>
        /// Gets or sets the 'Init view' command.
        /// </summary>
        public ICommand InitModelView { get; set; }

        /// <summary>
        /// Gets or sets the 'Add folder' command.
        /// </summary>
        public ICommand AddFolder { get; set; }

        /// <summary>
        /// Gets or sets the 'Delete folder' command.
        /// </summary>           
        public ICommand DeleteFolder { get; set; }

        /// <summary>
        /// Gets or sets the double click command for special fields that will be appended to path for file.
        /// </summary>
        public ICommand AvaliableFieldsForFileDoubleClick { get; set; }

        /// <summary>
        /// Gets or sets the 'Select default location' command.
        /// </summary>
        public ICommand SelectDefaultLocation { get; set; }

        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        public ICommand Refresh { get; set; }

        /// <summary>
        /// Gets or sets the route view for the Account.
        /// </summary>
        public RouteView Account { get; set; }

        /// <summary>
        /// Gets or sets the ActionEditorModel for the Cabinet.
        /// </summary>
        public ActionEditorModel Cabinet { get; set; }

        /// <summary>
        /// Gets or sets the ActionEditorModel for the Drawer.
        /// </summary>
        public ActionEditorModel Drawer { get; set; }

        /// <summary>
        /// Gets or sets the route view for the FileStore.
        /// </summary>
        public RouteView FileStore { get; set; }

        /// <summary>
        /// Gets or sets the route view for the Default.
        /// </summary>
        public RouteView DefaultRoute { get; set; }

        /// <summary>
        /// Gets or sets the Accounts collection.
        /// </summary>
        public IEnumerable<AldenoRoute> Accounts { get; set; }

        /// <summary>
        /// Indicates whether accounts are used.
        /// </summary>
        public bool UseAccounts { get; set; }

        /// <summary>
        /// Gets if the ALDENO Server is connected.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return dataService.LoginMode != BusinessLogic.Enums.LoginMode.Off;
            }
        }

        /// <summary>
        /// Gets or sets the route action editor model.
        /// </summary>
        public RelatedCollection<ActionEditorModel> RouteFolders { get; set; }

        /// <summary>
        /// Gets the first route folder if it exists.
        /// </summary>
        public ActionEditorModel FirstFolder
        {
            get
            {
                return RouteFolders.FirstOrDefault();
            }
        }

        /// <summary>
        /// Indicates whether model has any folders.
        /// </summary>
        public bool HasFolders
        {
            get
            {
                return RouteFolders != null && RouteFolders.Count > 0;
            }
        }

        /// <summary>
        /// Indicates whether a folder can be added.
        /// </summary>
        public bool CanAddFolder
        {
            get
            {
                // A folder may be added only when a cabinet is named.
                bool cabinet = !String.IsNullOrEmpty(Cabinet.RouteView.Name);
                // The drawer must have an action, or an existing drawer with a name must be
                // selected.
                bool drawer = Drawer.RouteView.ActionType != ActionType.ExactLocation ||
                    (Drawer.RouteView.ActionType == ActionType.ExactLocation && !String.IsNullOrEmpty(Drawer.RouteView.Name));
                // Every existing folder must either have an action or point to an existing path.
                // With no folders, this condition is met.
                bool folders = RouteFolders == null || RouteFolders.Count == 0 || RouteFolders.All(folder =>
                    folder.RouteView.ActionType != ActionType.ExactLocation ||
                    (!String.IsNullOrEmpty(folder.RouteView.Path)));
                return cabinet && drawer && folders;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Returns if current view is valid
        /// </summary>
        public bool IsValid()
        {
            // With no view registered, the model counts as valid.
            return validatableView == null || validatableView.IsValid();
        }

        /// <summary>
        /// Updates the route fields of the ALDENO routes if there is any route selected.
        /// </summary>
        public void UpdateRouteFields()
        {
            // Drawer is null until the routes are loaded. In that case nothing is saved.
            if (Drawer == null)
            {
                return;
            }
            UpdateRouteFields(Drawer.RouteView);
            foreach (ActionEditorModel folder in RouteFolders)
            {
                if (folder != null)
                {
                    UpdateRouteFields(folder.RouteView);
                }
            }
        }

        #region event handlers
        /// <summary>
        /// Handles 'InitModelViewCommand' command
        /// </summary>
        /// <param name="view">Validatable view object</param>
        private void InitModelViewCommand(IValidatableView view)
        {
            // Only the first view passed in is kept. Later calls are ignored.
            if (!alreadyInitialized)
            {
                validatableView = view;
                alreadyInitialized = true;
            }
        }

        /// <summary>
        /// Handles 'AddFolderCommand' command.
        /// </summary>
        private void AddFolderCommand()
        {
            try
            {
                Route route = new Route
                {
                    FormId = currentForm.Form.Id,
                    RouteTypeId = (int)BusinessLogic.Enums.RouteType.Folder,
                    Index = dataService.GetMaxFolderIndex(currentForm.Form.Id) + currentForm.NotSavedFolders.Count + 1
                };
                // The route is written to the database before it is added to NotSavedFolders and
                // the view, so a failed save adds nothing to the list or the screen.
                dataService.SaveRoute(route);

                currentForm.NotSavedFolders.Add(route);
                RouteView routeView = new RouteView(route, currentForm.Profiles.Select(p => p.Profile));
                RouteFolders.Add(new ActionEditorModel(routeView, UseAccounts ? Account : null, Cabinet, Drawer));
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Removes the route fields of route view passed.
        /// </summary>
        /// <param name="routeView">The route view to remove its route fields.</param>
        public void RemoveConnectedRouteFields(RouteView routeView)
        {
            if (routeView.ActionType == BusinessLogic.Enums.ActionType.Find)
            {
                if (routeView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByProfileFields)
                {
                    // Profile-connected route fields are removed only for routes using the Find
                    // type with a profile search.
                    dataService.DeleteRouteFields(routeView.Route.RouteFields);
                }
            }
        }

        /// <summary>
        /// Handles 'DeleteFolder' command
        /// </summary>
        private void DeleteFolderCommand(ActionEditorModel model)
        {
            try
            {
                if (model != null)
                {
                    // The route fields are deleted before the route that owns them.
                    dataService.DeleteRouteFields(model.RouteView.Route.RouteFields);
                    dataService.DeleteRoute(model.RouteView.Route);
                    RouteFolders.Remove(model);
                    RaisePropertyChanged(() => CanAddFolder);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Handles special fields for file path.
        /// </summary>
        private void AvaliableFieldsForFileDoubleClickCommand(ListBox listBox)
        {
            try
            {
                RouteFieldView field = listBox.SelectedItem as RouteFieldView;

                if (field != null)
                {
                    // Each selected field is appended as a %name% token to the rename template. No
                    // separator is added between tokens.
                    FileStore.RenameTemplate = FileStore.RenameTemplate + "%" + field.Name + "%";
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Handles 'SelectDefaultLocationCommand' command.
        /// </summary>
        private void SelectDefaultLocationCommand()
        {
            try
            {
                // open location selection screen
                SelectLocationDialog dialog = new SelectLocationDialog(DefaultRoute.Path);

                // ShowDialog returns a nullable bool. Cancel or closing leaves the default
                // location unchanged.
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    DefaultRoute.Path = dialog.GetSelectedPath();
                    DefaultRoute.AldenoRouteId = dialog.GetSelectedNodeId();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Handles 'RefreshCommand' command.
        /// </summary>
        private void RefreshCommand()
        {
            // The refresh is addressed to MainViewModel. This model reloads only when a refresh
            // addressed to it arrives.
            Messenger.Default.Send(new RefreshReceived { Sender = GetType(), Receiver = typeof(MainViewModel) });
        }

        /// <summary>
        /// Handles events after an aldeno route change.
        /// </summary>
        /// <param name="message">The aldeno route change message.</param>
        private void HandleRouteChanged(AldenoRouteChanged message)
        {
            if (message.OldRouteId != message.NewRouteId)
            {
                // An id change on a default or file store route reaches none of these handlers.
                if (message.RouteType == BusinessLogic.Enums.RouteType.Account)
                {
                    HandleAccountChanged(message);
                }
                if (message.RouteType == BusinessLogic.Enums.RouteType.Cabinet)
                {
                    HandleCabinetChanged(message);
                }
                if (message.RouteType == BusinessLogic.Enums.RouteType.Drawer)
                {
                    HandleDrawerChanged(message);
                }
                if (message.RouteType == BusinessLogic.Enums.RouteType.Folder)
                {
                    HandleFolderChanged(message);
                }
            }

            // When both the id and the action type change, the matching handler runs twice. The
            // handlers reset selections, so running them again leaves the same result.
            if (message.OldActionType != message.NewActionType)
            {
                if (message.RouteType == BusinessLogic.Enums.RouteType.Cabinet)
                {
                    HandleCabinetChanged(message);
                }
                if (message.RouteType == BusinessLogic.Enums.RouteType.Drawer)
                {
                    HandleDrawerChanged(message);
                }
                if (message.RouteType == BusinessLogic.Enums.RouteType.Folder)
                {
                    HandleFolderChanged(message);
                }
            }
            // Any route change can affect whether a folder may be added, so this is raised for
            // every message.
            RaisePropertyChanged(() => CanAddFolder);
        }

        /// <summary>
        /// Saves connected profile values in variables.
        /// </summary>
        /// <param name="drawerProfileFields">The value for the current drawer.</param>
        /// <param name="foldersProfileFields">The value for the current folders.</param>
        private void SaveProfileConnectedValuesBeforeRefresh(out List<RouteProfileFieldView> drawerProfileFields, out List<List<RouteProfileFieldView>> foldersProfileFields)
        {
            // Before the routes are loaded, nothing is captured. The null outputs later make the
            // restore steps return early.
            if (Drawer == null)
            {
                drawerProfileFields = null;
                foldersProfileFields = null;
                return;
            }
            drawerProfileFields = Drawer.RouteView.ProfileFields.ToList();
            foldersProfileFields = new List<List<RouteProfileFieldView>>();
            foreach (ActionEditorModel item in RouteFolders)
            {
                // Folders with no profile fields are left out, which shifts the positions of the
                // folders after them.
                if (item.RouteView.ProfileFields != null && item.RouteView.ProfileFields.Count() > 0)
                {
                    foldersProfileFields.Add(item.RouteView.ProfileFields.ToList());
                }
            }
        }

        /// <summary>
        /// Saves connected form field values in variables.
        /// </summary>
        /// <param name="drawerFields">The value for the current drawer.</param>
        /// <param name="foldersFields">The value for the current folders.</param>
        private void SaveFieldsConnectedValuesBeforeRefresh(out List<RouteFieldView> drawerFields, out List<List<RouteFieldView>> foldersFields)
        {
            if (Drawer == null)
            {
                drawerFields = null;
                foldersFields = null;
                return;
            }
            drawerFields = Drawer.RouteView.FormFields.ToList();
            foldersFields = new List<List<RouteFieldView>>();
            foreach (ActionEditorModel item in RouteFolders)
            {
                if (item.RouteView.FormFields != null && item.RouteView.FormFields.Count() > 0)
                {
                    foldersFields.Add(item.RouteView.FormFields.ToList());
                }
            }
        }

        /// <summary>
        /// Sets the profile connected fields like they were before refresh.
        /// </summary>
        /// <param name="currentRouteFields">The new route fields.</param>
        /// <param name="savedRouteFields">The old route fields.</param>
        private void SetProfileConnectedFieldsAfterRefresh(IEnumerable<RouteProfileFieldView> currentRouteFields, IEnumerable<RouteProfileFieldView> savedRouteFields)
        {
            foreach (RouteProfileFieldView profileField in currentRouteFields)
            {
                // Saved and reloaded profile fields are matched by AttributeId. The chosen field
                // is then matched by name within the new Fields list, because the reloaded view
                // holds different Field instances.
                RouteProfileFieldView oldProfileField = savedRouteFields.Where(f => f.AttributeId == profileField.AttributeId).FirstOrDefault();
                if (oldProfileField != null && oldProfileField.Field != null)
                {
                    // If a field with that name no longer exists after the refresh, the reloaded
                    // default is kept.
                    Field profileFieldField = profileField.Fields.Where(f => f.Name == oldProfileField.Field.Name).FirstOrDefault();
                    if (profileFieldField != null)
                    {
                        profileField.Field = profileFieldField;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the form connected fields like they were before refresh.
        /// </summary>
        /// <param name="currentRouteFields">The new route fields.</param>
        /// <param name="savedRouteFields">The old route fields.</param>
        private void SetFormConnectedFieldsAfterRefresh(IEnumerable<RouteFieldView> currentRouteFields, IEnumerable<RouteFieldView> savedRouteFields)
        {
            foreach (RouteFieldView currentField in currentRouteFields)
            {
                // Form fields are paired by name. A field that is new after the refresh keeps its
                // reloaded checked state.
                RouteFieldView oldField = savedRouteFields.Where(f => f.Name == currentField.Name).FirstOrDefault();
                if (oldField != null)
                {
                    currentField.IsChecked = oldField.IsChecked;
                }
            }
        }

        /// <summary>
        /// Sets profile connected fields to previous types.
        /// </summary>
        /// <param name="drawerProfileFields">The old value for current drawer.</param>
        /// <param name="foldersProfileFields">The old value for current folders.</param>
        private void SetCurrentValuesAfterRefresh(List<RouteProfileFieldView> drawerProfileFields, List<List<RouteProfileFieldView>> foldersProfileFields)
        {
            // A null list means nothing was captured, so nothing is restored.
            if (drawerProfileFields == null)
            {
                return;
            }

            // Only routes still searching by profiles get their profile mapping back. A route
            // whose search method changed keeps its reloaded values.
            if (Drawer.RouteView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByProfileFields)
            {
                SetProfileConnectedFieldsAfterRefresh(Drawer.RouteView.ProfileFields, drawerProfileFields);
            }

            // The saved lists hold entries only for folders that had fields, so they line up with
            // RouteFolders by position only when no folder was skipped. Values are restored only
            // when the counts are equal; otherwise the folders keep their reloaded values.
            if (foldersProfileFields != null && RouteFolders.Count == foldersProfileFields.Count)
            {
                int i = 0;
                foreach (ActionEditorModel item in RouteFolders)
                {
                    if (item.RouteView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByProfileFields)
                    {
                        List<RouteProfileFieldView> routeFields = foldersProfileFields[i];
                        SetProfileConnectedFieldsAfterRefresh(item.RouteView.ProfileFields, routeFields);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Sets form connected fields to previous types.
        /// </summary>
        /// <param name="drawerFields">The old value for current drawer.</param>
        /// <param name="foldersFields">The old value for current folders.</param>
        private void SetCurrentFormFieldsValuesAfterRefresh(List<RouteFieldView> drawerFields, List<List<RouteFieldView>> foldersFields)
        {
            if (drawerFields == null)
            {
                return;
            }

            // The same rule applies to form fields: they are restored only for routes that search
            // by fields defined in the template.
            if (Drawer.RouteView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByFormFields)
            {
                SetFormConnectedFieldsAfterRefresh(Drawer.RouteView.FormFields, drawerFields);
            }

            if (foldersFields != null && RouteFolders.Count == foldersFields.Count)
            {
                int i = 0;
                foreach (ActionEditorModel item in RouteFolders)
                {
                    if (item.RouteView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByFormFields)
                    {
                        List<RouteFieldView> routeFields = foldersFields[i];
                        SetFormConnectedFieldsAfterRefresh(item.RouteView.FormFields, routeFields);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Handles refresh message.
        /// </summary>
        private void RefreshAfterProfiles(RefreshReceived message)
        {
            // Refresh messages are broadcast to all registered receivers, so only those addressed
            // to this type are handled.
            if (message.Receiver != GetType())
            {
                return;
            }
            RefreshRoutesAfterProfilesRefreshed();
        }

        /// <summary>
        ///  Refreshes form routes after profiles are loaded.
        /// </summary>
        public void RefreshRoutesAfterProfilesRefreshed()
        {
            // save connected profile values before refresh in variables
            List<RouteProfileFieldView> drawerProfileFields;
            List<List<RouteProfileFieldView>> foldersProfileFields;
            // Values must be captured before ReloadRoutes, because reloading replaces Drawer and
            // every folder model with new objects built from the database.
            SaveProfileConnectedValuesBeforeRefresh(out drawerProfileFields, out foldersProfileFields);

            // save connected form field values before refresh in variables
            List<RouteFieldView> drawerFields;
            List<List<RouteFieldView>> foldersFields;
            SaveFieldsConnectedValuesBeforeRefresh(out drawerFields, out foldersFields);

            // reload all routes
            ReloadRoutes();

            // set previous values for connected profile fields
            SetCurrentValuesAfterRefresh(drawerProfileFields, foldersProfileFields);

            // set previous values for connected form fields
            SetCurrentFormFieldsValuesAfterRefresh(drawerFields, foldersFields);
        }

        /// <summary>
        /// Reloads all model routes when a form models are selected.
        /// </summary>
        private void ReloadRoutes()
        {
            // load routes from the database if they already exist
            if (currentForm.Form.Routes.Count > 0)
            {
                LoadRoutes(currentForm);
            }
            // create new routes if the form has no routes in the database
            else
            {
                InitRoutes(currentForm);
            }

            // update view with new route fields if accounts are used
            if (UseAccounts)
            {
                RaisePropertyChanged(() => Accounts);
                RaisePropertyChanged(() => Account);
            }
            RaisePropertyChanged(() => Cabinet);
            RaisePropertyChanged(() => Drawer);
            RaisePropertyChanged(() => RouteFolders);
            RaisePropertyChanged(() => FileStore);
            RaisePropertyChanged(() => DefaultRoute);
        }

        /// <summary>
        /// Initializes the form routes.
        /// </summary>
        public void InitRoutes()
        {
            // load routes from the database if they already exist
            if (currentForm.Form.Routes.Count > 0)
            {
                LoadRoutes(currentForm);
            }
            // create new routes if the form has no routes in the database
            else
            {
                InitRoutes(currentForm);
            }

            // update view with new route fields if accounts are used
            if (UseAccounts)
            {
                RaisePropertyChanged(() => Accounts);
                RaisePropertyChanged(() => Account);
            }
            RaisePropertyChanged(() => Cabinet);
            RaisePropertyChanged(() => Drawer);
            RaisePropertyChanged(() => RouteFolders);
            RaisePropertyChanged(() => FileStore);
            RaisePropertyChanged(() => DefaultRoute);
        }

        /// <summary>
        /// Initializes the form routes.
        /// </summary>
        /// <param name="form">The form that has the routes.</param>
        private void InitRoutes(FormView form)
        {
            try
            {
                // get the form profiles
                IEnumerable<AldenoProfile> aldenoProfiles = form.Profiles.Select(p => p.Profile);

                Route route;
                RouteView routeView;

                // optional account
                if (UseAccounts)
                {
                    // account
                    route = new Route
                        {
                            FormId = form.Form.Id,
                            RouteTypeId = (int)BusinessLogic.Enums.RouteType.Account,
                            ActionTypeId = (int)ActionType.ExactLocation
                        };
                    dataService.SaveRoute(route);
                    Account = new RouteView(route, aldenoProfiles);
                }

                // cabinet
                route = new Route
                {
                    FormId = form.Form.Id,
                    RouteTypeId = (int)BusinessLogic.Enums.RouteType.Cabinet,
                    ActionTypeId = (int)ActionType.ExactLocation
                };
                dataService.SaveRoute(route);
                routeView = new RouteView(route, aldenoProfiles);
                // The account is linked only when accounts are used.
                Cabinet = new ActionEditorModel(routeView, UseAccounts ? Account : null);

                // drawer
                route = new Route
                {
                    FormId = form.Form.Id,
                    RouteTypeId = (int)BusinessLogic.Enums.RouteType.Drawer
                };
                dataService.SaveRoute(route);
                // A new drawer defaults to being created rather than selected.
                routeView = new RouteView(route, aldenoProfiles)
                {
                    ActionType = BusinessLogic.Enums.ActionType.Create
                };
                Drawer = new ActionEditorModel(routeView, UseAccounts ? Account : null, Cabinet);

                // file store
                route = new Route
                {
                    FormId = form.Form.Id,
                    RouteTypeId = (int)BusinessLogic.Enums.RouteType.Store
                };
                dataService.SaveRoute(route);
                FileStore = new RouteView(route, aldenoProfiles);

                // default location
                route = new Route
                {
                    FormId = form.Form.Id,
                    RouteTypeId = (int)BusinessLogic.Enums.RouteType.Default,
                    IsEnabled = false
                };
                dataService.SaveRoute(route);
                DefaultRoute = new RouteView(route, aldenoProfiles);

                // load webserver lists based on routes' values
                InitLists(Cabinet.RouteView.AldenoRouteId);
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Handles is any folder left to properly raise property events.
        /// </summary>
        private void RouteFolders_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear and each Add during a reload also raise these.
            RaisePropertyChanged(() => FirstFolder);
            RaisePropertyChanged(() => HasFolders);
        }

        /// <summary>
        /// Loads the form routes.
        /// </summary>
        /// <param name="form">The form that has the routes.</param>
        private void LoadRoutes(FormView form)
        {
            try
            {
                // get the form profiles
                IEnumerable<AldenoProfile> aldenoProfiles = form.Profiles.Select(p => p.Profile);

                // route types
                // get route for the account
                long? accountId = null;
                RouteView routeView;
                if (UseAccounts)
                {
                    IEnumerable<Route> routes = form.Form.Routes.Where(r => r.RouteTypeId == (long)BusinessLogic.Enums.RouteType.Account);
                    // A form saved before accounts were enabled has no account route, so one is
                    // created here.
                    if (routes.Count() == 0)
                    {
                        // account
                        Route route = new Route
                        {
                            FormId = form.Form.Id,
                            RouteTypeId = (int)BusinessLogic.Enums.RouteType.Account,
                            ActionTypeId = (int)ActionType.ExactLocation
                        };
                        dataService.SaveRoute(route);
                        Account = new RouteView(route, aldenoProfiles);
                    }
                    else
                    {
                        // The first stored account route is used. Its server id drives which
                        // cabinets are listed.
                        Account = routes.Select(r => new RouteView(r, aldenoProfiles)).First();
                        accountId = Account.AldenoRouteId;
                    }
                }

                // get route for the cabinet
                routeView = form.Form.Routes.Where(r => r.RouteTypeId == (long)BusinessLogic.Enums.RouteType.Cabinet)
                                            .Select(r => new RouteView(r, aldenoProfiles)).First();
                Cabinet = new ActionEditorModel(routeView, UseAccounts ? Account : null);

                // get route for the drawer
                routeView = form.Form.Routes.Where(r => r.RouteTypeId == (long)BusinessLogic.Enums.RouteType.Drawer)
                                            .Select(r => new RouteView(r, aldenoProfiles)).First();
                Drawer = new ActionEditorModel(routeView, UseAccounts ? Account : null, Cabinet);

                // get route for the folder
                RouteFolders.Clear();
                // Folders are rebuilt in Index order, so each one is created after the folders
                // before it, with the same account, cabinet and drawer.
                form.Form.Routes.Where(r => r.RouteTypeId == (long)BusinessLogic.Enums.RouteType.Folder)
                                .OrderBy(r => r.Index)
                                .Select(r => new ActionEditorModel(new RouteView(r, aldenoProfiles), UseAccounts ? Account : null,
                                    Cabinet, Drawer))

                                .ToList()
                                .ForEach(f => RouteFolders.Add(f));
                // get route for the file store
                FileStore = form.Form.Routes.Where(r => r.RouteTypeId == (long)BusinessLogic.Enums.RouteType.Store)
                                            .Select(r => new RouteView(r, aldenoProfiles)).First();

                // get route for the default
                DefaultRoute = form.Form.Routes.Where(r => r.RouteTypeId == (long)BusinessLogic.Enums.RouteType.Default)
                                               .Select(r => new RouteView(r, aldenoProfiles)).First();

                // load webserver lists based on routes' values
                InitLists(Cabinet.RouteView.AldenoRouteId, accountId);
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Loads route items that are set, from the webserver.
        /// </summary>
        private void InitLists(long cabinetId, long? accountId = null)
        {
            try
            {
                List<AldenoCabinet> cabinets;

                // accounts
                if (UseAccounts)
                {
                    Accounts = dataService.GetAvailableAccounts().Select(a => new AldenoRoute(a));

                    // The account name is cleared before the early returns. If the stored account
                    // is unknown or no longer offered, it shows no name, and the cabinet and
                    // drawer lists stay unloaded.
                    Account.Name = null;
                    if (!accountId.HasValue)
                    {
                        return;
                    }
                    // The account stored on the route is no longer among the available accounts,
                    // so nothing further is loaded for it.
                    if (Accounts.Where(a => a.Id == accountId).FirstOrDefault() == null)
                    {
                        return;
                    }
                    Account.Name = Accounts.Where(a => a.Id == accountId).Select(i => i.Name).FirstOrDefault();

                    // cabinets
                    cabinets = dataService.GetAvailableCabinets(accountId.Value).ToList();
                    if ((UseAccounts && dataService.GetDrawersByAccountId(accountId).Any()) ||
                        dataService.GetDirectoriesByParentId(accountId.Value).Any())
                    {
                        // A cabinet id of zero stands for "no cabinet". It is offered only when
                        // the account holds drawers or directories directly, outside any cabinet.
                        cabinets.Add(new AldenoCabinet { CabinetID = 0, Name = "(No cabinet)" }); // zero is equal to none
                    }
                }
                else
                {
                    cabinets = dataService.GetAvailableCabinets().ToList();
                }

                Cabinet.RouteView.AldenoRoutes.AddRange(cabinets.Select(c => new AldenoRoute(c)));
                // An AldenoRouteId of -1 means nothing is selected, so a name is looked up only for a
                // real selection or the zero "no cabinet" entry, and only when no name is set yet.
                if (String.IsNullOrEmpty(Cabinet.RouteView.Name) && Cabinet.RouteView.AldenoRouteId >= 0)
                {
                    Cabinet.RouteView.Name = cabinets.Where(c => c.CabinetID == cabinetId)
                                                     .Select(i => i.Name)
                                                     .FirstOrDefault();
                }

                // drawers
                Drawer.RouteView.AldenoRoutes.Clear();
                // A positive id is a real cabinet. Zero, meaning no cabinet, or -1, meaning none
                // selected, falls back to the drawers held directly by the account.
                if (cabinetId > 0)
                {
                    IEnumerable<AldenoDrawer> drawers = dataService.GetDrawersByCabinetId(cabinetId);
                    InitDrawers(drawers);
                }
                else if (UseAccounts)
                {
                    List<AldenoDrawer> drawers = dataService.GetDrawersByAccountId(accountId).ToList();
                    if (accountId.HasValue && dataService.GetDirectoriesByParentId(accountId.Value).Any())
                    {
                        drawers.Add(new AldenoDrawer { CabinetID = 0, DisplayName = "(No drawer)", DocID = 0 }); // zero is equal to none
                    }
                    InitDrawers(drawers);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Initializes the drawers.
        /// </summary>
        /// <param name="drawers">The collection of drawers.</param>
        private void InitDrawers(IEnumerable<AldenoDrawer> drawers)
        {
            Drawer.RouteView.AldenoRoutes.AddRange(drawers.Select(d => new AldenoRoute(d)));
            if (String.IsNullOrEmpty(Drawer.RouteView.Name) && Drawer.RouteView.AldenoRouteId >= 0)
            {
                Drawer.RouteView.Name = drawers.Where(d => d.DocID == Drawer.RouteView.AldenoRouteId).Select(d => d.DisplayName).FirstOrDefault();
            }
        }

        /// <summary>
        /// Saves the route fields of the ALDENO routes if there is any route selected.
        /// </summary>
        /// <param name="routeView">The route view to save its route fields.</param>
        public void UpdateRouteFields(RouteView routeView)
        {
            try
            {
                // only for drawers or folders
                if (routeView.RouteType == BusinessLogic.Enums.RouteType.Drawer ||
                    routeView.RouteType == BusinessLogic.Enums.RouteType.Folder)
                {
                    // delete old route fields
                    dataService.DeleteRouteFields(routeView.Route.RouteFields);

                    if (routeView.ActionType == BusinessLogic.Enums.ActionType.Find)
                    {
                        if (routeView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByFormFields)
                        {
                            // save all defined in template route fields
                            List<RouteField> routeFields = routeView.FormFields.Where(ff => ff.IsChecked).Select(ff => new RouteField
                                {
                                    FieldId = ff.FieldId,
                                    Route = routeView.Route
                                }).ToList();

                            dataService.SaveRouteFields(routeFields);
                        }
                        else if (routeView.SearchMethod == BusinessLogic.Enums.SearchMethod.ByProfileFields)
                        {
                            // save new route fields
                            IEnumerable<RouteField> routeFields = routeView.ProfileFields.Where(pf => pf.FieldId >= 0).Select(pf => new RouteField
                                {
                                    Route = routeView.Route,
                                    AttributeId = pf.AttributeId,
                                    FieldId = pf.FieldId
                                });

                            dataService.SaveRouteFields(routeFields);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Handles account change event.
        /// </summary>
        /// <param name="message">The aldeno route change message.</param>
        private void HandleAccountChanged(AldenoRouteChanged message)
        {
            try
            {
                Account.Name = Accounts.Where(c => c.Id == message.NewRouteId)
                                       .Select(i => i.Name)
                                       .FirstOrDefault();

                // update cabinets
                Cabinet.RouteView.AldenoRoutes.Clear();
                IEnumerable<AldenoRoute> cabinets = dataService.GetAvailableCabinets(message.NewRouteId).Select(c => new AldenoRoute(c));
                Cabinet.RouteView.AldenoRoutes.AddRange(cabinets);
                // After an account change, the "no cabinet" entry is always offered, and the
                // cabinet selection is reset to -1 with no name.
                Cabinet.RouteView.AldenoRoutes.Add(new AldenoRoute(new AldenoCabinet { CabinetID = 0, Name = "(No cabinet)" }));
                Cabinet.RouteView.AldenoRouteId = -1;
                Cabinet.RouteView.Name = null;
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        /// <summary>
        /// Handles cabinet change event.
        /// </summary>
        /// <param name="message">The aldeno route change message.</param>
        private void HandleCabinetChanged(AldenoRouteChanged message)
        {
            if (Cabinet == null)
            {
                return;
            }

            // invalid value in cabinet for action create
            if (Cabinet.RouteView.ActionType == ActionType.Create)
            {
                Cabinet.RouteView.AldenoRouteId = -1;
            }

            // update drawers
            Drawer.RouteView.AldenoRoutes.Clear();
            // Only a real cabinet id loads drawers by cabinet. Otherwise, with accounts, the
            // drawers directly under the account plus a "no drawer" entry are offered.
            if (Cabinet.RouteView.AldenoRouteId > 0)
            {
                Cabinet.RouteView.Name = Cabinet.RouteView.AldenoRoutes.Where(c => c.Id == message.NewRouteId)
                                                                    .Select(i => i.Name)
                                                                    .FirstOrDefault();

                IEnumerable<AldenoRoute> drawers = dataService.GetDrawersByCabinetId(message.NewRouteId).Select(d => new AldenoRoute(d));
                Drawer.RouteView.AldenoRoutes.AddRange(drawers);
            }
            else if (UseAccounts)   // put optional no cabinet for drawers in account
            {
                Cabinet.RouteView.Name = Cabinet.RouteView.AldenoRoutes.Where(c => c.Id == message.NewRouteId)
                                                                    .Select(i => i.Name)
                                                                    .FirstOrDefault();

                var drawers = dataService.GetDrawersByAccountId(Account.AldenoRouteId).ToList();
                // A drawer id of zero means "no drawer".
                drawers.Add(new AldenoDrawer { CabinetID = 0, DisplayName = "(No drawer)", DocID = 0 }); // zero is equal to none
                InitDrawers(drawers);
            }
            // Any change of cabinet invalidates the chosen drawer, so it is reset to no selection.
            Drawer.RouteView.AldenoRouteId = -1;
            Drawer.RouteView.Name = null;

            // update fields with path
            foreach (ActionEditorModel folder in RouteFolders)
            {
                // Folders that point to an existing location (action ExactLocation) hold a path under the
                // old cabinet, so their selection and path are cleared. Folders set to create or
                // act keep their settings.
                if (folder.RouteView.ActionType == ActionType.ExactLocation)
                {
                    folder.RouteView.AldenoRouteId = -1;
                    folder.RouteView.Path = null;
                }
            }
        }

        /// <summary>
        /// Handles drawer change event.
        /// </summary>
        /// <param name="message">The aldeno route change message.</param>
        private void HandleDrawerChanged(AldenoRouteChanged message)
        {
            if (Drawer == null)
            {
                return;
            }

            // invalid value in drawer for action create
            if (Drawer.RouteView.ActionType == ActionType.Create)
            {
                Drawer.RouteView.AldenoRouteId = -1;
            }

            // Zero counts as a selection here, so the "no drawer" entry also gets its name.
            if (Drawer.RouteView.AldenoRouteId >= 0)
            {
                Drawer.RouteView.Name = Drawer.RouteView.AldenoRoutes.Where(d => d.Id == Drawer.RouteView.AldenoRouteId)
                                                                    .Select(d => d.Name)
                                                                    .FirstOrDefault();
            }

            // update folders with path
            foreach (ActionEditorModel folder in RouteFolders)
            {
                if (folder.RouteView.ActionType == ActionType.ExactLocation)
                {
                    folder.RouteView.AldenoRouteId = -1;
                    folder.RouteView.Path = null;
                }
            }
        }

        /// <summary>
        /// Handles folder change event.
        /// </summary>
        /// <param name="message">The aldeno route change message.</param>
        private void HandleFolderChanged(AldenoRouteChanged message)
        {
            // The folder is found by its new server id. If several folders share that id, the
            // first one is used.
            ActionEditorModel currentFolder = RouteFolders.Where(item => item.RouteView.AldenoRouteId == message.NewRouteId).FirstOrDefault();
            if (currentFolder == null)
            {
                return;
            }

            // update fields of the following folders
            while (currentFolder.Next != null)
            {
                currentFolder = currentFolder.Next;
                if (currentFolder.RouteView.ActionType == ActionType.ExactLocation)
                {
                    currentFolder.RouteView.AldenoRouteId = -1;
                    currentFolder.RouteView.Path = null;
                }
            }
        }

        /// <summary>
        /// Cleans up resources after the application is closed.
        /// </summary>
        public override void Cleanup()
        {
            // The handlers are detached so that the messenger and the collection no longer call
            // into this model after it is cleaned up.
            RouteFolders.CollectionChanged -= RouteFolders_CollectionChanged;
            // unregister event on application exit
            Messenger.Default.Unregister<AldenoRouteChanged>(this, HandleRouteChanged);
            // unregister from refresh received message event
            Messenger.Default.Unregister<RefreshReceived>(this, (f) => RefreshAfterProfiles(f));
            base.Cleanup();
        }
        #endregion
        #endregion
    }
}
