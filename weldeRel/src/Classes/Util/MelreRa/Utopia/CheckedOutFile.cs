/*
 * Holds one checked-out file as read from JSON: the node, who checked it out, the path, and the
 * checkout time parsed through DateUtcConverter.
 */
using Newtonsoft.Json;
using System;

namespace  weldeRel.Classes.Util.MelreRa.Utopia {
    
  public class CheckedOutFile {

    [JsonProperty("node")]
    public Node Node { get; set; }

    [JsonProperty("checkedOutBy")]
    public string CheckedOutBy { get; set; }

    [JsonProperty("checkedOutOn")]
    [JsonConverter(typeof(DateUtcConverter))]
    public DateTime CheckedOutOn { get; set; }

    [JsonProperty("path")]
    public string Path { get; set; }

  } // CheckedOutFile class
} // namespace
