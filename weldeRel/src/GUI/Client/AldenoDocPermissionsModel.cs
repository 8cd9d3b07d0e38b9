using System.ComponentModel;
using weldeRel.Classes;
using weldeRel.Data;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// One row of a permissions list: a user (or group) and the rights it has on a document.
    /// </summary>
    public class AldenoDocPermissionsModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private AldenoUser _user;

        private AldenoDocPermissions _permissions;

        public AldenoDocPermissionsModel()
            : this(new AldenoDocPermissions())
        {
        }

        public AldenoDocPermissionsModel(AldenoDocPermissions permissions)
        {
            _permissions = permissions;
            _user = new AldenoUser();
        }

        public AldenoUser User
        {
            get { return _user; }
            set
            {
                if (_user != value)
                {
                    _user = value;
                    Changed("User");
                    Changed("DisplayName");
                }
            }
        }

        public AldenoDocPermissions Permissions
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

        /// <summary>
        /// The document the rights are on; null for a template's permissions.
        /// </summary>
        public AldenoDoc Doc { get; set; }

        public string DisplayName => _user != null ? _user.Name : string.Empty;

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A permissions row for a user's rights on a cabinet.
    /// </summary>
    public class AldenoCabinetPermissionsModel : AldenoDocPermissionsModel
    {
        public AldenoCabinetPermissionsModel(AldenoCabinetPermissions permissions)
            : base(permissions)
        {
        }

        public AldenoCabinet Cabinet { get; set; }

        public AldenoCabinetPermissions CabinetPermissions => Permissions as AldenoCabinetPermissions;
    }

    /// <summary>
    /// The row that stands for everyone who has access to the cabinet: a group with UserID 0.
    /// </summary>
    public class CabinetPermissionsGroupModel : AldenoDocPermissionsModel
    {
        public CabinetPermissionsGroupModel()
        {
            User = new AldenoUser { UserID = 0, IsGroup = true };
            Permissions.UserID = 0;
        }

        public CabinetPermissionsGroupModel(AldenoCabinet cabinet)
            : this()
        {
            Cabinet = cabinet;
            User.Name = cabinet.Name;
        }

        public AldenoCabinet Cabinet { get; set; }
    }
}
