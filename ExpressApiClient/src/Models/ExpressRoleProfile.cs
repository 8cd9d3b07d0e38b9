/*
 * Profile values attached to a role, mirroring ExpressNodeProfile with roleID in place of nodeID
 * and no pushdown flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressRoleProfile
    {
        [DataMember]
        public Int64? profileID { get; set; }

        [DataMember]
        public string profileName { get; set; }

        [DataMember]
        public Int64 roleID { get; set; }

        [DataMember]
        public List<ExpressProfileItem> profileItems { get; set; }
    }
}
