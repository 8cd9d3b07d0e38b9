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
        None,
        // other names the callers use for the same actions: the menu commands pick one
        // (Download when no account is set up yet), the e-signature dialog handles it
        SelectSource = AccountSetup,
        Download = AccountSetup,
        SendForSignature = SendADocument,
        MakeADocument = SendADocument,
        ManageTemplates = Templates,
        UseATemplate = Templates,
        StoreSignedDocuments = StoreSignedDocument,
        ShowStored = StoreSignedDocument,
        DashBoard = Dashboard,
        LaunchDashboard = Dashboard
    }
}
