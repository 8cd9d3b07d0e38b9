/*
 * Defines a fixed catalogue of permissions, each a 0/1 flag, grouped under header entries, and the
 * defaults used for any flag not set explicitly. A UserPermissions instance ties one permission to
 * one user and resolves its value lazily: until a value is assigned, it reads from DefaultValues.
 * DefaultValues is static and shared, so a call to SetDefaultValues changes the answer for every
 * instance that is still unset. The static helpers flatten a list of instances into a
 * permission-to-value dictionary and convert such a dictionary to and from a small XML form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace weldeRel.Data
{
    /// <summary>
    /// One permission flag for one user. Permission selects the entry, UserID the owner, and
    /// IntValue/Value the setting, which falls back to the shared defaults until it is assigned.
    /// </summary>
    public class UserPermissions:ICloneable
    {
        /// <summary>
        /// Each number is an index into _permissionText, so the order and values here must stay in
        /// step with that array and with the default tables below.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=false, Feature = "PreserveLiteralFields")]
        public enum UserPermission
        {
            /// <summary>
            /// Entries named header… are group captions rather than grantable rights. Their text
            /// has no indentation, while every member under them is indented four spaces.
            /// </summary>
            headerCabinet = 0,
            CabinetCreate = 1,
            CabinetDelete = 2,
            CabinetEdit = 3,
            CabinetEditDrawerFields = 4,
            CabinetEditPermissions = 5,
            headerDrawer = 6,
            DrawerCreate = 7,
            DrawerDelete = 8,
            DrawerEdit = 9,
            DrawerEditPermissions = 10,
            DrawerMove = 11,
            DrawerShred = 12,
            DrawerViewFields = 13,
            headerFile = 14,
            FileCheckOut = 15,
            FileConcatenate = 16,
            FileDelete = 17,
            FileEmail = 18,
            FileMove = 19,
            FileOverwrite = 20,
            FilePrint = 21,
            FileRename = 22,
            FileSave = 23,
            FileShred = 24,

            headerFolder = 25,
            FolderAdd = 26,
            FolderDelete = 27,
            FolderMove = 28,
            FolderRename = 29,
            FolderShred = 30,

            headerServer = 31,
            ServerEdit = 32,
            ManageCheckedOutFiles = 33,
            ManageDeletedDrawers = 34,
            ManageLocalBackup = 35,
            ManageOCREngine = 36,
            ManageUserSessions = 37,

            headerTemplates = 38,
            TemplatesApply = 39,
            TemplatesCreate = 40,
            TemplatesDelete = 41,
            TemplatesEdit = 42,
            TemplatesExport = 43,
            TemplatesImport = 44,

            headerUser = 45,
            UsersCreate = 46,
            UsersDelete = 47,
            UsersEdit = 48,
            UsersEditGroups = 49,
            UsersEditPasswords = 50,
            UsersEditPermissions = 51,
            UsersEditSettings = 52,

            headerGroup = 53,
            GroupsCreate = 54,
            GroupsDelete = 55,
            GroupsEdit = 56,

            headerUserLogs = 57,
            LoggingSave = 58,
            LoggingView = 59,
            /// <summary>
            /// zCount is one past the last real entry, so it equals the number of entries before
            /// it. It maps to an empty display string and a default of 0.
            /// </summary>
            zCount = 60
        };

        /// <summary>
        /// The permissions that also apply to a single cabinet: drawer, file and folder rights,
        /// template Apply, and their headers. Cabinet, server, user, group and log rights are not
        /// in this list.
        /// </summary>
        public static List<UserPermission> CabinetSpecificPermissions = new List<UserPermission> 
        { 
            UserPermission.TemplatesApply,
            UserPermission.FileCheckOut, 
            UserPermission.FileConcatenate,
            UserPermission.FileDelete,
            UserPermission.FileEmail,
            UserPermission.FileMove,
            UserPermission.FileOverwrite,
            UserPermission.FilePrint,
            UserPermission.FileRename,
            UserPermission.FileSave,
            UserPermission.FileShred,

            UserPermission.FolderAdd,
            UserPermission.FolderDelete,
            UserPermission.FolderMove,
            UserPermission.FolderRename,
            UserPermission.FolderShred,

            UserPermission.DrawerCreate,
            UserPermission.DrawerDelete,
            UserPermission.DrawerEdit,
            UserPermission.DrawerEditPermissions,
            UserPermission.DrawerMove,
            UserPermission.DrawerShred,
            UserPermission.DrawerViewFields,

            UserPermission.headerTemplates,
            UserPermission.headerFile,
            UserPermission.headerFolder,
            UserPermission.headerDrawer
        };

        /// <summary>
        /// The same as the cabinet list minus every Drawer entry and headerDrawer, leaving the
        /// file, folder and template-apply rights that can apply to one drawer.
        /// </summary>
        public static List<UserPermission> DrawerSpecificPermissions = new List<UserPermission>
        { 
            UserPermission.TemplatesApply,
            UserPermission.FileCheckOut, 
            UserPermission.FileConcatenate,
            UserPermission.FileDelete,
            UserPermission.FileEmail,
            UserPermission.FileMove,
            UserPermission.FileOverwrite,
            UserPermission.FilePrint,
            UserPermission.FileRename,
            UserPermission.FileSave,
            UserPermission.FileShred,

            UserPermission.FolderAdd,
            UserPermission.FolderDelete,
            UserPermission.FolderMove,
            UserPermission.FolderRename,
            UserPermission.FolderShred,

            UserPermission.headerTemplates,
            UserPermission.headerFile,
            UserPermission.headerFolder
        };

        /// <summary>
        /// -1 marks an instance whose value has never been assigned. The setter rejects -1, so once
        /// a value is assigned the instance can't return to following the defaults.
        /// </summary>
        private int _intValue = -1;

        public UserPermissions()
        {

        }

        public long UserID { get; set; }

        public UserPermission Permission { get; set; }

        /// <summary>
        /// While unset, the value is looked up on each read in whichever default table is current,
        /// so a later SetDefaultValues changes what is returned. If an installed override lacks
        /// this Permission, the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public int IntValue { get
        {
            if (_intValue ==-1)
                return DefaultValues[Permission];

            return _intValue;
        }
            // Only 0 and 1 are accepted; for example, 2 or -1 throws before _intValue is touched.
            set {
                if ( value > 1 || value < 0)
                    throw new Exception("Invalid value assigned to UserPermissions IntValue. Must be 0 or 1.");

                _intValue = value;
            } }
        /// <summary>
        /// Boolean view of IntValue: any value above 0 reads as true. Writing true or false stores
        /// 1 or 0 and so also marks the instance as set.
        /// </summary>
        public bool Value
        {
            get { return IntValue > 0; }
            set
            {
                if ( value)
                    IntValue = 1;
                else
                    IntValue = 0;
            }
        }

        /// <summary>
        /// Indexes the caption array by the enum's numeric value. For example, FileEmail (18) gives
        /// "    Email".
        /// </summary>
        public string DisplayText { get { return _permissionText[(int) Permission]; } }

        /// <summary>
        /// Process-wide override installed by SetDefaultValues. Null or empty means the hard-coded
        /// table is used.
        /// </summary>
        private static Dictionary<UserPermission, int> _setDefaultValues = null;
        /// <summary>
        /// Has an entry for every enum member from 0 to 60, so an unset instance always finds a
        /// default here. The dictionary is public and mutable, and edits to it take effect for
        /// every unset instance.
        /// </summary>
        public static Dictionary<UserPermission, int> HardCodedDefaultValues = new Dictionary<UserPermission, int>
        {
            {UserPermission.headerCabinet, 0},
            {UserPermission.CabinetCreate, 0},
            {UserPermission.CabinetDelete, 0},
            {UserPermission.CabinetEdit, 0},
            {UserPermission.CabinetEditDrawerFields, 0},
            {UserPermission.CabinetEditPermissions, 0},
            
            {UserPermission.headerDrawer, 0},
            {UserPermission.DrawerCreate, 1},
            {UserPermission.DrawerDelete, 1},
            {UserPermission.DrawerEdit, 1},
            {UserPermission.DrawerEditPermissions, 0},
            {UserPermission.DrawerMove, 1},
            {UserPermission.DrawerShred, 0},
            {UserPermission.DrawerViewFields, 1},
            
            {UserPermission.headerFile, 0},
            {UserPermission.FileCheckOut, 1},
            {UserPermission.FileConcatenate, 1},
            {UserPermission.FileDelete, 1},
            {UserPermission.FileEmail, 1},
            {UserPermission.FileMove, 1},
            {UserPermission.FileOverwrite, 0},
            {UserPermission.FilePrint, 1},
            {UserPermission.FileRename, 1},
            {UserPermission.FileSave, 1},
            {UserPermission.FileShred, 0},
            
            {UserPermission.headerFolder, 0},
            {UserPermission.FolderAdd, 1},
            {UserPermission.FolderDelete, 1},
            {UserPermission.FolderMove, 1},
            {UserPermission.FolderRename, 1},
            {UserPermission.FolderShred, 0},
            
            {UserPermission.headerServer, 0},
            {UserPermission.ServerEdit, 0},
            {UserPermission.ManageCheckedOutFiles, 0},
            {UserPermission.ManageDeletedDrawers, 0},
            {UserPermission.ManageLocalBackup, 0},
            {UserPermission.ManageOCREngine, 0},
            {UserPermission.ManageUserSessions, 0},
            
            {UserPermission.headerTemplates,0},
            {UserPermission.TemplatesApply,1},
            {UserPermission.TemplatesCreate,1},
            {UserPermission.TemplatesDelete,0},
            {UserPermission.TemplatesEdit,1},
            {UserPermission.TemplatesExport,0},
            {UserPermission.TemplatesImport,0},
            
            {UserPermission.headerUser,0},
            {UserPermission.UsersCreate,0},
            {UserPermission.UsersDelete,0},
            {UserPermission.UsersEdit,0},
            {UserPermission.UsersEditGroups,0},
            {UserPermission.UsersEditPasswords,0},
            {UserPermission.UsersEditPermissions,0},
            {UserPermission.UsersEditSettings,1},
            
            {UserPermission.headerGroup,0},
            {UserPermission.GroupsCreate,0},
            {UserPermission.GroupsDelete,0},
            {UserPermission.GroupsEdit,0},
            
            {UserPermission.headerUserLogs,0},
            {UserPermission.LoggingSave,0},
            {UserPermission.LoggingView,0},
            {UserPermission.zCount,0}
        };

        public static void SetDefaultValues(List<UserPermissions> permissions)
        {
            // The previous override is replaced completely, not merged. A duplicate Permission in
            // the list throws ArgumentException and leaves the previous override in place. Each
            // p.IntValue is read through the defaults in force before this call, because the new
            // dictionary is only assigned once it is complete.
            var values = new Dictionary<UserPermission, int>();

            foreach (var p in permissions)
                values.Add(p.Permission, p.IntValue);

            _setDefaultValues = values;
        }

        /// <summary>
        /// Stores the caller's dictionary object itself, so later changes the caller makes to it
        /// are seen by DefaultValues. Passing null or an empty dictionary reverts to the hard-coded
        /// defaults.
        /// </summary>
        public static void SetDefaultValues(Dictionary<UserPermission,int> values)
        {
            _setDefaultValues = values;
        }

        /// <summary>
        /// An override with at least one entry is used whole. Permissions it omits are not filled
        /// in from the hard-coded table.
        /// </summary>
        public static Dictionary<UserPermission, int> DefaultValues
        {
            get
            {
                if (_setDefaultValues == null || _setDefaultValues.Count < 1)
                    return HardCodedDefaultValues;
                else
                    return _setDefaultValues;
            }
        }

        /// <summary>
        /// Captions in enum order, with the last entry empty for zCount. Adding or moving a
        /// permission needs a matching change here, or DisplayText shows the wrong caption or
        /// throws IndexOutOfRangeException.
        /// </summary>
        static string[] _permissionText = {  "Cabinet",
                                             "    Create", 
                                             "    Delete", 
                                             "    Edit", 
                                             "    Edit Drawer Fields", 
                                             "    Edit Permissions", 

                                             "Drawer", 
                                             "    Create", 
                                             "    Delete", 
                                             "    Edit", 
                                             "    Edit Permissions", 
                                             "    Move", 
                                             "    Shred", 
                                             "    View Fields", 

                                             "File", 
                                             "    Check Out", 
                                             "    Append/Prepend", 
                                             "    Delete", 
                                             "    Email", 
                                             "    Move", 
                                             "    Overwrite", 
                                             "    Print", 
                                             "    Rename", 
                                             "    Save", 
                                             "    Shred", 
                                                         
                                             "Folder", 
                                             "    Add", 
                                             "    Delete", 
                                             "    Move", 
                                             "    Rename", 
                                             "    Shred",

                                             "Server", 
                                             "    Edit Settings", 
                                             "    Manage Checked Out Files",
                                             "    Manage Deleted Drawers",
                                             "    Manage Local Backup",
                                             "    Manage OCR Engine",
                                             "    Manage User Sessions",
                                         
                                             "Templates", 
                                             "    Apply", 
                                             "    Create", 
                                             "    Delete", 
                                             "    Edit", 
                                             "    Export", 
                                             "    Import", 
                                         
                                             "User", 
                                             "    Create", 
                                             "    Delete", 
                                             "    Edit", 
                                             "    Edit Group Membership", 
                                             "    Edit Passwords", 
                                             "    Edit Permissions", 
                                             "    Edit Settings", 
                                         
                                             "User Groups", 
                                             "    Create", 
                                             "    Delete", 
                                             "    Edit", 
                                         
                                             "User Logs",
                                             "    Save",
                                             "    View",
                                             string.Empty};

        /// <summary>
        /// Each IntValue is resolved through the current defaults, so unset instances contribute
        /// their default value. A repeated Permission makes Add throw ArgumentException, and an
        /// empty list gives an empty dictionary.
        /// </summary>
        public static Dictionary<UserPermission,int> PermissionsToValues(List<UserPermissions> permissions)
        {
            Dictionary<UserPermission, int> results = new Dictionary<UserPermission, int>();
            foreach (var p in permissions)
                results.Add(p.Permission, p.IntValue);

            return results;
        }

        public static string PermissionValuesToXML(Dictionary<UserPermission, int> permissions)
        {
            return PermissionValuesToXElement(permissions).ToString();
        }

        /// <summary>
        /// Produces &lt;Permissions&gt; with one
        /// &lt;P&gt;&lt;Key&gt;name&lt;/Key&gt;&lt;Value&gt;n&lt;/Value&gt;&lt;/P&gt; per entry,
        /// for example
        /// &lt;P&gt;&lt;Key&gt;FileSave&lt;/Key&gt;&lt;Value&gt;1&lt;/Value&gt;&lt;/P&gt;. Keys are
        /// written as enum names, not numbers.
        /// </summary>
        public static XElement PermissionValuesToXElement(Dictionary<UserPermission,int> permissions)
        {
            XElement ret = new XElement("Permissions");
            foreach (var p in permissions)
                ret.Add(new XElement("P", new XElement("Key", p.Key.ToString()), new XElement("Value", p.Value)));

            return ret;
        }

        /// <summary>
        /// Reverses PermissionValuesToXElement. Values are stored as parsed, without the 0/1 check
        /// the IntValue setter applies.
        /// </summary>
        public static Dictionary<UserPermission, int> PermissionValuesFromXML(string xml)
        {
            XElement x = XElement.Parse(xml);
            // Every child of the root is read as a P entry, whatever its element name.
            var list = x.Elements();

            Dictionary<UserPermission, int> results = new Dictionary<UserPermission, int>();
            foreach (var xx in list)
            {
                // A child without a Key or Value element gives a null Element() result, so .Value
                // throws NullReferenceException.
                string key = xx.Element("Key").Value;
                // Enum.Parse matches names case-sensitively and also accepts numeric strings. An
                // unknown name throws ArgumentException.
                UserPermission up = (UserPermission)Enum.Parse(typeof(UserPermission), key);
                int i = int.Parse(xx.Element("Value").Value);

                // A key that appears twice in the XML throws ArgumentException here.
                results.Add(up, i);
            }

            return results;
        }

        #region ICloneable Members

        /// <summary>
        /// The copy reads IntValue through the getter, so cloning an unset instance pins its
        /// current default as an explicit value, and the clone stops following later default
        /// changes. A default outside 0–1 would make the setter throw here.
        /// </summary>
        public object Clone()
        {
            return new UserPermissions(){Permission=this.Permission, IntValue = this.IntValue, UserID = this.UserID};
        }

        #endregion
    }
}
