using System;

namespace  weldeRel.Classes.Util.MelreRa.Utopia {

  /// <summary>
  /// Access and refresh Tokens for a AD user for the Utopia API
  /// </summary>
  public class TokenInfo {

    public TokenInfo(string accessT, string refreshT, DateTime exp) {
      AccessToken = accessT;
      RefreshToken = refreshT;
      Expiration = exp;
    } // TokenInfo

    public string AccessToken { get; set; }

    public string RefreshToken { get; set; }

    public DateTime Expiration { get; set; }

    /// <summary>
    /// Expiration is compared with UtcNow, so it must be stored in UTC. A token counts as expired
    /// exactly at its expiration instant.
    /// </summary>
    public bool isExpired() {
      return Expiration <= DateTime.UtcNow;
    } // isExpired

  } // class TokenInfo

} // namespace 
