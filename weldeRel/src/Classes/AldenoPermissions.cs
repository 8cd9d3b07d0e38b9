/*
 * Three permission types translate between boolean grants and integer bit flags. Each exposes a
 * computed flag property that ORs its set booleans into an enum, and each has a constructor that
 * decodes an int back into booleans. Only the booleans and UserID are data members, so the flag
 * properties are recomputed on whichever side reads them rather than sent. System and document
 * permissions treat Restricted as overriding every other bit. The cabinet type inherits the
 * document decoding and adds its own cabinet bits decoded separately.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes
{
    [Serializable]
    [DataContract(Name = "AldenoSystemPermissions", Namespace = "ServerTasks")]
    public class AldenoSystemPermissions
    {
        [DataMember]
        public bool CanAdminCabinets { get; set; }
        [DataMember]
        public bool CanAdminUsers { get; set; }
        [DataMember]
        public bool CanAdminServer { get; set; }
        [DataMember]
        public bool CanAdminFileSessions { get; set; }
        [DataMember]
        public bool CanAdminBackup { get; set; }
        [DataMember]
        public bool CanAdminFtsOcr { get; set; }
        [DataMember]
        public bool CanAdminTemplates { get; set; }

        [DataMember]
        public bool CanAdminProfiles { get; set; }

        [DataMember]
        public bool CanAdminAuditLogs { get; set; }

        [DataMember]
        public bool CanAdminImportExport { get; set; }

        [DataMember]
        public bool CanAdminRetentionItems { get; set; }

        [DataMember]
        public bool RestrictedAll { get; set; }

        /// <summary>
        /// Not set by any constructor here, so it stays 0 until assigned.
        /// </summary>
        [DataMember]
        public long UserID { get; set; }

        /// <summary>
        /// Restricted is exclusive. When RestrictedAll is true, the result is Restricted alone,
        /// even if admin booleans are also true. A restricted object therefore round-trips through
        /// the int constructor to RestrictedAll with every admin grant false.
        /// </summary>
        public AldenoSystemPermission PermissionFlag
        {
            get
            {
                AldenoSystemPermission flag = AldenoSystemPermission.None;
                if (RestrictedAll)
                {
                    flag |= AldenoSystemPermission.Restricted;
                }
                else
                {
                    if (CanAdminBackup)
                    {
                        flag |= AldenoSystemPermission.AdminBackup;
                    }
                    if (CanAdminCabinets)
                    {
                        flag |= AldenoSystemPermission.AdminCabinets;
                    }
                    if (CanAdminFileSessions)
                    {
                        flag |= AldenoSystemPermission.AdminFileSessions;
                    }
                    if (CanAdminFtsOcr)
                    {
                        flag |= AldenoSystemPermission.AdminFtsOcr;
                    }
                    if (CanAdminServer)
                    {
                        flag |= AldenoSystemPermission.AdminServer;
                    }
                    if (CanAdminTemplates)
                    {
                        flag |= AldenoSystemPermission.AdminTemplates;
                    }
                    if (CanAdminUsers)
                    {
                        flag |= AldenoSystemPermission.AdminUsers;
                    }
                    if (CanAdminProfiles)
                    {
                        flag |= AldenoSystemPermission.AdminProfiles;
                    }
                    if (CanAdminAuditLogs)
                    {
                        flag |= AldenoSystemPermission.AdminAuditLogs;
                    }
                    if (CanAdminImportExport)
                    {
                        flag |= AldenoSystemPermission.AdminImportExport;
                    }
                    if (CanAdminRetentionItems)
                    {
                        flag |= AldenoSystemPermission.AdminRetentionItems;
                    }
                }
                return flag;
            }
        }

        /// <summary>
        /// Every grant starts false. The int constructor relies on these defaults for any grant it
        /// does not decode.
        /// </summary>
        public AldenoSystemPermissions()
            : base()
        {
            CanAdminBackup = false;
            CanAdminCabinets = false;
            CanAdminFileSessions = false;
            CanAdminFtsOcr = false;
            CanAdminServer = false;
            CanAdminTemplates = false;
            CanAdminUsers = false;
            CanAdminProfiles = false;
            CanAdminAuditLogs = false;
            CanAdminImportExport = false;
            RestrictedAll = false;
            CanAdminRetentionItems = false;
        }

        /// <summary>
        /// A value of 0 keeps all the defaults. Unknown extra bits are ignored, because each grant
        /// is tested only against its own enum member.
        /// </summary>
        public AldenoSystemPermissions(int permissionsBitFlag)
            : this()
        {
            AldenoSystemPermission flag = (AldenoSystemPermission)permissionsBitFlag;

            if (flag != AldenoSystemPermission.None)
            {
                // When the Restricted bit is present, the admin bits are never read. For example,
                // Restricted plus AdminUsers yields only RestrictedAll true.
                RestrictedAll = (flag & AldenoSystemPermission.Restricted) == AldenoSystemPermission.Restricted;

                if (!RestrictedAll)
                {
                    // A grant needs every bit of its enum member, because the masked value must
                    // equal the member itself.
                    CanAdminBackup = (flag & AldenoSystemPermission.AdminBackup) == AldenoSystemPermission.AdminBackup;
                    CanAdminCabinets = (flag & AldenoSystemPermission.AdminCabinets) == AldenoSystemPermission.AdminCabinets;
                    CanAdminFileSessions = (flag & AldenoSystemPermission.AdminFileSessions) == AldenoSystemPermission.AdminFileSessions;
                    CanAdminFtsOcr = (flag & AldenoSystemPermission.AdminFtsOcr) == AldenoSystemPermission.AdminFtsOcr;
                    CanAdminServer = (flag & AldenoSystemPermission.AdminServer) == AldenoSystemPermission.AdminServer;
                    CanAdminTemplates = (flag & AldenoSystemPermission.AdminTemplates) == AldenoSystemPermission.AdminTemplates;
                    CanAdminUsers = (flag & AldenoSystemPermission.AdminUsers) == AldenoSystemPermission.AdminUsers;
                    CanAdminProfiles = (flag & AldenoSystemPermission.AdminProfiles) == AldenoSystemPermission.AdminProfiles;
                    CanAdminAuditLogs = (flag & AldenoSystemPermission.AdminAuditLogs) == AldenoSystemPermission.AdminAuditLogs;
                    CanAdminImportExport = (flag & AldenoSystemPermission.AdminImportExport) == AldenoSystemPermission.AdminImportExport;
                    CanAdminRetentionItems = (flag & AldenoSystemPermission.AdminRetentionItems) == AldenoSystemPermission.AdminRetentionItems;
                }
            }
        }
    }

    [Serializable]
    [DataContract(Name = "AldenoDocPermissions", Namespace = "ServerTasks")]
    public class AldenoDocPermissions
    {
        [DataMember]
        public bool UserCanView { get; set; }

        [DataMember]
        public bool UserCanOpen { get; set; }

        [DataMember]
        public bool UserCanEdit { get; set; }

        [DataMember]
        public bool UserCanDelete { get; set; }

        [DataMember]
        public bool UserCanAdmin { get; set; }

        [DataMember]
        public bool UserRestricted { get; set; }

        [DataMember]
        public long UserID { get; set; }

        /// <summary>
        /// Uses the same exclusive rule as the system flags: UserRestricted yields Restricted
        /// alone.
        /// </summary>
        public AldenoDocPermission PermissionFlag
        {
            get
            {
                AldenoDocPermission flag = AldenoDocPermission.None;
                if (UserRestricted)
                {
                    flag |= AldenoDocPermission.Restricted;
                }
                else
                {
                    if (UserCanView)
                    {
                        flag |= AldenoDocPermission.View;
                    }
                    if (UserCanOpen)
                    {
                        flag |= AldenoDocPermission.Open;
                    }
                    if (UserCanEdit)
                    {
                        flag |= AldenoDocPermission.Edit;
                    }
                    if (UserCanDelete)
                    {
                        flag |= AldenoDocPermission.Delete;
                    }
                    if (UserCanAdmin)
                    {
                        flag |= AldenoDocPermission.Admin;
                    }
                }
                return flag;
            }
        }

        /// <summary>
        /// UserRestricted is not assigned here, so it keeps the bool default of false.
        /// </summary>
        public AldenoDocPermissions()
            : base()
        {
            UserCanView = false;
            UserCanOpen = false;
            UserCanEdit = false;
            UserCanDelete = false;
            UserCanAdmin = false;
        }

        /// <summary>
        /// Decoding widens grants down a chain, so the booleans can hold more than the raw bits
        /// did.
        /// </summary>
        public AldenoDocPermissions(int permissionsBitFlag)
            : this()
        {
            AldenoDocPermission flag = (AldenoDocPermission)permissionsBitFlag;

            if (flag != AldenoDocPermission.None)
            {
                UserRestricted = (flag & AldenoDocPermission.Restricted) == AldenoDocPermission.Restricted;

                if (!UserRestricted)
                {
                    // Order matters. Admin is read first because Delete and Edit use it, Edit is
                    // read before Open, and Open before View. For example, the Edit bit alone
                    // gives Edit, Open and View true but Delete and Admin false, so PermissionFlag
                    // afterwards returns View|Open|Edit, not the original value.
                    UserCanAdmin = (flag & AldenoDocPermission.Admin) == AldenoDocPermission.Admin;
                    // Delete is implied only by Admin. It does not imply Open or View by itself.
                    UserCanDelete = (flag & AldenoDocPermission.Delete) == AldenoDocPermission.Delete || UserCanAdmin;
                    UserCanEdit = (flag & AldenoDocPermission.Edit) == AldenoDocPermission.Edit || UserCanAdmin;
                    UserCanOpen = (flag & AldenoDocPermission.Open) == AldenoDocPermission.Open || UserCanEdit;
                    UserCanView = (flag & AldenoDocPermission.View) == AldenoDocPermission.View || UserCanOpen;
                }
            }
        }
    }



    /// <summary>
    /// Adds cabinet-level grants on top of the inherited document grants. The two sets come in as
    /// separate ints and leave through separate flag properties.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoCabinetPermissions", Namespace = "ServerTasks")]
    public class AldenoCabinetPermissions : AldenoDocPermissions
    {
        [DataMember]
        public bool UserCanViewCabinet { get; set; }

        [DataMember]
        public bool UserCanEditCabinet { get; set; }

        [DataMember]
        public bool UserCanPurgeItemsInCabinet { get; set; }

        [DataMember]
        public bool UserRestrictedOnCabinet { get; set; }

        /// <summary>
        /// Unlike the document and system flags, Restricted here is just one more bit, ORed in
        /// alongside View, Edit and Purge.
        /// </summary>
        public AldenoCabinetPermission CabinetPermissionFlag
        {
            get
            {
                AldenoCabinetPermission flag = AldenoCabinetPermission.None;
                if (UserCanViewCabinet)
                {
                    flag |= AldenoCabinetPermission.View;
                }

                if (UserCanEditCabinet)
                {
                    flag |= AldenoCabinetPermission.Edit;
                }

                if (UserCanPurgeItemsInCabinet)
                {
                    flag |= AldenoCabinetPermission.Purge;
                }

                if (UserRestrictedOnCabinet)
                {
                    flag |= AldenoCabinetPermission.Restricted;
                }
                return flag;
            }
        }

        /// <summary>
        /// The base constructor runs first, so all document grants also start false.
        /// </summary>
        public AldenoCabinetPermissions()
            : base()
        {
            UserCanViewCabinet = false;
            UserCanEditCabinet = false;
            UserCanPurgeItemsInCabinet = false;
            UserRestrictedOnCabinet = false;
        }

        /// <summary>
        /// The base decodes docPermissions with its Restricted override and widening.
        /// cabPermissions is then decoded with neither, so each cabinet bit maps straight to its
        /// boolean. Restricted can therefore sit beside View or Edit, and Edit does not imply View.
        /// </summary>
        public AldenoCabinetPermissions(int docPermissions, int cabPermissions)
            : base(docPermissions)
        {
            AldenoCabinetPermission flag = (AldenoCabinetPermission)cabPermissions;
            UserCanViewCabinet = (flag & AldenoCabinetPermission.View) == AldenoCabinetPermission.View;
            UserCanEditCabinet = (flag & AldenoCabinetPermission.Edit) == AldenoCabinetPermission.Edit;
            UserCanPurgeItemsInCabinet = (flag & AldenoCabinetPermission.Purge) == AldenoCabinetPermission.Purge;
            UserRestrictedOnCabinet = (flag & AldenoCabinetPermission.Restricted) == AldenoCabinetPermission.Restricted;
        }

    }
}
