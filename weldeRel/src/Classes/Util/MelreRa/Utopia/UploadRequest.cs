using Newtonsoft.Json;

namespace  weldeRel.Classes.Util.MelreRa.Utopia {

  /// <summary>
  /// Upload request object 
  /// </summary>
  public class UploadRequest {

    /// <summary>
    /// NodeID is the target node, and ExistingIdentifier names the file being replaced, when there
    /// is one.
    /// </summary>
    [JsonProperty("nodeID")]
    public long NodeID { get; set; }

    [JsonProperty("existingIdentifier")]
    public string ExistingIdentifier { get; set; }    

    /// <summary>
    /// The upload size in bytes.
    /// </summary>
    [JsonProperty("length")]
    public long Length { get; set; }

  } // UploadRequest class
} // namespace
