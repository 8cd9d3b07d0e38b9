/*
 * Maps a saved search from JSON: its ID, its request text, and SearchedOn, which uses default date
 * parsing rather than DateUtcConverter.
 */
using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
  public class SearchRecent
  {
    [JsonProperty("id")]
    public long ID { get; set; }

    [JsonProperty("searchedOn")]
    public DateTime SearchedOn { get; set; }

    [JsonProperty("request")]
    public string Request { get; set; }

  } // SearchRecent
} // namespace
