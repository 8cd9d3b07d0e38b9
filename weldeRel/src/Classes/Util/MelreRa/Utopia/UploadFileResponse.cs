using Newtonsoft.Json;

namespace  weldeRel.Classes.Util.MelreRa.Utopia {
  /// <summary>
  /// Response for cretion of a file upload request
  /// </summary>
  public class UploadFileResponse {

    /// <summary>
    /// The server's reply to an upload request. UploadIdentifier names the upload session for later
    /// chunks.
    /// </summary>
    [JsonProperty("nodeID")]
    public long NodeID { get; set; }

    [JsonProperty("uploadIdentifier")]
    public string UploadIdentifier { get; set; }

    [JsonProperty("sizeInBytes")]
    public long SizeInBytes { get; set; }

    /// <summary>
    /// Compare this with SizeInBytes to measure progress or to resume. It equals SizeInBytes when
    /// the upload is complete.
    /// </summary>
    [JsonProperty("uploadedBytes")]
    public long UploadedBytes { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

  } // UploadFileResponse class
} // namespace
