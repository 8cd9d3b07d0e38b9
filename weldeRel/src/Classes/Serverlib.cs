namespace weldeRel.Classes {
    /// <summary>
    /// Upgrading/downgrading this one makes it extremely hard to maintain the integrity and understanding of the system
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "AldenoSystemPermission", Namespace = "ServerTasks")]
    [System.Flags]
    public enum AldenoSystemPermission
    {
        /// <summary>
        /// Flags can be combined, for example AdminUsers | AdminServer is 0xC; each member takes
        /// its own bit.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute]
        None = 0x0, //--no access
        [System.Runtime.Serialization.EnumMemberAttribute]
        Restricted = 0x1,
        [System.Runtime.Serialization.EnumMemberAttribute]
        AdminCabinets = 0x2, //add/edit/delete cabinets, drawers, folders
        [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminUsers = 0x4, //add/edit/delete users, groups
        [System.Runtime.Serialization.EnumMemberAttribute]
        AdminServer = 0x8,  //server settings
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminFileSessions = 0x10, //ability to access the file sessions control
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminBackup = 0x20, //access to backup tabs, enabled only from windows client
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminFtsOcr = 0x40, //Access to manage the background ocr process
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminTemplates = 0x80,
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminProfiles = 0x100,
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        AdminAuditLogs = 0x200, //Ability to access audit logs and recycle bin.
        [System.Runtime.Serialization.EnumMemberAttribute]
        AdminImportExport = 0x400,
        [System.Runtime.Serialization.EnumMemberAttribute]
        AdminRetentionItems = 0x800,
        // other names the callers use (not separate wire values)
        NoAccess = None,
        Guest = Restricted,
    }
    /// <summary>
    /// Cabinet rights as flags; View | Edit is 0x03.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "AldenoCabinetPermission", Namespace = "ServerTasks")]
    [System.Flags]
    public enum AldenoCabinetPermission
    {
        [System.Runtime.Serialization.EnumMemberAttribute]
        None = 0x00, //--absolutely no access
        [System.Runtime.Serialization.EnumMemberAttribute]
        View = 0x01,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Edit = 0x02,  //Also includes view rights
                                //Rename, move, copy, new version, status change,
                                //Edit system profile, save-over, append, prepend, change document protection status, document renew
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        Purge = 0x04,
        
        [System.Runtime.Serialization.EnumMemberAttribute]
        Restricted = 0x08,
    }

    /// <summary>
    /// Document rights as flags; Open and View are separate bits, so Open | View is 0x21.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name = "AldenoDocPermission", Namespace = "ServerTasks")]
    [System.Flags]
    public enum AldenoDocPermission
    {
        [System.Runtime.Serialization.EnumMemberAttribute]
        None = 0, //Meaning no access
        
        [System.Runtime.Serialization.EnumMemberAttribute]
        Open = 0x01, //Open doc, print, send, export, transaction, skip review
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        Edit = 0x02, //Rename doc, new version, status change, cut/copy, save over,
                                //append, prepend, modify s.profile, doc retention memo,
                                //set doc protections, move doc within same cabinet.
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        Delete = 0x04,  //Ability to delete, including recycle retention if a cabinet has retention settings
                                    //but also includes ability to cut, but not to paste
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        Admin = 0x08, //Ability to unlock the file if locked, change doc retention dates + related permissions. Force delete with out retention rules recycle.
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        Restricted = 0x10, //Disable global access via system if this bit is set,
                                //Thus making the users explicit access, the restricting agent
         [System.Runtime.Serialization.EnumMemberAttribute]
        
        View = 0x20, //Read info such as for the property dialog.  
                                //No longer does list permission include view.  They're separate but you need to list for right click comamnds
    }

    /// <summary>
    /// A smaller number means a higher priority, so HighPriority (1) sorts first in ascending
    /// order.
    /// </summary>
    public enum AldenoQueuePriority { LowPriority = 3, NormalPriority = 2, HighPriority = 1 }
}
