using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data.Profiling;

namespace weldeRel.Data
{
    /// <summary>
    /// An item of a cabinet: a drawer, a folder (directory) or a file. The server sends the
    /// concrete kind; DocType says which it is.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoDoc", Namespace = "ServerTasks")]
    [KnownType(typeof(AldenoFile))]
    [KnownType(typeof(AldenoDirectory))]
    [KnownType(typeof(AldenoDrawer))]
    public class AldenoDoc : ICloneable
    {
        public AldenoDoc()
        {
            DocID = -1;
            ParentID = -1;
            CabinetID = -1;
            ProfileID = -1;
            UserAssignedID = -1;
            UserOwnerID = -1;
            DisplayName = string.Empty;
        }

        [DataMember]
        public long DocID { get; set; }

        [DataMember]
        public long CabinetID { get; set; }

        /// <summary>
        /// The DocID of the folder or drawer holding this item.
        /// </summary>
        [DataMember]
        public long ParentID { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public DocType DocType { get; set; }

        [DataMember]
        public long SizeInBytes { get; set; }

        [DataMember]
        public long ProfileID { get; set; }

        [DataMember]
        public AldenoProfile Profile { get; set; }

        /// <summary>
        /// The permissions of the current user on this item.
        /// </summary>
        [DataMember]
        public AldenoDocPermissions Permissions { get; set; }

        /// <summary>
        /// The permissions of every user and group on this item.
        /// </summary>
        [DataMember]
        public List<AldenoDocPermissions> AllUserPermissions { get; set; }

        [DataMember]
        public DateTime DateCreated { get; set; }

        [DataMember]
        public DateTime DateModified { get; set; }

        [DataMember]
        public DateTime DateDeleted { get; set; }

        [DataMember]
        public DateTime DatePurged { get; set; }

        [DataMember]
        public long CreatedByUserID { get; set; }

        [DataMember]
        public long ModifiedByUserID { get; set; }

        [DataMember]
        public long DeletedByUserID { get; set; }

        [DataMember]
        public long PurgedByUserID { get; set; }

        /// <summary>
        /// Workflow: the user the item is assigned to, -1 when unassigned.
        /// </summary>
        [DataMember]
        public long UserAssignedID { get; set; }

        /// <summary>
        /// Workflow: the user who owns (tracks) the assignment, -1 when none.
        /// </summary>
        [DataMember]
        public long UserOwnerID { get; set; }

        [DataMember]
        public DateTime RetentionDate { get; set; }

        [DataMember]
        public SuggestedRetentionAction RetentionSuggestedAction { get; set; }

        [DataMember]
        public bool RetentionProtectDelete { get; set; }

        [DataMember]
        public bool RetentionProtectModify { get; set; }

        /// <summary>
        /// The server holds recognised (OCR) text of the item.
        /// </summary>
        [DataMember]
        public bool HasOcrText { get; set; }

        /// <summary>
        /// Identifies one transfer of this item for the file-move status bar.
        /// </summary>
        [DataMember]
        public string FileMoveHash { get; set; }

        /// <summary>
        /// The QuickBooks records the item is linked to on a store.
        /// </summary>
        [DataMember]
        public List<string> QuickBooksIds { get; set; }

        /// <summary>
        /// A shallow copy of the item (same kind, same member values).
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
