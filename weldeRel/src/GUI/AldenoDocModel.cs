using System;
using System.Collections.Generic;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;

namespace weldeRel.GUI
{
    /// <summary>
    /// A drawer, folder or file as the client's pages show it: its profile data (index values),
    /// its permission list, retention and moves, each read from or written to the server when
    /// asked for.
    /// </summary>
    public class AldenoDocModel : DocModelBase, IProfileEditable, IDocPermissionsEditable, IDocumentRetention
    {
        private List<AldenoDocPermissionsModel> _permissions;

        private List<AldenoAttributeModel> _attributes = new List<AldenoAttributeModel>();

        private AldenoCabinet _cabinet;

        private bool _hasComments;

        public AldenoDocModel(AldenoDoc doc)
        {
            Doc = doc;
            MoveAction = MoveType.Move;
        }

        public List<AldenoDocPermissionsModel> Permissions
        {
            get { return _permissions; }
            set
            {
                if (_permissions != value)
                {
                    _permissions = value;
                    Changed("Permissions");
                }
            }
        }

        public DateTime DateCreated
        {
            get { return Doc.DateCreated; }
        }

        public DateTime DateModified
        {
            get { return Doc.DateModified; }
        }

        public long SizeInBytes
        {
            get { return Doc.SizeInBytes; }
        }

        public bool HasComments
        {
            get { return _hasComments; }
            set
            {
                if (_hasComments != value)
                {
                    _hasComments = value;
                    Changed("HasComments");
                }
            }
        }

        /// <summary>
        /// Whether MoveDoc moves or copies.
        /// </summary>
        public MoveType MoveAction { get; set; }

        #region Retention

        public DateTime RetentionDate
        {
            get { return Doc.RetentionDate; }
            set { Doc.RetentionDate = value; Changed("RetentionDate"); }
        }

        private int _retentionDateYears;
        private int _retentionDateMonths;
        private int _retentionDateDays;

        /// <summary>
        /// The retention period; setting it puts the retention date that far from now (no period
        /// leaves the date as it is).
        /// </summary>
        public int RetentionDateYears
        {
            get { return _retentionDateYears; }
            set { _retentionDateYears = value; ApplyRetentionPeriod(); }
        }

        public int RetentionDateMonths
        {
            get { return _retentionDateMonths; }
            set { _retentionDateMonths = value; ApplyRetentionPeriod(); }
        }

        public int RetentionDateDays
        {
            get { return _retentionDateDays; }
            set { _retentionDateDays = value; ApplyRetentionPeriod(); }
        }

        private void ApplyRetentionPeriod()
        {
            if (_retentionDateYears > 0 || _retentionDateMonths > 0 || _retentionDateDays > 0)
                RetentionDate = DateTime.Now.Date.AddYears(_retentionDateYears).AddMonths(_retentionDateMonths).AddDays(_retentionDateDays);
        }

        public bool RetentionProtectDelete
        {
            get { return Doc.RetentionProtectDelete; }
            set { Doc.RetentionProtectDelete = value; Changed("RetentionProtectDelete"); }
        }

        public bool RetentionProtectModify
        {
            get { return Doc.RetentionProtectModify; }
            set { Doc.RetentionProtectModify = value; Changed("RetentionProtectModify"); }
        }

        public SuggestedRetentionAction RetentionSuggestedAction
        {
            get { return Doc.RetentionSuggestedAction; }
            set { Doc.RetentionSuggestedAction = value; Changed("RetentionSuggestedAction"); }
        }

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

        #endregion

        #region IProfileEditable

        public event Action AttributesChanged = () => { };

        public event Action<AldenoDoc> OnSaveDoc = d => { };

        public string UserOwnerName { get; set; }

        public string UserAssignedName { get; set; }

        public bool ShowWorkflowData { get; set; }

        public string PhysicalFileName { get; set; }

        public bool ShowPhysicalFileName { get; set; }

        public AldenoProfile Profile
        {
            get { return Doc.Profile; }
            set
            {
                Doc.Profile = value;
                if (value != null)
                    Doc.ProfileID = value.ProfileID;
                Changed("Profile");
            }
        }

        public List<AldenoAttributeModel> Attributes
        {
            get { return _attributes; }
            set
            {
                _attributes = value ?? new List<AldenoAttributeModel>();
                Changed("Attributes");
                AttributesChanged();
            }
        }

        /// <summary>
        /// The profile may be edited by a user who can edit the item, unless retention protects
        /// it from changes.
        /// </summary>
        public bool OpenCanEditProfile
        {
            get { return Doc.Permissions != null && Doc.Permissions.UserCanEdit && !Doc.RetentionProtectModify; }
        }

        /// <summary>
        /// Reads who owns the item and who it is assigned to (in a workflow) again.
        /// </summary>
        public void RefreshWorkflow()
        {
            AldenoDoc fresh = GetDocFromServer(DocID);
            if (fresh != null)
            {
                Doc.UserOwnerID = fresh.UserOwnerID;
                Doc.UserAssignedID = fresh.UserAssignedID;
            }
            AldenoUser owner = AldenoUser.GetUserById(Doc.UserOwnerID);
            AldenoUser assigned = AldenoUser.GetUserById(Doc.UserAssignedID);
            UserOwnerName = owner != null ? owner.Name : string.Empty;
            UserAssignedName = assigned != null ? assigned.Name : string.Empty;
            ShowWorkflowData = Doc.UserAssignedID > 0;
            Changed("UserOwnerName");
            Changed("UserAssignedName");
            Changed("ShowWorkflowData");
        }

        public void LoadProfileData()
        {
            LoadProfileData(false);
        }

        /// <summary>
        /// Reads the item's profile with its values (once, or again when forceRefresh).
        /// </summary>
        public void LoadProfileData(bool forceRefresh)
        {
            if (!forceRefresh && Profile != null && Profile.Attributes != null && Profile.Attributes.Count > 0)
            {
                Attributes = Profile.Attributes.ConvertAll(a => new AldenoAttributeModel(a));
                return;
            }
            AldenoProfile profile = GuiServer.Call("AldenoDocModel", c => c.DocGetProfileData(DocID, Doc.ProfileID), null);
            if (profile != null)
            {
                Profile = profile;
                Attributes = (profile.Attributes ?? new List<AldenoAttribute>()).ConvertAll(a => new AldenoAttributeModel(a));
            }
        }

        /// <summary>
        /// Stores the profile values as edited in Attributes.
        /// </summary>
        public void SaveProfileData()
        {
            if (Profile == null)
                return;
            Profile.DocID = DocID;
            Profile.Attributes = Attributes.ConvertAll(a => a.Attribute);
            if (GuiServer.Call("AldenoDocModel", c => c.DocSaveProfileData(Profile), false))
                OnSaveDoc(Doc);
        }

        #endregion

        #region IDocPermissionsEditable

        public event Action PermissionsChanged = () => { };

        public AldenoCabinet Cabinet
        {
            get
            {
                if (_cabinet == null && CabID > 0)
                    _cabinet = GuiServer.Call("AldenoDocModel", c => c.CabinetRetrieve(CabID), null);
                return _cabinet;
            }
        }

        /// <summary>
        /// Reads who may do what with the item. UserID 0 stands for everyone with access to the
        /// cabinet.
        /// </summary>
        public void LoadPermissions()
        {
            AldenoDocPermissions[] perms = GuiServer.Call("AldenoDocModel", c => c.DocGetPermissions(DocID), null);
            var list = new List<AldenoDocPermissionsModel>();
            foreach (AldenoDocPermissions p in perms ?? new AldenoDocPermissions[0])
            {
                AldenoDocPermissionsModel model;
                if (p.UserID == 0)
                    model = Cabinet != null ? new CabinetPermissionsGroupModel(Cabinet) : new CabinetPermissionsGroupModel();
                else
                    model = new AldenoDocPermissionsModel { User = AldenoUser.GetUserById(p.UserID) ?? new AldenoUser { UserID = p.UserID } };
                model.Permissions = p;
                model.Doc = Doc;
                list.Add(model);
            }
            Permissions = list;
        }

        public void SavePermissions()
        {
            if (Permissions == null)
                return;
            if (GuiServer.Call("AldenoDocModel", c => c.DocSavePermissions(DocID, Permissions.ConvertAll(p => p.Permissions)), false))
                PermissionsChanged();
        }

        #endregion

        /// <summary>
        /// Moves (or copies, per MoveAction) the item under the folder destinationParentId with
        /// the given permissions (by default those a new item there gets). Returns the moved item,
        /// or null when the move failed.
        /// </summary>
        public AldenoDoc MoveDoc(long destinationParentId, bool copyChildren, List<AldenoDocPermissions> permissions = null)
        {
            if (permissions == null)
                permissions = ClientPermissionsManager.GetInstance(UserSettings.Instance.MostRecentServer.Port)
                    .GetPermissionsSetForNewItem(destinationParentId, AldenoUser.Current.UserID);
            return GuiServer.Call("AldenoDocModel", c => c.DocMoveItem(Doc, destinationParentId, MoveAction, copyChildren, permissions), null);
        }

        /// <summary>
        /// Deletes the item on the server (it can be restored until purged).
        /// </summary>
        public virtual bool Delete()
        {
            return GuiServer.Call("AldenoDocModel", c =>
            {
                if (Doc is AldenoDrawer)
                    return c.DocDeleteDrawer((AldenoDrawer)Doc);
                if (Doc is AldenoDirectory)
                    return c.DocDeleteDirectory((AldenoDirectory)Doc);
                return c.DocDeleteFile((AldenoFile)Doc);
            }, false);
        }

        public static AldenoDoc GetDocFromServer(long docID)
        {
            return GuiServer.Call("AldenoDocModel", c => c.DocGetAldenoDoc(docID), null);
        }

        /// <summary>
        /// The folders from the cabinet down to the item, as the server names them; empty when the
        /// server cannot be asked.
        /// </summary>
        public string GetLogicalPath()
        {
            return GuiServer.CallIn("AldenoDocModel", "GetLogicalPath()", c => c.DocGetLogicalPath(DocID), String.Empty);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
