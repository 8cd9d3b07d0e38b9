/*
 * Plain data models for accounts, files, folders, drawers, admin and guest users, folder
 * permissions, user groups and account usage; none of them has any behaviour. Classes marked with
 * DataContract and DataMember are serialized under the "ServerTasks" contract namespace, while the
 * rest carry no contract attributes. The types nest into one another: a folder holds its files, a
 * drawer holds its folders, and admin and guest users pair their details with a list of folder
 * permissions. AldenoMelreRaAccountData keeps lists of SdFolder and SdFolderPermission built from
 * these same types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// The contract Name fixes the serialized type name, so it stays the same even if the CLR class
    /// is renamed; a change here alters the data that serializer peers expect.
    /// </summary>
    [DataContract(Name = "SdAccountLogin", Namespace = "ServerTasks")]
    [Serializable]
    public class SdAccountLogin
    {
        [DataMember]
        public int accountID { get; set; }

        [DataMember]
        public bool isAdmin { get; set; }

        [DataMember]
        public string login { get; set; }

        [DataMember]
        public int loginID { get; set; }

        [DataMember]
        public string organization { get; set; }

        [DataMember]
        public string password { get; set; }

        [DataMember]
        public string mappingIdentifier { get; set; }
    }

    [DataContract(Name = "SdFile", Namespace = "ServerTasks")]
    [Serializable]
    public class SdFile
    {
        [DataMember]
        public int id { get; set; }

        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Int64 holds sizes above int's limit of 2,147,483,647 bytes, so a 3 GB file still fits.
        /// </summary>
        [DataMember]
        public Int64 size { get; set; }

        [DataMember]
        public int folderID { get; set; }

        [DataMember]
        public string folderName { get; set; }

        [DataMember]
        public string drawerName { get; set; }

        /// <summary>
        /// Nullable, so a file with no upload time can hold null instead of DateTime.MinValue;
        /// expiration below works the same way.
        /// </summary>
        [DataMember]
        public DateTime? uploaded { get; set; }

        [DataMember]
        public DateTime? expiration { get; set; }

        [DataMember]
        public string note { get; set; }

        [DataMember]
        public string password { get; set; }
    }

    [DataContract(Name = "SdFileUpload", Namespace = "ServerTasks")]
    [Serializable]
    public class SdFileUpload
    {
        /// <summary>
        /// A public field rather than a property; DataMember applies to fields too, so it is still
        /// serialized.
        /// </summary>
        [DataMember]
        public int folderID;
        [DataMember]
        public string name { get; set; }

        [DataMember]
        public Int64 size { get; set; }

        [DataMember]
        public string note { get; set; }

        /// <summary>
        /// DataMember without a Name uses the member name exactly as written, so this spelling is
        /// the serialized element name, and renaming the property changes what goes over the wire.
        /// </summary>
        [DataMember]
        public string passsword { get; set; }

        [DataMember]
        public DateTime? expiration { get; set; }
    }

    [DataContract(Name = "SdFolder", Namespace = "ServerTasks")]
    [Serializable]
    public class SdFolder
    {
        [DataMember]
        public int id { get; set; }

        /// <summary>
        /// Nullable, so a folder with no parent can carry null here.
        /// </summary>
        [DataMember]
        public int? parentid { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public bool isDrawer { get; set; }

        [DataMember]
        public int folderListID { get; set; }

        /// <summary>
        /// Not initialized by the class, so it stays null until a caller assigns a list; code
        /// reading it must allow for null.
        /// </summary>
        [DataMember]
        public List<SdFile> sdFiles { get; set; }
    }

    /// <summary>
    /// Carries no contract attributes, unlike the serialized models above; its folder list, like
    /// sdFiles, starts as null.
    /// </summary>
    public class SdDrawer
    {
        public int id { get; set; }
        public bool loaded { get; set; }
        public string name { get; set; }
        public int folderID { get; set; }
        public List<SdFolder> sdFolders { get; set; }

    }


    public class SdNewAdminUser
    {
        public string login { get; set; }
        public string password { get; set; }
        public string fullName { get; set; }
        public bool permissionRoot { get; set; }
        public bool permissionAllGuestUsers { get; set; }
        public bool permissionAllDrawers { get; set; }
    }

    /// <summary>
    /// Groups an admin's details with that admin's per-folder permissions, mirroring SdGuestUser,
    /// which adds a loginID alongside.
    /// </summary>
    public class SdAdminUser
    {
        public SdAdminInfo sdAdminInfo { get; set; }
        public List<SdFolderPermission> sdFolderPermissions { get; set; }
    }

    public class SdAdminInfo
    {
        public int loginID;
        public string login;
        public string password;
        public string fullName;
        public bool permissionAllDrawers;
        public bool permissionAllGuestUsers;
    }

    [DataContract(Name = "SdNewGuestUser", Namespace = "ServerTasks")]
    [Serializable]
    public class SdNewGuestUser
    {
        /// <summary>
        /// Public fields each marked DataMember on the same line; they serialize the same way as
        /// the attribute-per-line properties elsewhere.
        /// </summary>
        [DataMember] public string login;
        [DataMember] public string password;
        [DataMember] public string confirmPassword;
        [DataMember] public string fullName;
        [DataMember] public string companyName;
        [DataMember] public string phoneNumber;
        [DataMember] public bool addDrawer;
        [DataMember] public string drawerName;
        [DataMember] public bool write;
        [DataMember] public bool delete;
        [DataMember] public bool notify;
        /// <summary>
        /// Nullable, so a new guest user can be created with null here and no user group.
        /// </summary>
        [DataMember] public int? userGroupID;
        [DataMember] public bool sendEmail;
    }

    [DataContract(Name = "SdGuestUser", Namespace = "ServerTasks")]
    [Serializable]
    public class SdGuestUser
    {
        [DataMember]
        public int loginID { get; set; }

        [DataMember]
        public SdGuestUserInfo sdGuestUserInfo { get; set; }

        [DataMember]
        public List<SdFolderPermission> sdFolderPermissions { get; set; }
    }

    [DataContract(Name = "SdGuestUserInfo", Namespace = "ServerTasks")]
    [Serializable]
    public class SdGuestUserInfo
    {
        [DataMember]
        public string login { get; set; }

        [DataMember]
        public string password { get; set; }

        [DataMember]
        public string fullName { get; set; }

        [DataMember]
        public string companyName { get; set; }

        [DataMember]
        public string phoneNumber { get; set; }
    }

    /// <summary>
    /// Besides per-folder grants, AldenoMelreRaAccountData uses this type for AccountPermissions,
    /// the default write, delete and notify rights given to a new guest user.
    /// </summary>
    [DataContract(Name = "SdFolderPermission", Namespace = "ServerTasks")]
    [Serializable]
    public class SdFolderPermission
    {
        [DataMember] public int id;
        [DataMember] public int folderID;
        [DataMember] public int loginID;
        [DataMember] public string folder;
        [DataMember] public string login;
        [DataMember] public string fullName;
        [DataMember] public string companyName;
        [DataMember] public bool member; //determines if a folderPermission is active/live
        [DataMember] public bool write;
        [DataMember] public bool delete;
        [DataMember] public bool notify;
        [DataMember] public bool editPermission;
        
    }

    /// <summary>
    /// Ties a group's id and name (SdUserGroupInfo) to its admin and guest membership lists; each
    /// list entry repeats userGroupID and has its own member flag.
    /// </summary>
    public class SdUserGroup
    {
        public List<SdUserGroupAdmin> sdUserGroupAdmins { get; set; }
        public List<SdUserGroupGuest> sdUserGroupGuests { get; set; }
        public SdUserGroupInfo sdUserGroupInfo { get; set; }
    }

    [DataContract(Name = "SdUserGroupInfo", Namespace = "ServerTasks")]
    [Serializable]
    public class SdUserGroupInfo
    {
        [DataMember]
        public int id { get; set; }

        [DataMember]
        public string name { get; set; }
    }

    public class SdUserGroupAdmin
    {
        public int id;
        public int userGroupID;
        public int loginID;
        public string login;
        public string fullName;
        public bool member;
    }
    public class SdUserGroupGuest
    {
        public int id;
        public int userGroupID;
        public int loginID;
        public string login;
        public string fullName;
        public string companyName;
        public bool member;
    }

    /// <summary>
    /// Usage counts paired as current and available amounts; the disk figures are Int64 so totals
    /// beyond int's range fit.
    /// </summary>
    public class SdAccountUsage
    {
        public int currentAdminUsers;
        public int availableAdminUsers;

        public int currentGuestUsers;
        public int availableGuestUsers;

        public Int64 currentDiskUsage;
        public Int64 AvailableDiskUsage;

        public int currentDrawers;
        public int currentFolders;
        public int currentFiles;
    }



}
