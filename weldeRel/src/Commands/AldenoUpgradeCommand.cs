/*
 * Declares the kinds of system message sent under the ServerTasks data contract and the date
 * ranges offered by advanced search. Only the members with EnumMember, values 0 to 21, are
 * contract members. The alias names at the end reuse existing values and carry no EnumMember
 * attribute.
 */
using weldeRel.Data;
using System.Runtime.Serialization;

namespace weldeRel.Commands
{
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
        BackupNotRunning = 10,
        // appended: the other message types the clients show
        [EnumMember]
        RetainedDocRemoved = 11,
        [EnumMember]
        NewVersionFieldData = 12,
        [EnumMember]
        TrusteeRemovedForFolder = 13,
        [EnumMember]
        AdvancedWorkflowCanceled = 14,
        [EnumMember]
        NewWorkflowNotification = 15,
        [EnumMember]
        WorkflowPending = 16,
        [EnumMember]
        WorkflowAssignedCount = 17,
        [EnumMember]
        ReportComplete = 18,
        [EnumMember]
        DecryptionComplete = 19,
        [EnumMember]
        EncryptionComplete = 20,
        [EnumMember]
        AldenoGenericException = 21,
        // other names the callers use for the same types (not separate wire values)
        RetentionAssignmentAlert = RetentionItems,
        WorkflowAvailable = WorflowItems,
        AdvancedWorkflowAvailable = AdvancedWorkflow,
        AccessRequestAccepted = Alert,
        User = UserMessage
    }

    /// <summary>
    /// Values run 0 to 4 in the order written, so default(eAdvancedSearchWhen) is DontRemember.
    /// Specify, value 4, is the only member that names no fixed span.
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
