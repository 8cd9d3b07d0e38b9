/*
 * Wraps a single string value for one profile item option.
 */
namespace gardeNix.Models
{
    public class AldenoProfileItemOption
    {
        public string Value { get; set; }
    }
}
