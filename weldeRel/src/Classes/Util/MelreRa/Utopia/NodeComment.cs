/*
 * A text comment on one node, for both Newtonsoft.Json and data contract serialization. NodeID is
 * a long like Node.Id, while Id is an int.
 */
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;


namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "NodeComment", Namespace = "ServerTask")]
    public class NodeComment
    {
        [DataMember]
        [JsonProperty("id")]
        public int Id { get; set; }

        [DataMember]
        [JsonProperty("nodeID")]
        public long NodeID { get; set; }

        [DataMember]
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// DateUtcConverter writes this time in whole seconds followed by ".000Z", as
        /// Node.CreatedOn does.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(DateUtcConverter))]
        [JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get; set; }

        [DataMember]
        [JsonProperty("isMyComment")]
        public bool IsMyComment { get; set; }

        [DataMember]
        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
