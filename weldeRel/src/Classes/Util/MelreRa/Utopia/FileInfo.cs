/*
 * File metadata nested in a Node, read from JSON by camelCase keys.
 */
using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public class FileInfo
    {
        #region GET/SET

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("fileExtension")]
        public string FileExtension { get; set; }

        [JsonProperty("sizeInBytes")]
        public long SizeInBytes { get; set; }
        
        /// <summary>
        /// Spelled Createdon but bound to the JSON key createdOn; it has no date converter, unlike
        /// Node.CreatedOn.
        /// </summary>
        [JsonProperty("createdOn")]
        public DateTime Createdon { get; set; }

        [JsonProperty("uploadSuccessful")]
        public bool UploadSuccessful { get; set; }

        [JsonProperty("uploadIdentifier")]
        public string UploadIdentifier { get; set; }
        #endregion
    }
}
