namespace weldeRel.GUI
{
    /// <summary>
    /// None is last, so it is not the zero default.
    /// </summary>
    public enum ESigApplication
    {
        RightSignature,
        DocuSign,
        None,
        // appended: no choice could be made
        Unknown,
        // the name the callers use
        Docusign = DocuSign
    }

    /// <summary>
    /// None is the default.
    /// </summary>
    public enum ESignTemplateAction
    {
        None,
        Create,
        SendADocument,
        // appended: the dialog was closed without a choice
        Cancel,
        // other names the callers use for the same choices
        CreateTemplate = Create,
        Select = SendADocument,
        CreateDocumentUsingTemplate = SendADocument
    }

}
