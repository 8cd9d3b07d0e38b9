/*
 * Two strings, AccessToken and MfaIsRememeberedHash, with no behavior of their own.
 */
namespace gardeNix.Models
{
    public class AldenoToken
    {
        public string AccessToken { get; set; }
        public string MfaIsRememeberedHash { get; set; }
    }
}
