using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Classes.Data.Backup;
using weldeRel.Classes.ServerTask;
using weldeRel.Classes.Util;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.FolderTemplates;
using weldeRel.Data.Profiling;
using weldeRel.Data.Evrinix;
using weldeRel.ServerTask;
using weldeRel.Settings;
using e4Classes;

/// <summary>
/// Manages connections to the server and performs service calls.  The client is pre-configured to have user credentials pre-set for all calls.
/// This class is partial and when it is compiled, it will be fleshed-out with methods pertaining specifically to your service.
/// </summary>
[System.Diagnostics.DebuggerStepThrough]
[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
public partial class ServerTasksClient : ClientBase<ServerTasks>
{
    /// <summary>
    /// The instance port this client is connected to.
    /// </summary>
    public int InstancePort = -1;

    /// <summary>
    /// Prevents a default instance of the <see cref="ServerTasksClient"/> class from being created.
    /// </summary>
    private ServerTasksClient()
    {
    }

    #region wcf

    public static ServerTasksClient CreateClient(IPAddress serverAddress, int serverPort)
    {
        return CreateClient(serverAddress.ToString(), serverPort);
    }

    public static ServerTasksClient CreateClient(string serverAddress, int serverPort)
    {
        var endPoint = new EndpointAddress(new Uri(string.Format("net.tcp://{0}:{1}/ServerTasks", 
            serverAddress, 
            serverPort)), EndpointIdentity.CreateDnsIdentity("AldenoServer") );
        var client = new ServerTasksClient(AldenoBindingFactory.CreateCustomEncryptionBinding(), endPoint);


        foreach (var op in client.Endpoint.Contract.Operations)
        {
            var dataContractBehavior =
            op.Behaviors.Find<DataContractSerializerOperationBehavior>();
            if (dataContractBehavior != null)
            {
                dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
            }
        }

        
        client.InstancePort = serverPort;

        return client;
    }

    private ServerTasksClient(string endpointConfigurationName) :
        base(endpointConfigurationName)
    {
    }

    private ServerTasksClient(string endpointConfigurationName, string remoteAddress) :
        base(endpointConfigurationName, remoteAddress)
    {
    }

    private ServerTasksClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
        base(endpointConfigurationName, remoteAddress)
    {
    }

    private ServerTasksClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
        base(binding, remoteAddress)
    {
    }

    #endregion

    #region port

    public string ServerSaveInstanceSettings(int serverPort, string settings)
    {
        return Channel.ServerSaveInstanceSettings(serverPort, settings);
    }
   
    public System.Collections.Generic.List<int> ServerGetAllPossibleInstanceNumbers()
    {
        return Channel.ServerGetAllPossibleInstanceNumbers();
    }

    public string ServerGetInstanceByNumber(int instanceNumber)
    {
        return Channel.ServerGetInstanceByNumber(instanceNumber);
    }

    public bool ServerStopInstance(int instancePort)
    {
        return Channel.ServerStopInstance(instancePort);
    }

    public string ServerStartInstance(int instancePort)
    {
        return Channel.ServerStartInstance(instancePort);
    }

    public string ServerCreateInstance()
    {
        return Channel.ServerCreateInstance();
    }

    public bool ServerRemoveInstance(int instancePort)
    {
        return Channel.ServerRemoveInstance(instancePort);
    }

    #endregion

    #region Email Notification
        public void SendEmailMessage(string subject, AldenoSystemMessage message)
        {
          Channel.SendEmailMessage(AldenoUser.Current.UserID, subject, message);
        }

    #endregion

    #region RightSignature Integration

        public string SendDocumentToRightSignature(long docId)
        {
           return Channel.SendDocumentToRightSignature(AldenoUser.Current.UserID, docId);
        }

        public string AccountStatus()
        {
            return Channel.AccountStatus(AldenoUser.Current.UserID);
        }

        public bool SetupAccount()
        {
            return Channel.SetupAccount(AldenoUser.Current.UserID);
        }

        public string Templates(Int32 page)
        {
            return Channel.Templates(AldenoUser.Current.UserID, page);
        }

        public string BuildNewDocumentFromTemplate(string templateGuid)
        {
            return Channel.BuildNewDocumentFromTemplate(AldenoUser.Current.UserID, templateGuid);
        }

        public string BuildNewTemplate()
        {
            return Channel.BuildNewTemplate(AldenoUser.Current.UserID);
        }

        public string SignedDocumentList(int page)
        {
            return Channel.SignedDocumentList(AldenoUser.Current.UserID, page);
        }

        public void AutoStoreSignedDocuments()
        {
            Channel.AutoStoreSignedDocuments(AldenoUser.Current.UserID);
        }

        public AldenoFile StoreSignedDocument(AldenoFile file, string xmlData)
        {
            return Channel.StoreSignedDocument(AldenoUser.Current.UserID, file, xmlData);
        }

    #endregion

    #region MelreRa

        public void ExportFileToMelreRa(string authToken, AldenoFile file, int sdFileId, string password, string fileUniqueId)
        {
            Channel.ExportFileToMelreRa(AldenoUser.Current.UserID, authToken, file, sdFileId, password, fileUniqueId);
        }

        public void ImportMelreRaFile(string fileUniqueId, string authToken, AldenoMelreRaFile file, long destinationParentID, System.Collections.Generic.List<AldenoDocPermissions> permissions, string sdAdminName)
        {
            Channel.ImportMelreRaFile(AldenoUser.Current.UserID, fileUniqueId, authToken, file, destinationParentID, permissions, sdAdminName);
        }

        public void CancelMelreRaFileExport(string fileId)
        {
            Channel.CancelMelreRaFileExport(AldenoUser.Current.UserID, fileId);
        }

        public int GetFileExportToMelreRaStatus(string fileId)
        {
           return Channel.GetFileExportToMelreRaStatus(AldenoUser.Current.UserID, fileId);
        }

        public int GetMelreRaFileImportStatus(string fileId)
        {
            return Channel.GetMelreRaFileImportStatus(AldenoUser.Current.UserID, fileId);
        }

        public AldenoMelreRaFolder DocGetMelreRaFolder(long drawerID)
        {
          return  Channel.DocGetMelreRaFolder(AldenoUser.Current.UserID, drawerID);
        }

        public AldenoMelreRaFolder DocSaveMelreRaFolder(AldenoMelreRaFolder folder)
        {
            return Channel.DocSaveMelreRaFolder(AldenoUser.Current.UserID, folder);
        }

        public bool DocDeleteMelreRaFolder(long drawerID, long cabinetID)
        {
            return Channel.DocDeleteMelreRaFolder(AldenoUser.Current.UserID, drawerID, cabinetID);
        }

        public weldeRel.GUI.Client.AldenoShareFileFolder DocGetShareFileFolder(long drawerID)
        {
            return Channel.DocGetShareFileFolder(AldenoUser.Current.UserID, drawerID);
        }

        public weldeRel.GUI.Client.AldenoShareFileFolder DocCreateShareFileFolder(weldeRel.GUI.Client.AldenoShareFileFolder folder)
        {
            return Channel.DocCreateShareFileFolder(AldenoUser.Current.UserID, folder);
        }

        public void DocImportShareFile(string fileGuid, long destinationID)
        {
            Channel.DocImportShareFile(AldenoUser.Current.UserID, fileGuid, destinationID);
        }

        public void DocImportShareFolder(string folderGuid, long destinationID)
        {
            Channel.DocImportShareFolder(AldenoUser.Current.UserID, folderGuid, destinationID);
        }

        public int DocGetShareFileImportStatus(string fileID)
        {
            return Channel.DocGetShareFileImportStatus(AldenoUser.Current.UserID, fileID);
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoCabinet> CabinetsRetrieve(System.Collections.Generic.List<long> cabinetIDs)
        {
            return Channel.CabinetsRetrieve(AldenoUser.Current.UserID, cabinetIDs);
        }

        public weldeRel.Data.AldenoDirectoriesAndFiles DocGetChildrenByParentBatch(System.Collections.Generic.List<long> parentDocIDs, bool applyPermissions)
        {
            return Channel.DocGetChildrenByParentBatch(AldenoUser.Current.UserID, parentDocIDs, applyPermissions);
        }

        public bool DocSavePermissionsBatch(System.Collections.Generic.List<long> docIDs, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions)
        {
            return Channel.DocSavePermissionsBatch(AldenoUser.Current.UserID, docIDs, permissions);
        }

        public System.Collections.Generic.List<string> PushDownPermissions(System.Collections.Generic.List<weldeRel.Data.AldenoDoc> docs, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions)
        {
            return Channel.PushDownPermissions(AldenoUser.Current.UserID, docs, permissions);
        }

        public void UserSaveProperties(long userID, string propertiesXml)
        {
            Channel.UserSaveProperties(AldenoUser.Current.UserID, userID, propertiesXml);
        }

        public bool ServerLegacyViewerValid()
        {
            return Channel.ServerLegacyViewerValid(AldenoUser.Current.UserID);
        }

        public void UpdateRetentionItems()
        {
            Channel.UpdateRetentionItems(AldenoUser.Current.UserID);
        }

        public string SDGetUtopiaMfaToken()
        {
            return Channel.SDGetUtopiaMfaToken(AldenoUser.Current.UserID);
        }

        public weldeRel.Data.AldenoDocusignUser DocusignLogIn(string userName, string password)
        {
            return Channel.DocusignLogIn(AldenoUser.Current.UserID, userName, password);
        }

        public bool DocusignLogOut()
        {
            return Channel.DocusignLogOut(AldenoUser.Current.UserID);
        }

        public string DocusignSendDocument(long docID)
        {
            return Channel.DocusignSendDocument(AldenoUser.Current.UserID, docID);
        }

        public System.Collections.Generic.List<weldeRel.Data.AldenoDocusignEnvelope> DocusignGetEnvelopes()
        {
            return Channel.DocusignGetEnvelopes(AldenoUser.Current.UserID);
        }

        /// <summary>
        /// The server stores the envelope's signed documents under the folder docID.
        /// </summary>
        public void DownloadEnvelopeDocs(weldeRel.Data.AldenoDocusignEnvelope envelope, long docID)
        {
            Channel.DownloadEnvelopeDocs(AldenoUser.Current.UserID, envelope, docID);
        }

        public string GetDocusignTemplateUrl(string templateID)
        {
            return Channel.GetDocusignTemplateUrl(AldenoUser.Current.UserID, templateID);
        }

        public void DocSendToShareFile(long[] docIDs, string folderGuid)
        {
            Channel.DocSendToShareFile(AldenoUser.Current.UserID, docIDs, folderGuid);
        }

        public string ShareFileSendFileWithLink(int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, long[] docIDs, string folderGuid)
        {
            return Channel.ShareFileSendFileWithLink(AldenoUser.Current.UserID, maxDownloads, requireSecurity, notify, expirationMinutes, docIDs, folderGuid);
        }

        public bool ShareFileSendFileWithEmail(string subject, string message, System.Collections.Generic.List<string> recipients, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, long[] docIDs, string folderGuid)
        {
            return Channel.ShareFileSendFileWithEmail(AldenoUser.Current.UserID, subject, message, recipients, maxDownloads, requireSecurity, notify, expirationMinutes, docIDs, folderGuid);
        }

        public string ShareFileRequestWithLink(int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, string folderGuid)
        {
            return Channel.ShareFileRequestWithLink(AldenoUser.Current.UserID, maxDownloads, requireSecurity, notify, expirationMinutes, folderGuid);
        }

        public bool ShareFileRequestWithEmail(string subject, string body, System.Collections.Generic.List<string> recipients, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, string folderGuid)
        {
            return Channel.ShareFileRequestWithEmail(AldenoUser.Current.UserID, subject, body, recipients, maxDownloads, requireSecurity, notify, expirationMinutes, folderGuid);
        }

        public System.Collections.Generic.List<SdFolder> GetMelreRaDrawersByAccount(string authToken)
        {
            return Channel.GetMelreRaDrawersByAccount(AldenoUser.Current.UserID, authToken);
        }

        public System.Collections.Generic.List<SdAccountLogin> GetMelreRaAccountsByCredentials(string username, string password)
        {
            return Channel.GetMelreRaAccountsByCredentials(AldenoUser.Current.UserID, username, password);
        }

    public AldenoMelreRaAccountData GetAldenoMelreRaAccountData(SdAccountLogin login)
    {
      return Channel.GetAldenoMelreRaAccountData(AldenoUser.Current.UserID, login);
    }

    public System.Collections.Generic.List<SdUserGroupInfo> GetMelreRaAccountAdminGroups(string authToken)
    {
      return Channel.GetMelreRaAccountAdminGroups(AldenoUser.Current.UserID, authToken);
    }

    public SdGuestUser CreateMelreRaGuestUser(string authToken, SdNewGuestUser newGuestUser)
    {
      return Channel.CreateMelreRaGuestUser(AldenoUser.Current.UserID, authToken, newGuestUser);
    }

    public string GetMelreRaFolderMappingIdentifier(string authToken, int foldeId)
    {
      return Channel.GetMelreRaFolderMappingIdentifier(AldenoUser.Current.UserID, authToken, foldeId);
    }

    public SdFile MelreRaCreateFile(string authToken, SdFileUpload fileUpload)
    {
        return Channel.MelreRaCreateFile(AldenoUser.Current.UserID, authToken, fileUpload);
    }

    public SdFolder GetMelreRaFolderByMappingIdentifier(string authToken, string mappingUid)
    {
      return Channel.GetMelreRaFolderByMappingIdentifier(AldenoUser.Current.UserID, authToken, mappingUid);
    }

    public SdFolder GetMelreRaFolderById(string authToken, int folderId)
    {
      return Channel.GetMelreRaFolderById(AldenoUser.Current.UserID, authToken, folderId);
    }

    public System.Collections.Generic.List<SdFolder> GetMelreRaFoldersByParentId(string authToken, int folderId)
    {
       return Channel.GetMelreRaFoldersByParentId(AldenoUser.Current.UserID, authToken, folderId);
    }

    public System.Collections.Generic.List<SdGuestUser> GetMelreRaGuestUsersByAccount(string authToken)
    {
      return Channel.GetMelreRaGuestUsersByAccount(AldenoUser.Current.UserID, authToken);
    }

    public SdGuestUser GetMelreRaGuestUserByLoginId(string authToken, int loginId)
    {
      return Channel.GetMelreRaGuestUserByLoginId(AldenoUser.Current.UserID, authToken, loginId);
    }

    public string GetMelreRaFileExportError(string fileId)
    {
        return Channel.GetMelreRaFileExportError(AldenoUser.Current.UserID, fileId);
    }

    public SdAdminUser GetMelreRaAccountPermissions(string authToken, int loginId)
    {
        return Channel.GetMelreRaAccountPermissions(AldenoUser.Current.UserID, authToken, loginId);
    }

    public string GetImportFromMelreRaError(string fileId)
    {
        return Channel.GetImportFromMelreRaError(AldenoUser.Current.UserID, fileId);
    }
    public bool RemapMelreRaMappingsByLogin(string authToken, string accountUid)
    {
        return Channel.RemapMelreRaMappingsByLogin(AldenoUser.Current.UserID, authToken, accountUid);
    }

    #endregion

    #region Evrinix end points

    #region EvrinixAccess

    public System.Collections.Generic.List<EvrinixPackage> EvrinixSearchForPackages(string searchText)
    {
        return Channel.EvrinixSearchForPackages(AldenoUser.Current.UserID, searchText);
    }

    public EvrinixPackage EvrinixAddFilesToExsistingPackage(EvrinixPackage sfp)
    {
        return Channel.EvrinixAddFilesToExsistingPackage(AldenoUser.Current.UserID, sfp);
    }

    public System.Collections.Generic.List<EvrinixPackage> EvrinixGetAllPackagesForDisplay()
    {
        return Channel.EvrinixGetAllPackagesForDisplay(AldenoUser.Current.UserID);
    }

    public string EvrinixGetUpdateOnSimpleFilePackages()
    {
        return Channel.EvrinixGetUpdateOnSimpleFilePackages(AldenoUser.Current.UserID);
    }

    public string EvrinixGetUpdateOnEvriNixPackage(long packageId)
    {
        return Channel.EvrinixGetUpdateOnEvriNixPackage(AldenoUser.Current.UserID, packageId);
    }

    public string EvrinixRemoveFromEvriNix(EvrinixPackage sfp)
    {
        return Channel.EvrinixRemoveFromEvriNix(AldenoUser.Current.UserID, sfp);
    }

    public bool EvrinixSendToSimpilfile(EvrinixPackage sfp)
    {
        return Channel.EvrinixSendToSimpilfile(AldenoUser.Current.UserID, sfp);
    }
    #endregion

    #endregion

    #region audit log end points

    public bool AuditAddLog(AldenoAuditLogItem item, AldenoAuditLogAction action, string detail)
    {
        return Channel.AuditAddLog(AldenoUser.Current.UserID, item, action, detail);
    }

    public bool AuditAddDocLog(long docID, long cabinetID, AldenoAuditLogItem item, AldenoAuditLogAction action, string detail)
    {
        return Channel.AuditAddDocLog(AldenoUser.Current.UserID, docID, cabinetID, item, action, detail);
    }

    public bool AuditAddCabinetLog(long cabinetID, AldenoAuditLogItem item, AldenoAuditLogAction action, string detail)
    {
        return Channel.AuditAddCabinetLog(AldenoUser.Current.UserID, cabinetID, item, action, detail);
    }

    public int GetBackUpAuditLogCount()
    {
      return Channel.GetBackUpAuditLogCount(AldenoUser.Current.UserID);
    }
    public System.Collections.Generic.List<AldenoAuditLog> AuditGetLogs(System.DateTime startLogDate, System.DateTime endLogDate, 
        AldenoAuditLogItem item, long docID, long cabinetID, 
        System.Collections.Generic.List<long> userIDs,System.Collections.Generic.List<long>itemActionValues)
    {
        return Channel.AuditGetLogs(AldenoUser.Current.UserID, startLogDate, endLogDate, item, docID, cabinetID, userIDs,itemActionValues);
    }
    public System.Collections.Generic.List<AldenoAuditLog> AuditGetPagedLogs(System.DateTime startLogDate, System.DateTime endLogDate,
        AldenoAuditLogItem item, long docID, long cabinetID,
        System.Collections.Generic.List<long> userIDs, System.Collections.Generic.List<long> itemActionValues,int page,int amountToShow)
    {
        return Channel.AuditGetPagedLogs(AldenoUser.Current.UserID, startLogDate, endLogDate, item, docID, cabinetID, userIDs,itemActionValues, page, amountToShow);
    }

    public System.Collections.Generic.List<AldenoActionReason> AuditGetReasons()
    {
        return Channel.AuditGetReasons(AldenoUser.Current.UserID);
    }

    public long AuditAddReason(string reason)
    {
        return Channel.AuditAddReason(AldenoUser.Current.UserID, reason);
    }

    public bool AuditDeleteReason(long reasonID)
    {
        return Channel.AuditDeleteReason(AldenoUser.Current.UserID, reasonID);
    }
  #endregion

    #region cloudview backup
    public System.Collections.Generic.List<BackupQueueItem> GetCurrentBackupQueue(int page, int queueCurrentViewLimit)
    {
        return Channel.GetCurrentBackupQueue(AldenoUser.Current.UserID, page, queueCurrentViewLimit);
    }

    public int GetBackupQueueCount()
    {
        return Channel.GetBackupQueueCount(AldenoUser.Current.UserID);
    }

    public BackupSettings BackupGetSettings()
    {
        return Channel.BackupGetSettings(AldenoUser.Current.UserID);
    }

    public bool BackupSaveSettings(BackupSettings settings)
    {
        return Channel.BackupSaveSettings(AldenoUser.Current.UserID, settings);
    }

    public void InitializeCloudViewBackup(bool cleanPreviousBackup)
    {
        Channel.InitializeCloudViewBackup(AldenoUser.Current.UserID, cleanPreviousBackup);
    }

    public InitBackupResult GetInitialBackupResult()
    {
        return Channel.GetInitialBackupResult(AldenoUser.Current.UserID);
    }

    public bool PurgeCloudViewAccount()
    {
        return Channel.PurgeCloudViewAccount(AldenoUser.Current.UserID);
    }

    public bool ClearBackupQueue()
    {
        return Channel.ClearBackupQueue(AldenoUser.Current.UserID);
    }

    public void BackupItem(long docId, bool isNew)
    {
        Channel.BackupItem(AldenoUser.Current.UserID, docId, isNew);
    }

    public bool RemoveDocumentFromQueue(long docID)
    {
        return Channel.RemoveDocumentFromQueue(AldenoUser.Current.UserID, docID);
    }

    public bool DeleteBackupActions(long docID)
    {
        return Channel.DeleteBackupActions(AldenoUser.Current.UserID, docID);
    }

    public bool RetryAllBackupQueuedItems()
    {
        return Channel.RetryAllBackupQueuedItems(AldenoUser.Current.UserID);
    }

    public bool RetryBackupQueuedItem(long itemId)
    {
        return Channel.RetryBackupQueuedItem(AldenoUser.Current.UserID, itemId);
    }

    public bool RemoveQueuedItem(long itemId)
    {
        return Channel.RemoveBackupQueuedItem(AldenoUser.Current.UserID ,itemId);
    }

    public bool IsInitialBackupRunning()
    {
        return Channel.IsInitialBackupRunning(AldenoUser.Current.UserID);
    }
    #endregion


    #region searching

    public AldenoSearchProfile[] SearchGetAllProfiles()
    {
        return Channel.SearchGetAllProfiles(AldenoUser.Current.UserID);

    }

    public AldenoSearchProfile SearchGetAllAttributesInProfile()
    {
        return Channel.SearchGetAllAttributesInProfile(AldenoUser.Current.UserID);
    }

    public AldenoDirectoriesAndFiles Search(AldenoSearch search, SearchTypes searchType, bool ignoreAttributes)
    {
        return Channel.Search(AldenoUser.Current.UserID, search, searchType, ignoreAttributes);
    }
    #endregion

    #region templates
    public Template TemplateGetByID(long Tid)
    {
        return Channel.TemplateGetByID(AldenoUser.Current.UserID, Tid);
    }

    public TemplateLibrary TemplateLibraryGetByID(long Tid)
    {
        return Channel.TemplateLibraryGetByID(AldenoUser.Current.UserID, Tid);
    }

    public Template TemplateSave(Template nTemp, long CabID)
    {
        return Channel.TemplateSave(AldenoUser.Current.UserID, nTemp, CabID);
    }

	public TemplateLibrary TemplateLibrarySave(TemplateLibrary nLib)
    {
        return Channel.TemplateLibrarySave(AldenoUser.Current.UserID, nLib);
    }

    public System.Collections.Generic.List<Template> TemplateGetActive(long CabID)
    {
        return Channel.TemplateGetActive(AldenoUser.Current.UserID, CabID);
    }

    public System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<Template>> TemplateGetActiveTemplates(System.Collections.Generic.List<long> cabinetIds)
    {
        return Channel.TemplateGetActiveTemplates(AldenoUser.Current.UserID, cabinetIds);
    }

    public System.Collections.Generic.List<TemplateLibrary> TemplateLibraryGetLibraryList(bool IncludeInactive)
    {
        return Channel.TemplateLibraryGetLibraryList(AldenoUser.Current.UserID, IncludeInactive);
    }

    public void TemplateSaveCabinetsActiveLibs(long cabID, System.Collections.Generic.List<long> tids)
    {
        Channel.TemplateSaveCabinetsActiveLibs(AldenoUser.Current.UserID, cabID, tids);
    }

    public void TemplateLibraryShred(long LID)
    {
        Channel.TemplateLibraryShred(AldenoUser.Current.UserID, LID);
    }

    public void TemplateShred(long Tid)
    {
        Channel.TemplateShred(AldenoUser.Current.UserID, Tid);
    }

    public System.Collections.Generic.List<AldenoPredefinedName> TemplateGetDefinedWords(string nodes)
    {
        return Channel.TemplateGetDefinedWords(AldenoUser.Current.UserID, nodes);
    }

    #endregion

    #region cabinet
    public AldenoCabinet[] CabinetGetList(bool applyPermissions, GetCabinetsOption getOption)
    {
        return Channel.CabinetGetList(AldenoUser.Current.UserID, applyPermissions, getOption);
    }

    public AldenoCabinet CabinetSaveToDB(AldenoCabinet cabinet)
    {
        return Channel.CabinetSaveToDB(AldenoUser.Current.UserID, cabinet);
    }

    public bool CabinetDelete(AldenoCabinet cabinet)
    {
        return Channel.CabinetDelete(AldenoUser.Current.UserID, cabinet);
    }

    public AldenoCabinet CabinetRetrieve(long cabinetID)
    {
        return Channel.CabinetRetrieve(cabinetID, AldenoUser.Current.UserID);
    }

    public System.Collections.Generic.List<AldenoCabinetPermissions> CabinetGetPermissions(long cabinetID)
    {
        return Channel.CabinetGetPermissions(AldenoUser.Current.UserID, cabinetID); 
    }

    public bool CabinetSavePermissions(long cabinetID, System.Collections.Generic.List<AldenoCabinetPermissions> permissions)
    {
        return Channel.CabinetSavePermissions(AldenoUser.Current.UserID, cabinetID, permissions);  
    }

    public bool CabinetAddAllFilesToOcrQueue(long cabId)
    {
        return Channel.CabinetAddAllFilesToOcrQueue(AldenoUser.Current.UserID, cabId);
    }

    public bool CabinetAddAllFilesToFtsQueue(long cabId)
    {
        return Channel.CabinetAddAllFilesToFtsQueue(AldenoUser.Current.UserID, cabId);
    }

    public System.Collections.Generic.List<AldenoCabinet> CabinetGetDeleted()
    {
        return Channel.CabinetGetDeleted(AldenoUser.Current.UserID);
    }

    public bool CabinetBatchRestore(System.Collections.Generic.List<long> cabIDs)
    {
        return Channel.CabinetBatchRestore(AldenoUser.Current.UserID, cabIDs);
    }

    public bool CabinetBatchPurge(System.Collections.Generic.List<long> cabIDs)
    {
        return Channel.CabinetBatchPurge(AldenoUser.Current.UserID, cabIDs);   
    }

    public string CabinetGetPathWhenEmpty()
    {
        return Channel.CabinetGetPathWhenEmpty(AldenoUser.Current.UserID);
    }

    public System.Collections.Generic.List<AldenoCabinetStatistics> CabinetGetAllStatistics()
    {
        return Channel.CabinetGetAllStatistics(AldenoUser.Current.UserID);
    }

    #endregion

    #region docs
    public System.Collections.Generic.List<AldenoDrawer> DocGetAllDrawersByCabinet(long cabinetID, string filterText,
        bool checkUserPermissions, bool limitResults)
    {
        return Channel.DocGetAllDrawersByCabinet(AldenoUser.Current.UserID ,cabinetID, filterText, checkUserPermissions, limitResults);
    }

    public System.Collections.Generic.List<AldenoDrawer> DocGetAllDrawersByCabinet(long cabinetID, string filterText,
        bool checkUserPermissions)
    {

        return DocGetAllDrawersByCabinet(cabinetID, filterText, checkUserPermissions, false);

    }

    public System.Collections.Generic.List<AldenoDrawer> DocGetSetOfDrawersByCabinet(long cabinetID, string filterText,
        bool checkUserPermissions, int setOfDrawers, int limit)
    {
        return Channel.DocGetSetOfDrawersByCabinet(AldenoUser.Current.UserID, cabinetID, filterText, checkUserPermissions,
            setOfDrawers, limit);
    }

    public System.Collections.Generic.List<AldenoAttribute> GetProfileAttributesByID(long profileID)
    {
        return Channel.GetProfileAttributesByID(AldenoUser.Current.UserID, profileID);
    }

    public AldenoDirectory DocSaveDirectoryToDB(AldenoDirectory directory)
    {
        return Channel.DocSaveDirectoryToDB(AldenoUser.Current.UserID, directory);
    }

    public void DocApplyTemplatesDirectory(AldenoDirectory directory, System.Collections.Generic.List<long> tids, bool overwritePermissions)
    {
        Channel.DocApplyTemplatesDirectory(directory, tids, overwritePermissions, AldenoUser.Current.UserID);
    }

    public void DocApplyTemplatesDrawer(AldenoDrawer drawer, System.Collections.Generic.List<long> tids, bool overwritePermissions)
    {
        Channel.DocApplyTemplatesDrawer(drawer, tids, overwritePermissions, AldenoUser.Current.UserID);
    }

    public void DocRemoveTemplatesDrawer(AldenoDirectory document, System.Collections.Generic.List<long> tids, bool removeFiles)
    {
        Channel.DocRemoveTemplatesDrawer(document, tids, AldenoUser.Current.UserID, removeFiles);
    }

    public void DocRemoveTemplatesMass(long cabinetId, System.Collections.Generic.List<long> tids, bool removeFiles)
    {
        Channel.DocRemoveTemplatesMass(cabinetId, tids, AldenoUser.Current.UserID, removeFiles);
    }

    public void CabinetRemoveEmptyDrawers(long cabinetId)
    {
        Channel.CabinetRemoveEmptyDrawers(cabinetId, AldenoUser.Current.UserID);
    }

    public string DocMassApplyTemplatesByDrawerID(System.Collections.Generic.List<long> templateIds,
        System.Collections.Generic.List<long> drawerIDs, bool overwritePermissions, bool checkForExistingFolders)
    {
        return Channel.DocMassApplyTemplatesByDrawerID(AldenoUser.Current.UserID, templateIds, drawerIDs,
            overwritePermissions, checkForExistingFolders);
    }

    public string DocMassApplyTemplates(System.Collections.Generic.List<long> templateIds, long cabinetId,
        bool overwritePermissions, bool checkForExistingFolders)
    {
        return Channel.DocMassApplyTemplates(AldenoUser.Current.UserID, templateIds, cabinetId, overwritePermissions,
            checkForExistingFolders);
    }

    public int DocGetMassApplyTemplatesProgress(string jobCode)
    {
        return Channel.DocGetMassApplyTemplatesProgress(AldenoUser.Current.UserID, jobCode);
    }

    public int DocGetMassApplyTemplateByDrawerIDsProgress(string jobCode)
    {
        return Channel.DocGetMassApplyTemplateByDrawerIDsProgress(AldenoUser.Current.UserID, jobCode);
    }

    public AldenoDrawer DocSaveDrawerToDB(AldenoDrawer drawer)
    {
        return Channel.DocSaveDrawerToDB(drawer, AldenoUser.Current.UserID);
    }

    public AldenoFile DocSaveFileToDB(AldenoFile file)
    {
        return Channel.DocSaveFileToDB(file, AldenoUser.Current.UserID);
    }

    public AldenoDirectory[] DocGetDirectoriesByParent(long parentDocID)
    {
        return Channel.DocGetDirectoriesByParent(
        parentDocID, AldenoUser.Current.UserID);
    }

    public AldenoFile[] DocGetFilesByParent(long parentDocID)
    {
        return Channel.DocGetFilesByParent(
        parentDocID, AldenoUser.Current.UserID);
    }

    public AldenoDirectoriesAndFiles DocGetChildrenByParent(long parentDocID, bool applyPermissions)
    {
        return Channel.DocGetChildrenByParent(parentDocID, AldenoUser.Current.UserID, applyPermissions);
    }

    public AldenoFileMessage DocStoreFile(AldenoFileStream data)
    {
        return Channel.DocStoreFile(data);
    }

    public AldenoFileStream DocGetFile(AldenoFileMessage message)
    {
        return Channel.DocGetFile(message);
    }

    public bool DocDeleteDirectory(AldenoDirectory directory)
    {
        return Channel.DocDeleteDirectory(directory, AldenoUser.Current.UserID);
    }

    public bool DocDeleteDrawer(AldenoDrawer drawer)
    {
        return Channel.DocDeleteDrawer(drawer, AldenoUser.Current.UserID);
    }

    public bool DocDeleteFile(AldenoFile file)
    {

        return Channel.DocDeleteFile(file, AldenoUser.Current.UserID);
    }

    public AldenoDoc DocMoveItem(AldenoDoc doc, long destinationparentID, MoveType moveType, System.Collections.Generic.List<AldenoDocPermissions> permissions)
    {
        return DocMoveItem(doc, destinationparentID, moveType, true, permissions);
    }

    public AldenoDoc DocMoveItem(AldenoDoc doc, long destinationParentID, MoveType moveType, bool copyChildren, System.Collections.Generic.List<AldenoDocPermissions> permissions)
    {
        return Channel.DocMoveItem(AldenoUser.Current.UserID, doc, destinationParentID, moveType, copyChildren, permissions);
    }

    public AldenoProfile DocSaveProfile(AldenoProfile profile)
    {
        return Channel.DocSaveProfile(AldenoUser.Current.UserID, profile);
    }

    public System.Collections.Generic.List<AldenoProfile> DocGetAllProfiles()
    {
        return Channel.DocGetAllProfiles(AldenoUser.Current.UserID);
    }

    public AldenoProfile DocGetProfileData(long docID, long backupProfileID)
    {
        return Channel.DocGetProfileData(AldenoUser.Current.UserID, docID, backupProfileID);

    }

    public System.Collections.Generic.List<AldenoProfile> DocGetProfileDataList(System.Collections.Generic.List<long> docIDs)
    {
        return Channel.DocGetProfileDataList(AldenoUser.Current.UserID, docIDs);
    }

    public AldenoFile DocGetAldenoFile(long docID)
    {
        return Channel.DocGetAldenoFile(docID, AldenoUser.Current.UserID);
    }

    public string DocGetLogicalPath(long docID, bool includeDocName = false)
    {
        return Channel.DocGetLogicalPath(AldenoUser.Current.UserID, docID, includeDocName);
    }

    public AldenoDrawer DocGetDocParentDrawer(long docID)
    {
        return Channel.DocGetDocParentDrawer(AldenoUser.Current.UserID, docID);
    }


    public bool DocSaveProfileData(AldenoProfile docProfile)
    {
        return Channel.DocSaveProfileData(docProfile, AldenoUser.Current.UserID);
    }

    public AldenoAttribute DocSaveAttribute(AldenoAttribute attribute)
    {
        return Channel.DocSaveAttribute(AldenoUser.Current.UserID, attribute);
    }

    public AldenoAttribute[] DocGetAllAttributes()
    {
        return Channel.DocGetAllAttributes(AldenoUser.Current.UserID);
    }

    public System.Collections.Generic.List<AldenoAttribute> GetAllDocAttributes(long docID)
    {
        return Channel.GetProfileAttributesForDoc(AldenoUser.Current.UserID, docID);
    }

    public bool DocDeleteProfile(long profileID)
    {
        return Channel.DocDeleteProfile(AldenoUser.Current.UserID, profileID);
    }

    public AldenoProfile GetProfile(long profileID)
    {
        return Channel.GetProfile(AldenoUser.Current.UserID, profileID);
    }

    public AldenoProfile GetProfileByName(string displayName)
    {
        return Channel.GetProfileByName(AldenoUser.Current.UserID, displayName);
    }

    public bool DocDeleteAttribute(long attributeID)
    {
        return Channel.DocDeleteAttribute(AldenoUser.Current.UserID, attributeID);
    }

    public AldenoDrawer DocMoveDrawer(AldenoDrawer drawer, long destinationCabinetID, MoveType moveType, System.Collections.Generic.List<AldenoDocPermissions> permissions)
    {
        return DocMoveDrawer(drawer, destinationCabinetID, moveType, true, permissions);
    }

    public AldenoDrawer DocMoveDrawer(AldenoDrawer drawer, long destinationCabinetID, MoveType moveType, bool copyChildren, System.Collections.Generic.List<AldenoDocPermissions> permissions)
    {
        return Channel.DocMoveDrawer(AldenoUser.Current.UserID, drawer, destinationCabinetID, moveType, copyChildren, permissions);
    }

    public AldenoDocPermissions[] DocGetPermissions(long docID)
    {
        return Channel.DocGetPermissions(AldenoUser.Current.UserID, docID);
    }

    public bool DocSavePermissions(long docID, System.Collections.Generic.List<AldenoDocPermissions> permissions)
    {
        return Channel.DocSavePermissions(AldenoUser.Current.UserID, docID, permissions);
    }

    public AldenoDoc DocGetAldenoDoc(long docID)
    {
        return Channel.DocGetAldenoDoc(docID, AldenoUser.Current.UserID);
    }

    /// <summary>
    /// This was necessary since in this service many methods grab the current user,
    /// however the Evrinix process needed to run with admin permissions
    /// </summary>
    public AldenoDoc DocGetAldenoDocForEvrinix(long docID, int adminUser)
    {
        return Channel.DocGetAldenoDoc(docID, adminUser);
    }


    public AldenoDirectory DocGetAldenoDirectory(long docID)
    {
        return Channel.DocGetAldenoDirectory(docID, AldenoUser.Current.UserID);
    }

    public AldenoDrawer DocGetAldenoDrawer(long docID)
    {
        return Channel.DocGetAldenoDrawer(docID, AldenoUser.Current.UserID);
    }

    public AldenoDirectoriesAndFiles DocSearchQuick(string searchText, long cabinetID)
    {
        return Channel.DocSearchQuick(searchText, cabinetID, AldenoUser.Current.UserID);
    }

    public AldenoDirectoriesAndFiles DocGetDeletedDirectoryChildren(long directoryID)
    {
        return Channel.DocGetDeletedDirectoryChildren(AldenoUser.Current.UserID, directoryID);
    }

    public AldenoDirectoriesAndFiles DocGetDeletedCabinetChildren(long cabinetID)
    {
        return Channel.DocGetDeletedCabinetChildren(AldenoUser.Current.UserID, cabinetID);
    }

    public bool DocBatchRestoreDeletedItems(System.Collections.Generic.List<long> docIDs)
    {
        return Channel.DocBatchRestoreDeletedItems(AldenoUser.Current.UserID, docIDs);
    }

    public bool DocBatchPurgeDeletedItems(System.Collections.Generic.List<long> docIDs)
    {
        return Channel.DocBatchPurgeDeletedItems(AldenoUser.Current.UserID, docIDs);
    }

    public AldenoDirectoriesAndFiles DocGetAllNonPurgedDrawersByCabinet(long cabinetID)
    {
        return Channel.DocGetAllNonPurgedDrawersByCabinet(AldenoUser.Current.UserID, cabinetID);
    }

    public AldenoDirectoriesAndFiles DocGetAllNonPurgedChildrenByParent(long parentID)
    {
        return Channel.DocGetAllNonPurgedChildrenByParent(AldenoUser.Current.UserID, parentID);
    }

    public bool DocDeleteDocAndChildren(long docID)
    {
        return Channel.DocDeleteDocAndChildren(AldenoUser.Current.UserID, docID);
    }

    public System.Collections.Generic.List<FileSession> DocGetFileSessions()
    {
        return Channel.DocGetFileSessions(AldenoUser.Current.UserID);
    }

    public bool DocReleaseFileByDocID(long docID)
    {
        return Channel.DocReleaseFileByDocID(AldenoUser.Current.UserID, docID);
    }

    public bool DocReleaseFilesByUser(string userName)
    {
        return Channel.DocReleaseFilesByUserSession(AldenoUser.Current.UserID, userName);
    }

    public System.Collections.Generic.List<AldenoFile> DocGetFilesWithRetentionMet()
    {
        return Channel.DocGetFilesWithRetentionMet(AldenoUser.Current.UserID);
    }

    public bool DocPurgeDoc(long docID)
    {
        return Channel.DocPurgeDoc(AldenoUser.Current.UserID, docID);
    }

    public AldenoComment DocSaveComment(AldenoComment comment)
    {
        return Channel.DocSaveComment(AldenoUser.Current.UserID, comment);
    }

    public bool DocDeleteComment(AldenoComment comment)
    {
        return Channel.DocDeleteComment(AldenoUser.Current.UserID, comment);
    }

    public System.Collections.Generic.List<AldenoComment> DocGetAllCommentsByDoc(long docID)
    {
        return Channel.DocGetAllCommentsByDoc(AldenoUser.Current.UserID, docID);
    }

    public AldenoDrawer DocGetDrawerByNameAndCabinetId(string drawerName, long cabID)
    {
        return Channel.DocGetDrawerByNameAndCabinetId(AldenoUser.Current.UserID, drawerName, cabID);
    }
	
	public AldenoDoc DocGetDocByNameAndParentId(String docName, Int64 parentID)
    {
        return Channel.DocGetDocByNameAndParentId(AldenoUser.Current.UserID, docName, parentID);
    }
	
	public AldenoDirectory DocGetParentByChildId(Int64 childID)
    {
        return Channel.DocGetParentByChildId(AldenoUser.Current.UserID, childID);
    }

    public AldenoDoc[] DocGetPermissionsByUserID(long userID, System.Collections.Generic.List<AldenoDoc> docs)
    {
        return Channel.DocGetPermissionsByUserID(AldenoUser.Current.UserID, userID, docs);
    }
    #endregion

    #region workflow

    public System.Collections.Generic.List<AldenoDoc> DocGetUserAssignedWorkflowItems()
    {
        return Channel.DocGetUserAssignedWorkflowItems(AldenoUser.Current.UserID);
    }

    public System.Collections.Generic.List<AldenoDoc> DocGetUserTrackedWorkflowItems()
    {
        return Channel.DocGetUserTrackedWorkflowItems(AldenoUser.Current.UserID);
    }


    public System.Collections.Generic.List<AldenoDoc> DocGetUserFinishedWorkflowItems()
    {
        return Channel.DocGetUserFinishedWorkflowItems(AldenoUser.Current.UserID);
    }

    public bool DocAssignWorkflowItem(long userOwnerID, AldenoUser userAssigned, AldenoDoc doc, bool track)
    {
        return Channel.DocAssignWorkflowItem(AldenoUser.Current.UserID, userOwnerID, userAssigned, doc, track);
    }

    public bool DocFinishWorkflowItem(AldenoDoc doc)
    {
        return Channel.DocFinishWorkflowItem(AldenoUser.Current.UserID, doc);
    }

    public bool DocUntrackWorkflowItem(long docID)
    {
        return Channel.DocUntrackWorkflowItem(AldenoUser.Current.UserID, docID);
    }

    public string DocGetOcrText(long docID)
    {
        return Channel.DocGetOcrText(AldenoUser.Current.UserID, docID);
    }

    public bool DocRemoveFinishedWorkflowItem(long docID)
    {
        return Channel.DocRemoveFinishedWorkflowItem(AldenoUser.Current.UserID, docID);
    }

    public System.Collections.Generic.List<AldenoOcrQueueItem> DocGetOcrQueueItems()
    {
        return Channel.DocGetOcrQueueItems(AldenoUser.Current.UserID);
    }

    public void DocRemoveOcrQueueItem(long docID)
    {
        Channel.DocRemoveOcrQueueItem(AldenoUser.Current.UserID, docID);
    }
    #endregion

    #region fts
    public System.Collections.Generic.List<AldenoFtsQueueItem> DocGetFtsQueueItems()
    {
        return Channel.DocGetFtsQueueItems(AldenoUser.Current.UserID);
    }

    public void DocRemoveFtsQueueItem(long docID)
    {
        Channel.DocRemoveFtsQueueItem(AldenoUser.Current.UserID, docID);
    }

    public long DocGetFtsQueueCount()
    {
        return Channel.DocGetFtsQueueCount(AldenoUser.Current.UserID);
    }
    #endregion

    #region Import

    public void ImportFromWindowsOnServer(string path, long cabinetID, bool applyProfileToAll, AldenoProfile profile, bool skipDuplicateNamesDrawers)
    {
        Channel.ImportFromWindowsOnServer(AldenoUser.Current.UserID, path, cabinetID, applyProfileToAll, profile, skipDuplicateNamesDrawers);
    }

    public ServerImportStatus GetServerImportStatus()
    {
        return Channel.GetServerImportStatus(AldenoUser.Current.UserID);
    }

    #endregion

    #region recognition

    public long DocGetItemsWithProfileCount(long profileID)
    {
        return Channel.DocGetItemsWithProfileCount(AldenoUser.Current.UserID, profileID);
    }

    public System.Collections.Generic.List<AldenoRecognition> DocGetAllRecognitions(bool getFields)
    {
        return Channel.DocGetAllRecognitions(AldenoUser.Current.UserID, getFields);
    }

    public AldenoRecognition DocGetRecognitionById(long recognitionId, bool getFields)
    {
        return Channel.DocGetRecognitionById(AldenoUser.Current.UserID, recognitionId, getFields);
    }

    public AldenoRecognition DocSaveRecognition(AldenoRecognition recognition)
    {
        return Channel.DocSaveRecognition(AldenoUser.Current.UserID, recognition);
    }

    public void DocDeleteRecognition(long recognitionId)
    {
         Channel.DocDeleteRecognition(AldenoUser.Current.UserID, recognitionId);
    }

    public System.Collections.Generic.List<AldenoWatchedImport> DocGetWatchedImports()
    {
        return Channel.DocGetWatchedImports(AldenoUser.Current.UserID);
    }

    public AldenoWatchedImport DocSaveWatchedImport(AldenoWatchedImport import)
    {
        return Channel.DocSaveWatchedImport(AldenoUser.Current.UserID, import);
    }

    public void DocDeleteWatchedImport(long importId)
    {
         Channel.DocDeleteWatchedImport(AldenoUser.Current.UserID, importId);
    }

    public AldenoRecognitionResponse DocPerformRecognition(AldenoRecognitionRequest request)
    {
        request.CurrentUserId = AldenoUser.Current.UserID;
        return Channel.DocPerformRecognition(request);
    }

    #endregion

    #region odbc
    public long DocGetOcrQueueCount()
    {
        return Channel.DocGetOcrQueueCount(AldenoUser.Current.UserID);
    }

    public System.Collections.Generic.List<AldenoDoc> DocGetDeletedDocsByCabinet(long cabinetId)
    {
        return Channel.DocGetDeletedDocsByCabinet(AldenoUser.Current.UserID, cabinetId);
    }

    public System.Collections.Generic.List<AldenoDoc> DocGetDeletedDocsUnderParent(long parentId)
    {
        return Channel.DocGetDeletedDocsUnderParent(AldenoUser.Current.UserID, parentId);
    }

    public LegacyApiResponse DocGetDrawerFromLegacyApiCommand(OpenDrawerCommand command)
    {
      var request = new LegacyApiRequest(){ CurrentUserId = AldenoUser.Current.UserID, OpenDrawer = command};
      return Channel.DocGetDrawerFromLegacyApiCommand(request);
    }
    #endregion

    #region QuickBooks

    public long DocGetQuickBooksLink(string quickBooksDocId)
    {
        return Channel.DocGetQuickBooksLink(AldenoUser.Current.UserID, quickBooksDocId);
    }

    public void DocSaveQuickBooksLink(System.Collections.Generic.List<string> quickBooksDocIds, long docId)
    {
        Channel.DocSaveQuickBooksLink(AldenoUser.Current.UserID, quickBooksDocIds, docId);
    }

    public System.Collections.Generic.List<AldenoProfile> DocGetQuickBooksProfiles()
    {
        return Channel.DocGetQuickBooksProfiles(AldenoUser.Current.UserID);
    }

    public AldenoProfile DocGetFishbowlProfile(string profileName)
    {
        return Channel.DocGetFishbowlProfile(AldenoUser.Current.UserID, profileName);
    }

    #endregion
    #region workflow

    public System.Collections.Generic.List<weldeRel.Data.Workflow> GetAllWorkflows()
    {
        return Channel.GetAllWorkflows(AldenoUser.Current.UserID);
    }

    public System.Collections.Generic.List<weldeRel.Data.WorkflowAction> GetActionsForWorkflow(long workflowId)
    {
        return Channel.GetActionsForWorkflow(AldenoUser.Current.UserID, workflowId);
    }

    public System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> GetConnectionsForWorkflow(long workflowId)
    {
        return Channel.GetConnectionsForWorkflow(AldenoUser.Current.UserID, workflowId);
    }

    public weldeRel.Data.Workflow SaveWorkflow(weldeRel.Data.Workflow workflow)
    {
        return Channel.SaveWorkflow(AldenoUser.Current.UserID, workflow);
    }

    public System.Collections.Generic.List<weldeRel.Data.WorkflowAction> SaveWorkflowActions(System.Collections.Generic.List<weldeRel.Data.WorkflowAction> actions)
    {
        return Channel.SaveWorkflowActions(AldenoUser.Current.UserID, actions);
    }

    public System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> SaveWorkflowConnections(System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> connections)
    {
        return Channel.SaveWorkflowConnections(AldenoUser.Current.UserID, connections);
    }

    public void DeleteWorkflow(long workflowId)
    {
        Channel.DeleteWorkflow(AldenoUser.Current.UserID, workflowId);
    }

    public void DeleteWorkflowActions(System.Collections.Generic.List<long> actionIds)
    {
        Channel.DeleteWorkflowActions(AldenoUser.Current.UserID, actionIds);
    }

    public weldeRel.Data.WorkflowInstance SaveWorkflowInstance(weldeRel.Data.WorkflowInstance instance)
    {
        return Channel.SaveWorkflowInstance(AldenoUser.Current.UserID, instance);
    }

    public void SaveWorkflowDoc(weldeRel.Data.WorkflowDoc workflowDoc)
    {
        Channel.SaveWorkflowDoc(AldenoUser.Current.UserID, workflowDoc);
    }

    public System.Collections.Generic.List<weldeRel.Data.WorkflowInstance> GetWorkflowInstancesAssignedToUser(long userId)
    {
        return Channel.GetWorkflowInstancesAssignedToUser(AldenoUser.Current.UserID, userId);
    }

    public weldeRel.Data.Workflow GetWorkflowById(long workflowId)
    {
        return Channel.GetWorkflowById(AldenoUser.Current.UserID, workflowId);
    }

    public System.Collections.Generic.List<weldeRel.Data.WorkflowDoc> GetWorkflowDocsForInstance(long workflowInstanceId)
    {
        return Channel.GetWorkflowDocsForInstance(AldenoUser.Current.UserID, workflowInstanceId);
    }

    public AldenoAlert SaveAlert(AldenoAlert alert)
    {
        return Channel.SaveAlert(AldenoUser.Current.UserID, alert);
    }

    public System.Collections.Generic.List<AldenoAlert> GetAlertsForDoc(long docId)
    {
        return Channel.GetAlertsForDoc(AldenoUser.Current.UserID, docId);
    }

    public void DeleteAlert(long alertId)
    {
        Channel.DeleteAlert(AldenoUser.Current.UserID, alertId);
    }

    #endregion

    #region reports

    public AldenoAttribute DocGetAttributeByDocID(long attributeID, long docID)
    {
        return Channel.DocGetAttributeByDocID(AldenoUser.Current.UserID, attributeID, docID);
    }

    public AldenoAttribute DocGetAttributeByID(int attributeId)
    {
        return Channel.GetAttributeByID(AldenoUser.Current.UserID, attributeId);
    }
    #endregion

}
