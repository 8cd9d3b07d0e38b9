/*
 * One permission area: name, description, and enabled and visible flags, both false when missing.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressSystemPermissionNode
    {
        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string description { get; set; }

        [DataMember]
        public Boolean enabled { get; set; }

        [DataMember]
        public Boolean visible { get; set; }
    }
}
