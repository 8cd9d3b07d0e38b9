/*
 * Result codes of a sign-in attempt, with explicit values. OK is 1, ErrorContactingServer is 0,
 * and every other member is negative. The members are not listed in numeric order, and an integer
 * that matches no member still casts to LogInResult without error.
 */
namespace ZonalOCR.Constants
{
    public enum LogInResult
    {
        OK = 1,
        Error = -10,
        ErrorContactingServer = 0,
        InvalidUserName = -1,
        InvalidPassword = -2,
        SessionsFull = -3,
        WindowsUserNotImported = -6,
        FailedToImportWindowsUser = -7,
        UserAlreadyAuthenticated = -8,
        NoLicense = -9,
        UserCannotAdminProfiles = -14,
        UnabledToUseCurrentDomainUser = -11,
        MultiAccountLogIn = -12,
        InvalidUserNameOrPassword = -13,
        InvalidUserNamePasswordUrl = -21,
        InvalidDesktopVersion = -15,
        MultiAppLogIn = -16,
        SecurityCodeRequired = -17,
        InvalidSecurityCode = -18,
        LimitedAccess = -19,
        SecurityCodeAndLimitedAccess = -20
    }
}
