/*
 * Adds the server administration, OCR control, database tooling, login, user, saved-search and
 * system-message calls to the WCF client. Each method forwards its arguments to the operation of
 * the same or similar name on the inherited ClientBase Channel and returns the result unchanged,
 * keeping no state of its own. Most methods put AldenoUser.Current.UserID in front as the caller's
 * id, read at the moment of the call. The update check, connection test, admin info, data-path,
 * login, Windows login and feature-check calls send no caller id.
 */
using System.ServiceModel;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.ServerTask;
using weldeRel.Settings;

/// <summary>
/// Manages connections to the server and performs service calls.  The client is pre-configured to have user credentials pre-set for all calls.
/// This class is partial and when it is compiled, it will be fleshed-out with methods pertaining specifically to your service.
/// </summary>
public partial class ServerTasksClient : ClientBase<ServerTasks>
{
    #region server stuff end points

    /// <summary>
    /// The port picks which instance's settings the server returns, and the caller id goes first.
    /// </summary>
    public string ServerGetSettings(int port)
    {
        return Channel.ServerGetSettings(AldenoUser.Current.UserID, port);
    }

    /// <summary>
    /// The settings string and its type go through unchanged; the untrackedAuditLogs flag goes as
    /// the last argument.
    /// </summary>
    public bool ServerSaveSettings(string settings, AldenoServerSettingsType type, bool untrackedAuditLogs)
    {
        return Channel.ServerSaveSettings(AldenoUser.Current.UserID, settings, type, untrackedAuditLogs);
    }

    /// <summary>
    /// No caller id is sent, only the client version string and the instance port.
    /// </summary>
    public bool ServerIsClientUpdate(string clientVersion, int instancePort)
    {
        return Channel.ServerIsClientUpdate(clientVersion, instancePort);
    }

    /// <summary>
    /// The whole request object is passed through as built by the caller; the current user id is
    /// not added to it.
    /// </summary>
    public SelnoToUpdateResponse ServerGetClientUpdate(SelnoToUpdateRequest request)
    {
        return Channel.ServerGetClientUpdate(request);
    }

    /// <summary>
    /// Takes and sends nothing. In WCF a transport failure raises an exception from the channel, so
    /// a false result and an unreachable server are different outcomes.
    /// </summary>
    public bool ServerTestConnection()
    {
        return Channel.ServerTestConnection();
    }

    public ServerAdminInfoResponse ServerGetAdminInfo()
    {
        return Channel.ServerGetAdminInfo();
    }

    /// <summary>
    /// The OCR calls that follow send only the caller id and return the server's status, count or
    /// nothing.
    /// </summary>
    public OcrStatus OcrGetStatus()
    {
        return Channel.OcrGetStatus(AldenoUser.Current.UserID);
    }

    public void OcrPause()
    {
        Channel.OcrPause(AldenoUser.Current.UserID);
    }

    public void OcrRun()
    {
        Channel.OcrRun(AldenoUser.Current.UserID);
    }

    public long OcrGetRemainingCount()
    {
        return Channel.OcrGetRemainingCount(AldenoUser.Current.UserID);
    }

    #endregion

    #region database tools end points

    /// <summary>
    /// The path string is the only argument; no caller id goes with it.
    /// </summary>
    public void ServerSetUserSuppliedDataPath(string dataPath)
    {
        Channel.ServerSetUserSuppliedDataPath(dataPath);
    }

    /// <summary>
    /// The caller id goes first, followed by the connection details in the order the parameters are
    /// declared.
    /// </summary>
    public string TestMsSqlConnection(string serverAddress,
            string databaseName, bool useIntegratedAuthentication,
            string userName, string userPassword,
            string customConnectionString)
    {
        return Channel.TestMsSqlConnection(AldenoUser.Current.UserID,serverAddress, databaseName, 
            useIntegratedAuthentication, userName, userPassword, customConnectionString);
    }

    public AldenoDatabaseProviderSelection GetCurrentDatabaseProvider()
    {
        return Channel.GetCurrentDatabaseProvider(AldenoUser.Current.UserID);
    }

    /// <summary>
    /// The source provider selection and the settings XML go through unchanged after the caller id.
    /// </summary>
    public void ServerImportDatabase(AldenoDatabaseProviderSelection sourceDb,
            string dbSettingsXml)
    {
        Channel.ServerImportDatabase(AldenoUser.Current.UserID, sourceDb, dbSettingsXml);
    }

   
    #endregion

    #region security end points

    /// <summary>
    /// Receives a password hash, not a password, and sends no caller id; the LogInResult comes back
    /// as the server built it.
    /// </summary>
    public LogInResult UserLogIn(string userName, string pwdHash,
            bool isAutoLogin, bool killExistingSession, string applicationName)
    {
        return Channel.UserLogIn(userName, pwdHash, isAutoLogin, killExistingSession, applicationName);
    }

    /// <summary>
    /// Attempts to log a user in via a windows user guid.
    /// </summary>
    /// <param name="userGuid">The user GUID.</param>
    /// <param name="applicationName">Name of the application.</param>
    public LogInResult UserLogInWindows(string userGuid, string applicationName)
    {
        return Channel.UserLogInWindows(userGuid, applicationName);
    }

    public bool UserLogOut(string applicationName)
    {
        return Channel.UserLogOut(AldenoUser.Current.UserID, applicationName);
    }

    /// <summary>
    /// Uses the userId argument instead of the current user, so any user's feature can be checked.
    /// </summary>
    public bool UserHasFeature(long userId, int featureId)
    {
        return Channel.UserHasFeature(userId, featureId);
    }

    public System.Collections.Generic.Dictionary<SettingsUser, string> UserGetSettings(long userID)
    {
        return Channel.UserGetSettings(AldenoUser.Current.UserID, userID);
    }

    public bool UserSaveSettings(System.Collections.Generic.Dictionary<SettingsUser, string> settings)
    {
        return Channel.UserSaveSettings(AldenoUser.Current.UserID, settings);
    }

    public AldenoUser[] UserGetList(GetUserOptions getOptions, bool includeDeleted)
    {
        return Channel.UserGetList(AldenoUser.Current.UserID, getOptions, includeDeleted);
    }

    /// <summary>
    /// Sends the current user as the caller and userID as the user to fetch.
    /// </summary>
    public AldenoUser UserGet(long userID)
    {
        return Channel.UserGet(AldenoUser.Current.UserID, userID);
    }

    /// <summary>
    /// Here the caller id comes from currentUserID instead of AldenoUser.Current. The channel takes
    /// it first, so the two arguments swap places. For example, UserGet(5, 9) sends (9, 5).
    /// </summary>
    public AldenoUser UserGet(long userID, long currentUserID)
    {
        return Channel.UserGet(currentUserID, userID);
    }

    public AldenoUser[] UserGetUsersGroups(long userID)
    {
        return Channel.UserGetUsersGroups(AldenoUser.Current.UserID, userID);
    }

    public AldenoUser UserSaveToDB(AldenoUser user)
    {
        return Channel.UserSaveToDB(AldenoUser.Current.UserID, user);
    }

    public AldenoUser[] UserGetGroupsUsers(long groupID)
    {
        return Channel.UserGetGroupsUsers(AldenoUser.Current.UserID, groupID);
    }

    public bool UserDelete(AldenoUser user)
    {
        return Channel.UserDelete(AldenoUser.Current.UserID, user);
    }

    public AldenoUser[] UserGetListForCabinet(long cabinetID)
    {
        return Channel.UserGetListForCabinet(AldenoUser.Current.UserID, cabinetID);
    }

	/// <summary>
	/// Both passwords travel as hashes alongside the caller id.
	/// </summary>
	public bool UserChangePassword(string oldPasswordHash, string newPasswordHash)
	{
		return Channel.UserChangePassword(AldenoUser.Current.UserID, oldPasswordHash, newPasswordHash);
	}

    public System.Collections.Generic.List<UserSession> UserGetUserSessions()
    {
        return Channel.UserGetUserSessions(AldenoUser.Current.UserID);
    }

    /// <summary>
    /// The session list is sent as given, and nothing comes back to confirm which sessions ended.
    /// </summary>
    public void UserTerminateSessions(System.Collections.Generic.List<UserSession> sessionList)
    {
        Channel.UserTerminateSessions(AldenoUser.Current.UserID, sessionList);
    }

	#endregion

    #region simple search end points

    public AldenoSearch UserSaveSearch(AldenoSearch search)
    {
        return Channel.UserSaveSearch(AldenoUser.Current.UserID, search);
    }

    public void UserDeleteSearch(long searchID)
    {
        Channel.UserDeleteSearch(AldenoUser.Current.UserID, searchID);
    }

    public System.Collections.Generic.List<AldenoSearch> UserGetSearches()
    {
       return Channel.UserGetSearches(AldenoUser.Current.UserID);
    }

    #endregion

    #region system message center endpoints

    public System.Collections.Generic.List<weldeRel.Classes.AldenoSystemMessage> UserGetSystemMessages()
    {
        return Channel.UserGetSystemMessages(AldenoUser.Current.UserID);
    }

    public void UserSaveSystemMessage(weldeRel.Classes.AldenoSystemMessage message)
    {
        Channel.UserSaveSystemMessage(AldenoUser.Current.UserID, message);
    }

    public void UserDeleteSystemMessage(long messageId)
    {
        Channel.UserDeleteSystemMessage(AldenoUser.Current.UserID, messageId);
    }
    #endregion

	/// <summary>
	/// Sends only the caller id; no target database is passed from this side.
	/// </summary>
	public void MoveAdminToNewDB()
	{
		Channel.MoveAdminToNewDB(AldenoUser.Current.UserID);
	}
}
