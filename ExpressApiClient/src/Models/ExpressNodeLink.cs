/*
 * Links a parent node to a child node by their Int64 ids, under its own id.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressNodeLink
    {
        [DataMember]
        public Int64 id { get; set; }

        [DataMember]
        public Int64 parentNodeID { get; set; }

        [DataMember]
        public Int64 childNodeID { get; set; }
    }
}
