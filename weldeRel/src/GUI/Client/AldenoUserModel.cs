using System.ComponentModel;
using weldeRel.Data;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// A user or group as a list row or an editor's subject; SaveToServer stores it.
    /// </summary>
    public class AldenoUserModel : INotifyPropertyChanged, System.IComparable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public AldenoUserModel()
            : this(new AldenoUser())
        {
        }

        public AldenoUserModel(AldenoUser user)
        {
            User = user;
        }

        public AldenoUser User { get; private set; }

        public long UserID => User.UserID;

        public string Name
        {
            get { return User.Name; }
            set
            {
                if (User.Name != value)
                {
                    User.Name = value;
                    Changed("Name");
                }
            }
        }

        public bool IsGroup => User.IsGroup;

        /// <summary>
        /// Records whether the user holds an automated-workflow licence seat; SaveToServer stores
        /// it with the user.
        /// </summary>
        public void SaveAutomatedWorkflowLicense(bool hasLicense)
        {
            var properties = new XmlProperties(User.PropertiesXml, "Properties");
            properties.Set("AutomatedWorkflowLicense", hasLicense);
            User.PropertiesXml = properties.ToString();
        }

        /// <summary>
        /// Stores the user; the server's copy (with its UserID for a new one) replaces the one held.
        /// </summary>
        public void SaveToServer()
        {
            GuiServer.CallIn("AldenoUserModel", "SaveToServer", client =>
            {
                AldenoUser saved = client.UserSaveToDB(User);
                if (saved != null)
                {
                    User = saved;
                    Changed("User");
                }
            });
        }

        /// <summary>
        /// Deletes the user or group on the server; false when the server refused or could not be
        /// reached.
        /// </summary>
        public bool DeleteUser()
        {
            return GuiServer.Call("AldenoUserModel", c => c.UserDelete(User), false);
        }

        /// <summary>
        /// Users sort by name, ignoring case.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as AldenoUserModel;
            return other == null ? -1 : string.Compare(Name, other.Name, System.StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return Name;
        }

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
