using System;
using System.Runtime.Serialization;
using weldeRel.Data;

namespace weldeRel.Data
{
    /// <summary>
    /// The data contract name differs from the class name, so serialized data uses
    /// AldenoDocusignEnvelope in the ServerTasks namespace; changing either breaks exchange with
    /// the other side.
    /// </summary>
    [Serializable]
    [KnownType(typeof(AldenoDocusignUser))]
    [DataContract(Name = "AldenoDocusignEnvelope", Namespace = "ServerTasks")]
    public class AldenoDocusignUser
    {
        /// <summary>
        /// -1 marks no user; string fields default to empty rather than null.
        /// </summary>
        [DataMember]
        public Int64 UserId = -1;
        [DataMember]
        public String DocusignAccountId = "";
        [DataMember]
        public String DocusignOAuth = "";
        [DataMember]
        public String BaseUrl = "";
    }
}
