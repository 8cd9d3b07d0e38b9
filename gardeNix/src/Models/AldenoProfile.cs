/*
 * Value kinds for profile fields, plus a profile's id and name.
 */
using System.Collections.Generic;

namespace gardeNix.Models
{
    /// <summary>
    /// No member is zero, so a default TypeEnum names no kind.
    /// </summary>
    public enum TypeEnum
    {
        Text = 1,
        Number = 2,
        Date = 3,
        Currency = 4,
        PhoneNumber = 5,
        List = 6,
        AldenoObjectChildren = 7
    }

    public class AldenoProfile
    {
        public int AldenoProfileId { get; set; }
        public string Name { get; set; }
    }
}
