/*
 * Groups account-wide permission switches into eight areas, from users and guests to system
 * settings and node override. Each area is an ExpressSystemPermissionNode with its own enabled and
 * visible flags. A missing area deserializes as null, so readers check before use.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressSystemPermission
    {
        [DataMember]
        public ExpressSystemPermissionNode users { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode guests { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode groups { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode profiles { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode nodeManagement { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode templates { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode systemSettings { get; set; }

        [DataMember]
        public ExpressSystemPermissionNode nodeOverride { get; set; }
    }
}
