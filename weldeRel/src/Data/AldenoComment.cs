using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// A comment on a document. TypeID holds an AldenoCommentType value.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoComment", Namespace = "ServerTasks")]
    public class AldenoComment
    {
        [DataMember]
        public long CommentID { get; set; }

        [DataMember]
        public long DocID { get; set; }

        [DataMember]
        public long CreatedByUserID { get; set; }

        [DataMember]
        public DateTime CreatedDate { get; set; }

        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int TypeID { get; set; }
    }
}
