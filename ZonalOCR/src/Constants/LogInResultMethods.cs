/*
 * Translates a login outcome from the weldeRel library's status enum into this application's own
 * LogInResult values. Most statuses map to a result of the same name, and any status without a
 * case falls through to a generic error.
 */
using weldeRel.Commands;
using weldeRel.Data;

namespace ZonalOCR.Constants
{
    public static class LogInResultMethods
    {
        public static LogInResult ConvertToZocrLogInResult(this weldeRel.Data.LogInResult result)
        {
            switch (result.Result)
            {
                case LogInResultStatus.NoLicenseAssigned:
                    return LogInResult.NoLicense;
                case LogInResultStatus.UserAlreadyAuthenticated:
                    return LogInResult.UserAlreadyAuthenticated;
                case LogInResultStatus.FailedToImportWindowsUser:
                    return LogInResult.FailedToImportWindowsUser;
                case LogInResultStatus.WindowsUserNotImported:
                    return LogInResult.WindowsUserNotImported;
                case LogInResultStatus.SessionsFull:
                    return LogInResult.SessionsFull;
                case LogInResultStatus.InvalidPassword:
                    return LogInResult.InvalidPassword;
                case LogInResultStatus.InvalidUserName:
                    return LogInResult.InvalidUserName;
                // The library's ERROR status is reported as a server contact failure, not as the
                // generic Error used by the default branch.
                case LogInResultStatus.ERROR:
                    return LogInResult.ErrorContactingServer;
                case LogInResultStatus.OK:
                    return LogInResult.OK;
                default:
                    return LogInResult.Error;
            }
        }
    }
}
