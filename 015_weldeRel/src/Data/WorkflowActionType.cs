using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowActionType", Namespace = "ServerTasks")]
    public enum WorkflowActionType
    {
        [EnumMember]
        Assign,
        [EnumMember]
        Process,
        [EnumMember]
        If,
        [EnumMember]
        Finish,
        [EnumMember]
        Wait
    }
}
