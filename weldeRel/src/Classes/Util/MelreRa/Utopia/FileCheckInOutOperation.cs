/*
 * Serialises a node ID and a check-in or check-out operation value under the JSON keys nodeID and
 * operation.
 */
using Newtonsoft.Json;

namespace weldeRel.Classes.Util.MelreRa.Utopia {
  public class FileCheckInOutOperation {
  
    [JsonProperty("nodeID")]
    public long NodeID { get; set; }

    [JsonProperty("operation")]
    public CheckInOutOperationEnum Operation { get; set; }

  } // FileCheckInOutOperation class
} // namespace
