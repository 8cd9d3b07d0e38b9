using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// A reason a user can give for an audited action (AuditGetReasons / AuditAddReason).
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoActionReason", Namespace = "ServerTasks")]
    public class AldenoActionReason
    {
        [DataMember]
        public long ReasonID { get; set; }

        [DataMember]
        public string Reason { get; set; }

        public override string ToString()
        {
            return Reason;
        }
    }
}
