// Stand-in for the product's own server (not in the tree, can't be had): the operations of the
// ServerTasks contract that no job here calls. Each throws NotImplementedException.
using System;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        public void SendEmailMessage(long currentUserID, string subject, weldeRel.Classes.AldenoSystemMessage message)
        {
            throw new NotImplementedException();
        }

        public string SendDocumentToRightSignature(long currentUserID, long docId)
        {
            throw new NotImplementedException();
        }

        public string AccountStatus(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public bool SetupAccount(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public string Templates(long currentUserID, int page)
        {
            throw new NotImplementedException();
        }

        public string BuildNewDocumentFromTemplate(long currentUserID, string templateGuid)
        {
            throw new NotImplementedException();
        }

        public string BuildNewTemplate(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public string SignedDocumentList(long currentUserID, int page)
        {
            throw new NotImplementedException();
        }

        public void AutoStoreSignedDocuments(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoFile StoreSignedDocument(long currentUserID, weldeRel.Data.AldenoFile file, string xmlData)
        {
            throw new NotImplementedException();
        }

        public void CancelMelreRaFileExport(long currentUserID, string fileId)
        {
            throw new NotImplementedException();
        }

        public int GetFileExportToMelreRaStatus(long currentUserID, string fileId)
        {
            throw new NotImplementedException();
        }

        public int GetMelreRaFileImportStatus(long currentUserID, string fileId)
        {
            throw new NotImplementedException();
        }

        public void ExportFileToMelreRa(long currentUserID, string authToken, weldeRel.Data.AldenoFile file, int sdFileId, string password, string fileUniqueId)
        {
            throw new NotImplementedException();
        }

        public void ImportMelreRaFile( long currentUserID, string fileUniqueId, string authToken, weldeRel.Data.AldenoMelreRaFile file, long destinationParentID, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions, string sdAdminName)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoMelreRaFolder DocGetMelreRaFolder(long currentUserID, long drawerID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoMelreRaFolder DocSaveMelreRaFolder(long currentUserID, weldeRel.Data.AldenoMelreRaFolder folder)
        {
            throw new NotImplementedException();
        }

        public bool DocDeleteMelreRaFolder(long currentUserID, long drawerID, long cabinetID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.GUI.Client.AldenoShareFileFolder DocGetShareFileFolder(long currentUserID, long drawerID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.GUI.Client.AldenoShareFileFolder DocCreateShareFileFolder(long currentUserID, weldeRel.GUI.Client.AldenoShareFileFolder folder)
        {
            throw new NotImplementedException();
        }

        public void DocImportShareFile(long currentUserID, string fileGuid, long destinationID)
        {
            throw new NotImplementedException();
        }

        public void DocImportShareFolder(long currentUserID, string folderGuid, long destinationID)
        {
            throw new NotImplementedException();
        }

        public int DocGetShareFileImportStatus(long currentUserID, string fileID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDirectoriesAndFiles DocGetChildrenByParentBatch(long currentUserID, System.Collections.Generic.List<long> parentDocIDs, bool applyPermissions)
        {
            throw new NotImplementedException();
        }

        public bool DocSavePermissionsBatch(long currentUserID, System.Collections.Generic.List<long> docIDs, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions)
        {
            throw new NotImplementedException();
        }

        public string SDGetUtopiaMfaToken(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDocusignUser DocusignLogIn(long currentUserID, string userName, string password)
        {
            throw new NotImplementedException();
        }

        public bool DocusignLogOut(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public string DocusignSendDocument(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public string GetDocusignTemplateUrl(long currentUserID, string templateID)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoDocusignEnvelope> DocusignGetEnvelopes(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public void DownloadEnvelopeDocs(long currentUserID, weldeRel.Data.AldenoDocusignEnvelope envelope, long docID)
        {
            throw new NotImplementedException();
        }

        public void DocSendToShareFile(long currentUserID, long[] docIDs, string folderGuid)
        {
            throw new NotImplementedException();
        }

        public string ShareFileSendFileWithLink(long currentUserID, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, long[] docIDs, string folderGuid)
        {
            throw new NotImplementedException();
        }

        public bool ShareFileSendFileWithEmail(long currentUserID, string subject, string message, System.Collections.Generic.List<string> recipients, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, long[] docIDs, string folderGuid)
        {
            throw new NotImplementedException();
        }

        public string ShareFileRequestWithLink(long currentUserID, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, string folderGuid)
        {
            throw new NotImplementedException();
        }

        public bool ShareFileRequestWithEmail(long currentUserID, string subject, string body, System.Collections.Generic.List<string> recipients, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, string folderGuid)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdFolder> GetMelreRaDrawersByAccount(long currentUserID, string authToken)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdAccountLogin> GetMelreRaAccountsByCredentials(long currentUserID, string username, string password)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.AldenoMelreRaAccountData GetAldenoMelreRaAccountData(long currentUserID, weldeRel.Classes.Util.MelreRa.SdAccountLogin login)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdUserGroupInfo> GetMelreRaAccountAdminGroups(long currentUserID, string authToken)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.SdGuestUser CreateMelreRaGuestUser(long currentUserID, string authToken, weldeRel.Classes.Util.MelreRa.SdNewGuestUser newGuestUser)
        {
            throw new NotImplementedException();
        }

        public string GetMelreRaFolderMappingIdentifier(long currentUserID, string authToken, int folderId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.SdFile MelreRaCreateFile(long currentUserID, string authToken, weldeRel.Classes.Util.MelreRa.SdFileUpload fileUpload)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.SdFolder GetMelreRaFolderByMappingIdentifier(long currentUserID, string authToken, string mappingUid)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.SdFolder GetMelreRaFolderById(long currentUserID, string authToken, int folderId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdFolder> GetMelreRaFoldersByParentId(long currentUserID, string authToken, int folderId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdGuestUser> GetMelreRaGuestUsersByAccount(long currentUserID, string authToken)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.SdGuestUser GetMelreRaGuestUserByLoginId(long currentUserID, string authToken, int loginId)
        {
            throw new NotImplementedException();
        }

        public string GetMelreRaFileExportError(long currentUserID, string fileId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Util.MelreRa.SdAdminUser GetMelreRaAccountPermissions(long currentUserID, string authToken, int loginId)
        {
            throw new NotImplementedException();
        }

        public string GetImportFromMelreRaError(long currentUserID, string fileId)
        {
            throw new NotImplementedException();
        }

        public bool RemapMelreRaMappingsByLogin(long currentUserID, string authToken, string accountUid)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.Evrinix.EvrinixPackage> EvrinixSearchForPackages(long currentUserID, string searchText)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.Evrinix.EvrinixPackage EvrinixAddFilesToExsistingPackage(long currentUserID, weldeRel.Data.Evrinix.EvrinixPackage sfp)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.Evrinix.EvrinixPackage> EvrinixGetAllPackagesForDisplay(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public string EvrinixGetUpdateOnSimpleFilePackages(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public string EvrinixGetUpdateOnEvriNixPackage(long currentUserID, long packageId)
        {
            throw new NotImplementedException();
        }

        public string EvrinixRemoveFromEvriNix(long currentUserID, weldeRel.Data.Evrinix.EvrinixPackage sfp)
        {
            throw new NotImplementedException();
        }

        public bool EvrinixSendToSimpilfile(long currentUserID, weldeRel.Data.Evrinix.EvrinixPackage sfp)
        {
            throw new NotImplementedException();
        }

        public bool AuditAddCabinetLog(long currentUserID, long cabinetID, weldeRel.Data.AldenoAuditLogItem item, weldeRel.Data.AldenoAuditLogAction action, string detail)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoAuditLog> AuditGetLogs( long currentUserID, System.DateTime startLogDate, System.DateTime endLogDate, weldeRel.Data.AldenoAuditLogItem item, long docID, long cabinetID, System.Collections.Generic.List<long> userIDs, System.Collections.Generic.List<long> itemActionValues)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoAuditLog> AuditGetPagedLogs( long currentUserID, System.DateTime startLogDate, System.DateTime endLogDate, weldeRel.Data.AldenoAuditLogItem item, long docID, long cabinetID, System.Collections.Generic.List<long> userIDs, System.Collections.Generic.List<long> itemActionValues, int page, int amountToShow)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoActionReason> AuditGetReasons(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public long AuditAddReason(long currentUserID, string reason)
        {
            throw new NotImplementedException();
        }

        public bool AuditDeleteReason(long currentUserID, long reasonID)
        {
            throw new NotImplementedException();
        }

        public bool DeleteBackupActions(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public bool RemoveDocumentFromQueue(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public bool PurgeCloudViewAccount(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.FolderTemplates.Template TemplateGetByID(long currentUserID, long Tid)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Data.AldenoPredefinedName> TemplateGetDefinedWords(long currentUserID, string nodes)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDirectory DocGetAldenoDirectory(long docID, long currentUserID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDirectoriesAndFiles DocSearchQuick(string searchText, long cabinetID, long currentUserID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDirectoriesAndFiles DocGetDeletedDirectoryChildren(long currentUserID, long directoryID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDirectoriesAndFiles DocGetDeletedCabinetChildren(long currentUserID, long cabinetID)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.AldenoDirectoriesAndFiles DocGetAllNonPurgedChildrenByParent(long currentUserID, long parentID)
        {
            throw new NotImplementedException();
        }

        public bool DocDeleteDocAndChildren(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoFile> DocGetFilesWithRetentionMet(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public bool DocPurgeDoc(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public bool DocAssignWorkflowItem(long currentUserID, long userOwnerID, weldeRel.Data.AldenoUser userAssigned, weldeRel.Data.AldenoDoc doc, bool track)
        {
            throw new NotImplementedException();
        }

        public bool DocFinishWorkflowItem(long currentUserID, weldeRel.Data.AldenoDoc doc)
        {
            throw new NotImplementedException();
        }

        public bool DocUntrackWorkflowItem(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public string DocGetOcrText(long currentUserId, long docId)
        {
            throw new NotImplementedException();
        }

        public bool DocRemoveFinishedWorkflowItem(long currentUserID, long docID)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Classes.Data.AldenoRecognition> DocGetAllRecognitions(long currentUserID, bool getFields)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Data.AldenoRecognition DocGetRecognitionById(long currentUserID, long recognitionId, bool getFields)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.Data.AldenoRecognition DocSaveRecognition(long currentUserID, weldeRel.Classes.Data.AldenoRecognition recognition)
        {
            throw new NotImplementedException();
        }

        public void DocDeleteRecognition(long currentUserID, long recognitionId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.AldenoRecognitionResponse DocPerformRecognition(weldeRel.Classes.AldenoRecognitionRequest request)
        {
            throw new NotImplementedException();
        }

        public long DocGetQuickBooksLink(long currentUserID, string quickBooksDocId)
        {
            throw new NotImplementedException();
        }

        public void DocSaveQuickBooksLink(long currentUserId, System.Collections.Generic.List<string> quickBooksDocIds, long docId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoProfile> DocGetQuickBooksProfiles(long currentUserId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.Workflow> GetAllWorkflows(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.WorkflowAction> GetActionsForWorkflow(long currentUserID, long workflowId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> GetConnectionsForWorkflow(long currentUserID, long workflowId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.Workflow SaveWorkflow(long currentUserID, weldeRel.Data.Workflow workflow)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.WorkflowAction> SaveWorkflowActions(long currentUserID, System.Collections.Generic.List<weldeRel.Data.WorkflowAction> actions)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> SaveWorkflowConnections(long currentUserID, System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> connections)
        {
            throw new NotImplementedException();
        }

        public void DeleteWorkflow(long currentUserID, long workflowId)
        {
            throw new NotImplementedException();
        }

        public void DeleteWorkflowActions(long currentUserID, System.Collections.Generic.List<long> actionIds)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.WorkflowInstance SaveWorkflowInstance(long currentUserID, weldeRel.Data.WorkflowInstance instance)
        {
            throw new NotImplementedException();
        }

        public void SaveWorkflowDoc(long currentUserID, weldeRel.Data.WorkflowDoc workflowDoc)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.WorkflowInstance> GetWorkflowInstancesAssignedToUser(long currentUserID, long userId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.Workflow GetWorkflowById(long currentUserID, long workflowId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.WorkflowDoc> GetWorkflowDocsForInstance(long currentUserID, long workflowInstanceId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Classes.AldenoAlert SaveAlert(long currentUserID, weldeRel.Classes.AldenoAlert alert)
        {
            throw new NotImplementedException();
        }

        public void DeleteAlert(long currentUserID, long alertId)
        {
            throw new NotImplementedException();
        }

        public weldeRel.Data.Profiling.AldenoAttribute GetAttributeByID(long currentUserID, int attributeId)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoAttribute> GetProfileAttributesForDoc(long p, long docID)
        {
            throw new NotImplementedException();
        }

        public string ServerStartInstance(int instancePort)
        {
            throw new NotImplementedException();
        }

        public bool ServerStopInstance(int instancePort)
        {
            throw new NotImplementedException();
        }

        public string ServerSaveInstanceSettings(int serverPort, string settings)
        {
            throw new NotImplementedException();
        }

        public System.Collections.Generic.List<int> ServerGetAllPossibleInstanceNumbers()
        {
            throw new NotImplementedException();
        }

        public string ServerGetInstanceByNumber(int instanceNumber)
        {
            throw new NotImplementedException();
        }

        public string ServerCreateInstance()
        {
            throw new NotImplementedException();
        }

        public bool ServerRemoveInstance(int instancePort)
        {
            throw new NotImplementedException();
        }

        public bool ServerIsClientUpdate(string clientVersion, int instancePort)
        {
            throw new NotImplementedException();
        }

        public weldeRel.ServerTask.SelnoToUpdateResponse ServerGetClientUpdate(weldeRel.ServerTask.SelnoToUpdateRequest request)
        {
            throw new NotImplementedException();
        }

        public void OcrPause(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public void OcrRun(long currentUserID)
        {
            throw new NotImplementedException();
        }

        public void ServerSetUserSuppliedDataPath(string dataPath)
        {
            throw new NotImplementedException();
        }

        public bool UserHasFeature(long userId, int featureId)
        {
            throw new NotImplementedException();
        }
    }
}
