namespace weldeRel.GUI
{
    /// <summary>
    /// The wizard actions a user can pick; None means no action is chosen.
    /// </summary>
    public enum ESignatureAction
    {
        AccountSetup,
        SendADocument,
        Templates,
        StoreSignedDocument,
        Dashboard,
        None
    }
}
