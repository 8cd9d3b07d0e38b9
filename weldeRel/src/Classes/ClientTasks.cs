namespace weldeRel.Classes
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ClientTasks")]
    public interface ClientTasks
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/LogIn", ReplyAction="http://tempuri.org/ClientTasks/LogInResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void LogIn(string userName, string password, string serverAddress, int serverPort, string serverName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/ClientStoreDocument", ReplyAction="http://tempuri.org/ClientTasks/ClientStoreDocumentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void ClientStoreDocument(string pathOnDisk, string pathToStore, string metaData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/OpenFile", ReplyAction="http://tempuri.org/ClientTasks/OpenFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void OpenFile(weldeRel.Data.AldenoFile file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/NewWindow", ReplyAction="http://tempuri.org/ClientTasks/NewWindowResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void NewWindow(string[] startupArgs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/QuickBooksLinkItem", ReplyAction="http://tempuri.org/ClientTasks/QuickBooksLinkItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void QuickBooksLinkItem(string itemId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/QuickBooksUpdateItem", ReplyAction="http://tempuri.org/ClientTasks/QuickBooksUpdateItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void QuickBooksUpdateItem(string itemId, string itemType, string itemXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/GoToQuickBooksItem", ReplyAction="http://tempuri.org/ClientTasks/GoToQuickBooksItemResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void GoToQuickBooksItem(string itemId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/GoToLocation", ReplyAction="http://tempuri.org/ClientTasks/GoToLocationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void GoToLocation(long docId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/PerformAdvancedSearch", ReplyAction="http://tempuri.org/ClientTasks/PerformAdvancedSearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void PerformAdvancedSearch(weldeRel.Data.AldenoSearch search);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksBill", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksBillResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksBill(string filePath, string billXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksPurchaseOrder", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksPurchaseOrderResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksPurchaseOrder(string filePath, string purchaseOrderXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksInvoice", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksInvoiceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksInvoice(string filePath, string invoiceXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksSalesOrder", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksSalesOrderResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksSalesOrder(string filePath, string salesOrderXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksReceivePayment", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksReceivePaymentResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksReceivePayment(string filePath, string receivePaymentXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksCustomer", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksCustomerResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksCustomer(string customerId, string customerXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksEmployee", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksEmployeeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksEmployee(string employeeId, string employeeXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreQuickBooksVendor", ReplyAction="http://tempuri.org/ClientTasks/StoreQuickBooksVendorResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreQuickBooksVendor(string vendorId, string vendorXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/QuickBooksSearch", ReplyAction="http://tempuri.org/ClientTasks/QuickBooksSearchResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void QuickBooksSearch(string itemId, string itemType, string itemXml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreFile", ReplyAction="http://tempuri.org/ClientTasks/StoreFileResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void StoreFile(string file, string destiationFolderPath, weldeRel.Data.Profiling.AldenoProfile profile);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/IsClientAuthenticated", ReplyAction="http://tempuri.org/ClientTasks/IsClientAuthenticatedResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        bool IsClientAuthenticated(long userId);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/ShowMessage", ReplyAction="http://tempuri.org/ClientTasks/ShowMessageResponse")]
        void ShowMessage(string message, bool isShareFile);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/ShowAdobeWarning", ReplyAction="http://tempuri.org/ClientTasks/ShowAdobeWarningResponse")]
        void ShowAdobeWarning(string message, string title);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ClientTasks/StoreItemWithProfile", ReplyAction="http://tempuri.org/ClientTasks/StoreItemWithProfileResponse")]
        void StoreItemWithProfile(string itemName, string itemXml, long parentId, string storePath);
    }
}
