/*
 * Carries a single URL setting for an endpoint, with no validation.
 */
namespace selnoTo.Teldarix
{
    public class EndpointSettings
    {
        public string Url { get; set; }
    }
}
