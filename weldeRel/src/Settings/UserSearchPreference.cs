using System.Runtime.Serialization;

namespace weldeRel.Settings
{
    /// <summary>
    /// Indicates how user searches should behave
    /// </summary>
    public enum UserSearchPreference
    {
        /// <summary>
        /// When blank, use the server value, else local setting
        /// </summary>
        [EnumMember]
        Default,

        /// <summary>
        /// Item must be an exact match
        /// </summary>
        [EnumMember]
        Exact,

        /// <summary>
        /// Item can match any space delimited reference
        /// </summary>
        [EnumMember]
        AnyMatch
    } 

}
