/*
 * Drives login against an online API. IsUserCanConnect trades credentials for access, refresh and
 * MFA tokens, or reports that a second factor is needed. GetAvailableLogins and Login then take a
 * token to list accounts and to pick one, and Login builds the shared API client with the chosen
 * account. Failures are logged and mapped to result enums, a null list or a status rather than
 * thrown. A forbidden response with the feature text means no license; other unauthorized errors
 * count as a bad password. ResendCode asks for a new security code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using BusinessLogic.Enums;
using ExpressApiClient;
using weldeRel.Commands;
using weldeRel.Data;
using ExpressApiClient.Exceptions;
using ZonalOcrLogger;

namespace BusinessLogic.Login
{
    public class ExpressLoginManager
    {
        /// <summary>
        /// Application id and secret sent with token requests and client creation.
        /// </summary>
        private const string LoginApplicationId = "6";
        private const string Secret = "<client-secret>";

        /// <summary>
        /// True only for a 403 whose message carries the feature-not-enabled text; Login reads any
        /// other unauthorized error as a bad password.
        /// </summary>
        private static bool IsNoLicenseException(UnauthorizedException uex)
        {
            return uex.StatusCode == HttpStatusCode.Forbidden &&
                        uex.Message.Contains("User feature not enabled for product");
        }
        /// <summary>
        /// LimitedAccess and securityCode go straight to the token request; both out values are
        /// assigned on every path, to null on failure.
        /// </summary>
        public static ConnectionResults IsUserCanConnect(string username, string password, string apiUrl, string securityCode, bool LimitedAccess, out TokenInfo tokenInfo, out UtopiaError error)
        {
            var authApi = new ExpressApiClient.Authentication(apiUrl);

            try
            {
                var tokens = authApi.GetTokenInfo(username, password, LoginApplicationId, ExpressLoginManager.Secret, securityCode, LimitedAccess);
                tokenInfo = new TokenInfo()
                {
                    AccessToken = tokens.AccessToken,
                    RefreshToken = tokens.RefreshToken,
                    MfaToken = tokens.MfaToken
                };
                error = null;

                return ConnectionResults.Connected;
            }
            catch (ExpressApiClient.MfaException expressOnlineMfaException)
            {
                tokenInfo = null;
                // Built from the API error: its description id is cast to the nullable requirement
                // enum, and type and message are copied as they are.
                error = new UtopiaError()
                {
                    ErrorString = expressOnlineMfaException.ExpressError.Error,
                    Id = (FailedAuthenticationRequirementsEnum?)expressOnlineMfaException.ExpressError.Description.Id,
                    Message = expressOnlineMfaException.ExpressError.Description.Message,
                    Type = expressOnlineMfaException.ExpressError.Description.Type
                };

                return ConnectionResults.MfaRequired;
            }
            catch (Exception ex)
            {
                // Any other failure yields NotConnected with no tokens and no error details, so
                // MFA is the only case that carries an error.
                tokenInfo = null;
                error = null;
                Logger.Error(ex);
                return ConnectionResults.NotConnected;
            }
        }

        public static List<OnlineAldenoUser> GetAvailableLogins(string authToken, string baseUrl)
        {
            try
            {
                var accounts = new ExpressApiClient.Authentication(baseUrl).GetAvailableAccounts(authToken);
                // Null means either no accounts or a failed call; callers cannot tell these apart.
                if (accounts == null)
                    return null;

                // A single account form takes priority over the list; roles are converted through
                // int to the local enum.
                if (accounts.authAccount != null)
                {
                    return new List<OnlineAldenoUser>() {
                        new OnlineAldenoUser() {
                            Name = accounts.authAccount.accountName,
                            UserID = accounts.authAccount.accountID,
                            Role = (UserRole) (int) accounts.authAccount.roleID 
                        }};
                }
                else
                {
                    // If both forms are null, Select throws and the catch returns null.
                    return accounts.authAccounts.Select(u => new OnlineAldenoUser() {
                        Name = u.accountName,
                        UserID = u.accountID,     
                        Role = (UserRole) (int) u.roleID
                    }
                    ).ToList();
                }

            }
            catch(Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The single-account form wins; otherwise First throws when accountId is not in the list,
        /// ending as ERROR.
        /// </summary>
        public static LogInResult Login(string username, string password, int accountId, string apiUrl, string token, string refreshToken)
        {
            try
            {
                var authApi = new ExpressApiClient.Authentication(apiUrl);
                var accounts = authApi.GetAvailableAccounts(token);

                var account = accounts.authAccount != null ? accounts.authAccount : accounts.authAccounts.Where(a => a.accountID == accountId).First();

                // The account returned by the server replaces the picked one before it is used to
                // build the client.
                account = authApi.SetCurrentAccount(account, token);

                // A non-null client instance is the only success signal.
                if (ExpressApiClient.ExpressApiClient.GetInstance(apiUrl, username, password, LoginApplicationId, token, refreshToken, account, Secret) != null)
                {
                    return new LogInResult
                    {
                        Result = LogInResultStatus.OK
                    };;
                }
                else
                {
                    return new LogInResult
                    {
                        Result = LogInResultStatus.ERROR
                    };
                }
            }
            catch (UnauthorizedException unauthEx)
            {
                Logger.Error(unauthEx);
                // Forbidden with the feature text becomes NoLicenseAssigned; every other
                // unauthorized error becomes InvalidPassword.
                if (IsNoLicenseException(unauthEx))
                {
                    return new LogInResult
                        {
                            Result = LogInResultStatus.NoLicenseAssigned
                        };;
                }
                return new LogInResult
                {
                    Result = LogInResultStatus.InvalidPassword 
                };
            }
            catch (AggregateException aggregateException)
            {
                Logger.Error(aggregateException);
                // The real error can arrive wrapped, so the inner exception is logged too and goes
                // through the same mapping.
                if (aggregateException.InnerException != null)
                {
                    Logger.Error(aggregateException.InnerException);
                }

                if (aggregateException.InnerException is UnauthorizedException)
                {
                    if (IsNoLicenseException(aggregateException.InnerException as UnauthorizedException))
                    {
                        return new LogInResult
                            {
                                Result = LogInResultStatus.NoLicenseAssigned
                            };;
                    }
                    return new LogInResult {
                        Result = LogInResultStatus.InvalidPassword
                    };
                }

                // A wrapped error of any other type ends as ERROR.
                return new LogInResult
                            {
                                Result = LogInResultStatus.ERROR 
                            };
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return new LogInResult
                {
                    Result = LogInResultStatus.ERROR
                };
            }
        }

        public static void ResendCode(string username, string password, string apiUrl)
        {
            try
            {
                var apiClient = ExpressApiClient.UtopiaApiClient.GetInstance(apiUrl, username, password, LoginApplicationId);
                // Failures are only logged; the caller is not told whether a code was sent.
                apiClient.ResendCode();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Tokens from a successful IsUserCanConnect call.
        /// </summary>
        public class TokenInfo
        {
            public string AccessToken { get; set; }
            public string RefreshToken { get; set; }
            public string MfaToken { get; set; }
        }

        /// <summary>
        /// Filled only when IsUserCanConnect returns MfaRequired.
        /// </summary>
        public class UtopiaError
        {
            public string ErrorString { get; set; }
            public int Type { get; set; }
            public FailedAuthenticationRequirementsEnum? Id { get; set; }
            public string Message { get; set; }
        }
    }

    /// <summary>
    /// A selectable account: an AldenoUser plus the role the API reported for it.
    /// </summary>
    public class OnlineAldenoUser : AldenoUser
    {
        public UserRole Role { get; set; }
    }

 }
