/*
 * Declares the ServerTasks data contract enums for server settings: workflow sorting,
 * authentication mode, database provider, login retention, settings groups and client setting
 * keys. Members marked EnumMember form the contract. The alias names reuse an existing value and
 * add no new contract member.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Settings
{
    /// <summary>
    /// DateAssigned is 0, so it is the sort used when no method is set.
    /// </summary>
    [DataContract(Name = "AdvancedWorkflowSortMethod", Namespace = "ServerTasks")]
    public enum AdvancedWorkflowSortMethod
    {
        [EnumMember]
        DateAssigned = 0,
        [EnumMember]
        DateStarted = 1,
        [EnumMember]
        Attribute = 2
    }

    /// <summary>
    /// sybeLix = 0 is the default when a message leaves the field out.
    /// </summary>
    [DataContract(Name = "AldenoAuthenticationMode", Namespace = "ServerTasks")]
    public enum AldenoAuthenticationMode
    {
        [EnumMember]
        sybeLix = 0,
        [EnumMember]
        Windows = 1,
        [EnumMember]
        Both = 2
    }

    [DataContract(Name = "AldenoDatabaseProviderSelection", Namespace = "ServerTasks")]
    public enum AldenoDatabaseProviderSelection
    {
        [EnumMember]
        SQLite = 0,
        /// <summary>
        /// SqlServer is also 1, so settings that store either name read back as the same provider.
        /// </summary>
        [EnumMember]
        MsSql = 1,
        /// <summary>
        /// The name the server settings page uses; not a wire member of its own.
        /// </summary>
        SqlServer = MsSql
    }

    /// <summary>
    /// No values are written, so Indefinitely is 0 and Hours is 1. Unset means Indefinitely.
    /// </summary>
    [DataContract(Name = "AldenoMelreRaRetainLoginStyle", Namespace = "ServerTasks")]
    public enum AldenoMelreRaRetainLoginStyle
    {
        [EnumMember]
        Indefinitely,
        [EnumMember]
        Hours
    }

    [DataContract(Name = "AldenoServerSettingsType", Namespace = "ServerTasks")]
    public enum AldenoServerSettingsType : long
    {
        [EnumMember]
        ServerSettings = 0,
        [EnumMember]
        FullTextIndexingSettings = 1,
        [EnumMember]
        OcrSettings = 2,
        /// <summary>
        /// The name the key assignment page uses; not a wire member of its own.
        /// </summary>
        ServerOnly = ServerSettings
    }



    /// <summary>
    /// Keys start at 1, so 0 names no setting. Count is 12, one above the last key,
    /// Aldeno2017UpdateComplete at 11. A loop from 1 while below Count therefore visits every key.
    /// Count is itself an EnumMember and can be sent like a key.
    /// </summary>
    [DataContract(Name = "SettingsClient", Namespace = "ServerTasks")]
    public enum SettingsClient
    {
        [EnumMember]
        ClientVersion = 1,
        [EnumMember]
        DoPauseSmall = 2,
        [EnumMember]
        DoPauseBig = 3,
        [EnumMember]
        PauseSmallTime = 4,
        [EnumMember]
        PauseBigTime = 5,
        [EnumMember]
        Aldeno2014UpdateComplete = 6,
        [EnumMember]
        PrinterResolution = 7,
        [EnumMember]
        Aldeno2015UpdateComplete = 8,
        [EnumMember]
        Aldeno2016UpdateComplete = 9,
        [EnumMember]
        DatabasePath = 10,
        [EnumMember]
        Aldeno2017UpdateComplete = 11,
        [EnumMember]
        Count = 12
    };
}
