/*
 * Talks to a desktop server to log in by Windows user guid or hashed password, check profile-admin
 * rights, log out and read the server version. Each method creates its own client from an address
 * and port, so no connection state is shared between them. Login, the rights check and the version
 * read turn failures into a logged ERROR status, false or null; Logout logs and rethrows.
 */
using System;
using System.Linq;
using System.ServiceModel;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.Commands;
using weldeRel.Ext;

namespace BusinessLogic.Login
{
    public class DesktopLoginManager
    {
        /// <summary>
        /// Application name passed to both the login and the logout calls.
        /// </summary>
        private const string LoginApplicationName = "ZonalOCR";
        

        public static LogInResult Login(string username, string password, string serverAddress,
                                         int port, string userGuid = null)
        {
            using (var client = ServerTasksClient.CreateClient(serverAddress, port))
            {
                try
                {
                    LogInResult result;
                    // A non-empty guid selects Windows login, and the username and password are
                    // then ignored.
                    if (!string.IsNullOrEmpty(userGuid))
                    {
                        result = client.UserLogInWindows(userGuid, LoginApplicationName);
                    }
                    else
                    {
                        // The password is hashed before it leaves the process; only the hash
                        // reaches the server.
                        var hashedPassString = PasswordHasher.ComputePasswordHash(password);
                        result = client.UserLogIn(username, hashedPassString, false, true, LoginApplicationName);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    ZonalOcrLogger.Logger.Error(ex);
                    return new LogInResult
                        {
                            Result = LogInResultStatus.ERROR
                        };
                }
            }
        }

        public static bool UserCanAdminProfiles(long userId, string serverAddress, int port)
        {
            using (var client = ServerTasksClient.CreateClient(serverAddress, port))
            {
                try
                {
                    var aldenoUser = client.UserGet(userId, userId);
                    // Either the profile permission or membership in a group named exactly
                    // "Administrators" grants rights; the comparison is case-sensitive.
                    return aldenoUser.Permissions.CanAdminProfiles ||
                        aldenoUser.Groups.Any(x => x.Name == "Administrators");
                }
                catch (Exception ex)
                {
                    ZonalOcrLogger.Logger.Error(ex);
                    // Any lookup failure is reported as no rights.
                    return false;
                }
            }
        }

        public static void Logout(string serverAddress, int port)
        {
            // Skipped when no address or a non-positive port is given.
            if (string.IsNullOrEmpty(serverAddress) || port <= 0)
                return;
            using (var client = ServerTasksClient.CreateClient(serverAddress, port))
            {
                try
                {
                    client.UserLogOut(LoginApplicationName);
                }
                catch (Exception ex)
                {
                    ZonalOcrLogger.Logger.Error(ex);
                    // The failure is logged and passed on; the finally block still closes or
                    // aborts the client first.
                    throw ex;
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        public static string GetServerVersion(string serverAddress, int port)
        {
            // Not in a using block; the finally block below decides between Close and Abort.
            var client = ServerTasksClient.CreateClient(serverAddress, port);
            try
            {
                var info = client.ServerGetAdminInfo();
                return info.version;
            }
            catch (Exception ex)
            {
                ZonalOcrLogger.Logger.Error(ex);
                return null;
            }
            finally
            {
                // Closing a faulted client throws, so it is aborted; one that never opened has
                // nothing to close.
                if (client.State == CommunicationState.Faulted)
                {
                    client.Abort();
                }
                else if (client.State == CommunicationState.Opened)
                {
                    client.Close();
                }
            }
        }
    }
}
