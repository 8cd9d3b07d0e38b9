/*
 * A NodeBatchItem with an added Error text.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "BatchNodeResponse", Namespace = "ServerTask")]
    public class BatchNodeResponse : NodeBatchItem
    {
        /// <summary>
        /// The serializers build the object through this constructor before they fill its members.
        /// </summary>
        public BatchNodeResponse ()
        {
			// For web serialization
        }
        /// <summary>
        /// Copies the Node reference and ClientIdentifier, so each result keeps its item's
        /// identifier; Error stays null.
        /// </summary>
        public BatchNodeResponse(NodeBatchItem baseNode)
        {
            Node = baseNode.Node;
            ClientIdentifier = baseNode.ClientIdentifier;
        }
        [DataMember]
        [JsonProperty("error")]
        public string Error { get; set; }
    }
}
