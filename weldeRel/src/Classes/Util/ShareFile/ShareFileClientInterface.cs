/*
 * Sends requests to the server's task client for ShareFile imports, folder mappings, drawer lists
 * and export status. Most methods follow one pattern: open a client, make one call, and close or
 * abort the client in finally. A failure to reach the endpoint is logged. A server fault is passed
 * to AldenoUtil.RunServerErrorHandler, and anything else is logged. The method then returns a
 * fallback value (false, null, 100 or an empty string), so callers see a value rather than an
 * exception. Several calls read the current user's auth token and user settings as shared state.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using weldeRel.Classes.Util.ShareFile;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;
using aldenoShareFileApi.Api;

namespace weldeRel.Classes.Util.ShareFile {
  public static class ShareFileClientInterface {
    public static bool ImportShareFileFile(string fileGuid, long destinationId) {
      // Unlike most methods here, this one builds the client from the most recent server's address
      // and port instead of ServerTaskClientExt.
      using (var client = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address,
        UserSettings.Instance.MostRecentServer.Port)) {
        try {
          client.DocImportShareFile(fileGuid, destinationId);
          // True only means the import request returned without an exception. Progress is read
          // later through GetImportStatus and GetImportError.
          return (true);
        } catch (Exception ex) {
          DebugLogger.WriteExceptionWithComments(ex, "Failed to download file: " + fileGuid);
          // Aborting the client instead of closing it avoids a second failure on a faulted
          // channel. The using block still disposes it afterwards.
          client.Abort();
          return (false);
        }
      }
    }
    public static int GetImportStatus(string fileId) {
      using (var client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // The finally block runs CloseOrAbort before this value reaches the caller.
          return (client.DocGetShareFileImportStatus(fileId));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("ShareFileClientInterface", "Failed to talk to server in GetImportStatus");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("ShareFileClientInterface", "Failed to talk to server in GetImportStatus");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      // Reached only after a caught failure. The method then returns 100 whatever went wrong.
      return (100);
    }
    public static bool ImportShareFileFolder(string folderGuid, long destinationId) {
      // Same flow as ImportShareFileFile, but it asks the server to import a whole folder into the
      // destination.
      using (var client = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address,
        UserSettings.Instance.MostRecentServer.Port)) {
        try {
          client.DocImportShareFolder(folderGuid, destinationId);
          return (true);
        } catch (Exception ex) {
          DebugLogger.WriteExceptionWithComments(ex, "Failed to download folder: " + folderGuid);
          client.Abort();
          return (false);
        }
      }
    }
    /// <summary>
    /// Has no try or catch, so any exception from building the model or saving it reaches the
    /// caller.
    /// </summary>
    public static void SaveShareFileLogIn() {
      AldenoUserModel userModel = new AldenoUserModel(AldenoUser.Current);
      userModel.SaveToServer();
    }
    /// <summary>
    /// Looks up the folder mapped to a drawer ID. It returns null both when the server returns null
    /// and after any caught failure.
    /// </summary>
    public static AldenoShareFileFolder GetShareFileFolder(long aldenoDrawerId) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          return (client.DocGetShareFileFolder(aldenoDrawerId));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetMelreRaFolder()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          // This catch for FaultException<AldenoServerError> has to come before the general
          // Exception catch, or the compiler rejects it as unreachable.
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetMelreRaFolder()");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return (null);
    }
    public static bool CreateShareFileFolder(AldenoShareFileFolder folder) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Reassigning the parameter only changes the local copy. The caller's folder object is
          // not replaced, and only the non-null result reaches the caller as true.
          folder = client.DocCreateShareFileFolder(folder);
          return folder != null;
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in CreateMelreRaFolder()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in CreateMelreRaFolder()");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return (false);
    }
    public static bool DeleteShareFileFolder(long cabinetId, long drawerId) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Passes drawerId before cabinetId, the reverse of this method's own parameter order.
          return (client.DocDeleteMelreRaFolder(drawerId, cabinetId));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in DeleteMelreRaFolder()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in DeleteMelreRaFolder()");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return (false);
    }
    public static bool SaveMapping(AldenoShareFileFolder folder) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Uses the same server call as CreateShareFileFolder and returns true when the server
          // hands back a non-null folder.
          return (client.DocCreateShareFileFolder(folder) != null);
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("AldenoMelreRaFolderDecorator", "Failed to talk to server in SaveMapping()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("AldenoMelreRaFolderDecorator", "Unable to save mapping in SaveMapping()");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return false;
    }
    public static void LoadAccountDrawers(string errorId) {
      var util = new ShareFileApi();
      // This call sits outside the try, so any exception it throws leaves the method before the
      // server is contacted. Its result is not kept.
      util.GetFolders(UserSettings.Instance.ShareFileAccessToken, new string[]{});
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // The drawer list is replaced only when the call succeeds. On every caught failure the
          // earlier list stays in place.
          AldenoUser.Current.MelreRaAccountData.AccessableDrawers = client.GetMelreRaDrawersByAccount(AldenoUser.Current.MelreRaAccountData.AuthToken);
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetDrawersByAccount()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          // MelreRaError faults are dropped silently here, and the existing drawer list stays
          // as it was.
          if (exception.Detail.Error != AldenoServerError.ErrorCode.MelreRaError)
            AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteExceptionWithComments(exception, "Unable to get the drawer list in GetDrawersByAccount()");
        } finally {
          client.CloseOrAbort();
        }
      }
    }
    public static string GetFolderMappingIdentifier(int folderId, out bool success) {
      // success is cleared before anything else and set only after the server call returns. Each
      // caught failure therefore leaves it false, and callers should test it rather than the
      // returned string.
      success = false;
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          string folderMappingIdentifier = client.GetMelreRaFolderMappingIdentifier(AldenoUser.Current.MelreRaAccountData.AuthToken, folderId);
          success = true;
          return folderMappingIdentifier;
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetFolderMappingIdentifier()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          // As in LoadAccountDrawers, MelreRaError faults skip the error handler, leaving
          // success false.
          if (exception.Detail.Error != AldenoServerError.ErrorCode.MelreRaError)
            AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteExceptionWithComments(exception, "Unable to get the admin group list in GetFolderMappingIdentifier()");
        } finally {
          client.CloseOrAbort();
        }
      }
      return string.Empty;
    }
    public static string GetImportError(string fileId) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Returns the server's error text for an import. After any caught failure it returns
          // null instead.
          return (client.GetImportFromMelreRaError(fileId));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetImportError");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetImportError");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return (null);
    }
    public static string GetExportError(string fileId) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Same flow as GetImportError, but for an export. It returns null after any caught
          // failure.
          return (client.GetMelreRaFileExportError(fileId));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportError");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportError");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return (null);
    }
    public static int GetExportStatus(string fileId) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Returns the server's export status. As in GetImportStatus, any caught failure makes
          // the method return 100.
          return (client.GetFileExportToMelreRaStatus(fileId));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportStatus");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in GetExportStatus");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
      return (100);
    }
    public static void ImportFile(string fileUniqueId, AldenoMelreRaFile file, long destinationParentId, List<AldenoDocPermissions> newPermissions) {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
        try {
          // Sends the user's auth token and the saved username along with the file, its
          // destination and its new permissions. Failures are logged or handed to the error
          // handler and are never reported back to the caller.
          client.ImportMelreRaFile(fileUniqueId, AldenoUser.Current.MelreRaAccountData.AuthToken, file, destinationParentId, newPermissions, UserSettings.Instance.MelreRaUsername);
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in ImportFile");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "ImportFile()");
          DebugLogger.WriteException(exception);
        } finally {
          client.CloseOrAbort();
        }
      }
    }
    public static bool RemapMelreRaMappingsByLogin() {
      // This using has no braces, so it covers the whole try statement. The client is still
      // disposed after finally runs.
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
        try {
          return (client.RemapMelreRaMappingsByLogin(AldenoUser.Current.MelreRaAccountData.AuthToken, UserSettings.Instance.MelreRaAdminAccountUid));
        } catch (EndpointNotFoundException exception) {
          DebugLogger.WriteLine("MelreRaClientInterface", "Failed to talk to server in RemapMelreRaMappingsByLogin()");
          DebugLogger.WriteException(exception);
        } catch (FaultException<AldenoServerError> exception) {
          AldenoUtil.RunServerErrorHandler(exception.Detail);
        } catch (Exception exception) {
          DebugLogger.WriteExceptionWithComments(exception, "Unable to get the admin group list in RemapMelreRaMappingsByLogin()");
        } finally {
          client.CloseOrAbort();
        }
      // Reached after any caught failure, so false stands for both a server reply of false and a
      // failed call.
      return (false);
    }
  }
}
