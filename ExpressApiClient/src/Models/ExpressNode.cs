/*
 * Data contract for one node with its string id and parent id, owning account and workspace, name,
 * size, creator, timestamps, permission record, file details and ExpressNodeType. It also carries
 * boolean flags for children, sharing, template status and which kinds of item may be dropped on
 * it.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    /// <summary>
    /// Class used to display details about an Express Node
    /// </summary>
    [Serializable, DataContract]
    public class ExpressNode
    {
        /// <summary>
        /// id and parentID are strings here, while ExpressNodeLink and ExpressNodePermission hold
        /// node ids as Int64, so values moving between them need conversion.
        /// </summary>
        [DataMember]
        public String id { get; set; }

        [DataMember]
        public Int64 accountID { get; set; }

        [DataMember]
        public Int64 workspaceID { get; set; }

        [DataMember]
        public String parentID { get; set; }

        [DataMember]
        public String name { get; set; }

        [DataMember]
        public Int64 size { get; set; }

        [DataMember]
        public ExpressNodePermission permission { get; set; }

        [DataMember]
        public String createdBy { get; set; }

        [DataMember]
        public DateTime createdOn { get; set; }

        [DataMember]
        public DateTime modifiedOn { get; set; }

        [DataMember]
        public ExpressFileInfo fileInfo { get; set; }

        [DataMember]
        public ExpressNodeType systemType { get; set; }

        [DataMember]
        public ExpressNodeLink nodeLink { get; set; }

        [DataMember]
        public Boolean hasChildren { get; set; }

        [DataMember]
        public Boolean canShare { get; set; }

        [DataMember]
        public Boolean isTemplate { get; set; }

        [DataMember]
        public Boolean allowFileDrop { get; set; }

        [DataMember]
        public Boolean allowFolderDrop { get; set; }

        [DataMember]
        public Boolean allowDrawerDrop { get; set; }
    }
}
