/*
 * Role kinds numbered 1 to 3; no member is 0, so default(RoleEnum) has no name.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    [Serializable]
    [DataContract(Name = "RoleEnum", Namespace = "ServerTask")]
    public enum RoleEnum
    {
        [EnumMember]
        Guest = 1,
        [EnumMember]
        User = 2,
        [EnumMember]
        Group = 3
    }
}
