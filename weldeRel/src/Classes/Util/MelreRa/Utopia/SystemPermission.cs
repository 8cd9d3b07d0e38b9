/*
 * SystemPermissions groups eight areas, each a SystemPermission that pairs a name with an enabled
 * flag. Both classes use camelCase JSON keys and data contract members; Role, AuthUser and
 * AuthAccount each hold a SystemPermissions.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "SystemPermission", Namespace = "ServerTask")]
    public class SystemPermissions
    {
        #region General

        /// <summary>
        /// An area missing from the JSON stays null, so check for null before reading Enabled.
        /// </summary>
        [DataMember]
        [JsonProperty("users")]
        public SystemPermission Users { get; set; }

        [DataMember]
        [JsonProperty("guests")]
        public SystemPermission Guests { get; set; }

        [DataMember]
        [JsonProperty("groups")]
        public SystemPermission Groups { get; set; }

        [DataMember]
        [JsonProperty("profiles")]
        public SystemPermission Profiles { get; set; }

        [DataMember]
        [JsonProperty("nodeManagement")]
        public SystemPermission NodeManagement { get; set; }

        [DataMember]
        [JsonProperty("templates")]
        public SystemPermission Templates { get; set; }

        [DataMember]
        [JsonProperty("systemSettings")]
        public SystemPermission SystemSettings { get; set; }

        [DataMember]
        [JsonProperty("nodeOverride")]
        public SystemPermission NodeOverride { get; set; }
        #endregion
    }

    [Serializable]
    [DataContract(Name = "SystemPermission", Namespace = "ServerTask")]
    public class SystemPermission
    {
        #region General
        [DataMember]
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// False when the key is absent.
        /// </summary>
        [DataMember]
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
        #endregion
    }
}
