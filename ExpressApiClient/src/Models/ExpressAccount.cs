/*
 * Data contract pairing a user and role with an account, plus an access token, identifier and
 * system permission set. Under DataContract only DataMember properties are serialized, each under
 * its exact property name.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressAccount
    {
        [DataMember]
        public Int64 userID { get; set; }

        [DataMember]
        public Int64 roleID { get; set; }

        [DataMember]
        public Int64 accountID { get; set; }

        [DataMember]
        public String accountName { get; set; }

        [DataMember]
        public String userType { get; set; }

        [DataMember]
        public String accessToken { get; set; }

        [DataMember]
        public String identifier { get; set; }

        [DataMember]
        public ExpressSystemPermission systemPermissions { get; set; }
    }
}
