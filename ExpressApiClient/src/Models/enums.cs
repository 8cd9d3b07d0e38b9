using System.CodeDom;

namespace ExpressApiClient.Models
{
    /// <summary>
    /// Numeric node types as sent by the server; 2 and 3 are not defined here.
    /// </summary>
    public enum ExpressNodeType
    {   
        Account = 1,
        Cabinet = 4,
        Drawer = 5,
        Folder = 6,
        File = 7
    }

    /// <summary>
    /// Profile item value types; only text is defined.
    /// </summary>
    public enum ExpressAttributeTypeEnum
    {
        Text = 0
    }

    /// <summary>
    /// Numeric ids of account features from the server. Values must match the server, so existing
    /// numbers must not be changed; UniqueDocTypes (the template quota ZonalOCR meters) takes 18,
    /// the one gap in the numbering, which is inferred, not confirmed by the server.
    /// </summary>
    public enum AccountFeatureEnum
    {
        UserLicense = 1,
        GuestUserLicense = 2,
        RetentionFeature = 3,
        FileStorageSize = 4,
        FileVersioning = 5,
        Templates = 6,
        CheckInOut = 7,
        DrarivanPreview = 8,
        SideKickLicense = 9,
        MobileAppLicense = 10,
        ZonalOCRLicense = 11,
        AccountTemplateFeature = 12,
        FullTextSearch = 13,
        PersonalProviders = 14,
        DocumentRequests = 15,
        RetentionLockFeature = 16,
        DrarivanOCR = 17,
        UniqueDocTypes = 18,
        Workflow = 19,
        SalesForce = 20,
        ItemStatus = 21,
        EnterpriseSecurity = 22,
        RetentionUnlockFeature = 23,
        Branding = 24,
        GuestUserPreview = 25,
        FilePassword = 26,
        GuestUserSearch = 27,
        ConcurrentLicensing = 28,
        EmailFiles = 29,
        BetaAccount = 30,
        Records = 31,
        SSO_SAML = 32,
        EmailImport = 33,
        PreviewerImageStamps = 34,
        ESignature = 35,
        DualScreenPreview = 36,
        ESignatureKBA = 37,
        ESignatureOTP = 38,
        AnonymousAccessLinks = 39,
        SearchReports = 40,
        Watermark = 41,
        NioxusInsights = 42,
        FormFill = 43,
        PriorityOCR = 44,
        O365 = 45,
        WorkflowStepsPerWorkflow = 46,
        AbbyFineReaderOCR = 47,
    }
}
