/*
 * Defines the four retention actions exchanged with the server as data-contract values, plus alias
 * names that share their numbers.
 */
namespace weldeRel.Commands
{
    // http://stackoverflow.com/questions/1138765/wcf-enum-serialization
    [System.Runtime.Serialization.DataContractAttribute(Name = "SuggestedRetentionAction", Namespace = "ServerTasks")]
    public enum SuggestedRetentionAction
    {
        [System.Runtime.Serialization.EnumMemberAttribute]
        None = 0,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Purge,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Move,
        [System.Runtime.Serialization.EnumMemberAttribute]
        Copy,
        // the names melvaLia uses for these actions (not separate wire values)
        No_ = None,
        /// <summary>
        /// Aliases lack EnumMember and reuse a member's number, so Delay and No_ serialize as None
        /// and cannot be told apart from it.
        /// </summary>
        Delay = None,
        MoveToInactive = Move,
        CopyToInactive = Copy,
        PurgeAfterConfirming = Purge,
        Delete = Purge
    }
}
