/*
 * Pairs one node id with a list of Permission objects for JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public class PermissionUpdate
    {
        #region GET/SET
        [JsonProperty("nodeID")]
        public long NodeID { get; set; }

        [JsonProperty("permissions")]
        public List<Permission> Permissions { get; set; }
        #endregion
    }
}
