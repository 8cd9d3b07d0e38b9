/*
 * A user, group or guest role for JSON and data contract serialization; it can contain other roles
 * through MemberOfRoles, and lists of it nest in NodeShare.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "Role", Namespace = "ServerTask")]
    public class Role
    {
        #region GET/SET
        [DataMember]
        [JsonProperty("id")]
        public int Id { get; set; }

        [DataMember]
        [JsonProperty("accountID")]
        public int AccountID { get; set; }

        /// <summary>
        /// Nullable ids: a JSON null or a missing key leaves them null.
        /// </summary>
        [DataMember]
        [JsonProperty("userID")]
        public int? UserID { get; set; }

        [DataMember]
        [JsonProperty("profileID")]
        public int? ProfileID { get; set; }

        [DataMember]
        [JsonProperty("roleType")]
        public RoleEnum RoleType { get; set; }

        [DataMember]
        [JsonProperty("userName")]
        public string UserName { get; set; }

        [DataMember]
        [JsonProperty("name")]
        public string Name { get; set; }

        [DataMember]
        [JsonProperty("notify")]
        public bool Notify { get; set; }

        [DataMember]
        [JsonProperty("systemPermissions")]
        public SystemPermissions SystemPermissions { get; set; }

        [DataMember]
        [JsonProperty("memberOfRoles")]
        public List<Role> MemberOfRoles { get; set; }

        /// <summary>
        /// JsonIgnore keeps this out of JSON, but DataMember still includes it in data contract
        /// serialization.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public string Password { get; set; }
        #endregion
    }
}
