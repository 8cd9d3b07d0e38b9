namespace weldeRel.Commands
{
    // http://stackoverflow.com/questions/1138765/wcf-enum-serialization
    [System.Runtime.Serialization.DataContractAttribute(Name = "ActionToExisting", Namespace = "ServerTasks")]
    public enum ActionToExisting
    {
        /// <summary>
        /// Each member needs EnumMember so that WCF data contract serialization will accept it; a
        /// member without one fails when sent.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Overwrite,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Append,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Prepend,
        [System.Runtime.Serialization.EnumMemberAttribute]
        CheckIn,
        [System.Runtime.Serialization.EnumMemberAttribute]
        NewVersion,
        [System.Runtime.Serialization.EnumMemberAttribute]
        CheckInAsNewVersion,
        /// <summary>
        /// Appended: the server stores the file under a free name beside the existing one.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        Rename,
        /// <summary>
        /// Appended: no choice made yet (the store dialog loops while the action is Default).
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        Default,
        // other names the callers use (not separate wire values)
        Store = None,
        Version = NewVersion
    }

    /// <summary>
    /// Values are implicit, so inserting a member renumbers every member after it.
    /// </summary>
    public enum ClientLastActiveWorkArea
    {
        AllCabinetsView,
        FolderContentView,
        PageContentView,
        ProfileDisplayArea,
        SearchView,
        MyCabinetsView,
        WorkflowView,
        AdvancedWorkflowView,
        // The work areas and outlook bar group keys the client and its controls name
        Cabinet, CabinetGroup, CabinetView, FolderDrawer, FolderView, TreeView, ListView,
        ndCabinetArea, ndMyCabinetArea, ndBasket, ndWorkflowArea, ndAdvancedWorkflowArea, ndNavigation, ndContentArea,
        RecycleBinView, TaggedFilesView, QueryView, WorkflowWorklist, AdvancedWorkflowWorklist, ActiveProfileArea,
        MyComputerFileCabinet, MyCabinetsFolderBrowser, SearchBrowserArea, MyCabinets, WorkflowArea, DocSearch,
        AllCabinetsTreeViewControl, MyCabinetsTreeViewControl
    };

    /// <summary>
    /// Don't alter the above sort orders, they are stored in a settings repository
    /// You may append new columns to the end
    /// </summary>
    public enum ContentGridColumns
    {
        /// <summary>
        /// Values are explicit and stored in settings; new columns may only be added after
        /// WorkflowStatus with value 9.
        /// </summary>
        Name = 0,
        CheckOutStatus = 1,
        TagStatus = 2,
        DateCreated = 3,
        DateModified = 4,
        Size = 5,
        RetentionDate = 6,
        HasComments = 7,
        WorkflowStatus = 8,
        // other names the callers use (not separate wire values)
        CheckOut = CheckOutStatus,
        Tag = TagStatus,
        Comment = HasComments,
        Workflow = WorkflowStatus
    };

    /// <summary>
    /// Values are implicit from 0, so new themes go at the end to keep existing values unchanged.
    /// </summary>
    public enum AldenoTheme
    {
        DefaultOffice2013,
        Office2k7Black,
        Office2k7Blue,
        Office2k7Silver,
        Office2k7DarkBlue
    }

    /// <summary>
    /// All possible user commands within ALDENO Desktop
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false, Feature = "PreserveLiteralFields")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "FileCommand", Namespace = "ServerTasks")]
    public enum FileCommand
    {
        /// <summary>
        /// Open is 0 and the rest follow in order up to Preview at 8; a member inserted in the
        /// middle would shift the values after it.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        Open = 0,
        [System.Runtime.Serialization.EnumMemberAttribute]
        CheckOut,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Email,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Save,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Print,
        [System.Runtime.Serialization.EnumMemberAttribute]
        SkipPreview,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Transaction,
        [System.Runtime.Serialization.EnumMemberAttribute]
        TransactionEnd,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Preview
    }

    /// <summary>
    /// NonDeleted
    ///     * Cabinets where their status is not marked for deletion
    /// Deleted
    ///     * Cabinets where their status is marked for deletion.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetCabinetsOption", Namespace = "ServerTasks")]
    public enum GetCabinetsOption
    {
        /// <summary>
        /// All is 0, so an unset option asks for cabinets of both states.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        All = 0,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Deleted,
        [System.Runtime.Serialization.EnumMemberAttribute]
        NonDeleted,
        // other names the callers use (not separate wire values)
        AllForMaintenance = All,
        Archived = All,
        IncludeDeletedOnly = Deleted,
        ValidCabinets = NonDeleted,
        ExsitingCabinets = NonDeleted,
        AccessibleOnly = NonDeleted,
        VisibleForAll = NonDeleted,
        OpenIfAdmin = NonDeleted,
        AllForUser = NonDeleted,
        GetTopLest = NonDeleted,
        IncludeUserAndInheritedGroupsOnly = NonDeleted,
        Main = NonDeleted,
        List = NonDeleted,
        USER = NonDeleted,
        USER_LOCATION_ONLY = NonDeleted,
        NoAutoIndex = NonDeleted
    }

    /// <summary>
    /// OnlyUsers
    ///     * Users where their status is not marked as being a Group
    /// Groups
    ///     * Users where their status is marked as being a Group
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "GetUserOptions", Namespace = "ServerTasks")]
    public enum GetUserOptions
    {
        /// <summary>
        /// Both is the implicit 0 and is used when the option is left unset.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        Both,
        [System.Runtime.Serialization.EnumMemberAttribute]
        OnlyUsers,
        [System.Runtime.Serialization.EnumMemberAttribute]
        OnlyGroups,
        // other names the callers use (not separate wire values)
        UserOnly = OnlyUsers,
        None = Both,
        flNone = Both,
        eAllUsers = Both,
        ActiveOnly = Both,
        ActiveUsers = Both,
        FullUser = Both,
        LocalUsers = Both,
        IgnoreDefaultUser = Both,
        IncludeWorkflowFilterUsersOnly = Both,
        ListForServerUsers = Both,
        ReturnIfDeleted = Both
    }




    /// <summary>
    /// Success is OK at 1, ERROR is 0, 2 and 3 mean a password update is required or suggested, and
    /// every negative value is a refused login.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "LogInResultStatus", Namespace = "ServerTasks")]
    public enum LogInResultStatus
    {
        [System.Runtime.Serialization.EnumMemberAttribute]
        OK = 1,
        [System.Runtime.Serialization.EnumMemberAttribute]
        ERROR = 0,
        [System.Runtime.Serialization.EnumMemberAttribute]
        ManditoryPasswordUpdate = 2,
        [System.Runtime.Serialization.EnumMemberAttribute]
        SuggestedPasswordUpdate = 3,
        [System.Runtime.Serialization.EnumMemberAttribute]
        InvalidUserName = -1,
        [System.Runtime.Serialization.EnumMemberAttribute]
        InvalidPassword = -2,
        [System.Runtime.Serialization.EnumMemberAttribute]
        SessionsFull = -3,
        [System.Runtime.Serialization.EnumMemberAttribute]
        AutoLoginDisabled = -4,
        [System.Runtime.Serialization.EnumMemberAttribute]
        LoginMethodDisabled= -5,
        [System.Runtime.Serialization.EnumMemberAttribute]
        WindowsUserNotImported=-6,
        [System.Runtime.Serialization.EnumMemberAttribute]
        FailedToImportWindowsUser=-7,
        [System.Runtime.Serialization.EnumMemberAttribute]
        UserAlreadyAuthenticated=-8,
        [System.Runtime.Serialization.EnumMemberAttribute]
        NoLicenseAssigned=-9,
        // other names the callers use (not separate wire values)
        Success = OK,
        PasswordExpiredSoon = SuggestedPasswordUpdate
    }

    /// <summary>
    /// All possible move modes
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false, Feature = "PreserveLiteralFields")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "MoveType", Namespace = "ServerTasks")]
    public enum MoveType
    {
        /// <summary>
        /// Move starts at 1, so 0 is not a defined move type.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        Move = 1,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Copy,
        /// <summary>
        /// Appended: a file brought home from a melrera into a cabinet.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        HomeMelreRaToCabinet,
        // other names the callers use (not separate wire values)
        MoveCabinetDrawerDirFile = Move
    }

    /// <summary>
    /// The state of the ocr thread as it relates to finish processing entries in the ocr data table
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "OcrStatus", Namespace = "OcrTasks")]
    public enum OcrStatus
    {
        /// <summary>
        /// NoService is reported when no OCR service could be reached at all, unlike NotRunning.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        NotRunning = 0,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Running,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Paused,
        [System.Runtime.Serialization.EnumMemberAttribute]
        NoService
    }
}
