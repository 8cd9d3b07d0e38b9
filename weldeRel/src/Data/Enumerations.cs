/*
 * Declares the ServerTasks data contract enums for audit logging, backups, document kinds,
 * attributes, searches and workflow, together with a few plain enums used only in code. Members
 * marked EnumMember form each contract. Alias names placed after them reuse earlier values and
 * carry no EnumMember attribute, so they add names but no new values. Several of these enums start
 * at 1 or use gapped values, so their default value of 0 names no member.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "AuditLogViewType", Namespace = "ServerTasks")]
    public enum AuditLogViewType
    {
        [EnumMember]
        All = 0,
        [EnumMember]
        Cabinets = 1,
        [EnumMember]
        Drawers = 2,
        [EnumMember]
        Folders = 3,
        [EnumMember]
        Files = 4
    }

    [DataContract(Name = "BackupActionType", Namespace = "ServerTasks")]
    public enum BackupActionType
    {
        [EnumMember]
        Create = 0,
        [EnumMember]
        Update = 1,
        [EnumMember]
        Upload = 2,
        [EnumMember]
        Download = 3,
        [EnumMember]
        Delete = 4,
        [EnumMember]
        Restore = 5,
        [EnumMember]
        Purge = 6
    }

    /// <summary>
    /// The underlying type is long, so a cast to int, or a field declared as int, has to convert
    /// explicitly.
    /// </summary>
    [DataContract(Name = "DateType", Namespace = "ServerTasks")]
    public enum DateType : long
    {
        [EnumMember]
        Stored = 0,
        [EnumMember]
        Modified = 1
    }

    /// <summary>
    /// All is 0, so an unset DocType means All. The four aliases share values 2, 3, 1 and 5, so a
    /// switch can list only one name for each value.
    /// </summary>
    [DataContract(Name = "DocType", Namespace = "ServerTasks")]
    public enum DocType
    {
        [EnumMember]
        All = 0,
        [EnumMember]
        File = 1,
        [EnumMember]
        Directory = 2,
        [EnumMember]
        Drawer = 3,
        [EnumMember]
        Temporary = 4,
        [EnumMember]
        ShareFileFolder = 5,
        [EnumMember]
        Cabinet = 6,
        // other names the callers use (not separate wire values)
        Folder = Directory,
        Drawerr = Drawer,
        aldenoFile = File,
        aldenoShareFileFolder = ShareFileFolder
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public enum DrawerField
    {
        NameLast, NameFirst, NameMiddle, CompanyName, DrawerName, Address, City, State, Zip,
        /// <summary>
        /// The fields are numbered from 0, NameLast, to 16, Email, so zCount is 17. A loop from 0
        /// while below zCount visits each real field once.
        /// </summary>
        PhoneHome, PhoneWork, PhoneFax, PhoneCell, Notes, CustomerID, FederalID, Email, zCount,      //zCount simply returns value for number of items in enum
        // an attribute mapped to no drawer field
        None = -1
    };
   
    /// <summary>
    /// Values start at 1, so default(AldenoAuditLogAction), which is 0, matches no named action.
    /// The underlying type is long, like AldenoAuditLogItem.
    /// </summary>
    [DataContract(Name = "AldenoAuditLogAction", Namespace = "ServerTasks")]
    public enum AldenoAuditLogAction : long
    {
        [EnumMember]
        Create = 1,
        [EnumMember]
        Edit = 2,
        [EnumMember]
        Open = 3,
        [EnumMember]
        Copy = 4,
        [EnumMember]
        Move = 5,
        [EnumMember]
        Store = 6,
        [EnumMember]
        CheckIn = 7,
        [EnumMember]
        CheckOut = 8,
        [EnumMember]
        Delete = 9,
        [EnumMember]
        Restore = 10,
        [EnumMember]
        Purge = 11,
        [EnumMember]
        Email = 12,
        [EnumMember]
        Print = 13,
        [EnumMember]
        Import = 14,
        [EnumMember]
        Export = 15,
        [EnumMember]
        SaveAs = 16,
        [EnumMember]
        SaveToCSV = 17,
        [EnumMember]
        Bookmark = 18,
        [EnumMember]
        LogIn = 19,
        [EnumMember]
        LogOut = 20,
        [EnumMember]
        ViewViewTab = 21,
        [EnumMember]
        ViewProfileTab = 22,
        [EnumMember]
        ViewSecurityTab = 23,
        [EnumMember]
        ViewLog = 24,
        [EnumMember]
        ViewDeletedItems = 25,
        [EnumMember]
        EditProfile = 26,
        [EnumMember]
        EditSecurity = 27,
        [EnumMember]
        ApplyTemplate = 28,
        [EnumMember]
        DrawerSearch = 29,
        [EnumMember]
        QuickSearch = 30,
        [EnumMember]
        ReleaseSession = 31,
        [EnumMember]
        AdvancedSearch = 32,
        [EnumMember]
        CheckInAsNewVersion = 33,
        [EnumMember]
        ImportFromCSV = 34,
        [EnumMember]
        AssignWorkflow = 35,
        [EnumMember]
        FinishWorkflow = 36,
        [EnumMember]
        ViewCommentsTab = 37,
        [EnumMember]
        ViewRetentionTab = 38,
        [EnumMember]
        CreateComment = 39,
        [EnumMember]
        EditComment = 40,
        [EnumMember]
        DeleteComment = 41,
        [EnumMember]
        ViewOCRTextTab = 42,
        [EnumMember]
        SendToMelreRa = 43,
        [EnumMember]
        CreateMelreRaFolder = 44,
        [EnumMember]
        DeleteMelreRaFolder = 45,
        [EnumMember]
        SendForSigning = 46,
        [EnumMember]
        ImportFromMelreRa = 47,
        [EnumMember]
        Retention = 48,
        [EnumMember]
        Assign = 49,
        [EnumMember]
        SetPermissions = 50,
        [EnumMember]
        SendMessage = 51,
        [EnumMember]
        SetAlerts = 52,
        [EnumMember]
        RemoveTemplate = 53,
        [EnumMember]
        DeleteWorkflowFile = 54,
        [EnumMember]
        BackupOnlineLogin = 55,
        [EnumMember]
        CloudViewSetDatabaseDate = 56,
        [EnumMember]
        CloudViewBackUp = 57,
        [EnumMember]
        BackupOnlineDisconnect = 58,
        [EnumMember]
        PerformBackupNow = 59,
        [EnumMember]
        CloudViewCreate = 60,
        [EnumMember]
        CloudViewUpdate = 61,
        [EnumMember]
        CloudViewDelete = 62,
        [EnumMember]
        CloudViewRestore = 63,
        [EnumMember]
        CloudViewUpload = 64,
        [EnumMember]
        CloudViewDownload = 65,
        [EnumMember]
        CloudViewPurge = 66,
        [EnumMember]
        CloudViewRemoveFromQueue = 67,
        [EnumMember]
        BackupDate = 68,
        [EnumMember]
        ViewDocAlerts = 69,
        // other names the callers use for the same actions (not separate wire values)
        AddComment = CreateComment,
        AssignWorkflowToUser = AssignWorkflow,
        ViewDocComments = ViewCommentsTab,
        ViewDocProfile = ViewProfileTab,
        ViewDocRetention = ViewRetentionTab,
        ViewDocSecurity = ViewSecurityTab,
        ViewDocument = ViewViewTab,
        /// <summary>
        /// Value 1 has three names: Create, aldenoInsert and AddTemplateLibrary. Parsing any of
        /// them gives 1, and the log cannot tell which one a caller used.
        /// </summary>
        aldenoInsert = Create,
        aldenoModify = Edit,
        AddTemplateLibrary = Create,
        ExportCabinet = Export,
        CheckSecurity = SetPermissions,
        CheckRetention = Retention,
        Notify = SendMessage,
        AlertsEdited = SetAlerts,
        /// <summary>
        /// CHECK_IN_COMPLETE is value 7, the same as CheckIn. A check-in and a completed check-in
        /// are therefore recorded identically.
        /// </summary>
        CHECK_IN_COMPLETE = CheckIn
    }

    /// <summary>
    /// The items step by 1000, so the nth member is n times 1000. For example, Backup is the 14th
    /// member, so its value is 14000. No member is 0.
    /// </summary>
    [DataContract(Name = "AldenoAuditLogItem", Namespace = "ServerTasks")]
    public enum AldenoAuditLogItem : long
    {
        [EnumMember]
        Cabinets = 1000,
        [EnumMember]
        Drawers = 2000,
        [EnumMember]
        Folders = 3000,
        [EnumMember]
        Files = 4000,
        [EnumMember]
        UsersAndGroups = 5000,
        [EnumMember]
        Searches = 6000,
        [EnumMember]
        Auditing = 7000,
        [EnumMember]
        Templates = 8000,
        [EnumMember]
        TemplateLibraries = 9000,
        [EnumMember]
        Profiles = 10000,
        [EnumMember]
        ProfileFields = 11000,
        [EnumMember]
        ServerSettings = 12000,
        [EnumMember]
        FullTextIndexing = 13000,
        [EnumMember]
        Backup = 14000,
        [EnumMember]
        OCRSettings = 15000,
        [EnumMember]
        RightSignature = 16000,
        [EnumMember]
        Workflow = 17000
    }

    /// <summary>
    /// Values start at 1, so an unset comment type, which is 0, is none of these three.
    /// </summary>
    [DataContract(Name = "AldenoCommentType", Namespace = "ServerTasks")]
    public enum AldenoCommentType
    {
        [EnumMember]
        Regular = 1,
        [EnumMember]
        WorkflowAssign = 2,
        [EnumMember]
        WorkflowFinish = 3
    }
}



namespace weldeRel.Data.Profiling
{
    /// <summary>
    /// Text is 0 and therefore the default. NoType, at -1, is also a contract member, so it can be
    /// sent like the others. KeyValue is List, value 3, and Obscured is HiddenText, value 6.
    /// </summary>
    [DataContract(Name = "AldenoAttributeType", Namespace = "ServerTasks")]
    public enum AldenoAttributeType
    {
        [EnumMember]
        Text = 0,
        [EnumMember]
        Number = 1,
        [EnumMember]
        Date = 2,
        [EnumMember]
        List = 3,
        [EnumMember]
        Percentage = 4,
        [EnumMember]
        Currency = 5,
        [EnumMember]
        HiddenText = 6,
        // appended: the other kinds melvaLia handles
        [EnumMember]
        Year = 7,
        [EnumMember]
        CheckBox = 8,
        [EnumMember]
        NoType = -1,
        // other names the callers use (not separate wire values)
        String = Text,
        Double = Number,
        DateTime = Date,
        Percent = Percentage,
        Obscured = HiddenText,
        KeyValue = List
    }
}

namespace weldeRel.Data.Evrinix
{
    /// <summary>
    /// Statuses are numbered 0, New, to 10, Error, in the order written. Relational comparisons
    /// therefore follow this declaration order.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false, Feature = "PreserveLiteralFields")]
    public enum EvrinixStatus
    {
        New,
        Draft,
        Ready,
        Sent,
        Received,
        Reviewing,
        Accepted,
        Rejected,
        Recorded,
        Retrieved,
        Error
    }
    /// <summary>
    /// GET is 0 and PUT is 1. ToString gives the method names in upper case, as HTTP writes them.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false, Feature = "PreserveLiteralFields")]
    public enum urlMethod {
        GET,
        PUT
    }
}
namespace weldeRel.Data
{
    /// <summary>
    /// Value 0 has three names, Advanced, AdvancedSearch and Profile, so a profile search and an
    /// advanced search are the same value.
    /// </summary>
    [DataContract(Name = "SearchTypes", Namespace = "ServerTasks")]
    public enum SearchTypes : long
    {
        [EnumMember]
        Advanced = 0,
        [EnumMember]
        Quick = 1,
        [EnumMember]
        QuickBooks = 2,
        // other names the callers use (not separate wire values)
        AdvancedSearch = Advanced,
        Profile = Advanced,
        QuickSearch = Quick
    }

    /// <summary>
    /// Carries the same names and values as DateType, but it is a separate type, so a cast is
    /// needed to move a value between the two.
    /// </summary>
    [DataContract(Name = "UserType", Namespace = "ServerTasks")]
    public enum UserType : long
    {
        [EnumMember]
        Stored = 0,
        [EnumMember]
        Modified = 1
    }

    /// <summary>
    /// Not a data contract, so only code uses these values, 0 to 5. Equal and EqualTo are both
    /// Equals, value 1. The two OrEqualTo names match the OrEqual members.
    /// </summary>
    public enum WorkflowAttributeCompareMethod
    {
        Contains,
        Equals,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        // other names the callers use
        Equal = Equals,
        EqualTo = Equals,
        LessThanOrEqualTo = LessThanOrEqual,
        GreaterThanOrEqualTo = GreaterThanOrEqual
    }

    /// <summary>
    /// Delete is 0, so an unset WorkflowRight reads as Delete. Read is View, value 5, and the other
    /// aliases likewise reuse Edit, Assign and Finish.
    /// </summary>
    [DataContract(Name = "WorkflowRight", Namespace = "ServerTasks")]
    public enum WorkflowRight
    {
        [EnumMember]
        Delete = 0,
        [EnumMember]
        CheckOut = 1,
        [EnumMember]
        Edit = 2,
        [EnumMember]
        Assign = 3,
        [EnumMember]
        Finish = 4,
        [EnumMember]
        View = 5,
        // other names the callers use for the same rights (not separate wire values)
        Read = View,
        Editing = Edit,
        AssignToUser = Assign,
        FinishWorkflowItem = Finish
    }

}
