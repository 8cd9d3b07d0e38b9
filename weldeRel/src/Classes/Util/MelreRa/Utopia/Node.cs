/*
 * Describes one node of a tree whose kinds run from account through cabinet, drawer and folder to
 * file, for both Newtonsoft.Json and data contract serialization. Each member has DataMember and a
 * camelCase JsonProperty key, so both formats carry the same members. A node points up through
 * ParentID and holds Permission, FileInfo and NodeLink as nested objects; NodeBatchItem and
 * BatchNodeResponse carry it in batches.
 */
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "Node", Namespace = "ServerTask")]
    public class Node
    {
        #region GET/SET
        [DataMember]
        [JsonProperty("id")]
        public long Id { get; set; }

        [DataMember]
        [JsonProperty("accountID")]
        public int AccountID { get; set; }
        
        [DataMember]
        [JsonProperty("workspaceID")]
        public int WorkspaceID { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or a missing parentID leaves no parent id.
        /// </summary>
        [DataMember]
        [JsonProperty("parentID")]
        public long? ParentID { get; set; }

        [DataMember]
        [JsonProperty("name")]
        public string Name { get; set; }

        [DataMember]
        [JsonProperty("size")]
        public long Size { get; set; }
        
        [DataMember]
        [JsonProperty("permission")]
        public Permission Permission { get; set; }
        
        [DataMember]
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        
        /// <summary>
        /// DateUtcConverter writes this in whole seconds plus ".000Z"; ModifiedOn has no converter
        /// and keeps the default date handling.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(DateUtcConverter))]
        [JsonProperty("createdOn")]
        public DateTime CreatedOn { get; set; }
        
        [DataMember]
        [JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get; set; }
        
        [DataMember]
        [JsonProperty("fileInfo")]
        public FileInfo FileInfo { get; set; }
        
        /// <summary>
        /// JSON numbers 1 to 7 map to Account through File.
        /// </summary>
        [DataMember]
        [JsonProperty("systemType")]
        public NodeEnum SystemType { get; set; }

        [DataMember]
        [JsonProperty("nodeLink")]
        public NodeLink NodeLink { get; set; }
        #endregion

        #region Queries

        /// <summary>
        /// These flags are false when the JSON lacks them.
        /// </summary>
        [DataMember]
        [JsonProperty("hasChildren")]
        public bool HasChildren { get; set; }

        [DataMember]
        [JsonProperty("canShare")]
        public bool CanShare { get; set; }

        [DataMember]
        [JsonProperty("allowFileDrop")]
        public bool AllowFileDrop { get; set; }

        [DataMember]
        [JsonProperty("allowFolderDrop")]
        public bool AllowFolderDrop { get; set; }

        [DataMember]
        [JsonProperty("allowDrawerDrop")]
        public bool AllowDrawerDrop { get; set; }
        #endregion
    }
}
