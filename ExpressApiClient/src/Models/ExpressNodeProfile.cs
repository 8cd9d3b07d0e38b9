/*
 * Profile values attached to one node: an optional profile id, its name, its items and a pushdown
 * flag. profileID is nullable, unlike ExpressProfile.id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressNodeProfile
    {
        [DataMember]
        public Int64? profileID { get; set; }

        [DataMember]
        public Int64 nodeID { get; set; }

        [DataMember]
        public String profileName { get; set; }

        [DataMember]
        public List<ExpressProfileItem> profileItems { get; set; }

        [DataMember]
        public bool pushdown { get; set; }
    }
}
