namespace ZonalOCR.Utils
{
    /// <summary>
    /// Online user settings
    /// </summary>
    public enum OnlineSettingsUser
    {
        /// <summary>online user name to login</summary>
        OnlineUserName = 0,
        /// <summary>online user password to login</summary>
        OnlineUserPassword = 1,
        /// <summary>online server url</summary>
        OnlineUrl = 2,
        /// <summary>Work online or offline</summary>
        IsOnline = 3,
        /// <summary>Name of tenant to login</summary>
        OnlineAccountName = 4,
        /// <summary>The multi factor authentication token (if used)</summary>
        OnlineMfaToken = 5,
        /// <summary>Label to indicate multi factor authentication should not be used on this machine for this user</summary>
        OnlineMfaIsRememeberedHash = 6,
        /// <summary>Remember the user on this machine</summary>
        RememberMeFlag = 7,
        /// <summary>count of the online user settings (see the enum above)</summary>
        Count
    }
}
