/*
 * Links a parent node to a child node by their long ids; Id itself is an int, and Node.NodeLink
 * holds one.
 */
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;


namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "NodeLink", Namespace = "ServerTask")]
    public class NodeLink
    {
        [DataMember]
        [JsonProperty("id")]
        public int Id { get; set; }

        [DataMember]
        [JsonProperty("parentNodeID")]
        public long ParentNodeID { get; set; }

        [DataMember]
        [JsonProperty("childNodeID")]
        public long ChildNodeID { get; set; }
    }
}
