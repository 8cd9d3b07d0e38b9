/*
 * Edits the list of users and groups granted rights on one item, either a document-side object
 * (IDocPermissionsEditable) or a template (ITemplateDocPermissionsEditable). Whichever of the two
 * backing fields is non-null picks the path taken by loading, adding, removing, editing and
 * saving. When the control loads, it fills the right-hand grid with the item's current permissions
 * and the left-hand grid with candidate users fetched through a ServerTasksClient; add, remove and
 * edit then change the in-memory list and rebind the grid. Saving writes through the editable
 * object; for document-side items with push-down checked, a BackgroundWorker flattens the
 * permissions and sends them to the server for the item or for every drawer of a cabinet, filling
 * the shared messages list that the completion handler shows. Hosts learn the outcome through
 * CloseOutAction, and for cabinets also through PushDownPermissionsStarted and
 * PushDownPermissionsFinished instead of the built-in wait overlay.
 */
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlEditDocPermissions.xaml
    /// </summary>
    public partial class UserControlEditDocPermissions : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// Cabinet that holds a non-cabinet item, looked up by LoadUsersFromServer;
        /// AddDocPermissionToList hands it to the cabinet-group row, so it stays null for cabinets
        /// and for template editing.
        /// </summary>
        private AldenoCabinet docCabinet;
        /// <summary>
        /// Candidates shown in the available-users grid; each server load replaces the list rather
        /// than appending to it.
        /// </summary>
        private List<AldenoUserModel> _availableUsers = new List<AldenoUserModel>();
        /// <summary>
        /// Flattened copy of the current permissions, built by PushDownPermissions on the worker
        /// thread and sent with every push-down and batch-save server call; it is null until the
        /// first push-down starts.
        /// </summary>
        private List<AldenoDocPermissions> docPermissions;
        /// <summary>
        /// Error texts gathered during a push-down, from the server's reply and from failed calls;
        /// cleared at the start of each push-down and shown by the worker's completion handler.
        /// </summary>
        private List<string> messages;
        /// <summary>
        /// Set only in LoadDocPermissions, true when the edited item is an AldenoCabinetModel; it
        /// decides which users are offered, which permission model is added, and whether a
        /// push-down uses the wait overlay or the Started/Finished events.
        /// </summary>
        private bool isCabinet;
        private ITemplateDocPermissionsEditable _templateDocPermissions;
        private IDocPermissionsEditable _docPermissions;
        private Dictionary<string, string> errorMessages = new Dictionary<string, string>();
        /// <summary>
        /// Raised only for cabinets, just before the background push-down starts, so the host can
        /// show its own progress; PushDownPermissionsFinished is raised from the completion
        /// handler.
        /// </summary>
        public event Action PushDownPermissionsStarted;
        public event Action PushDownPermissionsFinished;
        /// <summary>
        /// Guards the two permission loaders so they run once per control, because WPF can raise
        /// Loaded again when the control is re-added to the visual tree.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Runs PushDownPermissions off the UI thread; when started from a click handler, its
        /// completion handler runs back on the UI thread.
        /// </summary>
        BackgroundWorker bgwPermissions = new BackgroundWorker();

        #region Properties
        public bool IsCabinet
        {
            get
            {
                return isCabinet;
            }
            set
            {
                isCabinet = value;
            }
        }
        public ITemplateDocPermissionsEditable TemplateDocPermissions
        {
            get { return _templateDocPermissions; }
            // Changing the template also makes it the DataContext of the content area, so the XAML
            // bindings follow it; assigning the same instance again does nothing.
            set
            {
                if (_templateDocPermissions != value)
                {
                    _templateDocPermissions = value;
                    Changed("TemplateDocPermissions");
                    stackPanelContentArea.DataContext = _templateDocPermissions;
                }
            }
        }

        public IDocPermissionsEditable DocPermissions
        {
            get { return _docPermissions; }
            // Same pattern as TemplateDocPermissions; whichever of the two was assigned last is
            // the DataContext, while a non-null _docPermissions still takes priority in every
            // branching method.
            set
            {
                if (_docPermissions != value)
                {
                    _docPermissions = value;
                    Changed("DocPermissions");
                    stackPanelContentArea.DataContext = DocPermissions;
                }
            }
        }

        /// <summary>
        /// Reads the push-down checkbox directly; both LoadDocPermissions and
        /// LoadTemplateDocPermissions reset it to unchecked.
        /// </summary>
        public bool PushDownPermissionsIsChecked
        {
            get { return chkPushDownPermissions.IsChecked.Value; }
        }
        /// <summary>
        /// Defaults to true in the constructor; if a caller sets it to false before the control
        /// loads, LoadDocPermissions shows the Permissions already on the object instead of asking
        /// it to reload. Only the document path checks this; templates always reload.
        /// </summary>
        public bool LoadPermissionsFromServer
        {
            get;
            set;
        }
        /// <summary>
        /// Toggles pnlButtons, a different panel from the pnlBottomControls that HideControlButtons
        /// collapses.
        /// </summary>
        public bool ShowControlButtons
        {
            get
            {
                return pnlButtons.Visibility == Visibility.Visible;
            }
            set
            {
                pnlButtons.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        #endregion

        public UserControlEditDocPermissions()
        {
            InitializeComponent();
            messages = new List<string>();
            LoadPermissionsFromServer = true;
            // Both worker handlers are wired once here, so the same worker serves every later
            // save.
            bgwPermissions.DoWork += new DoWorkEventHandler(bgwPermissions_DoWork);
            bgwPermissions.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwPermissions_RunWorkerCompleted);

            // The animated loader goes in front of the other content of the wait panel that
            // SetWaitDialog shows during a non-cabinet push-down.
            spnlWaitContent.Children.Insert(0, new GifImage(new Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif")));
        }

        /// <summary>
        /// Chooses the document path; the permissions themselves are fetched only when the control
        /// raises Loaded.
        /// </summary>
        public UserControlEditDocPermissions(IDocPermissionsEditable docPermissions)
            : this()
        {
            DocPermissions = docPermissions;
        }
        /// <summary>
        /// Chooses the template path; as with the document constructor, nothing is fetched until
        /// Loaded.
        /// </summary>
        public UserControlEditDocPermissions(ITemplateDocPermissionsEditable templateDocPermissions)
            : this()
        {
            TemplateDocPermissions = templateDocPermissions;
        }

        private void LoadDocPermissions()
        {
            // Skips the server work inside the XAML designer, and on every call after the first.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()) && !loaded)
            {
                loaded = true;

                if (_docPermissions != null)
                {
                    if (LoadPermissionsFromServer)
                    {
                        _docPermissions.LoadPermissions();
                    }

                    Changed("DocPermissions");

                    // The grid binds straight to the model's List, and the add, remove and edit
                    // methods rebind it after changing that list.
                    xamDataGridSelectedUsers.DataSource = _docPermissions.Permissions;
                    // IsCabinet must be set here before LoadUsersFromServer runs, which is why
                    // UserControl_Loaded calls this method first.
                    IsCabinet = _docPermissions is AldenoCabinetModel;
                    // Push-down is offered for every item except an AldenoFileModel, and always
                    // starts unchecked.
                    chkPushDownPermissions.Visibility = _docPermissions is AldenoFileModel ? Visibility.Collapsed : Visibility.Visible;
                    chkPushDownPermissions.IsChecked = false;
                }
            }

        }

        /// <summary>
        /// Template counterpart of LoadDocPermissions: it always reloads from the template object
        /// and never offers push-down, because SaveTemplateDocPermissions does not use it.
        /// </summary>
        private void LoadTemplateDocPermissions()
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()) && !loaded)
            {
                loaded = true;

                _templateDocPermissions.LoadPermissions();

                Changed("TemplateDocPermissions");

                xamDataGridSelectedUsers.DataSource = _templateDocPermissions.Permissions;
                chkPushDownPermissions.Visibility = Visibility.Collapsed;
                chkPushDownPermissions.IsChecked = false;
            }
        }

        /// <summary>
        /// Fills the available-users grid for the template path with every user the server returns.
        /// </summary>
        private void LoadAllUsersFromServer()
        {
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                var users = client.UserGetList(GetUserOptions.None, false);

                if (users != null)
                {
                    _availableUsers = new List<AldenoUserModel>();

                    users.ForEach(u => _availableUsers.Add(new AldenoUserModel(u)));
                    // The Remove overload taking a predicate takes out the entry with UserID 1, so
                    // that account is never offered.
                    _availableUsers.Remove(u => u.User.UserID == 1);

                    // A pseudo-entry with UserID 0 is put at the top; the template add method
                    // turns a selection of it into a CabinetPermissionsGroupModel row instead of a
                    // user permission.
                    _availableUsers.Insert(0, new AldenoUserModel(new AldenoUser {Name = "default cab perm", UserID = 0, IsGroup = true }));

                    xamDataGridAvailableUsers.DataSource = _availableUsers;
                }
            }
            catch (EndpointNotFoundException ex)
            {
                // An unreachable endpoint is only logged and leaves the grid as it was; server
                // faults go to the shared error handler, and any other exception reaches the
                // caller.
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in LoadUsersFromServer");
                DebugLogger.WriteException(ex);
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                // The client is closed on every path, including after a fault.
                if (client != null)
                    client.Close();
            }
        }

        /// <summary>
        /// Fills the available users for the document path, so it relies on IsCabinet already
        /// having been set by LoadDocPermissions.
        /// </summary>
        private void LoadUsersFromServer()
        {
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                // A cabinet is offered every user, while an item inside a cabinet is offered only
                // the users returned for the cabinet it belongs to.
                var users = IsCabinet
                    ? client.UserGetList(GetUserOptions.None, false)
                    : client.UserGetListForCabinet(_docPermissions.Doc.CabinetID);

                if (users != null)
                {
                    _availableUsers = new List<AldenoUserModel>();
                    users.ForEach(u => _availableUsers.Add(new AldenoUserModel(u)));
                    _availableUsers.Remove(u => u.User.UserID == 1);
                
                    // For a non-cabinet item, its cabinet is found in the list fetched with the
                    // Archived option, and a UserID 0 entry named after that cabinet heads the
                    // list; adding that entry produces the cabinet-group row.
                    if(!IsCabinet)
                    {
                        List<AldenoCabinet> cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, GetCabinetsOption.Archived));
                        docCabinet = cabinets.Find(c => c.CabinetID == _docPermissions.Doc.CabinetID);
                        _availableUsers.Insert(0, new AldenoUserModel(new AldenoUser { Name = docCabinet.Name, UserID = 0, IsGroup = true }));
                    }

                    xamDataGridAvailableUsers.DataSource = _availableUsers;
                }


            }
            catch (EndpointNotFoundException ex)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in LoadUsersFromServer");
                DebugLogger.WriteException(ex);
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
        }

        /// <summary>
        /// Routes a double-click in the selected grid to whichever permission list is being edited.
        /// </summary>
        private void EditDocPermissions()
        {
            if (_docPermissions != null)
            {
                EditPermissions(_docPermissions.Permissions);
            }
            else
            {
                EditPermissions(_templateDocPermissions.Permissions);
            }
        }

        /// <summary>
        /// Opens a modal editor for the active row of the selected grid; nothing happens when no
        /// row is active or the row is not a permission model.
        /// </summary>
        private void EditPermissions(List<AldenoDocPermissionsModel> permissions)
        {
            DataRecord selectedRecord = xamDataGridSelectedUsers.ActiveRecord as DataRecord;

            if (selectedRecord != null)
            {
                var permission = selectedRecord.DataItem as AldenoDocPermissionsModel;

                if (permission == null)
                    return;

                // Cabinet-group rows have no editor and are skipped.
                if (! (permission is CabinetPermissionsGroupModel))
                {
                    IClosableInPageControl editPermissions;
                    string title = String.Empty;

                    // Cabinet permission rows get the editor with cabinet-level flags; every other
                    // row gets the plain permission editor, and both receive the row's model
                    // object.
                    if (permission is AldenoCabinetPermissionsModel)
                    {
                        editPermissions = new UserControlEditCabinetPermission(permission);
                        title = "UserControlEditDocPermissionsEditCabinetPermissionModalTitle".GetStringFromResource();
                    }
                    else
                    {
                        editPermissions = new UserControlEditPermission(permission);
                        title = "UserControlEditDocPermissionsEditPermissionModalTitle".GetStringFromResource();
                    }

                    // When the editor closes with true, the grid is cleared and rebound to the
                    // same list; clearing first forces a rebind even though the list instance is
                    // unchanged.
                    editPermissions.CloseOutAction += (bool b) =>
                        {
                            if(b)
                            {
                                xamDataGridSelectedUsers.DataSource = null;
                                xamDataGridSelectedUsers.DataSource = permissions;
                            }
                        };

                    WindowModalDialog add = new WindowModalDialog((UserControl)editPermissions, title) 
                        { ResizeMode = ResizeMode.CanMinimize };

                    // ShowDialog blocks until the editor closes, with the main window as owner.
                    add.ShowDialog(Application.Current.MainWindow);
                }
            }
        }
        /// <summary>
        /// Routes the add button and double-click to the list being edited.
        /// </summary>
        private void AddToList()
        {
            if (_docPermissions != null)
            {
                AddDocPermissionToList();
            }
            else
            {
                AddTemplateDocPermissionToList();
            }
        }
        /// <summary>
        /// Adds each selected available user to the template's list with all five rights set.
        /// </summary>
        private void AddTemplateDocPermissionToList()
        {
            DataPresenterBase.SelectedItemHolder users = xamDataGridAvailableUsers.SelectedItems;

            if (users.Count() == 0)
                return;

            foreach (DataRecord record in users.Records)
            {
                AldenoUser newUser = (record.DataItem as AldenoUserModel).User;

                if (_templateDocPermissions.Permissions.Exists(p => p.User.UserID == newUser.UserID))
                {
                    return;
                }
                else
                {
                    // Selecting the UserID 0 pseudo-entry adds a cabinet-group row at the top
                    // instead of a user permission.
                    if (newUser.UserID == 0)
                    {
                        _templateDocPermissions.Permissions.Insert(0, new CabinetPermissionsGroupModel());
                    }
                    else
                    {
                        _templateDocPermissions.Permissions.Add(new AldenoDocPermissionsModel(new AldenoDocPermissions()
                            {
                                UserID = newUser.UserID,
                                UserCanView = true,
                                UserCanOpen = true,
                                UserCanEdit = true,
                                UserCanDelete = true,
                                UserCanAdmin = true
                            })
                        {
                            User = newUser,
                        });
                    }
                }
            }

            // Notifies bindings and rebinds the grid so the new rows appear.
            Changed("TemplateDocPermissions");

            xamDataGridSelectedUsers.DataSource = null;
            xamDataGridSelectedUsers.DataSource = _templateDocPermissions.Permissions;
        }
        /// <summary>
        /// Adds each selected available user to the document's list, skipping any whose UserID is
        /// already present and going on with the rest.
        /// </summary>
        private void AddDocPermissionToList()
        {
            DataPresenterBase.SelectedItemHolder users = xamDataGridAvailableUsers.SelectedItems;

            if (users.Count() > 0)
            {
                foreach (DataRecord record in users.Records)
                {
                    AldenoUser newUser = (record.DataItem as AldenoUserModel).User;

                    if (_docPermissions.Permissions.Exists(p => p.User.UserID == newUser.UserID))
                    {
                        //This user already exists within the list, we do not want to add them a 2nd time.
                    }
                    else
                    {
                        // Cabinet rows also get the three cabinet-level rights and are linked to
                        // the cabinet; LoadUsersFromServer adds no UserID 0 entry for cabinets, so
                        // this branch has no group case.
                        if (IsCabinet)
                        {
                            _docPermissions.Permissions.Add(
                                new AldenoCabinetPermissionsModel(new AldenoCabinetPermissions()
                                    {
                                        UserID = newUser.UserID,
                                        UserCanView = true,
                                        UserCanOpen = true,
                                        UserCanEdit = true,
                                        UserCanDelete = true,
                                        UserCanAdmin = true,
                                        UserCanViewCabinet = true,
                                        UserCanEditCabinet = true,
                                        UserCanPurgeItemsInCabinet = true
                                    })
                                {
                                    User = newUser,
                                    Cabinet = _docPermissions.Cabinet
                                });
                        }
                        else
                        {
                            // The UserID 0 pseudo-entry becomes a cabinet-group row for the
                            // cabinet found in LoadUsersFromServer, placed first; any other user
                            // gets a document permission with the five rights set, linked to this
                            // document.
                            if(newUser.UserID == 0)
                            {
                                _docPermissions.Permissions.Insert(0, new CabinetPermissionsGroupModel(docCabinet));
                            }
                            else
                            {
                                _docPermissions.Permissions.Add(new AldenoDocPermissionsModel(new AldenoDocPermissions()
                                    {
                                        UserID = newUser.UserID,
                                        UserCanView = true,
                                        UserCanOpen = true,
                                        UserCanEdit = true,
                                        UserCanDelete = true,
                                        UserCanAdmin = true
                                    })
                                {
                                    User = newUser,
                                    Doc = _docPermissions.Doc
                                });
                            }
                        } 
                    }
                }

                Changed("DocPermissions");

                xamDataGridSelectedUsers.DataSource = null;
                xamDataGridSelectedUsers.DataSource = _docPermissions.Permissions;
            }
        }
        /// <summary>
        /// Removes the selected rows from whichever list is being edited and notifies the matching
        /// property.
        /// </summary>
        private void RemoveFromList()
        {
            if (_docPermissions != null)
            {
                RemoveFromList(_docPermissions.Permissions);
                Changed("DocPermissions");
            }
            else
            {
                RemoveFromList(_templateDocPermissions.Permissions);
                Changed("TemplateDocPermissions");
            }
        }
        /// <summary>
        /// Removes every selected row of the selected grid from the given list; nothing changes if
        /// no row is selected.
        /// </summary>
        private void RemoveFromList(List<AldenoDocPermissionsModel> permissions)
        {
            DataPresenterBase.SelectedItemHolder users = xamDataGridSelectedUsers.SelectedItems;

            if (users.Count() > 0)
            {
                // The selected models are all collected before any removal, then removed one by
                // one by reference.
                List<AldenoDocPermissionsModel> removeUsers = new List<AldenoDocPermissionsModel>();

                foreach (DataRecord record in users.Records)
                {
                    removeUsers.Add(record.DataItem as AldenoDocPermissionsModel);
                }

                foreach (AldenoDocPermissionsModel item in removeUsers)
                {
                    permissions.Remove(item);
                }

                xamDataGridSelectedUsers.DataSource = null;
                xamDataGridSelectedUsers.DataSource = permissions;
            }
        }

        /// <summary>
        /// For non-cabinet items this toggles the cabinet-group row: every existing group row is
        /// removed, or, if there is none, one is added for an empty AldenoCabinet. Cabinets are
        /// left unchanged.
        /// </summary>
        private void CheckForCabinetGroup()
        {
            if (!IsCabinet)
            {
                if (_docPermissions.Permissions.Exists(p => p is CabinetPermissionsGroupModel))
                {
                    _docPermissions.Permissions.RemoveAll(p => p is CabinetPermissionsGroupModel);
                }
                else
                {
                    _docPermissions.Permissions.Add(new CabinetPermissionsGroupModel(new AldenoCabinet()));
                }
            }
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; with no subscriber it does nothing.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Greys out the editing area and shows the loader overlay while a non-cabinet push-down
        /// runs; passing false reverses both.
        /// </summary>
        private void SetWaitDialog(bool showWait)
        {
            stackPanelContentArea.IsEnabled = !showWait;
            grdWait.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;
        }

        #region SavePermissions
        /// <summary>
        /// Public entry used by the OK button and open to hosts that hide the buttons; the document
        /// path wins whenever _docPermissions is set.
        /// </summary>
        public void SavePermissions()
        {
            if (_docPermissions != null)
            {
                SaveDocPermissions();
            }
            else
            {
                SaveTemplateDocPermissions();
            }
        }

        /// <summary>
        /// Templates save synchronously and close at once with true.
        /// </summary>
        private void SaveTemplateDocPermissions()
        {
            _templateDocPermissions.SavePermissions();

            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        /// <summary>
        /// The editable object is saved first, synchronously; only the optional push-down runs in
        /// the background, and in that case the completion handler raises CloseOutAction instead of
        /// this method.
        /// </summary>
        public void SaveDocPermissions()
        {
            _docPermissions.SavePermissions();

            if (chkPushDownPermissions.IsChecked.Value && _docPermissions.Permissions != null)
            {
                // Non-cabinet items block this control with the wait overlay, while cabinets leave
                // progress display to the host through PushDownPermissionsStarted.
                if (!IsCabinet)
                {
                    SetWaitDialog(true);
                }
                else
                {
                    if (PushDownPermissionsStarted != null)
                        PushDownPermissionsStarted();
                }
                bgwPermissions.RunWorkerAsync();
            }
            else
            {
                if (CloseOutAction != null)
                    CloseOutAction(true);
            }
        }
        /// <summary>
        /// Runs on the worker thread: it sends the target docs with the flattened permissions and
        /// appends every message the server returns to messages.
        /// </summary>
        private void PushDownPermissionsServerSide(List<AldenoDoc> docs)
        {
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                this.messages.AddRange(client.PushDownPermissions(docs, this.docPermissions));
            }
            catch (EndpointNotFoundException exShared)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in PushDownPermissionsServerSide()");
                DebugLogger.WriteException(exShared);

                // An unreachable server becomes a user-visible message as well as a log entry, so
                // the completion handler reports it.
                this.messages.Add(String.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), exShared.Message));
            }
            catch (FaultException<AldenoServerError> fex)
            {
                // Server faults go to the shared error handler rather than into messages.
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
        }

        /// <summary>
        /// Worker-thread body of the push-down; it reads _docPermissions.Permissions while running,
        /// so that list should not be edited until the completion handler has run.
        /// </summary>
        private void PushDownPermissions()
        {
            messages.Clear();
            docPermissions = new List<AldenoDocPermissions>();

            try
            {
                // The models are flattened into plain AldenoDocPermissions, keeping just the
                // user ID and the flag value cast to int, because that is what the server calls
                // take.
                foreach (AldenoDocPermissionsModel doc in _docPermissions.Permissions)
                {
                    docPermissions.Add(new AldenoDocPermissions((int)doc.Permissions.PermissionFlag) { UserID = doc.Permissions.UserID });
                }

                if (IsCabinet)
                {
                    // For cabinets, an extra entry with UserID 0 and the parameterless
                    // constructor's defaults is appended after the real users before sending.
                    docPermissions.Add(new AldenoDocPermissions() { UserID = 0 });

                    // Every drawer of the cabinet becomes a push-down target; if
                    // GetAllCabinetDrawers returns null after a failed call, this query throws and
                    // the catch below adds a general message.
                    List<AldenoDoc> docs = (from d in GetAllCabinetDrawers() select (AldenoDoc)d).ToList();

                    PushDownPermissionsServerSide(docs);
                }
                else
                {
                    // A non-cabinet item is pushed down on its own.
                    PushDownPermissionsServerSide(new List<AldenoDoc>() { _docPermissions.Doc });
                }
            }
            catch (Exception e)
            {
                // Any other exception is logged and turned into a tab-indented message, so the
                // worker itself finishes without an error.
                DebugLogger.WriteExceptionWithComments(e, "UserControlEditDocPermissionsPushDownPermissionsGeneralException".GetStringFromResource());

                this.messages.Add(String.Format("\t- {0}:  {1}", "UserControlEditDocPermissionsPushDownPermissionsGeneralException".GetStringFromResource(), e.Message));
            }
        }
        /// <summary>
        /// Returns the cabinet's drawers, or null when the endpoint is unreachable (with a message
        /// recorded) or the server faults (passed to the shared error handler).
        /// </summary>
        private List<AldenoDrawer> GetAllCabinetDrawers()
        {
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                return client.DocGetAllDrawersByCabinet(_docPermissions.Cabinet.CabinetID, string.Empty, false, false);
            }
            catch (EndpointNotFoundException exShared)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in GetAllCabinetDrawers()");
                DebugLogger.WriteException(exShared);

                this.messages.Add(String.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), exShared.Message));
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }

            return null;
        }
        /// <summary>
        /// Fetches the children of several docs in one call; returns null on failure, recording a
        /// message only when the endpoint is unreachable.
        /// </summary>
        private AldenoDirectoriesAndFiles GetDocChildrenBatch(List<long> docIDs)
        {
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                return client.DocGetChildrenByParentBatch(docIDs, false);
            }
            catch (EndpointNotFoundException exShared)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in GetDocChildrenBatch()");
                DebugLogger.WriteException(exShared);

                this.messages.Add(String.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), exShared.Message));
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
            return null;
        }
        /// <summary>
        /// Single-doc form of GetDocChildrenBatch, with the same failure handling.
        /// </summary>
        private AldenoDirectoriesAndFiles GetDocChildren(long docID)
        {
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                return client.DocGetChildrenByParent(docID, false);
            }
            catch (EndpointNotFoundException exShared)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in GetDocChildren()");
                DebugLogger.WriteException(exShared);

                this.messages.Add(String.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), exShared.Message));
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
            return null;
        }
        /// <summary>
        /// Saves the flattened docPermissions list onto the given docs in one call and returns the
        /// server's result, or false when the call fails; PushDownPermissions must have built
        /// docPermissions first.
        /// </summary>
        private bool SaveDocPermissionsBatch(List<long> docIDs)
        {
            bool retval = false;
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                retval = client.DocSavePermissionsBatch(docIDs, this.docPermissions);
            }
            catch (EndpointNotFoundException exShared)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in SaveDocPermissionsBatch()");
                DebugLogger.WriteException(exShared);

                this.messages.Add(String.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), exShared.Message));
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }

            return retval;
        }
        /// <summary>
        /// Single-doc form of SaveDocPermissionsBatch, an overload separate from the public
        /// parameterless SaveDocPermissions; returns false on failure.
        /// </summary>
        private bool SaveDocPermissions(long docID)
        {
            bool retval = false;
            ServerTasksClient client = null;

            try
            {
                client = ServerTaskClientExt.GetServerTaskClient();
                retval = client.DocSavePermissions(docID, this.docPermissions);
            }
            catch (EndpointNotFoundException exShared)
            {
                DebugLogger.WriteLine(GetType().Name, "Failed to talk to server in SaveDocPermissions()");
                DebugLogger.WriteException(exShared);

                this.messages.Add(String.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), exShared.Message));
            }
            catch (FaultException<AldenoServerError> fex)
            {
                AldenoUtil.RunServerErrorHandler(fex.Detail);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }

            return retval;
        }

        /// <summary>
        /// Fills the localized failure template with the item's display name, logs it and queues it
        /// in messages for the completion handler.
        /// </summary>
        private void ApplyPermissionsError(string displayName)
        {
            DebugLogger.WriteLine("UserControlDocPermissions", String.Format("UserControlEditDocPermissionsApplyPermissionsFailedToApplyPermissions".GetStringFromResource(), displayName));

            this.messages.Add(String.Format("UserControlEditDocPermissionsApplyPermissionsFailedToApplyPermissions".GetStringFromResource(), displayName));
        }
        #endregion

        #region Hide User Controlers
        /// <summary>
        /// Collapses pnlBottomControls; ShowControlButtons controls the separate pnlButtons panel.
        /// </summary>
        public void HideControlButtons()
        {
            pnlBottomControls.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Hides the name row together with its separator.
        /// </summary>
        public void HideNameSection()
        {
            pnlName.Visibility = System.Windows.Visibility.Collapsed;
            seperatorName.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region IClosableInPageControl
        /// <summary>
        /// Raised with true after a save, or after a push-down finishes even if it reported errors,
        /// and with false on Cancel.
        /// </summary>
        public event Action<bool> CloseOutAction;

        public System.Windows.Window CurentWindow { get; set; }
        #endregion

        #region IWindowModalDialog
        /// <summary>
        /// Always returns the localized title; assignments are ignored.
        /// </summary>
        public string Title
        {
            get { return "EditDocPermissionsTitle".GetStringFromResource(); }
            set { }
        }


        #endregion
        #region Events
        /// <summary>
        /// Picks the path by which backing object is set. On the document path LoadDocPermissions
        /// must come first, because it sets the IsCabinet value that LoadUsersFromServer reads. The
        /// user list is fetched on every Loaded, while the permission loaders run only once.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_docPermissions != null)
            {
                LoadDocPermissions();
                LoadUsersFromServer();
            }
            else
            {
                LoadAllUsersFromServer();
                LoadTemplateDocPermissions();
            }
        }
        private void AddToList_Click(object sender, RoutedEventArgs e)
        {
            AddToList();
        }
        private void RemoveFromList_Click(object sender, RoutedEventArgs e)
        {
            RemoveFromList();
        }
        /// <summary>
        /// Double-clicking an available user adds the current selection, the same as the add
        /// button.
        /// </summary>
        private void xamDataGridAvailableUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AddToList();
        }
        /// <summary>
        /// Double-clicking a selected row opens its editor.
        /// </summary>
        private void xamDataGridSelectedUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditDocPermissions();
        }
        /// <summary>
        /// Runs PushDownPermissions on a thread-pool thread; results travel back to the completion
        /// handler through the messages field.
        /// </summary>
        void bgwPermissions_DoWork(object sender, DoWorkEventArgs e)
        {
            PushDownPermissions();
        }
        /// <summary>
        /// Runs after the push-down: it removes the overlay or notifies the host, reports any
        /// gathered messages, then closes.
        /// </summary>
        void bgwPermissions_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!IsCabinet)
            {
                SetWaitDialog(false);
            }
            else
            {
                if (PushDownPermissionsFinished != null)
                    PushDownPermissionsFinished();
            }
            if (this.messages.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                // The header is appended without a line break and each message is followed by one;
                // for messages "a" and "b" the text is the header, then "a", a newline, "b" and a
                // newline.
                sb.Append("UserControlEditDocPermissionsErrorsOccurred".GetStringFromResource());

                foreach (string s in this.messages)
                {
                    sb.AppendLine(s);
                }

                WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString());
            }

            // Closes with true whether or not errors were shown.
            if (CloseOutAction != null)
                CloseOutAction(true);
        }
        /// <summary>
        /// Cancel raises false without calling any save method.
        /// </summary>
        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(CloseOutAction != null)
                CloseOutAction(false);
        }
        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SavePermissions();
        }
        #endregion

    }
}
