/*
 * Three request bodies for node operations, each serializable by Newtonsoft.Json keys and by data
 * contract members. NodeShare gives a list of nodes to a list of roles with one permission and a
 * message; NodeUnshare holds a flag and a list of node ids to remove; NodeCopy names source nodes
 * and one destination node.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "NodeShare", Namespace = "ServerTask")]
    public class NodeShare
    {
        [DataMember]
        [JsonProperty("nodeIds")]
        public List<long> NodeIds { get; set; }
        
        /// <summary>
        /// Each Role brings its nested roles and system permissions into the serialized request.
        /// </summary>
        [DataMember]
        [JsonProperty("roles")]
        public List<Role> Roles { get; set; }
        
        [DataMember]
        [JsonProperty("permission")]
        public Permission Permission { get; set; }
        
        [DataMember]
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    [Serializable]
    [DataContract(Name = "NodeUnshare", Namespace = "ServerTask")]
    public class NodeUnshare
    {
        /// <summary>
        /// Lowercase names: renaming them changes the data contract member name but not the JSON
        /// key, which is set explicitly.
        /// </summary>
        [DataMember]
        [JsonProperty("removeNodeShare")]
        public bool removeNodeShare { get; set; }
        
        [DataMember]
        [JsonProperty("removeNodeIDs")]
        public List<long> removeNodeIDs { get; set; }
    }

    [Serializable]
    [DataContract(Name = "NodeCopy", Namespace = "ServerTask")]
    public class NodeCopy
    {
        #region GET/SET
        [DataMember]
        [JsonProperty("destinationNodeID")]
        public long DestinationNodeID { get; set; }

        [DataMember]
        [JsonProperty("sourceNodeIDs")]
        public List<long> SourceNodeIDs { get; set; }
        #endregion
    }
}
