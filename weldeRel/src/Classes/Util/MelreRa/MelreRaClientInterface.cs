/*
 * Gives the rest of the client one static method per melrera server operation, and every method
 * has the same shape. It gets a ServerTasksClient, makes one call inside try, sorts failures into
 * three catches (unreachable endpoint, a typed AldenoServerError fault, anything else), and closes
 * or aborts the client in finally. Each method whose call passes an AuthToken reads it from
 * AldenoUser.Current.MelreRaAccountData, so that data must be set before those methods run.
 * GetAccountsByCredentials and GetAccountData do not need it. LoadAccountDrawers and
 * LoadAccountPermissions write their results into that shared account data instead of returning
 * them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;

namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// Static wrappers around the server's melrera calls. Each method opens its own server
    /// task client for one call and never lets an exception escape. A failure is logged, passed to
    /// the server error handler or recorded under errorId, and the caller gets a fallback value
    /// instead. Callers must therefore check the return value, not catch exceptions.
    /// </summary>
    public static class MelreRaClientInterface
    {
        /// <summary>
        /// Returns the melrera folder linked to the given drawer. Null means a failed call,
        /// or possibly a server that returned null, and the caller cannot tell which.
        /// </summary>
        public static AldenoMelreRaFolder GetMelreRaFolder(long drawerId)
        {
            // The using block disposes this client when the method leaves, which is after the
            // finally block has already closed or aborted it.
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The server's value is returned as is, so a null from the server reaches the
                    // caller looking the same as a failure; finally still runs before the caller
                    // receives it.
                    return client.DocGetMelreRaFolder(drawerId);
                }
                catch (EndpointNotFoundException ex)
                {
                    // An unreachable server ends up here; it is logged under the class name and
                    // control falls through to the null return below.
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetMelreRaFolder()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // This method has no errorId, so every fault, whatever its error code, is
                    // handed to the general server error handler with its detail.
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    // This catch must stay last, since C# rejects a catch for a derived exception
                    // placed after one for Exception; anything not matched above, such as a
                    // timeout, is logged here.
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetMelreRaFolder()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    // Runs on every path, including after the return inside try, so the channel is
                    // released whether the call succeeded, faulted or threw.
                    client.CloseOrAbortQuietly();
                }
            }

            // Reached only after one of the catches, so null here is the failure value.
            return null;
        }

        /// <summary>
        /// Creates a mapping between a cabinet and a drawer by saving a new folder object built
        /// from the two ids. The result is true only when the server returns a saved object; the
        /// returned copy itself is not kept.
        /// </summary>
        public static bool CreateMelreRaFolder(long cabinetId, long drawerId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Only the drawer and cabinet ids are set; all other properties keep the
                    // defaults of a newly constructed AldenoMelreRaFolder.
                    var folder = new AldenoMelreRaFolder() { ALDENODrawerID = drawerId, ALDENOCabinetID = cabinetId };
                    folder = client.DocSaveMelreRaFolder(folder);
                    // For example, a server that returns the saved folder gives true, while one
                    // that returns null gives false, the same answer as a failed call.
                    return folder != null;
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in CreateMelreRaFolder()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in CreateMelreRaFolder()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            // False here comes from any of the three catches.
            return false;
        }

        /// <summary>
        /// Removes the mapping for a cabinet and drawer and passes through the server's own true or
        /// false; every failure also yields false.
        /// </summary>
        public static bool DeleteMelreRaFolder(long cabinetId, long drawerId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The server call takes drawerId first and cabinetId second, the reverse of
                    // this method's parameter order, so keep that order when editing.
                    return client.DocDeleteMelreRaFolder(drawerId, cabinetId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in DeleteMelreRaFolder()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in DeleteMelreRaFolder()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return false;
        }

        /// <summary>
        /// Saves a mapping the caller has already filled in. Like CreateMelreRaFolder, the
        /// result only says whether the server returned an object, and the saved copy is discarded.
        /// </summary>
        public static bool SaveMapping(AldenoMelreRaFolder folder)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Any non-null object from the server counts as success, whatever its
                    // contents.
                    return client.DocSaveMelreRaFolder(folder) != null;
                }
                catch (EndpointNotFoundException ex)
                {
                    // These log lines carry the AldenoMelreRaFolderDecorator tag instead of
                    // MelreRaClientInterface, so search the log under that tag for SaveMapping
                    // failures.
                    weldeRel.Util.DebugLogger.WriteLine("AldenoMelreRaFolderDecorator", "Failed to talk to server in SaveMapping()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("AldenoMelreRaFolderDecorator", "Unable to save mapping in SaveMapping()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the drawers reachable by the signed-in account into the current user's account
        /// data. This requires MelreRaAccountData and its AuthToken to be set first. On
        /// failure the existing AccessableDrawers value is left unchanged.
        /// </summary>
        public static void LoadAccountDrawers(string errorId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The server call finishes before the assignment runs, which is why a failed
                    // call leaves AccessableDrawers as it was. If MelreRaAccountData is null, the
                    // NullReferenceException is caught by the general catch below and logged.
                    weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AccessableDrawers = client.GetMelreRaDrawersByAccount(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken);
                    return;
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetDrawersByAccount()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                    return;
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // A fault tagged MelreRaError is stored under errorId so the calling
                    // screen can show it itself. Every other fault code goes to the general server
                    // error handler. Most methods below follow the same split.
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);

                    return;
                }
                catch (Exception ex)
                {
                    // Unlike the endpoint branch, this writes the exception and its message in one
                    // logger call, without the class tag.
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the drawer list in GetDrawersByAccount()");
                    return;
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        /// <summary>
        /// Looks up the accounts that a username and password can sign in to. No AuthToken is read,
        /// so this can run before any account data exists on the current user.
        /// </summary>
        public static List<SdAccountLogin> GetAccountsByCredentials(string errorId, string username, string password)
        {
            // Starts as an empty list so that every failure path returns an empty list rather than
            // null; if the server itself returns null, that null replaces it and reaches the
            // caller.
            List<SdAccountLogin> accountList = new List<SdAccountLogin>();

            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    accountList = client.GetMelreRaAccountsByCredentials(username, password);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetAccountsByCredentials()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the account list in GetAccountsByCredentials()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            // For example, with the endpoint down the catch logs, accountList is still the empty
            // list, and the caller sees zero accounts, the same as a successful lookup that found
            // none.
            return accountList;
        }

        /// <summary>
        /// Fetches the full account data for one login of the type that GetAccountsByCredentials
        /// returns. The result is only returned; storing it on AldenoUser.Current is left to the
        /// caller.
        /// </summary>
        public static AldenoMelreRaAccountData GetAccountData(string errorId, SdAccountLogin login)
        {
            // On failure the caller gets this default-constructed object rather than null, so a
            // null check alone cannot tell a failed call from a good one.
            AldenoMelreRaAccountData accountData = new AldenoMelreRaAccountData();

            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    accountData = client.GetAldenoMelreRaAccountData(login);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetAccountData()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the account data in GetAccountData()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return accountData;
        }

        /// <summary>
        /// Returns the admin groups of the signed-in account, read with the current AuthToken.
        /// Failures return null, unlike GetAccountsByCredentials, which falls back to an empty
        /// list.
        /// </summary>
        public static List<SdUserGroupInfo> GetAccountAdminGroups(string errorId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // AuthToken is read inside try, so a missing MelreRaAccountData ends in the
                    // general catch instead of escaping.
                    return client.GetMelreRaAccountAdminGroups(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetAccountAdminGroups()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in GetAccountAdminGroups()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            // Null is the failure value; a server that answers with null looks the same.
            return null;
        }

        /// <summary>
        /// Creates a guest user under the signed-in account. Null means it was not created, or the
        /// call failed; a MelreRaError message, if any, is left under errorId.
        /// </summary>
        public static SdGuestUser CreateGuestUser(string errorId, SdNewGuestUser newGuestUser)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The token and the caller's newGuestUser are passed straight to the server,
                    // with no checks here first.
                    return client.CreateMelreRaGuestUser(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, newGuestUser);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in CreateGuestUser()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to create a guest user in CreateGuestUser()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches the mapping identifier for a numeric folder id. The out flag is the reliable
        /// failure signal, since the fallback string could also be a real answer.
        /// </summary>
        public static string GetFolderMappingIdentifier(int folderId, out bool success)
        {
            // An out parameter must be assigned on every path, and setting it to false first makes
            // false the result of every catch.
            success = false;

            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var value = client.GetMelreRaFolderMappingIdentifier(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, folderId);
                    // Set only after the server call returns, so any exception thrown by the call
                    // leaves success false.
                    success = true;
                    return value;
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetFolderMappingIdentifier()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // Unlike the other methods, a MelreRaError fault is dropped here without
                    // being recorded, and the caller learns of it only through success being
                    // false.
                    if (ex.Detail.Error != AldenoServerError.ErrorCode.MelreRaError)
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in GetFolderMappingIdentifier()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            // For example, a MelreRaError fault returns string.Empty with success false, and
            // nothing is recorded for the caller to show.
            return string.Empty;
        }

        /// <summary>
        /// Creates a file in melrera from the upload description under the current AuthToken, and
        /// returns the created SdFile, or null on failure.
        /// </summary>
        public static SdFile CreateFile(string errorId, SdFileUpload fileUpload)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.MelreRaCreateFile(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, fileUpload);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in CreateFile()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in CreateFile()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Works the other way from GetFolderMappingIdentifier: a mapping identifier string goes in
        /// and the matching SdFolder comes out, or null on failure.
        /// </summary>
        public static SdFolder GetFolderByMappingIdentifier(string errorId, string mappingUid)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaFolderByMappingIdentifier(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, mappingUid);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetFolderByMappingIdentifier()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in GetFolderByMappingIdentifier()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches one folder by its int id under the current AuthToken; null means a failure or a
        /// server that returned none.
        /// </summary>
        public static SdFolder GetFolderById(string errorId, int folderId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaFolderById(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, folderId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetFolderById()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in GetFolderById()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Lists the folders under a parent folder id. Failures return null rather than an empty
        /// list, so callers must null-check before iterating.
        /// </summary>
        public static List<SdFolder> GetFoldersByParentId(string errorId, int folderId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaFoldersByParentId(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, folderId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetFoldersByParentId()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in GetFoldersByParentId()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Asks the server to export an AldenoFile to melrera using details from fileToSend.
        /// Nothing is returned and failures are only logged or handled, so the caller cannot learn
        /// the outcome from this call; GetExportStatus and GetExportError read export state by a
        /// string file id.
        /// </summary>
        public static void ExportToMelreRa(FileToSend fileToSend, AldenoFile file)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The server receives the current AuthToken, the file, and three fields of
                    // fileToSend (fileID, password and fileUniqueId), in that order.
                    client.ExportFileToMelreRa(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, file, fileToSend.fileID, fileToSend.password, fileToSend.fileUniqueId);
                    return;
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in ExportToMelreRa()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // Unlike the errorId methods, all faults here, including MelreRaError
                    // ones, go to the general handler.
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in ExportToMelreRa()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        /// <summary>
        /// Lists the guest users of the signed-in account; null on failure, with any MelreRaError
        /// message left under errorId.
        /// </summary>
        public static List<SdGuestUser> GetGuestUsersByAccount(string errorId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaGuestUsersByAccount(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetGuestUsersByAccount()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetGuestUsersByAccount()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches one guest user by its int login id under the current AuthToken; null on failure.
        /// </summary>
        public static SdGuestUser GetGuestUserByLoginId(string errorId, int loginId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaGuestUserByLoginId(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, loginId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetGuestUserByLoginId()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetGuestUserByLoginId()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the import error text for a string file id. There is no errorId, so every fault
        /// goes to the general handler, and null can mean either a failed call or a null answer
        /// from the server.
        /// </summary>
        public static string GetImportError(string fileId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetImportFromMelreRaError(fileId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetImportError");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetImportError");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the import status of a file as an int, passed through unchanged from the server.
        /// </summary>
        public static int GetImportStatus(string fileId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaFileImportStatus(fileId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetImportStatus");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetImportStatus");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            // On any failure the method returns the fixed value 100, so a caller polling this
            // status cannot tell a failure from a real server reply of 100.
            return 100;
        }

        /// <summary>
        /// Same shape as GetImportError, for the export side: text for a string file id, null on
        /// failure.
        /// </summary>
        public static string GetExportError(string fileId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetMelreRaFileExportError(fileId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportError");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportError");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return null;
        }

        /// <summary>
        /// Same shape as GetImportStatus, for exports; failures also fall back to 100 below.
        /// </summary>
        public static int GetExportStatus(string fileId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetFileExportToMelreRaStatus(fileId);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportStatus");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportStatus");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return 100;
        }

        /// <summary>
        /// Asks the server to import a melrera file under the destination parent, applying the
        /// given permissions list. Like ExportToMelreRa it returns nothing, so GetImportStatus and
        /// GetImportError are the calls that read import state.
        /// </summary>
        public static void ImportFile(string fileUniqueId, AldenoMelreRaFile file, long destinationParentId, List<AldenoDocPermissions> newPermissions)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Two shared sources feed this call: the AuthToken from the current user's
                    // account data and the MelreRa username from the UserSettings singleton; both
                    // need to be set beforehand.
                    client.ImportMelreRaFile(fileUniqueId, weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, file, destinationParentId, newPermissions, Settings.UserSettings.Instance.MelreRaUsername);
                    return;
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in ImportFile");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // There is no errorId here, so a MelreRaError fault is not stored for a screen
                    // to show and goes to the general handler like any other code.
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "ImportFile()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        /// <summary>
        /// Loads the signed-in login's permissions into the current user's account data: the
        /// all-drawers flag, the all-guest-users flag and the folder permission list. Both
        /// AuthToken and LoginId must already be set there.
        /// </summary>
        public static void LoadAccountPermissions(string errorId)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var adminData = client.GetMelreRaAccountPermissions(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, weldeRel.Data.AldenoUser.Current.MelreRaAccountData.LoginId);
                    // If adminData or its sdAdminInfo is null, this line throws before any field
                    // is changed and the general catch logs it; otherwise the three fields are
                    // written in order.
                    weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AllDrawers = adminData.sdAdminInfo.permissionAllDrawers;
                    weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AllGuestUsers = adminData.sdAdminInfo.permissionAllGuestUsers;
                    weldeRel.Data.AldenoUser.Current.MelreRaAccountData.FolderPermissions = adminData.sdFolderPermissions;
                    return;
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetAdminFolderPermissions()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    if (ex.Detail.Error == AldenoServerError.ErrorCode.MelreRaError)
                        MelreRaErrors.AddError(errorId, ex.Message);
                    else
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in GetAdminFolderPermissions()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        /// <summary>
        /// Asks the server to remap mappings for the current login, sending the AuthToken and the
        /// admin account uid from user settings. Returns the server's bool; every failure returns
        /// false below, and faults of any code go to the general handler.
        /// </summary>
        public static bool RemapMelreRaMappingsByLogin()
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.RemapMelreRaMappingsByLogin(weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken, Settings.UserSettings.Instance.MelreRaAdminAccountUid);
                }
                catch (EndpointNotFoundException ex)
                {
                    weldeRel.Util.DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in RemapMelreRaMappingsByLogin()");
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Unable to get the admin group list in RemapMelreRaMappingsByLogin()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            return false;
        }
    }
}
