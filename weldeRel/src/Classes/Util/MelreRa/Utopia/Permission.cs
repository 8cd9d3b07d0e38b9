/*
 * Access rights of one role on one node, read from JSON with camelCase keys. Unlike Node, it has
 * no data contract attributes.
 */
using Newtonsoft.Json;
using System;


namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public class Permission
    {
        #region GET/SET
        
        [JsonProperty("id")]
        public long Id { get; set; }
        
        [JsonProperty("nodeID")]
        public long NodeID { get; set; }
        
        [JsonProperty("roleID")]
        public int RoleID { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        /// <summary>
        /// A plain int here, not a NodeEnum as in Node.SystemType.
        /// </summary>
        [JsonProperty("systemType")]
        public int SystemType { get; set; }
        
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        
        [JsonProperty("role")]
        public string Role { get; set; }
        
        /// <summary>
        /// These flags are false when the JSON leaves them out.
        /// </summary>
        [JsonProperty("preview")]
        public bool Preview { get; set; }
        
        [JsonProperty("read")]
        public bool Read { get; set; }
        
        [JsonProperty("write")]
        public bool Write { get; set; }
        
        [JsonProperty("delete")]
        public bool Delete { get; set; }
        
        [JsonProperty("enforce")]
        public bool Enforce { get; set; }
        
        [JsonProperty("admin")]
        public bool Admin { get; set; }
        
        [JsonProperty("restrict")]
        public bool Restrict { get; set; }
        
        /// <summary>
        /// No converter, so this date follows Newtonsoft's default date handling.
        /// </summary>
        [JsonProperty("createdOn")]
        public DateTime CreatedOn { get; set; }

        [JsonProperty("remove")]
        public bool Remove { get; set; }
        #endregion
    }
}
