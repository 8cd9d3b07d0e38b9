/*
 * Maps one search result from JSON: its node, root and optional parent IDs, name, creator, system
 * type code, and creation time parsed through DateUtcConverter.
 */
using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
  public class SearchNode
  {
    [JsonProperty("rootID")]
    public long RootID { get; set; }

    [JsonProperty("nodeID")]
    public long NodeID { get; set; }

    /// <summary>
    /// Nullable, so a result whose JSON carries no parent value keeps null here.
    /// </summary>
    [JsonProperty("parentID")]
    public long? ParentID { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("createdOn")]
    [JsonConverter(typeof(DateUtcConverter))]
    public DateTime CreatedOn { get; set; }

    [JsonProperty("createdBy")]
    public string CreatedBy { get; set; }

    [JsonProperty("systemType")]
    public int SystemType { get; set; }

  } // SearchNode
} // namespace
