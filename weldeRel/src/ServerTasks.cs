[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServerTasks")]
public interface ServerTasks {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SendEmailMessage", ReplyAction="http://tempuri.org/ServerTasks/SendEmailMessageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void SendEmailMessage(long currentUserID, string subject, weldeRel.Classes.AldenoSystemMessage message);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SendDocumentToRightSignature", ReplyAction="http://tempuri.org/ServerTasks/SendDocumentToRightSignatureResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string SendDocumentToRightSignature(long currentUserID, long docId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AccountStatus", ReplyAction="http://tempuri.org/ServerTasks/AccountStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string AccountStatus(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SetupAccount", ReplyAction="http://tempuri.org/ServerTasks/SetupAccountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool SetupAccount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/Templates", ReplyAction="http://tempuri.org/ServerTasks/TemplatesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string Templates(long currentUserID, int page);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/BuildNewDocumentFromTemplate", ReplyAction="http://tempuri.org/ServerTasks/BuildNewDocumentFromTemplateResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string BuildNewDocumentFromTemplate(long currentUserID, string templateGuid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/BuildNewTemplate", ReplyAction="http://tempuri.org/ServerTasks/BuildNewTemplateResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string BuildNewTemplate(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SignedDocumentList", ReplyAction="http://tempuri.org/ServerTasks/SignedDocumentListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string SignedDocumentList(long currentUserID, int page);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AutoStoreSignedDocuments", ReplyAction="http://tempuri.org/ServerTasks/AutoStoreSignedDocumentsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void AutoStoreSignedDocuments(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/StoreSignedDocument", ReplyAction="http://tempuri.org/ServerTasks/StoreSignedDocumentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoFile StoreSignedDocument(long currentUserID, weldeRel.Data.AldenoFile file, string xmlData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CancelMelreRaFileExport", ReplyAction="http://tempuri.org/ServerTasks/CancelMelreRaFileExportResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void CancelMelreRaFileExport(long currentUserID, string fileId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetFileExportToMelreRaStatus", ReplyAction="http://tempuri.org/ServerTasks/GetFileExportToMelreRaStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int GetFileExportToMelreRaStatus(long currentUserID, string fileId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaFileImportStatus", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaFileImportStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int GetMelreRaFileImportStatus(long currentUserID, string fileId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ExportFileToMelreRa", ReplyAction="http://tempuri.org/ServerTasks/ExportFileToMelreRaResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void ExportFileToMelreRa(long currentUserID, string authToken, weldeRel.Data.AldenoFile file, int sdFileId, string password, string fileUniqueId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ImportMelreRaFile", ReplyAction="http://tempuri.org/ServerTasks/ImportMelreRaFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void ImportMelreRaFile(
                long currentUserID, 
                string fileUniqueId, 
                string authToken, 
                weldeRel.Data.AldenoMelreRaFile file, 
                long destinationParentID, 
                System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions, 
                string sdAdminName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetMelreRaFolder", ReplyAction="http://tempuri.org/ServerTasks/DocGetMelreRaFolderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoMelreRaFolder DocGetMelreRaFolder(long currentUserID, long drawerID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveMelreRaFolder", ReplyAction="http://tempuri.org/ServerTasks/DocSaveMelreRaFolderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoMelreRaFolder DocSaveMelreRaFolder(long currentUserID, weldeRel.Data.AldenoMelreRaFolder folder);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteMelreRaFolder", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteMelreRaFolderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteMelreRaFolder(long currentUserID, long drawerID, long cabinetID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetShareFileFolder", ReplyAction="http://tempuri.org/ServerTasks/DocGetShareFileFolderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.GUI.Client.AldenoShareFileFolder DocGetShareFileFolder(long currentUserID, long drawerID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocCreateShareFileFolder", ReplyAction="http://tempuri.org/ServerTasks/DocCreateShareFileFolderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.GUI.Client.AldenoShareFileFolder DocCreateShareFileFolder(long currentUserID, weldeRel.GUI.Client.AldenoShareFileFolder folder);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocImportShareFile", ReplyAction="http://tempuri.org/ServerTasks/DocImportShareFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocImportShareFile(long currentUserID, string fileGuid, long destinationID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocImportShareFolder", ReplyAction="http://tempuri.org/ServerTasks/DocImportShareFolderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocImportShareFolder(long currentUserID, string folderGuid, long destinationID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetShareFileImportStatus", ReplyAction="http://tempuri.org/ServerTasks/DocGetShareFileImportStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int DocGetShareFileImportStatus(long currentUserID, string fileID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetsRetrieve", ReplyAction="http://tempuri.org/ServerTasks/CabinetsRetrieveResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoCabinet> CabinetsRetrieve(long currentUserID, System.Collections.Generic.List<long> cabinetIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetChildrenByParentBatch", ReplyAction="http://tempuri.org/ServerTasks/DocGetChildrenByParentBatchResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocGetChildrenByParentBatch(long currentUserID, System.Collections.Generic.List<long> parentDocIDs, bool applyPermissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSavePermissionsBatch", ReplyAction="http://tempuri.org/ServerTasks/DocSavePermissionsBatchResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocSavePermissionsBatch(long currentUserID, System.Collections.Generic.List<long> docIDs, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/PushDownPermissions", ReplyAction="http://tempuri.org/ServerTasks/PushDownPermissionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<string> PushDownPermissions(long currentUserID, System.Collections.Generic.List<weldeRel.Data.AldenoDoc> docs, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserSaveProperties", ReplyAction="http://tempuri.org/ServerTasks/UserSavePropertiesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void UserSaveProperties(long currentUserID, long userID, string propertiesXml);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerLegacyViewerValid", ReplyAction="http://tempuri.org/ServerTasks/ServerLegacyViewerValidResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ServerLegacyViewerValid(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UpdateRetentionItems", ReplyAction="http://tempuri.org/ServerTasks/UpdateRetentionItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void UpdateRetentionItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SDGetUtopiaMfaToken", ReplyAction="http://tempuri.org/ServerTasks/SDGetUtopiaMfaTokenResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string SDGetUtopiaMfaToken(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocusignLogIn", ReplyAction="http://tempuri.org/ServerTasks/DocusignLogInResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDocusignUser DocusignLogIn(long currentUserID, string userName, string password);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocusignLogOut", ReplyAction="http://tempuri.org/ServerTasks/DocusignLogOutResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocusignLogOut(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocusignSendDocument", ReplyAction="http://tempuri.org/ServerTasks/DocusignSendDocumentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string DocusignSendDocument(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetDocusignTemplateUrl", ReplyAction="http://tempuri.org/ServerTasks/GetDocusignTemplateUrlResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string GetDocusignTemplateUrl(long currentUserID, string templateID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocusignGetEnvelopes", ReplyAction="http://tempuri.org/ServerTasks/DocusignGetEnvelopesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDocusignEnvelope> DocusignGetEnvelopes(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DownloadEnvelopeDocs", ReplyAction="http://tempuri.org/ServerTasks/DownloadEnvelopeDocsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DownloadEnvelopeDocs(long currentUserID, weldeRel.Data.AldenoDocusignEnvelope envelope, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSendToShareFile", ReplyAction="http://tempuri.org/ServerTasks/DocSendToShareFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocSendToShareFile(long currentUserID, long[] docIDs, string folderGuid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ShareFileSendFileWithLink", ReplyAction="http://tempuri.org/ServerTasks/ShareFileSendFileWithLinkResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ShareFileSendFileWithLink(long currentUserID, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, long[] docIDs, string folderGuid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ShareFileSendFileWithEmail", ReplyAction="http://tempuri.org/ServerTasks/ShareFileSendFileWithEmailResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ShareFileSendFileWithEmail(long currentUserID, string subject, string message, System.Collections.Generic.List<string> recipients, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, long[] docIDs, string folderGuid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ShareFileRequestWithLink", ReplyAction="http://tempuri.org/ServerTasks/ShareFileRequestWithLinkResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ShareFileRequestWithLink(long currentUserID, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, string folderGuid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ShareFileRequestWithEmail", ReplyAction="http://tempuri.org/ServerTasks/ShareFileRequestWithEmailResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ShareFileRequestWithEmail(long currentUserID, string subject, string body, System.Collections.Generic.List<string> recipients, int maxDownloads, bool requireSecurity, bool notify, int expirationMinutes, string folderGuid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaDrawersByAccount", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaDrawersByAccountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdFolder> GetMelreRaDrawersByAccount(long currentUserID, string authToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaAccountsByCredentials", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaAccountsByCredentialsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdAccountLogin> GetMelreRaAccountsByCredentials(long currentUserID, string username, string password);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetAldenoMelreRaAccountData", ReplyAction="http://tempuri.org/ServerTasks/GetAldenoMelreRaAccountDataResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.AldenoMelreRaAccountData GetAldenoMelreRaAccountData(long currentUserID, weldeRel.Classes.Util.MelreRa.SdAccountLogin login);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaAccountAdminGroups", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaAccountAdminGroupsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdUserGroupInfo> GetMelreRaAccountAdminGroups(long currentUserID, string authToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CreateMelreRaGuestUser", ReplyAction="http://tempuri.org/ServerTasks/CreateMelreRaGuestUserResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.SdGuestUser CreateMelreRaGuestUser(long currentUserID, string authToken, weldeRel.Classes.Util.MelreRa.SdNewGuestUser newGuestUser);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaFolderMappingIdentifier", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaFolderMappingIdentifierResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string GetMelreRaFolderMappingIdentifier(long currentUserID, string authToken, int folderId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/MelreRaCreateFile", ReplyAction="http://tempuri.org/ServerTasks/MelreRaCreateFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.SdFile MelreRaCreateFile(long currentUserID, string authToken, weldeRel.Classes.Util.MelreRa.SdFileUpload fileUpload);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaFolderByMappingIdentifier", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaFolderByMappingIdentifierResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.SdFolder GetMelreRaFolderByMappingIdentifier(long currentUserID, string authToken, string mappingUid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaFolderById", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaFolderByIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.SdFolder GetMelreRaFolderById(long currentUserID, string authToken, int folderId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaFoldersByParentId", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaFoldersByParentIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdFolder> GetMelreRaFoldersByParentId(long currentUserID, string authToken, int folderId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaGuestUsersByAccount", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaGuestUsersByAccountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Util.MelreRa.SdGuestUser> GetMelreRaGuestUsersByAccount(long currentUserID, string authToken);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaGuestUserByLoginId", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaGuestUserByLoginIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.SdGuestUser GetMelreRaGuestUserByLoginId(long currentUserID, string authToken, int loginId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaFileExportError", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaFileExportErrorResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string GetMelreRaFileExportError(long currentUserID, string fileId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetMelreRaAccountPermissions", ReplyAction="http://tempuri.org/ServerTasks/GetMelreRaAccountPermissionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.MelreRa.SdAdminUser GetMelreRaAccountPermissions(long currentUserID, string authToken, int loginId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetImportFromMelreRaError", ReplyAction="http://tempuri.org/ServerTasks/GetImportFromMelreRaErrorResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string GetImportFromMelreRaError(long currentUserID, string fileId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/RemapMelreRaMappingsByLogin", ReplyAction="http://tempuri.org/ServerTasks/RemapMelreRaMappingsByLoginResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool RemapMelreRaMappingsByLogin(long currentUserID, string authToken, string accountUid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixSearchForPackages", ReplyAction="http://tempuri.org/ServerTasks/EvrinixSearchForPackagesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Evrinix.EvrinixPackage> EvrinixSearchForPackages(long currentUserID, string searchText);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixAddFilesToExsistingPackage", ReplyAction="http://tempuri.org/ServerTasks/EvrinixAddFilesToExsistingPackageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Evrinix.EvrinixPackage EvrinixAddFilesToExsistingPackage(long currentUserID, weldeRel.Data.Evrinix.EvrinixPackage sfp);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixGetAllPackagesForDisplay", ReplyAction="http://tempuri.org/ServerTasks/EvrinixGetAllPackagesForDisplayResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Evrinix.EvrinixPackage> EvrinixGetAllPackagesForDisplay(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixGetUpdateOnSimpleFilePackages", ReplyAction="http://tempuri.org/ServerTasks/EvrinixGetUpdateOnSimpleFilePackagesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string EvrinixGetUpdateOnSimpleFilePackages(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixGetUpdateOnEvriNixPackage", ReplyAction="http://tempuri.org/ServerTasks/EvrinixGetUpdateOnEvriNixPackageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string EvrinixGetUpdateOnEvriNixPackage(long currentUserID, long packageId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixRemoveFromEvriNix", ReplyAction="http://tempuri.org/ServerTasks/EvrinixRemoveFromEvriNixResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string EvrinixRemoveFromEvriNix(long currentUserID, weldeRel.Data.Evrinix.EvrinixPackage sfp);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/EvrinixSendToSimpilfile", ReplyAction="http://tempuri.org/ServerTasks/EvrinixSendToSimpilfileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool EvrinixSendToSimpilfile(long currentUserID, weldeRel.Data.Evrinix.EvrinixPackage sfp);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditAddLog", ReplyAction="http://tempuri.org/ServerTasks/AuditAddLogResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool AuditAddLog(long currentUserID, weldeRel.Data.AldenoAuditLogItem item, weldeRel.Data.AldenoAuditLogAction action, string detail);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditAddDocLog", ReplyAction="http://tempuri.org/ServerTasks/AuditAddDocLogResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool AuditAddDocLog(long currentUserID, long docID, long cabinetID, weldeRel.Data.AldenoAuditLogItem item, weldeRel.Data.AldenoAuditLogAction action, string detail);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditAddCabinetLog", ReplyAction="http://tempuri.org/ServerTasks/AuditAddCabinetLogResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool AuditAddCabinetLog(long currentUserID, long cabinetID, weldeRel.Data.AldenoAuditLogItem item, weldeRel.Data.AldenoAuditLogAction action, string detail);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetBackUpAuditLogCount", ReplyAction="http://tempuri.org/ServerTasks/GetBackUpAuditLogCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int GetBackUpAuditLogCount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditGetLogs", ReplyAction="http://tempuri.org/ServerTasks/AuditGetLogsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoAuditLog> AuditGetLogs(
                long currentUserID, 
                System.DateTime startLogDate, 
                System.DateTime endLogDate, 
                weldeRel.Data.AldenoAuditLogItem item, 
                long docID, 
                long cabinetID, 
                System.Collections.Generic.List<long> userIDs, 
                System.Collections.Generic.List<long> itemActionValues);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditGetPagedLogs", ReplyAction="http://tempuri.org/ServerTasks/AuditGetPagedLogsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoAuditLog> AuditGetPagedLogs(
                long currentUserID, 
                System.DateTime startLogDate, 
                System.DateTime endLogDate, 
                weldeRel.Data.AldenoAuditLogItem item, 
                long docID, 
                long cabinetID, 
                System.Collections.Generic.List<long> userIDs, 
                System.Collections.Generic.List<long> itemActionValues, 
                int page, 
                int amountToShow);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditGetReasons", ReplyAction="http://tempuri.org/ServerTasks/AuditGetReasonsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoActionReason> AuditGetReasons(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditAddReason", ReplyAction="http://tempuri.org/ServerTasks/AuditAddReasonResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    long AuditAddReason(long currentUserID, string reason);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/AuditDeleteReason", ReplyAction="http://tempuri.org/ServerTasks/AuditDeleteReasonResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool AuditDeleteReason(long currentUserID, long reasonID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetCurrentBackupQueue", ReplyAction="http://tempuri.org/ServerTasks/GetCurrentBackupQueueResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Data.BackupQueueItem> GetCurrentBackupQueue(long currentUserID, int page, int limit);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetBackupQueueCount", ReplyAction="http://tempuri.org/ServerTasks/GetBackupQueueCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int GetBackupQueueCount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/BackupGetSettings", ReplyAction="http://tempuri.org/ServerTasks/BackupGetSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.BackupSettings BackupGetSettings(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/BackupSaveSettings", ReplyAction="http://tempuri.org/ServerTasks/BackupSaveSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool BackupSaveSettings(long currentUserID, weldeRel.Classes.BackupSettings settings);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/InitializeCloudViewBackup", ReplyAction="http://tempuri.org/ServerTasks/InitializeCloudViewBackupResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void InitializeCloudViewBackup(long currentUserID, bool cleanPreviousBackup);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/IsInitialBackupRunning", ReplyAction="http://tempuri.org/ServerTasks/IsInitialBackupRunningResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool IsInitialBackupRunning(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetInitialBackupResult", ReplyAction="http://tempuri.org/ServerTasks/GetInitialBackupResultResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Data.Backup.InitBackupResult GetInitialBackupResult(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/RemoveBackupQueuedItem", ReplyAction="http://tempuri.org/ServerTasks/RemoveBackupQueuedItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool RemoveBackupQueuedItem(long currentUserID, long itemId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/RetryBackupQueuedItem", ReplyAction="http://tempuri.org/ServerTasks/RetryBackupQueuedItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool RetryBackupQueuedItem(long currentUserID, long itemId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/RetryAllBackupQueuedItems", ReplyAction="http://tempuri.org/ServerTasks/RetryAllBackupQueuedItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool RetryAllBackupQueuedItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DeleteBackupActions", ReplyAction="http://tempuri.org/ServerTasks/DeleteBackupActionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DeleteBackupActions(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/RemoveDocumentFromQueue", ReplyAction="http://tempuri.org/ServerTasks/RemoveDocumentFromQueueResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool RemoveDocumentFromQueue(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/BackupItem", ReplyAction="http://tempuri.org/ServerTasks/BackupItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void BackupItem(long currentUserID, long docId, bool isNew);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ClearBackupQueue", ReplyAction="http://tempuri.org/ServerTasks/ClearBackupQueueResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ClearBackupQueue(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/PurgeCloudViewAccount", ReplyAction="http://tempuri.org/ServerTasks/PurgeCloudViewAccountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool PurgeCloudViewAccount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SearchGetAllProfiles", ReplyAction="http://tempuri.org/ServerTasks/SearchGetAllProfilesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoSearchProfile[] SearchGetAllProfiles(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SearchGetAllAttributesInProfile", ReplyAction="http://tempuri.org/ServerTasks/SearchGetAllAttributesInProfileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoSearchProfile SearchGetAllAttributesInProfile(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/Search", ReplyAction="http://tempuri.org/ServerTasks/SearchResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles Search(long currentUserID, weldeRel.Data.AldenoSearch search, weldeRel.Data.SearchTypes searchType, bool ignoreAttributes);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateGetByID", ReplyAction="http://tempuri.org/ServerTasks/TemplateGetByIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.FolderTemplates.Template TemplateGetByID(long currentUserID, long Tid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateLibraryGetByID", ReplyAction="http://tempuri.org/ServerTasks/TemplateLibraryGetByIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.FolderTemplates.TemplateLibrary TemplateLibraryGetByID(long currentUserID, long Tid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateSave", ReplyAction="http://tempuri.org/ServerTasks/TemplateSaveResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.FolderTemplates.Template TemplateSave(long currentUserID, weldeRel.Data.FolderTemplates.Template nTemp, long CabID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateLibrarySave", ReplyAction="http://tempuri.org/ServerTasks/TemplateLibrarySaveResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.FolderTemplates.TemplateLibrary TemplateLibrarySave(long currentUserID, weldeRel.Data.FolderTemplates.TemplateLibrary nLib);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateGetActive", ReplyAction="http://tempuri.org/ServerTasks/TemplateGetActiveResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.FolderTemplates.Template> TemplateGetActive(long currentUserID, long CabID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateGetActiveTemplates", ReplyAction="http://tempuri.org/ServerTasks/TemplateGetActiveTemplatesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<weldeRel.Data.FolderTemplates.Template>> TemplateGetActiveTemplates(long currentUserID, System.Collections.Generic.List<long> cabinetIds);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateLibraryGetLibraryList", ReplyAction="http://tempuri.org/ServerTasks/TemplateLibraryGetLibraryListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.FolderTemplates.TemplateLibrary> TemplateLibraryGetLibraryList(long currentUserID, bool IncludeInactive);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateSaveCabinetsActiveLibs", ReplyAction="http://tempuri.org/ServerTasks/TemplateSaveCabinetsActiveLibsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void TemplateSaveCabinetsActiveLibs(long currentUserID, long cabID, System.Collections.Generic.List<long> tids);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateLibraryShred", ReplyAction="http://tempuri.org/ServerTasks/TemplateLibraryShredResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void TemplateLibraryShred(long currentUserID, long LID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateShred", ReplyAction="http://tempuri.org/ServerTasks/TemplateShredResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void TemplateShred(long currentUserID, long Tid);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TemplateGetDefinedWords", ReplyAction="http://tempuri.org/ServerTasks/TemplateGetDefinedWordsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Data.AldenoPredefinedName> TemplateGetDefinedWords(long currentUserID, string nodes);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetGetList", ReplyAction="http://tempuri.org/ServerTasks/CabinetGetListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoCabinet[] CabinetGetList(long currentUserID, bool applyPermissions, weldeRel.Commands.GetCabinetsOption getOption);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetSaveToDB", ReplyAction="http://tempuri.org/ServerTasks/CabinetSaveToDBResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoCabinet CabinetSaveToDB(long currentUserID, weldeRel.Data.AldenoCabinet cabinet);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetDelete", ReplyAction="http://tempuri.org/ServerTasks/CabinetDeleteResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool CabinetDelete(long currentUserID, weldeRel.Data.AldenoCabinet cabinet);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetRetrieve", ReplyAction="http://tempuri.org/ServerTasks/CabinetRetrieveResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoCabinet CabinetRetrieve(long cabinetID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetGetPermissions", ReplyAction="http://tempuri.org/ServerTasks/CabinetGetPermissionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoCabinetPermissions> CabinetGetPermissions(long currentUserID, long cabinetID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetSavePermissions", ReplyAction="http://tempuri.org/ServerTasks/CabinetSavePermissionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool CabinetSavePermissions(long currentUserID, long cabinetID, System.Collections.Generic.List<weldeRel.Classes.AldenoCabinetPermissions> permissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetAddAllFilesToOcrQueue", ReplyAction="http://tempuri.org/ServerTasks/CabinetAddAllFilesToOcrQueueResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool CabinetAddAllFilesToOcrQueue(long currentUserID, long cabId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetAddAllFilesToFtsQueue", ReplyAction="http://tempuri.org/ServerTasks/CabinetAddAllFilesToFtsQueueResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool CabinetAddAllFilesToFtsQueue(long currentUserID, long cabId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetGetDeleted", ReplyAction="http://tempuri.org/ServerTasks/CabinetGetDeletedResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoCabinet> CabinetGetDeleted(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetBatchRestore", ReplyAction="http://tempuri.org/ServerTasks/CabinetBatchRestoreResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool CabinetBatchRestore(long currentUserID, System.Collections.Generic.List<long> cabIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetBatchPurge", ReplyAction="http://tempuri.org/ServerTasks/CabinetBatchPurgeResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool CabinetBatchPurge(long currentUserID, System.Collections.Generic.List<long> cabIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetGetPathWhenEmpty", ReplyAction="http://tempuri.org/ServerTasks/CabinetGetPathWhenEmptyResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string CabinetGetPathWhenEmpty(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetGetAllStatistics", ReplyAction="http://tempuri.org/ServerTasks/CabinetGetAllStatisticsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoCabinetStatistics> CabinetGetAllStatistics(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllDrawersByCabinet", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllDrawersByCabinetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDrawer> DocGetAllDrawersByCabinet(long currentUserID, long cabinetID, string filterText, bool checkUserPermissions, bool limitResults);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetSetOfDrawersByCabinet", ReplyAction="http://tempuri.org/ServerTasks/DocGetSetOfDrawersByCabinetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDrawer> DocGetSetOfDrawersByCabinet(long currentUserID, long cabinetID, string filterText, bool checkUserPermissions, int setOfDrawers, int limit);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveDirectoryToDB", ReplyAction="http://tempuri.org/ServerTasks/DocSaveDirectoryToDBResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectory DocSaveDirectoryToDB(long currentUserID, weldeRel.Data.AldenoDirectory directory);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveDrawerToDB", ReplyAction="http://tempuri.org/ServerTasks/DocSaveDrawerToDBResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDrawer DocSaveDrawerToDB(weldeRel.Data.AldenoDrawer drawer, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveFileToDB", ReplyAction="http://tempuri.org/ServerTasks/DocSaveFileToDBResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoFile DocSaveFileToDB(weldeRel.Data.AldenoFile file, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDirectoriesByParent", ReplyAction="http://tempuri.org/ServerTasks/DocGetDirectoriesByParentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectory[] DocGetDirectoriesByParent(long parentDocID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFilesByParent", ReplyAction="http://tempuri.org/ServerTasks/DocGetFilesByParentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoFile[] DocGetFilesByParent(long parentDocID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetChildrenByParent", ReplyAction="http://tempuri.org/ServerTasks/DocGetChildrenByParentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocGetChildrenByParent(long parentDocID, long currentUserID, bool applyPermissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocStoreFile", ReplyAction="http://tempuri.org/ServerTasks/DocStoreFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoFileMessage DocStoreFile(weldeRel.Data.AldenoFileStream data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFile", ReplyAction="http://tempuri.org/ServerTasks/DocGetFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoFileStream DocGetFile(weldeRel.Data.AldenoFileMessage message);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteDirectory", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteDirectoryResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteDirectory(weldeRel.Data.AldenoDirectory directory, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteDrawer", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteDrawerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteDrawer(weldeRel.Data.AldenoDrawer drawer, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteFile", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteFile(weldeRel.Data.AldenoFile file, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocMoveItem", ReplyAction="http://tempuri.org/ServerTasks/DocMoveItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDoc DocMoveItem(long currentUserID, weldeRel.Data.AldenoDoc doc, long destinationParentID, weldeRel.Commands.MoveType moveType, bool copyChildren, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveProfile", ReplyAction="http://tempuri.org/ServerTasks/DocSaveProfileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoProfile DocSaveProfile(long currentUserID, weldeRel.Data.Profiling.AldenoProfile profile);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllProfiles", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllProfilesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoProfile> DocGetAllProfiles(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetProfileData", ReplyAction="http://tempuri.org/ServerTasks/DocGetProfileDataResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoProfile DocGetProfileData(long currentUserID, long docID, long backupProfileID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetProfileDataList", ReplyAction="http://tempuri.org/ServerTasks/DocGetProfileDataListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoProfile> DocGetProfileDataList(long currentUserID, System.Collections.Generic.List<long> docIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAldenoFile", ReplyAction="http://tempuri.org/ServerTasks/DocGetAldenoFileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoFile DocGetAldenoFile(long docID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetLogicalPath", ReplyAction="http://tempuri.org/ServerTasks/DocGetLogicalPathResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string DocGetLogicalPath(long currentUserID, long docID, bool includeDocName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDocParentDrawer", ReplyAction="http://tempuri.org/ServerTasks/DocGetDocParentDrawerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDrawer DocGetDocParentDrawer(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveProfileData", ReplyAction="http://tempuri.org/ServerTasks/DocSaveProfileDataResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocSaveProfileData(weldeRel.Data.Profiling.AldenoProfile docProfile, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveAttribute", ReplyAction="http://tempuri.org/ServerTasks/DocSaveAttributeResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoAttribute DocSaveAttribute(long currentUserID, weldeRel.Data.Profiling.AldenoAttribute attribute);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllAttributes", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllAttributesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoAttribute[] DocGetAllAttributes(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteProfile", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteProfileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteProfile(long currentUserID, long profileID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetProfile", ReplyAction="http://tempuri.org/ServerTasks/GetProfileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoProfile GetProfile(long currentUserID, long profileID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetProfileByName", ReplyAction="http://tempuri.org/ServerTasks/GetProfileByNameResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoProfile GetProfileByName(long currentUserID, string displayName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteAttribute", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteAttributeResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteAttribute(long currentUserID, long attributeID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocMoveDrawer", ReplyAction="http://tempuri.org/ServerTasks/DocMoveDrawerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDrawer DocMoveDrawer(long currentUserID, weldeRel.Data.AldenoDrawer drawer, long destinationCabinetID, weldeRel.Commands.MoveType moveType, bool copyChildren, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetPermissions", ReplyAction="http://tempuri.org/ServerTasks/DocGetPermissionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.AldenoDocPermissions[] DocGetPermissions(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetPermissionsByUserID", ReplyAction="http://tempuri.org/ServerTasks/DocGetPermissionsByUserIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDoc[] DocGetPermissionsByUserID(long currentUserID, long userID, System.Collections.Generic.List<weldeRel.Data.AldenoDoc> docs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSavePermissions", ReplyAction="http://tempuri.org/ServerTasks/DocSavePermissionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocSavePermissions(long currentUserID, long docID, System.Collections.Generic.List<weldeRel.Classes.AldenoDocPermissions> permissions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAldenoDoc", ReplyAction="http://tempuri.org/ServerTasks/DocGetAldenoDocResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDoc DocGetAldenoDoc(long docID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAldenoDirectory", ReplyAction="http://tempuri.org/ServerTasks/DocGetAldenoDirectoryResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectory DocGetAldenoDirectory(long docID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAldenoDrawer", ReplyAction="http://tempuri.org/ServerTasks/DocGetAldenoDrawerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDrawer DocGetAldenoDrawer(long docID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocApplyTemplatesDirectory", ReplyAction="http://tempuri.org/ServerTasks/DocApplyTemplatesDirectoryResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocApplyTemplatesDirectory(weldeRel.Data.AldenoDirectory directory, System.Collections.Generic.List<long> tids, bool overwritePermissions, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocApplyTemplatesDrawer", ReplyAction="http://tempuri.org/ServerTasks/DocApplyTemplatesDrawerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocApplyTemplatesDrawer(weldeRel.Data.AldenoDrawer drawer, System.Collections.Generic.List<long> tids, bool overwritePermissions, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocRemoveTemplatesDrawer", ReplyAction="http://tempuri.org/ServerTasks/DocRemoveTemplatesDrawerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocRemoveTemplatesDrawer(weldeRel.Data.AldenoDirectory drawer, System.Collections.Generic.List<long> tids, long currentUserID, bool removeFiles);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/CabinetRemoveEmptyDrawers", ReplyAction="http://tempuri.org/ServerTasks/CabinetRemoveEmptyDrawersResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void CabinetRemoveEmptyDrawers(long cabinetId, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocRemoveTemplatesMass", ReplyAction="http://tempuri.org/ServerTasks/DocRemoveTemplatesMassResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocRemoveTemplatesMass(long cabinetId, System.Collections.Generic.List<long> tids, long currentUserID, bool removeFiles);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocMassApplyTemplates", ReplyAction="http://tempuri.org/ServerTasks/DocMassApplyTemplatesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string DocMassApplyTemplates(long currentUserId, System.Collections.Generic.List<long> templateIds, long cabinetId, bool overwritePermissions, bool checkForExistingFolders);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocMassApplyTemplatesByDrawerID", ReplyAction="http://tempuri.org/ServerTasks/DocMassApplyTemplatesByDrawerIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string DocMassApplyTemplatesByDrawerID(long currentUserId, System.Collections.Generic.List<long> templateIds, System.Collections.Generic.List<long> drawerIDs, bool overwritePermissions, bool checkForExistingFolders);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetMassApplyTemplatesProgress", ReplyAction="http://tempuri.org/ServerTasks/DocGetMassApplyTemplatesProgressResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int DocGetMassApplyTemplatesProgress(long currentUserID, string jobCode);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetMassApplyTemplateByDrawerIDsProgress", ReplyAction="http://tempuri.org/ServerTasks/DocGetMassApplyTemplateByDrawerIDsProgressResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    int DocGetMassApplyTemplateByDrawerIDsProgress(long currentUserID, string jobCode);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSearchQuick", ReplyAction="http://tempuri.org/ServerTasks/DocSearchQuickResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocSearchQuick(string searchText, long cabinetID, long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDeletedDirectoryChildren", ReplyAction="http://tempuri.org/ServerTasks/DocGetDeletedDirectoryChildrenResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocGetDeletedDirectoryChildren(long currentUserID, long directoryID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDeletedCabinetChildren", ReplyAction="http://tempuri.org/ServerTasks/DocGetDeletedCabinetChildrenResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocGetDeletedCabinetChildren(long currentUserID, long cabinetID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocBatchRestoreDeletedItems", ReplyAction="http://tempuri.org/ServerTasks/DocBatchRestoreDeletedItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocBatchRestoreDeletedItems(long currentUserID, System.Collections.Generic.List<long> docIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocBatchPurgeDeletedItems", ReplyAction="http://tempuri.org/ServerTasks/DocBatchPurgeDeletedItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocBatchPurgeDeletedItems(long currentUserID, System.Collections.Generic.List<long> docIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllNonPurgedDrawersByCabinet", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllNonPurgedDrawersByCabinetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocGetAllNonPurgedDrawersByCabinet(long currentUserID, long cabinetID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllNonPurgedChildrenByParent", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllNonPurgedChildrenByParentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectoriesAndFiles DocGetAllNonPurgedChildrenByParent(long currentUserID, long parentID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteDocAndChildren", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteDocAndChildrenResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteDocAndChildren(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFileSessions", ReplyAction="http://tempuri.org/ServerTasks/DocGetFileSessionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.FileSession> DocGetFileSessions(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocReleaseFileByDocID", ReplyAction="http://tempuri.org/ServerTasks/DocReleaseFileByDocIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocReleaseFileByDocID(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocReleaseFilesByUserSession", ReplyAction="http://tempuri.org/ServerTasks/DocReleaseFilesByUserSessionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocReleaseFilesByUserSession(long currentUserID, string userName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFilesWithRetentionMet", ReplyAction="http://tempuri.org/ServerTasks/DocGetFilesWithRetentionMetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoFile> DocGetFilesWithRetentionMet(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocPurgeDoc", ReplyAction="http://tempuri.org/ServerTasks/DocPurgeDocResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocPurgeDoc(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveComment", ReplyAction="http://tempuri.org/ServerTasks/DocSaveCommentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoComment DocSaveComment(long currentUserID, weldeRel.Data.AldenoComment comment);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteComment", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteCommentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocDeleteComment(long currentUserID, weldeRel.Data.AldenoComment comment);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllCommentsByDoc", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllCommentsByDocResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoComment> DocGetAllCommentsByDoc(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDrawerByNameAndCabinetId", ReplyAction="http://tempuri.org/ServerTasks/DocGetDrawerByNameAndCabinetIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDrawer DocGetDrawerByNameAndCabinetId(long currentUserID, string drawerName, long cabID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDocByNameAndParentId", ReplyAction="http://tempuri.org/ServerTasks/DocGetDocByNameAndParentIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDoc DocGetDocByNameAndParentId(long currentUserID, string docName, long parentID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetParentByChildId", ReplyAction="http://tempuri.org/ServerTasks/DocGetParentByChildIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoDirectory DocGetParentByChildId(long currentUserID, long childID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetUserAssignedWorkflowItems", ReplyAction="http://tempuri.org/ServerTasks/DocGetUserAssignedWorkflowItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDoc> DocGetUserAssignedWorkflowItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetUserTrackedWorkflowItems", ReplyAction="http://tempuri.org/ServerTasks/DocGetUserTrackedWorkflowItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDoc> DocGetUserTrackedWorkflowItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetUserFinishedWorkflowItems", ReplyAction="http://tempuri.org/ServerTasks/DocGetUserFinishedWorkflowItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDoc> DocGetUserFinishedWorkflowItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocAssignWorkflowItem", ReplyAction="http://tempuri.org/ServerTasks/DocAssignWorkflowItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocAssignWorkflowItem(long currentUserID, long userOwnerID, weldeRel.Data.AldenoUser userAssigned, weldeRel.Data.AldenoDoc doc, bool track);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocFinishWorkflowItem", ReplyAction="http://tempuri.org/ServerTasks/DocFinishWorkflowItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocFinishWorkflowItem(long currentUserID, weldeRel.Data.AldenoDoc doc);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocUntrackWorkflowItem", ReplyAction="http://tempuri.org/ServerTasks/DocUntrackWorkflowItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocUntrackWorkflowItem(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetOcrText", ReplyAction="http://tempuri.org/ServerTasks/DocGetOcrTextResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string DocGetOcrText(long currentUserId, long docId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocRemoveFinishedWorkflowItem", ReplyAction="http://tempuri.org/ServerTasks/DocRemoveFinishedWorkflowItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool DocRemoveFinishedWorkflowItem(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetOcrQueueItems", ReplyAction="http://tempuri.org/ServerTasks/DocGetOcrQueueItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoOcrQueueItem> DocGetOcrQueueItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocRemoveOcrQueueItem", ReplyAction="http://tempuri.org/ServerTasks/DocRemoveOcrQueueItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocRemoveOcrQueueItem(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFtsQueueItems", ReplyAction="http://tempuri.org/ServerTasks/DocGetFtsQueueItemsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoFtsQueueItem> DocGetFtsQueueItems(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocRemoveFtsQueueItem", ReplyAction="http://tempuri.org/ServerTasks/DocRemoveFtsQueueItemResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocRemoveFtsQueueItem(long currentUserID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFtsQueueCount", ReplyAction="http://tempuri.org/ServerTasks/DocGetFtsQueueCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    long DocGetFtsQueueCount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ImportFromWindowsOnServer", ReplyAction="http://tempuri.org/ServerTasks/ImportFromWindowsOnServerResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void ImportFromWindowsOnServer(
                long currentUserID, 
                string path, 
                long cabinetID, 
                bool applyProfileToAll, 
                weldeRel.Data.Profiling.AldenoProfile profile, 
                bool skipDuplicateNamesDrawers);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetServerImportStatus", ReplyAction="http://tempuri.org/ServerTasks/GetServerImportStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Util.ServerImportStatus GetServerImportStatus(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetItemsWithProfileCount", ReplyAction="http://tempuri.org/ServerTasks/DocGetItemsWithProfileCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    long DocGetItemsWithProfileCount(long currentUserID, long profileID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAllRecognitions", ReplyAction="http://tempuri.org/ServerTasks/DocGetAllRecognitionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.Data.AldenoRecognition> DocGetAllRecognitions(long currentUserID, bool getFields);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetRecognitionById", ReplyAction="http://tempuri.org/ServerTasks/DocGetRecognitionByIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Data.AldenoRecognition DocGetRecognitionById(long currentUserID, long recognitionId, bool getFields);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveRecognition", ReplyAction="http://tempuri.org/ServerTasks/DocSaveRecognitionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.Data.AldenoRecognition DocSaveRecognition(long currentUserID, weldeRel.Classes.Data.AldenoRecognition recognition);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteRecognition", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteRecognitionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocDeleteRecognition(long currentUserID, long recognitionId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetWatchedImports", ReplyAction="http://tempuri.org/ServerTasks/DocGetWatchedImportsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoWatchedImport> DocGetWatchedImports(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveWatchedImport", ReplyAction="http://tempuri.org/ServerTasks/DocSaveWatchedImportResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.AldenoWatchedImport DocSaveWatchedImport(long currentUserID, weldeRel.Classes.AldenoWatchedImport import);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocDeleteWatchedImport", ReplyAction="http://tempuri.org/ServerTasks/DocDeleteWatchedImportResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocDeleteWatchedImport(long currentUserID, long importId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocPerformRecognition", ReplyAction="http://tempuri.org/ServerTasks/DocPerformRecognitionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.AldenoRecognitionResponse DocPerformRecognition(weldeRel.Classes.AldenoRecognitionRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetOcrQueueCount", ReplyAction="http://tempuri.org/ServerTasks/DocGetOcrQueueCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    long DocGetOcrQueueCount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDeletedDocsByCabinet", ReplyAction="http://tempuri.org/ServerTasks/DocGetDeletedDocsByCabinetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDoc> DocGetDeletedDocsByCabinet(long currentUserID, long cabinetId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDeletedDocsUnderParent", ReplyAction="http://tempuri.org/ServerTasks/DocGetDeletedDocsUnderParentResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoDoc> DocGetDeletedDocsUnderParent(long currentUserID, long parentId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetDrawerFromLegacyApiCommand", ReplyAction="http://tempuri.org/ServerTasks/DocGetDrawerFromLegacyApiCommandResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.ServerTask.LegacyApiResponse DocGetDrawerFromLegacyApiCommand(weldeRel.Classes.ServerTask.LegacyApiRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetQuickBooksLink", ReplyAction="http://tempuri.org/ServerTasks/DocGetQuickBooksLinkResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    long DocGetQuickBooksLink(long currentUserID, string quickBooksDocId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocSaveQuickBooksLink", ReplyAction="http://tempuri.org/ServerTasks/DocSaveQuickBooksLinkResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DocSaveQuickBooksLink(long currentUserId, System.Collections.Generic.List<string> quickBooksDocIds, long docId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetQuickBooksProfiles", ReplyAction="http://tempuri.org/ServerTasks/DocGetQuickBooksProfilesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoProfile> DocGetQuickBooksProfiles(long currentUserId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetFishbowlProfile", ReplyAction="http://tempuri.org/ServerTasks/DocGetFishbowlProfileResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoProfile DocGetFishbowlProfile(long currentUserId, string profileName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetAllWorkflows", ReplyAction="http://tempuri.org/ServerTasks/GetAllWorkflowsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Workflow> GetAllWorkflows(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetActionsForWorkflow", ReplyAction="http://tempuri.org/ServerTasks/GetActionsForWorkflowResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.WorkflowAction> GetActionsForWorkflow(long currentUserID, long workflowId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetConnectionsForWorkflow", ReplyAction="http://tempuri.org/ServerTasks/GetConnectionsForWorkflowResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> GetConnectionsForWorkflow(long currentUserID, long workflowId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SaveWorkflow", ReplyAction="http://tempuri.org/ServerTasks/SaveWorkflowResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Workflow SaveWorkflow(long currentUserID, weldeRel.Data.Workflow workflow);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SaveWorkflowActions", ReplyAction="http://tempuri.org/ServerTasks/SaveWorkflowActionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.WorkflowAction> SaveWorkflowActions(long currentUserID, System.Collections.Generic.List<weldeRel.Data.WorkflowAction> actions);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SaveWorkflowConnections", ReplyAction="http://tempuri.org/ServerTasks/SaveWorkflowConnectionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> SaveWorkflowConnections(long currentUserID, System.Collections.Generic.List<weldeRel.Data.WorkflowConnection> connections);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DeleteWorkflow", ReplyAction="http://tempuri.org/ServerTasks/DeleteWorkflowResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DeleteWorkflow(long currentUserID, long workflowId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DeleteWorkflowActions", ReplyAction="http://tempuri.org/ServerTasks/DeleteWorkflowActionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DeleteWorkflowActions(long currentUserID, System.Collections.Generic.List<long> actionIds);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SaveWorkflowInstance", ReplyAction="http://tempuri.org/ServerTasks/SaveWorkflowInstanceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.WorkflowInstance SaveWorkflowInstance(long currentUserID, weldeRel.Data.WorkflowInstance instance);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SaveWorkflowDoc", ReplyAction="http://tempuri.org/ServerTasks/SaveWorkflowDocResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void SaveWorkflowDoc(long currentUserID, weldeRel.Data.WorkflowDoc workflowDoc);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetWorkflowInstancesAssignedToUser", ReplyAction="http://tempuri.org/ServerTasks/GetWorkflowInstancesAssignedToUserResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.WorkflowInstance> GetWorkflowInstancesAssignedToUser(long currentUserID, long userId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetWorkflowById", ReplyAction="http://tempuri.org/ServerTasks/GetWorkflowByIdResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Workflow GetWorkflowById(long currentUserID, long workflowId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetWorkflowDocsForInstance", ReplyAction="http://tempuri.org/ServerTasks/GetWorkflowDocsForInstanceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.WorkflowDoc> GetWorkflowDocsForInstance(long currentUserID, long workflowInstanceId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/SaveAlert", ReplyAction="http://tempuri.org/ServerTasks/SaveAlertResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Classes.AldenoAlert SaveAlert(long currentUserID, weldeRel.Classes.AldenoAlert alert);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetAlertsForDoc", ReplyAction="http://tempuri.org/ServerTasks/GetAlertsForDocResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoAlert> GetAlertsForDoc(long currentUserID, long docId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DeleteAlert", ReplyAction="http://tempuri.org/ServerTasks/DeleteAlertResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void DeleteAlert(long currentUserID, long alertId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/DocGetAttributeByDocID", ReplyAction="http://tempuri.org/ServerTasks/DocGetAttributeByDocIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoAttribute DocGetAttributeByDocID(long currentUserID, long attributeID, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetAttributeByID", ReplyAction="http://tempuri.org/ServerTasks/GetAttributeByIDByIDResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.Profiling.AldenoAttribute GetAttributeByID(long currentUserID, int attributeId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetProfileAttributesForDoc", ReplyAction="http://tempuri.org/ServerTasks/GetProfileAttributesForDoc")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoAttribute> GetProfileAttributesForDoc(long p, long docID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetProfileAttributesByID", ReplyAction="http://tempuri.org/ServerTasks/GetProfileAttributesByID")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.Profiling.AldenoAttribute> GetProfileAttributesByID(long currentUserID, long profileID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerStartInstance", ReplyAction="http://tempuri.org/ServerTasks/ServerStartInstanceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ServerStartInstance(int instancePort);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerStopInstance", ReplyAction="http://tempuri.org/ServerTasks/ServerStopInstanceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ServerStopInstance(int instancePort);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerSaveInstanceSettings", ReplyAction="http://tempuri.org/ServerTasks/ServerSaveInstanceSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ServerSaveInstanceSettings(int serverPort, string settings);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerGetAllPossibleInstanceNumbers", ReplyAction="http://tempuri.org/ServerTasks/ServerGetAllPossibleInstanceNumbersResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<int> ServerGetAllPossibleInstanceNumbers();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerGetInstanceByNumber", ReplyAction="http://tempuri.org/ServerTasks/ServerGetInstanceByNumberResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ServerGetInstanceByNumber(int instanceNumber);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerCreateInstance", ReplyAction="http://tempuri.org/ServerTasks/ServerCreateInstanceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ServerCreateInstance();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerRemoveInstance", ReplyAction="http://tempuri.org/ServerTasks/ServerRemoveInstanceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ServerRemoveInstance(int instancePort);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerGetSettings", ReplyAction="http://tempuri.org/ServerTasks/ServerGetSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string ServerGetSettings(long currentUserID, int instancePort);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerSaveSettings", ReplyAction="http://tempuri.org/ServerTasks/ServerSaveSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ServerSaveSettings(long currentUserID, string settings, weldeRel.Settings.AldenoServerSettingsType type, bool untrackedAuditLogs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerIsClientUpdate", ReplyAction="http://tempuri.org/ServerTasks/ServerIsClientUpdateResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ServerIsClientUpdate(string clientVersion, int instancePort);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerGetClientUpdate", ReplyAction="http://tempuri.org/ServerTasks/ServerGetClientUpdateResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.ServerTask.SelnoToUpdateResponse ServerGetClientUpdate(weldeRel.ServerTask.SelnoToUpdateRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerTestConnection", ReplyAction="http://tempuri.org/ServerTasks/ServerTestConnectionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool ServerTestConnection();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerGetAdminInfo", ReplyAction="http://tempuri.org/ServerTasks/ServerGetAdminInfoResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.ServerTask.ServerAdminInfoResponse ServerGetAdminInfo();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/OcrGetStatus", ReplyAction="http://tempuri.org/ServerTasks/OcrGetStatusResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Commands.OcrStatus OcrGetStatus(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/OcrPause", ReplyAction="http://tempuri.org/ServerTasks/OcrPauseResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void OcrPause(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/OcrRun", ReplyAction="http://tempuri.org/ServerTasks/OcrRunResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void OcrRun(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/OcrGetRemainingCount", ReplyAction="http://tempuri.org/ServerTasks/OcrGetRemainingCountResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    long OcrGetRemainingCount(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerSetUserSuppliedDataPath", ReplyAction="http://tempuri.org/ServerTasks/ServerSetUserSuppliedDataPathResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void ServerSetUserSuppliedDataPath(string dataPath);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/TestMsSqlConnection", ReplyAction="http://tempuri.org/ServerTasks/TestMsSqlConnectionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    string TestMsSqlConnection(long currentUserID, string serverAddress, string databaseName, bool useIntegratedAuthentication, string userName, string userPassword, string customConnectionString);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/GetCurrentDatabaseProvider", ReplyAction="http://tempuri.org/ServerTasks/GetCurrentDatabaseProviderResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Settings.AldenoDatabaseProviderSelection GetCurrentDatabaseProvider(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/ServerImportDatabase", ReplyAction="http://tempuri.org/ServerTasks/ServerImportDatabaseResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void ServerImportDatabase(long currentUserID, weldeRel.Settings.AldenoDatabaseProviderSelection sourceDb, string dbSettingsXml);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserLogIn", ReplyAction="http://tempuri.org/ServerTasks/UserLogInResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.LogInResult UserLogIn(string userName, string pwdHash, bool isAutoLogin, bool killExistingSession, string applicationName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserLogInWindows", ReplyAction="http://tempuri.org/ServerTasks/UserLogInWindowsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.LogInResult UserLogInWindows(string userGuid, string applicationName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserLogOut", ReplyAction="http://tempuri.org/ServerTasks/UserLogOutResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool UserLogOut(long currentUserID, string applicationName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserHasFeature", ReplyAction="http://tempuri.org/ServerTasks/UserHasFeatureResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool UserHasFeature(long userId, int featureId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetSettings", ReplyAction="http://tempuri.org/ServerTasks/UserGetSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.Dictionary<weldeRel.Settings.SettingsUser, string> UserGetSettings(long currentUserID, long userID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserSaveSettings", ReplyAction="http://tempuri.org/ServerTasks/UserSaveSettingsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool UserSaveSettings(long currentUserID, System.Collections.Generic.Dictionary<weldeRel.Settings.SettingsUser, string> settings);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetList", ReplyAction="http://tempuri.org/ServerTasks/UserGetListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoUser[] UserGetList(long currentUserID, weldeRel.Commands.GetUserOptions getOptions, bool includeDeleted);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGet", ReplyAction="http://tempuri.org/ServerTasks/UserGetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoUser UserGet(long currentUserID, long userID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetUsersGroups", ReplyAction="http://tempuri.org/ServerTasks/UserGetUsersGroupsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoUser[] UserGetUsersGroups(long currentUserID, long userID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserSaveToDB", ReplyAction="http://tempuri.org/ServerTasks/UserSaveToDBResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoUser UserSaveToDB(long currentUserID, weldeRel.Data.AldenoUser user);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetGroupsUsers", ReplyAction="http://tempuri.org/ServerTasks/UserGetGroupsUsersResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoUser[] UserGetGroupsUsers(long currentUserID, long groupID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserDelete", ReplyAction="http://tempuri.org/ServerTasks/UserDeleteResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool UserDelete(long currentUserID, weldeRel.Data.AldenoUser user);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetListForCabinet", ReplyAction="http://tempuri.org/ServerTasks/UserGetListForCabinetResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoUser[] UserGetListForCabinet(long currentUserID, long cabinetID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserChangePassword", ReplyAction="http://tempuri.org/ServerTasks/UserChangePasswordResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    bool UserChangePassword(long currentUserID, string oldPasswordHash, string newPasswordHash);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetUserSessions", ReplyAction="http://tempuri.org/ServerTasks/UserGetUserSessionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.UserSession> UserGetUserSessions(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserTerminateSessions", ReplyAction="http://tempuri.org/ServerTasks/UserTerminateSessionsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void UserTerminateSessions(long currentUserID, System.Collections.Generic.List<weldeRel.Data.UserSession> sessionList);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserSaveSearch", ReplyAction="http://tempuri.org/ServerTasks/UserSaveSearchResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    weldeRel.Data.AldenoSearch UserSaveSearch(long currentUserID, weldeRel.Data.AldenoSearch search);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserDeleteSearch", ReplyAction="http://tempuri.org/ServerTasks/UserDeleteSearchResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void UserDeleteSearch(long currentUserID, long searchID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetSearches", ReplyAction="http://tempuri.org/ServerTasks/UserGetSearchesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Data.AldenoSearch> UserGetSearches(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserGetSystemMessages", ReplyAction="http://tempuri.org/ServerTasks/UserGetSystemMessagesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    System.Collections.Generic.List<weldeRel.Classes.AldenoSystemMessage> UserGetSystemMessages(long currentUserID);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserSaveSystemMessage", ReplyAction="http://tempuri.org/ServerTasks/UserSaveSystemMessageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void UserSaveSystemMessage(long currentUserID, weldeRel.Classes.AldenoSystemMessage message);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/UserDeleteSystemMessage", ReplyAction="http://tempuri.org/ServerTasks/UserDeleteSystemMessageResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void UserDeleteSystemMessage(long currentUserID, long messageId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ServerTasks/MoveAdminToNewDB", ReplyAction="http://tempuri.org/ServerTasks/MoveAdminToNewDBResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
    void MoveAdminToNewDB(long currentUserID);
}
