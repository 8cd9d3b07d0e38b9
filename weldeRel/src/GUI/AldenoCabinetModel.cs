namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ServiceModel;

    using Classes;

    using Commands;

    using Data;

    using Data.FolderTemplates;

    using Ext;

    using GUI.Client;

    using Util;

    /// <summary>
    /// View model of a cabinet. Its drawers are read from the server on first use (narrowed by
    /// SearchFilter) and again after Refresh; "Drawers" and "FilesAndDirectorys" are raised when
    /// they change.
    /// </summary>
    public class AldenoCabinetModel : DocModelBase, IDocumentRetention, Classes.Data.IDocPermissionsEditable
    {
        private readonly bool _isInStoreDialog;

        private List<AldenoDrawerTreeViewView> _drawers;

        private string _searchFilter = string.Empty;

        public AldenoCabinetModel(AldenoCabinet cabinet, bool isInStoreDialog = false)
        {
            Cabinet = cabinet;
            _isInStoreDialog = isInStoreDialog;
            HasChildren = cabinet.HasChildren;
        }

        public AldenoCabinet Cabinet { get; set; }

        public override long CabID => Cabinet.CabinetID;

        public long CabinetID => Cabinet.CabinetID;

        /// <summary>
        /// Raised with the stored cabinet after SaveToServer.
        /// </summary>
        public event System.Action<AldenoCabinet> OnSaveCabinet = c => { };

        public override long DocID => -1;

        public override DocType DocType => DocType.Cabinet;

        public override string DisplayName
        {
            get { return Cabinet.Name; }
            set
            {
                if (Cabinet.Name != value)
                {
                    Cabinet.Name = value;
                    Changed("DisplayName");
                }
            }
        }

        private bool _hasChildren;

        public bool HasChildren
        {
            get { return _hasChildren; }
            set
            {
                if (_hasChildren != value)
                {
                    _hasChildren = value;
                    Changed("HasChildren");
                }
            }
        }

        /// <summary>
        /// Used while several cabinets are compared with each other, to mark those already done.
        /// </summary>
        public bool beenChecked { get; set; }

        public DateTime DateDeleted => Cabinet.DateDeleted;

        /// <summary>
        /// Where the server keeps the cabinet's files.
        /// </summary>
        public string Path
        {
            get { return Cabinet.Path; }
            set { Cabinet.Path = value; Changed("Path"); }
        }

        public AldenoCabinetPermissions EffectivePermissions
        {
            get { return Cabinet.Permissions; }
            set { Cabinet.Permissions = value; Changed("EffectivePermissions"); }
        }

        public int RetentionDateYears
        {
            get { return Cabinet.RetentionDateYears; }
            set { Cabinet.RetentionDateYears = value; Changed("RetentionDateYears"); }
        }

        public int RetentionDateMonths
        {
            get { return Cabinet.RetentionDateMonths; }
            set { Cabinet.RetentionDateMonths = value; Changed("RetentionDateMonths"); }
        }

        public int RetentionDateDays
        {
            get { return Cabinet.RetentionDateDays; }
            set { Cabinet.RetentionDateDays = value; Changed("RetentionDateDays"); }
        }

        public bool RetentionProtectDelete
        {
            get { return Cabinet.RetentionProtectDelete; }
            set { Cabinet.RetentionProtectDelete = value; Changed("RetentionProtectDelete"); }
        }

        public bool RetentionProtectModify
        {
            get { return Cabinet.RetentionProtectModify; }
            set { Cabinet.RetentionProtectModify = value; Changed("RetentionProtectModify"); }
        }

        public SuggestedRetentionAction RetentionSuggestedAction
        {
            get { return Cabinet.RetentionSuggestedAction; }
            set { Cabinet.RetentionSuggestedAction = value; Changed("RetentionSuggestedAction"); }
        }

        /// <summary>
        /// A cabinet keeps a retention period for what is stored in it, not a date; this one is
        /// not stored.
        /// </summary>
        public DateTime RetentionDate { get; set; }

        public string RetentionDateString
        {
            get { return RetentionText.Date(RetentionDate); }
        }

        public string SuggestedActionString
        {
            get { return RetentionText.Action(RetentionSuggestedAction); }
        }

        public string ProtectDeleteString
        {
            get { return RetentionText.Flag(RetentionProtectDelete); }
        }

        public string ProtectModifyString
        {
            get { return RetentionText.Flag(RetentionProtectModify); }
        }

        public event Action PermissionsChanged = () => { };

        /// <summary>
        /// Reads the permissions from the server again.
        /// </summary>
        public void LoadPermissions()
        {
            _permissions = null;
            Changed("Permissions");
        }

        public void SavePermissions()
        {
            if (_permissions == null || CabID <= 0)
                return;
            List<AldenoCabinetPermissions> perms = _permissions.Select(p => p.Permissions as AldenoCabinetPermissions).Where(p => p != null).ToList();
            if (GuiServer.Call("AldenoCabinetModel", c => c.CabinetSavePermissions(CabID, perms), false))
                PermissionsChanged();
        }

        private List<AldenoDocPermissionsModel> _permissions;

        /// <summary>
        /// Who may do what in the cabinet, read from the server on first use for a stored cabinet.
        /// </summary>
        public List<AldenoDocPermissionsModel> Permissions
        {
            get
            {
                if (_permissions == null)
                {
                    List<AldenoCabinetPermissions> perms = CabID > 0
                        ? GuiServer.Call("AldenoCabinetModel", c => c.CabinetGetPermissions(CabID), null)
                        : null;
                    _permissions = (perms ?? new List<AldenoCabinetPermissions>()).ConvertAll(p =>
                        (AldenoDocPermissionsModel)new AldenoCabinetPermissionsModel(p)
                        {
                            User = AldenoUser.GetUserById(p.UserID) ?? new AldenoUser { UserID = p.UserID },
                            Cabinet = Cabinet
                        });
                }
                return _permissions;
            }
            set { _permissions = value; Changed("Permissions"); }
        }

        private ObservableCollection<AldenoTemplateModel> _activeTemplates;

        /// <summary>
        /// The folder templates offered in this cabinet, read from the server on first use.
        /// </summary>
        public ObservableCollection<AldenoTemplateModel> ActiveTemplates
        {
            get
            {
                if (_activeTemplates == null)
                {
                    List<Template> templates = GuiServer.Call("AldenoCabinetModel", c => c.TemplateGetActive(CabID), null);
                    _activeTemplates = new ObservableCollection<AldenoTemplateModel>(
                        (templates ?? new List<Template>()).Select(t => new AldenoTemplateModel(t, CabID)));
                }
                return _activeTemplates;
            }
        }

        public void SaveActiveTemplateList()
        {
            List<long> ids = ActiveTemplates.Select(t => t.TemplateId).ToList();
            GuiServer.Call("AldenoCabinetModel", c => c.TemplateSaveCabinetsActiveLibs(CabID, ids));
        }

        /// <summary>
        /// Takes the templates off every drawer of the cabinet (and their files when removeFiles).
        /// </summary>
        public void RemoveTemplates(List<long> tids, bool removeFiles)
        {
            GuiServer.Call("AldenoCabinetModel", c => c.DocRemoveTemplatesMass(CabID, tids, removeFiles));
            RefreshDrawerView();
        }

        /// <summary>
        /// Shows the drawers again after they changed on the server.
        /// </summary>
        public void RefreshDrawerView()
        {
            Refresh();
        }

        /// <summary>
        /// Stores the cabinet and, once it has an id, its permissions.
        /// </summary>
        public void SaveToServer()
        {
            AldenoCabinet saved = GuiServer.Call("AldenoCabinetModel", c => c.CabinetSaveToDB(Cabinet), null);
            if (saved == null)
                return;
            Cabinet = saved;
            OnSaveCabinet(saved);
            if (_permissions != null)
            {
                List<AldenoCabinetPermissions> perms = _permissions.Select(p => p.Permissions as AldenoCabinetPermissions).Where(p => p != null).ToList();
                GuiServer.Call("AldenoCabinetModel", c => c.CabinetSavePermissions(CabID, perms));
            }
            Changed("DisplayName");
        }

        public string SearchFilter
        {
            get { return _searchFilter; }
            set { _searchFilter = value ?? string.Empty; }
        }

        /// <summary>
        /// The cabinet's drawers as tree nodes, read from the server on first use.
        /// </summary>
        public List<AldenoDrawerTreeViewView> Drawers
        {
            get
            {
                if (_drawers == null)
                    _drawers = LoadDrawers();
                return _drawers;
            }
        }

        /// <summary>
        /// What the content grid shows for a cabinet: its drawers.
        /// </summary>
        public List<AldenoDocModel> FilesAndDirectories
        {
            get { return Drawers.ConvertAll(d => (AldenoDocModel)d.Doc); }
        }

        private List<AldenoDrawerTreeViewView> LoadDrawers()
        {
            var ret = new List<AldenoDrawerTreeViewView>();
            GuiServer.CallIn("AldenoCabinetModel", "LoadDrawers", client =>
            {
                List<AldenoDrawer> drawers = client.DocGetAllDrawersByCabinet(CabID, SearchFilter, true, true);
                if (drawers != null)
                    drawers.ForEach(d => ret.Add(new AldenoDrawerTreeViewView(new AldenoDrawerModel(d), _isInStoreDialog)));
                // A filter may hide every drawer, which does not mean the cabinet is empty.
                if (string.IsNullOrWhiteSpace(SearchFilter))
                    HasChildren = ret.Count > 0;
            });
            return ret;
        }

        /// <summary>
        /// Drops the loaded drawers; the views read them again.
        /// </summary>
        public void Refresh()
        {
            _drawers = null;
            Changed("Drawers");
            Changed("FilesAndDirectorys");
        }

        /// <summary>
        /// Takes the cabinet and its drawers as given instead of reading them.
        /// </summary>
        public void Refresh(AldenoCabinet cabinet, List<AldenoDrawer> drawers)
        {
            if (cabinet != null)
                Cabinet = cabinet;
            _drawers = (drawers ?? new List<AldenoDrawer>()).ConvertAll(d => new AldenoDrawerTreeViewView(new AldenoDrawerModel(d), _isInStoreDialog));
            Changed("Drawers");
            Changed("FilesAndDirectorys");
        }

        /// <summary>
        /// Back to the state before the first load: nothing loaded, children as the server said.
        /// </summary>
        public void InitializeToEmptyLoading()
        {
            _drawers = null;
            SearchFilter = string.Empty;
            HasChildren = Cabinet.HasChildren;
        }

        public void AldenoDrawerCreate(AldenoDrawer theDrawer)
        {
            GuiServer.CallIn("AldenoCabinetModel", "AldenoDrawerCreate", client =>
            {
                theDrawer.CabinetID = CabID;
                client.DocSaveDrawerToDB(theDrawer);
                HasChildren = true;
            });
            Refresh();
        }

        /// <summary>
        /// Deletes the cabinet (it can be restored until purged).
        /// </summary>
        public void DeleteAndSaveDoc()
        {
            Delete();
        }

        /// <summary>
        /// Deletes the cabinet's drawers that hold nothing, then shows the rest.
        /// </summary>
        public void RemoveEmptyDrawers()
        {
            GuiServer.Call("AldenoCabinetModel", c => c.CabinetRemoveEmptyDrawers(CabID));
            Refresh();
        }

        public void Delete()
        {
            GuiServer.CallIn("AldenoCabinetModel", "Delete", client =>
            {
                client.CabinetDelete(Cabinet);
            });
        }

        /// <summary>
        /// Reads the current user's permissions on the cabinet again.
        /// </summary>
        public void RefreshEffectivePermissions()
        {
            GuiServer.CallIn("AldenoCabinetModel", "RefreshEffectivePermissions", client =>
            {
                AldenoCabinet cab = client.CabinetRetrieve(CabID);
                if (cab != null)
                    Cabinet.Permissions = cab.Permissions;
            });
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
