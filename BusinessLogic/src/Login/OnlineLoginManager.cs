/*
 * Logs a user in to the gardeNix online API by user id, with an optional MFA code and
 * remembered-MFA hash, through OnlineApiClient.GetInstance. UserCanAdminProfiles and Logout use
 * the parameterless form of that call. IsUserCanConnect probes the credentials and reports whether
 * a second factor is needed and of which kind, judged from the error message text. Login maps the
 * same kinds of outcome to a LogInResult status. GetAvailableLogins lists accounts for a username
 * and password. Failures are logged and turned into statuses or null, except in
 * ResendSecurityCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BusinessLogic.Enums;
using BusinessLogic.Profile;
using weldeRel.Cryptography;
using weldeRel.Commands;
using weldeRel.Data;
using gardeNix;
using gardeNix.Exceptions;
using gardeNix.Models;
using ZonalOcrLogger;
using Authentication = gardeNix.Authentication;

namespace BusinessLogic.Login
{
    public class OnlineLoginManager
    {
        private const string LoginApplicationId = "<application-id>";
        /// <summary>
        /// Message fragments that mark an unauthorized error as a second-factor prompt; matching is
        /// by substring, so any change to these texts stops the detection.
        /// </summary>
        private const string MfaEmailErrorMessages = "The Security Code was sent to your Email";
        private const string MfaMobileErrorMessages = "Google multifactor authentication key is required";

        private static bool IsNoLicenseException(UnauthorizedException uex)
        {
            return uex.StatusCode == HttpStatusCode.Forbidden && uex.Message.Contains("User feature not enabled for product");
        }

        public static LogInResult Login(long userId, string password, string apiUrl, 
                                                string mfaAuthCode, string mfaIsRememeberedHash)
        {
            try
            {
                LogInResult rs;
                // Both MFA values are forwarded unchanged.
                var onlineClient = OnlineApiClient.GetInstance(apiUrl, userId, password, LoginApplicationId,
                                                               mfaAuthCode, mfaIsRememeberedHash);
                if (onlineClient != null)
                {
                    rs = new LogInResult
                        {
                            Result = LogInResultStatus.OK
                        };
                    // The user id comes from the client's current user, not from the userId
                    // argument.
                    rs.UserID = onlineClient.GetCurrentUser().AldenoUserId;
                }
                else
                {
                    rs = new LogInResult
                        {
                            Result = LogInResultStatus.ERROR
                        };
                }
                return rs;
            }
            catch (UnauthorizedException unauthEx)
            {
                // A direct unauthorized error is not checked for MFA text; only the wrapped form
                // below is.
                Logger.Error(unauthEx);
                if (IsNoLicenseException(unauthEx))
                {
                    return new LogInResult
                        {
                            Result = LogInResultStatus.NoLicenseAssigned
                        };
                }
                return new LogInResult
                    {
                        Result = LogInResultStatus.InvalidPassword
                    };
            }
            catch (AggregateException aggregateException)
            {
                Logger.Error(aggregateException);
                // The wrapped error is logged as well, so the real cause appears in the log.
                if (aggregateException.InnerException != null)
                {
                    ZonalOcrLogger.Logger.Error(aggregateException.InnerException);
                }

                if (aggregateException.InnerException is UnauthorizedException)
                {
                    // A second-factor prompt is reported as ERROR here; IsUserCanConnect
                    // is where the factor type gets detected.
                    if (IsMfaException(aggregateException.InnerException))
                    {
                        return new LogInResult 
                                {
                                    Result = LogInResultStatus.ERROR
                                };
                    }

                    // Checked after MFA, so a second-factor prompt never reads as a license
                    // problem.
                    if (IsNoLicenseException(aggregateException.InnerException as UnauthorizedException))
                    {
                        return new LogInResult
                        {
                            Result = LogInResultStatus.NoLicenseAssigned
                        };
                    }


                    return new LogInResult
                                {
                                    Result = LogInResultStatus.InvalidPassword
                                };
                }

                // Wrapped errors of other types end as ERROR.
                return new LogInResult
                            {
                                Result = LogInResultStatus.ERROR
                            };

            }
            catch(Exception ex)
            {
                Logger.Error(ex);
                return new LogInResult
                {
                    Result = LogInResultStatus.ERROR
                };                
            }
        }

        /// <summary>
        /// True when the message contains either MFA text, email or mobile.
        /// </summary>
        private static bool IsMfaException(Exception ex)
        {
            return ex.Message.Contains(MfaEmailErrorMessages) || ex.Message.Contains(MfaMobileErrorMessages);
        }

        /// <summary>
        /// Instance method, unlike the rest; it reads the role from the current user of the shared
        /// client and is true only for Admin.
        /// </summary>
        public bool UserCanAdminProfiles()
        {
            return OnlineApiClient.GetInstance().GetCurrentUser().Role ==
                                                AldenoUserRoleType.Admin;
        }


        public static void Logout()
        {
            try
            {
                // Disposing the shared client ends the session; errors are logged and not
                // rethrown.
                OnlineApiClient.GetInstance().Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);                
            }
        }

        public static List<OnlineAldenoUser> GetAvailableLogins(string username, string password, string apiUrl) 
        {
            try
            {
                var availableLogins = new gardeNix.Authentication(apiUrl).GetAvailableLogins(LoginApplicationId, username, password);
                // Null means no logins or a failed call.
                if (availableLogins == null)
                {
                    return null;
                }

                // The account holder becomes Name, and the role is cast straight to the local
                // enum.
                return availableLogins.Select(u => new OnlineAldenoUser
                {
                    Name = u.AccountHolder,
                    UserID = u.AldenoUserId,
                    Role = (UserRole)u.Role
                }).ToList();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Reports every outcome in the result object; MfaIsRememeberedHash is set only on success.
        /// </summary>
        public static UserConnectCheckingResult IsUserCanConnect(long userId,
                                                                 string password,
                                                                 string apiUrl,
                                                                 string mfaAuthCode,
                                                                 string mfaIsRememeberedHash)
        {
            var rs = new UserConnectCheckingResult();
            try
            {
                var onlineClient = OnlineApiClient.GetInstance(apiUrl, userId, password,
                                                               LoginApplicationId, mfaAuthCode,
                                                               mfaIsRememeberedHash);
                // The client's remembered-MFA hash is handed back; Login and this method take it
                // as mfaIsRememeberedHash.
                rs.MfaIsRememeberedHash = onlineClient.MfaIsRememeberedHash;
                rs.ConnectionResults = ConnectionResults.Connected;
                return rs;
            }
            catch (AggregateException aggregateException)
            {
                Logger.Error(aggregateException);
                rs.MfaIsRememeberedHash = null;
                if (aggregateException.InnerException is UnauthorizedException)
                {
                    rs.ConnectionResults = ConnectionResults.MfaRequired;
                    // The email text is tested first; if neither text matches, the code falls
                    // through and MfaRequired is overwritten with NotConnected below.
                    if (aggregateException.InnerException.Message.Contains(MfaEmailErrorMessages))
                    {
                        rs.MfaType = EfcoMfaType.EmailAuthentication;
                        return rs;
                    }
                    if (aggregateException.InnerException.Message.Contains(MfaMobileErrorMessages))
                    {
                        rs.MfaType = EfcoMfaType.MobileAuthenticaton;
                        return rs;
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare UnauthorizedException lands here and gives NotConnected, not MfaRequired.
                Logger.Error(ex);
                rs.MfaIsRememeberedHash = null;
            }
            // Reached by every failure path that did not return; MfaType then keeps its default.
            rs.ConnectionResults = ConnectionResults.NotConnected;
            return rs;
        }

        public static void ResendSecurityCode(long userId, string apiUrl)
        {
            // Unlike the rest of the class, errors here are not caught and reach the caller.
            new Authentication(apiUrl).ResendSecurityCode(userId);
        }
    }

    /// <summary>
    /// Outcome of IsUserCanConnect; MfaType is set only when ConnectionResults is MfaRequired.
    /// </summary>
    public class UserConnectCheckingResult
    {
        public ConnectionResults ConnectionResults { get; set; }
        public string MfaIsRememeberedHash { get; set; }
        public EfcoMfaType MfaType { get; set; }
    }
}
