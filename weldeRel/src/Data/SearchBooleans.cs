/*
 * Two boolean operators held as long values; AND is 0, so it is the default.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "SearchBooleans", Namespace = "ServerTasks")]
    public enum SearchBooleans : long
    {
        [EnumMember]
        AND = 0,
        [EnumMember]
        OR = 1
    }
}
