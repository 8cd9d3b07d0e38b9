/*
 * Pairs a Node with a client identifier string; BatchNodeResponse copies both into each result.
 */
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "NodeBatchItem", Namespace = "ServerTask")]
    public class NodeBatchItem
    {
        [DataMember]
        [JsonProperty("clientIdentifier")]
        public string ClientIdentifier { get; set; }

        [DataMember]
        [JsonProperty("node")]
        public Node Node { get; set; }
    }
}
