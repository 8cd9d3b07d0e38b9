/*
 * Node kinds numbered 1 to 7 with data contract members.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "NodeEnum", Namespace = "ServerTask")]
    public enum NodeEnum
    {
        /// <summary>
        /// No member is 0, so an unset NodeEnum field holds a value with no name.
        /// </summary>
        [EnumMember]
        Account = 1,
        [EnumMember]
        Shared = 2,
        [EnumMember]
        Linked = 3,
        [EnumMember]
        Cabinet = 4,
        [EnumMember]
        Drawer = 5,
        [EnumMember]
        Folder = 6,
        [EnumMember]
        File = 7
    }
}
