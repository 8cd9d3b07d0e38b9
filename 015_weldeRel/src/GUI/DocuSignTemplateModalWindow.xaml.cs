namespace weldeRel.GUI
{
    /// <summary>
    /// None is last, so it is not the zero default.
    /// </summary>
    public enum ESigApplication
    {
        RightSignature,
        DocuSign,
        None
    }

    /// <summary>
    /// None is the default.
    /// </summary>
    public enum ESignTemplateAction
    {
        None,
        Create,
        SendADocument
    }

}
