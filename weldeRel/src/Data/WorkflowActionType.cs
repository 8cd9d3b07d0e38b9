using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// Nothing = 0 is the default, so an unset action field means no action. Assign, Process, If,
    /// Finish and Wait take their values (2 and 13 to 16) from their place.
    /// </summary>
    [DataContract(Name = "WorkflowActionType", Namespace = "ServerTasks")]
    public enum WorkflowActionType
    {
        [EnumMember]
        Nothing = 0,
        [EnumMember]
        Store = 1,
        [EnumMember]
        Assign,
        [EnumMember]
        CopyFiles = 3,
        [EnumMember]
        MoveFiles = 4,
        [EnumMember]
        DeleteFiles = 5,
        [EnumMember]
        SendMessage = 6,
        [EnumMember]
        ProfileRouting = 7,
        [EnumMember]
        SetRetention = 8,
        [EnumMember]
        SetPermissions = 9,
        [EnumMember]
        SetProfile = 10,
        [EnumMember]
        Comment = 11,
        [EnumMember]
        SetAlerts = 12,
        // appended: the other actions, and the names melvaLia reads
        [EnumMember]
        Process,
        [EnumMember]
        If,
        [EnumMember]
        Finish,
        [EnumMember]
        Wait,
        [EnumMember]
        UpdateIndex = 17,
        [EnumMember]
        Unknown = 18,
        // other names the readers use for the same actions (not separate wire values)
        NA = Nothing,
        STORE = Store,
        AssignUser = Assign,
        Copy = CopyFiles,
        Move = MoveFiles,
        Delete = DeleteFiles,
        SendMessages = SendMessage,
        RouteOnProfile = ProfileRouting,
        StartProfile = SetProfile,
        AddComment = Comment,
        SetAlert = SetAlerts,
        ConditionalRoute = If,
        Finished = Finish
    }
}
