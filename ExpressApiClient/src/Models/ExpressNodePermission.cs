/*
 * Data contract for one permission entry, tied to a node and a role by nodeID and roleID. It also
 * carries a name, role text, creator and creation time. Its boolean rights run from preview
 * through admin, alongside enforce, restrict and remove flags. Both ids are nullable, so an entry
 * may lack either.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressNodePermission
    {

        [DataMember]
        public Int64 id { get; set; }

        [DataMember]
        public Int64? nodeID { get; set; }

        [DataMember]
        public Int64? roleID { get; set; }

        [DataMember]
        public String name { get; set; }

        /// <summary>
        /// A plain int here, not the ExpressNodeType used by ExpressNode.
        /// </summary>
        [DataMember]
        public int systemType { get; set; }

        [DataMember]
        public String createdBy { get; set; }

        [DataMember]
        public String role { get; set; }

        [DataMember]
        public Boolean preview { get; set; }

        [DataMember]
        public Boolean view { get; set; }

        [DataMember]
        public Boolean download { get; set; }

        [DataMember]
        public Boolean read { get; set; }

        [DataMember]
        public Boolean write { get; set; }

        [DataMember]
        public Boolean delete { get; set; }

        [DataMember]
        public Boolean enforce { get; set; }

        [DataMember]
        public Boolean admin { get; set; }

        [DataMember]
        public Boolean restrict { get; set; }

        [DataMember]
        public DateTime createdOn { get; set; }

        [DataMember]
        public Boolean remove { get; set; }
    }
}
