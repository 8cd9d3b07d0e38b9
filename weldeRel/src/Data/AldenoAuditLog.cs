using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// One audit log entry. ItemActionValue is an AldenoAuditLogItem plus an AldenoAuditLogAction
    /// (see AuditItemActionUtility).
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoAuditLog", Namespace = "ServerTasks")]
    public class AldenoAuditLog
    {
        [DataMember]
        public long LogID { get; set; }

        [DataMember]
        public DateTime LogDate { get; set; }

        [DataMember]
        public long UserID { get; set; }

        [DataMember]
        public long ItemActionValue { get; set; }

        [DataMember]
        public long DocID { get; set; }

        [DataMember]
        public long CabinetID { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public string Detail { get; set; }
    }
}
