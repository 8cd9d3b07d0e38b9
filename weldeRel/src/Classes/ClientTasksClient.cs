using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.CodeDom.Compiler;
using weldeRel.Data;
using System.Windows;
using weldeRel.Util;
using System.Windows.Threading;
using System.Windows.Controls;
using weldeRel.Data.Profiling;
namespace weldeRel.Classes {
    /// <summary>
    /// Worker class provides asynchronous services for the client app
    /// </summary>
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ClientTasksClient : System.ServiceModel.ClientBase<ClientTasks>, ClientTasks 
    {
        public static ClientTasksClient CreateClient() {

        	String endpointAddress = String.Format("net.pipe://localhost/ClientTasks/{0}", Environment.UserName);
        		
        	return new ClientTasksClient(
                            new NetNamedPipeBinding() {
                                CloseTimeout = new System.TimeSpan(0,1,0),
                                OpenTimeout = new System.TimeSpan(0,1,0),
                                ReceiveTimeout = new System.TimeSpan(0,10,0),
                                SendTimeout = new System.TimeSpan(0,1,0),
                                TransactionFlow = false,
                                TransferMode = System.ServiceModel.TransferMode.Streamed,
                                TransactionProtocol = System.ServiceModel.TransactionProtocol.OleTransactions,
                                HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard,
                                MaxBufferPoolSize = 2147483647,
                                MaxBufferSize = 2147483647,
                                MaxConnections = 10,
                                MaxReceivedMessageSize = 2147483647,
                                Security = {
                                    Mode = System.ServiceModel.NetNamedPipeSecurityMode.Transport,
                                    Transport = {
                                        ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign
                                    }
                                },
                                ReaderQuotas = {
                                    MaxDepth = 32,
                                    MaxStringContentLength = 8192,
                                    MaxArrayLength = 16384,
                                    MaxBytesPerRead = 4096,
                                    MaxNameTableCharCount = 16384
                                }
                            },
                            new System.ServiceModel.EndpointAddress(endpointAddress));
        }
        public ClientTasksClient() {
        }
        
        public ClientTasksClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ClientTasksClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientTasksClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientTasksClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }        
        
        public void ShowMessage(string message, bool isShareFile) {
            base.Channel.ShowMessage(message, isShareFile);
        }

        public void ShowAdobeWarning(string message, string title) {
            base.Channel.ShowAdobeWarning(message, title);
        }

        public void StoreItemWithProfile(string itemName, string itemXml, long parentId = -1, string storePath = "") {
            base.Channel.StoreItemWithProfile(itemName, itemXml, parentId, storePath);
        }

        public void LogIn(string userName, string password, string serverAddress, int serverPort, string serverName) {
            base.Channel.LogIn(userName, password, serverAddress, serverPort, serverName);
        }

        public void ClientStoreDocument(string pathOnDisk, string pathToStore, string metaData) {
            base.Channel.ClientStoreDocument(pathOnDisk, pathToStore, metaData);
        }

        public void OpenFile(weldeRel.Data.AldenoFile file) {
            base.Channel.OpenFile(file);
        }
         
        public void NewWindow(string[] startupArgs) {
            base.Channel.NewWindow(startupArgs);
        }
        
        public void GoToQuickBooksItem(string itemId) {
            base.Channel.GoToQuickBooksItem(itemId);
        }
        
         public void QuickBooksLinkItem(string itemId) {
            base.Channel.QuickBooksLinkItem(itemId);
        }

        public void QuickBooksUpdateItem(string itemId, string itemType, string itemXml) {
            base.Channel.QuickBooksUpdateItem(itemId, itemType, itemXml);
        }

        public void GoToLocation(long docId) {
            base.Channel.GoToLocation(docId);
        }
        
        public void PerformAdvancedSearch(weldeRel.Data.AldenoSearch search) {
            base.Channel.PerformAdvancedSearch(search);
        }
        
        public void StoreQuickBooksBill(string filePath, string billXml) {
            base.Channel.StoreQuickBooksBill(filePath, billXml);
        }
        
        public void StoreQuickBooksPurchaseOrder(string filePath, string purchaseOrderXml) {
            base.Channel.StoreQuickBooksPurchaseOrder(filePath, purchaseOrderXml);
        }
        
        public void StoreQuickBooksInvoice(string filePath, string invoiceXml) {
            base.Channel.StoreQuickBooksInvoice(filePath, invoiceXml);
        }
        
        public void StoreQuickBooksSalesOrder(string filePath, string salesOrderXml) {
            base.Channel.StoreQuickBooksSalesOrder(filePath, salesOrderXml);
        }
        
        public void StoreQuickBooksReceivePayment(string filePath, string receivePaymentXml) {
            base.Channel.StoreQuickBooksReceivePayment(filePath, receivePaymentXml);
        }
        
        public void StoreQuickBooksCustomer(string customerId, string customerXml) {
            base.Channel.StoreQuickBooksCustomer(customerId, customerXml);
        }
        
        public void StoreQuickBooksEmployee(string employeeId, string employeeXml) {
            base.Channel.StoreQuickBooksEmployee(employeeId, employeeXml);
        }
        
        public void StoreQuickBooksVendor(string vendorId, string vendorXml) {
            base.Channel.StoreQuickBooksVendor(vendorId, vendorXml);
        }
        
        public void QuickBooksSearch(string itemId, string itemType, string itemXml) {
            base.Channel.QuickBooksSearch(itemId, itemType, itemXml);
        }
        
        public void StoreFile(string file, string destiationFolderPath, weldeRel.Data.Profiling.AldenoProfile profile) {
            base.Channel.StoreFile(file, destiationFolderPath, profile);
        }
        
        public bool IsClientAuthenticated(long userId) {
            return base.Channel.IsClientAuthenticated(userId);
        }
    }
}
