namespace weldeRel.Data
{
    /// <summary>
    /// The comment kinds as the client names them; each is an AldenoCommentType value, which
    /// AldenoComment.TypeID holds.
    /// </summary>
    public static class CommentType
    {
        public enum CommentTypeID
        {
            /// <summary>
            /// The message a user leaves when assigning a workflow item.
            /// </summary>
            WorkflowRelated = AldenoCommentType.WorkflowAssign
        }
    }
}
