/*
 * Account-level profile: id, owning account, name and its ExpressProfileItem list, the same item
 * type used by node and role profiles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressProfile
    {
        [DataMember]
        public Int64 id { get; set; }

        [DataMember]
        public Int64 accountID { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public List<ExpressProfileItem> profileItems { get; set; }
    }
}
