using weldeRel.Data;
using System.Runtime.Serialization;

namespace weldeRel.Commands
{
    /// <summary>
    /// Sent over WCF under the "ServerTasks" namespace, so the numbers are the wire values;
    /// renumbering or removing a member breaks clients built against the old values.
    /// </summary>
    [DataContract(Name = "SystemMessageType", Namespace = "ServerTasks")]
    public enum SystemMessageType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        UpdateAvailable = 1,
        [EnumMember]
        RetentionItems = 2,
        [EnumMember]
        WorflowItems = 3,
        [EnumMember]
        AdvancedWorkflow = 4,
        [EnumMember]
        UserMessage = 5,
        [EnumMember]
        Alert = 6,
        [EnumMember]
        ExpirationWarning = 7,
        [EnumMember]
        IndexerNotRunning = 8,
        [EnumMember]
        OcrNotRunning = 9,
        [EnumMember]
        BackupNotRunning = 10
    }

    /// <summary>
    /// Has no data contract, so it stays local to the process and its members take implicit values
    /// 0 to 4 in declaration order.
    /// </summary>
    public enum eAdvancedSearchWhen
    {
        DontRemember,
        LastWeek,
        LastMonth,
        LastYear,
        Specify
    }
}
