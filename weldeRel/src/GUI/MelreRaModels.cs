namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Classes.Util.MelreRa;

    using Data;

    using Data.Profiling;

    using Settings;

    /// <summary>
    /// The link between a drawer and a folder of the melrera (client portal) account. A link is
    /// valid while it points at a folder of the account this client is logged in to.
    /// </summary>
    public class AldenoMelreRaFolderModel : ModelBase
    {
        private MappedState _state = MappedState.Unmapped;

        public AldenoMelreRaFolderModel(AldenoMelreRaFolder folder, AldenoMelreRaFolderModel mappedDrawer, bool isMelreRaDrawer)
        {
            Folder = folder ?? new AldenoMelreRaFolder();
            MappedDrawer = mappedDrawer;
            IsMelreRaDrawer = isMelreRaDrawer;
        }

        public AldenoMelreRaFolder Folder { get; private set; }

        /// <summary>
        /// For a folder below a melrera drawer: the drawer's link.
        /// </summary>
        public AldenoMelreRaFolderModel MappedDrawer { get; private set; }

        public bool IsMelreRaDrawer { get; private set; }

        public long MappedFolderId
        {
            get { return Folder.MappedFolderId; }
            set { Folder.MappedFolderId = value; }
        }

        public string MappedFolderName
        {
            get { return Folder.MappedFolderName; }
            set { Folder.MappedFolderName = value; }
        }

        public string MappedAccountUid
        {
            get { return Folder.MappedAccountUid; }
            set { Folder.MappedAccountUid = value; }
        }

        /// <summary>
        /// The state SetMappedState last worked out.
        /// </summary>
        public MappedState GetMappedState()
        {
            return _state;
        }

        /// <summary>
        /// Works out whether the link still holds: unmapped without a folder, wrong account when
        /// made for another account than the one in the settings, logged out without a session,
        /// unavailable when the account no longer offers the folder, otherwise valid.
        /// </summary>
        public void SetMappedState()
        {
            AldenoMelreRaAccountData account = AldenoUser.Current != null ? AldenoUser.Current.MelreRaAccountData : null;
            if (MappedFolderId <= 0)
                _state = MappedState.Unmapped;
            else if (!string.Equals(MappedAccountUid, UserSettings.Instance.MelreRaAdminAccountUid, StringComparison.OrdinalIgnoreCase))
                _state = MappedState.InvalidWrongAccount;
            else if (account == null || string.IsNullOrEmpty(account.AuthToken))
                _state = MappedState.InvalidLoggedOut;
            else if (!(account.AccessableDrawers ?? new List<SdFolder>()).Any(d => d.id == MappedFolderId))
                _state = MappedState.InvalidUnavailable;
            else
                _state = MappedState.Valid;
            Changed("MappedState");
        }

        /// <summary>
        /// Stores the link as it is now; false when the server refused it.
        /// </summary>
        public bool SaveNewMapping()
        {
            return MelreRaClientInterface.SaveMapping(Folder);
        }

        /// <summary>
        /// Re-reads the drawer's link from the server and works out its state again.
        /// </summary>
        public void Refresh()
        {
            AldenoMelreRaFolder folder = MelreRaClientInterface.GetMelreRaFolder(Folder.ALDENODrawerID);
            if (folder != null)
                Folder = folder;
            Changed("MappedFolderName");
            SetMappedState();
        }

        /// <summary>
        /// Takes the folder off the link and stores that.
        /// </summary>
        public void ClearMapping()
        {
            MappedFolderId = 0;
            MappedFolderName = string.Empty;
            MappedAccountUid = string.Empty;
            MelreRaClientInterface.SaveMapping(Folder);
            _state = MappedState.Unmapped;
        }
    }

    /// <summary>
    /// Tree node for a drawer that is linked to a melrera folder.
    /// </summary>
    public class AldenoMelreRaFolderTreeViewView : AldenoDirectoryTreeViewView
    {
        public AldenoMelreRaFolderTreeViewView(AldenoDrawerModel drawer, AldenoMelreRaFolderModel model)
            : base(drawer)
        {
            Model = model;
        }

        public AldenoMelreRaFolderModel Model { get; private set; }

        public override string ImageUri => "/weldeRel;component/GUI/Client/Resource/MelreRa16x16.png";

        public override void Refresh()
        {
            Model.SetMappedState();
            base.Refresh();
        }
    }

    /// <summary>
    /// A guest user to create on the melrera account for a drawer, as a grid row. Changing the
    /// e-mail raises OnEmailChange (drawer, old and new address, whether the drawer counts).
    /// </summary>
    public class AldenoMelreRaGuestUserView : ModelBase
    {
        private readonly AldenoMelreRaGuestUser _account;

        private bool _isSelected = true;

        public AldenoMelreRaGuestUserView(AldenoMelreRaGuestUser account)
        {
            _account = account;
            AccountStatus = AccountStatusType.Ready;
        }

        public event Action<long, string, string, bool> OnEmailChange = (d, o, n, i) => { };

        public AldenoMelreRaGuestUser GetAccount()
        {
            return _account;
        }

        public AldenoDrawerModel Drawer { get; set; }

        public string DrawerName => _account.DrawerName;

        public AccountStatusType AccountStatus { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnEmailChange(_account.DrawerID, value ? string.Empty : Email, value ? Email : string.Empty, value);
                    Changed("IsSelected");
                }
            }
        }

        public string Email
        {
            get { return _account.LoginEmail ?? string.Empty; }
            set
            {
                string old = Email;
                _account.LoginEmail = value;
                OnEmailChange(_account.DrawerID, old, value ?? string.Empty, IsSelected);
                Changed("Email");
            }
        }

        public string FullName
        {
            get { return _account.FullName; }
            set { _account.FullName = value; Changed("FullName"); }
        }

        public string Company
        {
            get { return _account.Company; }
            set { _account.Company = value; Changed("Company"); }
        }

        public string PhoneNumber
        {
            get { return _account.PhoneNumber; }
            set { _account.PhoneNumber = value; Changed("PhoneNumber"); }
        }

        public bool Notify
        {
            get { return _account.Notify; }
            set { _account.Notify = value; Changed("Notify"); }
        }

        public bool Write
        {
            get { return _account.Write; }
            set { _account.Write = value; Changed("Write"); }
        }

        public bool Delete
        {
            get { return _account.Delete; }
            set { _account.Delete = value; Changed("Delete"); }
        }

        public bool SendEmail
        {
            get { return _account.SendEmail; }
            set { _account.SendEmail = value; Changed("SendEmail"); }
        }
    }

    /// <summary>
    /// A drawer offered for linking to a melrera folder, as a grid row.
    /// </summary>
    public class AldenoMelreRaDrawersToMapView : ModelBase
    {
        private bool _isSelected;

        public long DrawerID { get; set; }

        public string DrawerName { get; set; }

        public AldenoDrawerModel Drawer { get; set; }

        public AldenoProfile Profile { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; Changed("IsSelected"); }
        }
    }

    /// <summary>
    /// A file being sent to the melrera, as a row of the upload list, with its note, password,
    /// expiry and progress.
    /// </summary>
    public class AldenoMelreRaFileUploadView : ModelBase
    {
        private readonly AldenoFileModel _file;

        private FileUploadStatus _status = FileUploadStatus.queued;

        private string _percentUploaded = "0%";

        private string _statusToolTip = string.Empty;

        private string _backgroundColor = "White";

        public AldenoMelreRaFileUploadView(AldenoFileModel file)
        {
            _file = file;
            AllowChangeData = true;
            Note = string.Empty;
            Password = string.Empty;
            ExpirationDate = DateTime.MinValue;
        }

        public AldenoFile GetFile()
        {
            return _file.File;
        }

        public string FileName => _file.DisplayName;

        public string Note { get; set; }

        public string Password { get; set; }

        public DateTime ExpirationDate { get; set; }

        public bool AllowChangeData { get; set; }

        public FileUploadStatus Status
        {
            get { return _status; }
            set { _status = value; Changed("Status"); }
        }

        public string PercentUploaded
        {
            get { return _percentUploaded; }
            set { _percentUploaded = value; Changed("PercentUploaded"); }
        }

        public string StatusToolTip
        {
            get { return _statusToolTip; }
            set { _statusToolTip = value; Changed("StatusToolTip"); }
        }

        public string BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; Changed("BackgroundColor"); }
        }
    }

    /// <summary>
    /// A melrera drawer offered as a destination for sharing files. SelectedIds holds the drawers
    /// picked across refilterings of the list, so a row is created selected when its drawer is
    /// in it.
    /// </summary>
    public class MelreRaShareViewItem : ModelBase
    {
        public static readonly List<int> SelectedIds = new List<int>();

        private readonly SdFolder _drawer;

        public MelreRaShareViewItem(SdFolder drawer)
        {
            _drawer = drawer;
        }

        public int DrawerId => _drawer.id;

        public string DrawerName => _drawer.name;

        public bool IsSelected
        {
            get { return SelectedIds.Contains(DrawerId); }
            set
            {
                if (value && !SelectedIds.Contains(DrawerId))
                    SelectedIds.Add(DrawerId);
                else if (!value)
                    SelectedIds.Remove(DrawerId);
                Changed("IsSelected");
            }
        }
    }
}
