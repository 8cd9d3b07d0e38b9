using System.ComponentModel;

namespace BusinessLogic.Enums
{
    public enum UserRole
    {
        [Description("Standard Users")]
        Standard,
        [Description("Auditors")]
        Auditor,
        [Description("Administrators")]
        Admin,
        /// <summary>
        /// 4 is set explicitly, leaving 3 unused; stored values depend on these numbers, so keep
        /// them.
        /// </summary>
        [Description("Master Account")]
        MasterAccount = 4,
    }

    public enum ActionType
    {
        Find, [Description("Exact Location")] ExactLocation, Create

    }

    public enum ConnectionResults
    {
        NotConnected, Connected, MfaRequired
    }

    public enum EfcoMfaType
    {
        None, MobileAuthenticaton, EmailAuthentication
    }

    public enum FailedAuthenticationRequirementsEnum
    {
        None, SecurityCode,LimitedAccess, SecurityCodeAndLimitedAccess, Credentials, AdditionalInformation
    }

    /// <summary>
    /// Utopia is the mode that selects the web-service accessors; Desktop uses the local server and
    /// AldenoOnline the online service. Off means no server is signed in to; no manager acts on it.
    /// </summary>
    public enum LoginMode
    {
        Desktop, AldenoOnline, Utopia, Off
    }

    public enum RouteType
    {
        Cabinet, Drawer, Folder, Store, Default, Account
    }


    public enum SearchMethod
    {
        [Description("By Name")]
        ByName,
        [Description("By Form Fields")]
        ByFormFields,
        [Description("By Profile Fields")]
        ByProfileFields
    }
}
