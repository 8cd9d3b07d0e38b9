/*
 * Hosts a named-pipe WCF service so that other local processes can send commands to the running
 * desktop client. StartHost opens a single static ServiceHost at a pipe address built from the
 * current user name, and StopHosts closes that same host. Each ClientTasks operation turns its
 * arguments into an AldenoApiCommand, with an action, a string dictionary and/or an Item, and
 * posts it through the WPF dispatcher to the main window's RunWCFCommand. Most operations build
 * the command on a thread-pool task and return at once, while IsClientAuthenticated answers on the
 * calling thread.
 */
using weldeRel.Data;
using weldeRel.Data.Profiling;
using melvaLia.GUI.Client;
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using pelvaLia;

namespace selnoTo.WCF
{
    /// <summary>
    /// Static holder for the one service host of the process, so StartHost and StopHosts share the
    /// same instance.
    /// </summary>
    class ClientTaskHost
    {
        /// <summary>
        /// Null until StartHost reaches the constructor, and never set back to null in this class.
        /// </summary>
        static ServiceHost host;
        /// <summary>
        /// Tests only whether a host object exists, not whether it opened, closed or faulted.
        /// </summary>
        static bool IsRunning
        {
            get
            {
                return host != null;
            }
        }

        /// <summary>
        /// Does nothing when a host already exists, so repeated calls open at most one pipe per
        /// process.
        /// </summary>
        public static void StartHost(Action<AldenoApiCommand> cCommand)
        {
            if (!IsRunning)
            {
                try
                {
                    string sAddress = string.Format("net.pipe://localhost/ClientTasks/{0}", Environment.UserName);
                    // host is assigned before Open, so a failed Open still makes IsRunning true
                    // and later calls do not retry.
                    host = new ServiceHost(typeof(ClientTasks), new Uri(sAddress));
                    // The empty relative address makes the endpoint listen at the base address
                    // itself, with Transport security, streamed transfer and at most 50 concurrent
                    // connections.
                    host.AddServiceEndpoint(
                        typeof(ClientTasks),
                        new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
                        {
                            TransferMode = TransferMode.Streamed,
                            MaxConnections = 50,
                            MaxReceivedMessageSize = 10000000000
                        }, string.Empty);
                    // Listening starts only here, and any exception from construction, endpoint
                    // setup or Open lands in the catch below.
                    host.Open();
                }
                catch (Exception ex)
                {
                    // Start failures are only logged; the caller is not told whether the pipe is
                    // listening.
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// The host field is used directly, so this must follow a StartHost call that created it.
        /// Because host keeps its value afterwards, IsRunning stays true and a later StartHost does
        /// nothing.
        /// </summary>
        public static void StopHosts()
        {
            try
            {
                // Close throws when the host is faulted, and Abort then tears it down without a
                // graceful shutdown.
                host.Close();
            }
            catch
            {
                host.Abort();
            }
        }
    }

    /// <summary>
    /// EncryptAndSign needs a secured binding; it matches the Transport security mode set in
    /// StartHost.
    /// </summary>
    [ServiceContract(
        Name = "ClientTasks",
        ProtectionLevel = ProtectionLevel.EncryptAndSign)]
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    class ClientTasks
    {
        /// <summary>
        /// Runs the main window call directly on the service thread, with no task or dispatcher
        /// step, and the as cast yields null when MainWindow is another type.
        /// </summary>
        [OperationContract]
        void ShowMessage(string message, bool isShareFile)
        {
            (Application.Current.MainWindow as winMainWindow).ExecuteShowMessage(message, isShareFile);
        }

        /// <summary>
        /// Wraps the message and title in a warning user control and hands it to the main window's
        /// dialog display.
        /// </summary>
        [OperationContract]
        void ShowAdobeWarning(string message, string title)
        {
            (Application.Current.MainWindow as winMainWindow).ExecuteShowDialog(new melvaLia.GUI.Client.UserControlPreviewerWarning(message, title));
        }

        /// <summary>
        /// The five values are packed as strings, so a port of 8080 reaches the main window as the
        /// text "8080".
        /// </summary>
        [OperationContract]
        void LogIn(string userName, string password, string serverAddress, int serverPort, string serverName)
        {
            // The operation starts a task and returns at once, so the calling program waits
            // neither for the UI nor for the command to finish.
            Task.Factory.StartNew(() =>
            {
                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars["userName"] = userName;
                pars["password"] = password;
                pars["serverAddress"] = serverAddress;
                pars["serverPort"] = serverPort.ToString();
                pars["serverName"] = serverName;

                // Only Action and Parameters are set, and Item stays null for this command.
                AldenoApiCommand cmd = new AldenoApiCommand();
                cmd.Action = AldenoApiAction.LogIn;
                cmd.Parameters = pars;
                // MainWindow may only be touched on the UI thread, so the command is handed to the
                // application dispatcher.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as winMainWindow).RunWCFCommand(cmd);
                }));
            });
        }

        /// <summary>
        /// The existence check runs inside the task, so it reflects the file system when the task
        /// runs, not when the call arrived.
        /// </summary>
        [OperationContract]
        void ClientStoreDocument(string pathOnDisk, string pathToStore, string metaData)
        {
            Task.Factory.StartNew(() =>
            {
                // A path that does not exist is dropped with no reply or error to the caller.
                if (System.IO.File.Exists(pathOnDisk))
                {
                    Dictionary<string, string> pars = new Dictionary<string, string>();
                    pars["pathOnDisk"] = pathOnDisk;
                    pars["pathToStore"] = pathToStore;
                    pars["metaData"] = metaData;

                    // StoreFile action, with the three values above as its only parameters.
                    AldenoApiCommand cm = new AldenoApiCommand();
                    cm.Action = AldenoApiAction.StoreFile;
                    cm.Parameters = pars;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        (Application.Current.MainWindow as winMainWindow).RunWCFCommand(cm);
                    }));
                }
            });
        }

        /// <summary>
        /// The profile object travels as Item while the two paths go in Parameters, under the key
        /// spelled "destiationFolderPath" exactly as written.
        /// </summary>
        [OperationContract]
        void StoreFile(string file, string destiationFolderPath, AldenoProfile profile)
        {
            Task.Factory.StartNew(() =>
                {
                    // A file that does not exist is ignored, and the caller gets no error.
                    if (System.IO.File.Exists(file))
                    {
                        Dictionary<string, string> pars = new Dictionary<string, string>();
                        pars["file"] = file;
                        pars["destiationFolderPath"] = destiationFolderPath;

                        AldenoApiCommand cmd = new AldenoApiCommand();
                        cmd.Action = AldenoApiAction.StoreFileWithProfileData;
                        cmd.Parameters = pars;
                        cmd.Item = profile;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            (Application.Current.MainWindow as winMainWindow).RunWCFCommand(cmd);
                        }));
                    }
                });
        }

        /// <summary>
        /// Only Item carries data here, so the command's Parameters stays null.
        /// </summary>
        [OperationContract]
        void OpenFile(AldenoFile file)
        {
            Task.Factory.StartNew(() =>
                {
                    var command = new AldenoApiCommand();
                    command.Action = AldenoApiAction.OpenFile;
                    command.Item = file;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                    }));
                });
        }

        /// <summary>
        /// Background priority lets pending higher-priority dispatcher work, such as input and
        /// rendering, run first. The command itself is built inside the dispatcher callback.
        /// </summary>
        [OperationContract]
        void NewWindow(string[] startupArgs)
        {
            Task.Factory.StartNew(() =>
            {
                // This is checked on the worker thread. When it is false, the request is
                // discarded.
                if (weldeRel.GUI.aldenoCommands.LogOutAlowed)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var command = new AldenoApiCommand(AldenoApiAction.NewWindow);
                            command.Item = startupArgs;
                            (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                        }), DispatcherPriority.Background);
                }
            });
        }

        /// <summary>
        /// The document id is stored boxed as a long in Item, with no parameter dictionary.
        /// </summary>
        [OperationContract]
        void GoToLocation(long docId)
        {
            Task.Factory.StartNew(() =>
            {
                AldenoApiCommand command = new AldenoApiCommand();
                command.Action = AldenoApiAction.GoToLocation;
                command.Item = docId;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                }));
            });
        }

        /// <summary>
        /// The search object is passed unchanged as Item for the PerformSearch action.
        /// </summary>
        [OperationContract]
        void PerformAdvancedSearch(AldenoSearch search)
        {
            Task.Factory.StartNew(() =>
            {
                AldenoApiCommand command = new AldenoApiCommand();
                command.Action = AldenoApiAction.PerformSearch;
                command.Item = search;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                }));
            });
        }

        /// <summary>
        /// Add throws on duplicate keys, but the three keys here are distinct in a fresh
        /// dictionary.
        /// </summary>
        [OperationContract]
        void QuickBooksUpdateItem(string itemId, string itemType, string itemXml)
        {
            Task.Factory.StartNew(() =>
                {
                    var command = new AldenoApiCommand();
                    command.Action = AldenoApiAction.QuickBooksUpdateItem;
                    command.Parameters = new Dictionary<string, string>();
                    command.Parameters.Add("itemId", itemId);
                    command.Parameters.Add("itemType", itemType);
                    command.Parameters.Add("itemXml", itemXml);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                    }));
                });
        }

        /// <summary>
        /// The item id string is passed as Item rather than in Parameters.
        /// </summary>
        [OperationContract]
        void QuickBooksLinkItem(string itemId)
        {
            Task.Factory.StartNew(() =>
            {
                var command = new AldenoApiCommand();
                command.Action = AldenoApiAction.QuickBooksLinkItem;
                command.Item = itemId;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                }));
            });
        }

        /// <summary>
        /// Same shape as the link operation, but it uses the drawer navigation action.
        /// </summary>
        [OperationContract]
        void GoToQuickBooksItem(string itemId)
        {
            Task.Factory.StartNew(() =>
            {
                var command = new AldenoApiCommand();
                command.Action = AldenoApiAction.QuickBooksGoToDrawer;
                command.Item = itemId;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                }));
            });
        }

        /// <summary>
        /// The item name is a tag such as "Bill" or "Invoice" that tells the main window which
        /// record type the XML holds.
        /// </summary>
        private void StoreQuickBooksItem(AldenoApiAction apiAction, string itemName, string itemXml, string filePath)
        {
             // Shared by the five file-based store operations, which each call it from their own
             // task, so this helper neither starts a task nor returns a result.
             var command = new AldenoApiCommand();
            command.Action = apiAction;
            command.Parameters = new Dictionary<string, string>();
            command.Parameters.Add("filePath", filePath);
            command.Parameters.Add("itemXml", itemXml);
            command.Parameters.Add("itemName", itemName);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
            }));
        }

        /// <summary>
        /// Allows to store any item with its profile data.
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemXml"></param>
        /// <param name="parentId">(Default=-1) File/Folder parent</param>
        /// <param name="storePath">Route where the item should be stored</param>
        [OperationContract]
        void StoreItemWithProfile(string itemName, string itemXml, long parentId = -1, string storePath = "")
        {
            // Unlike the other operations, this one builds the command on the WCF thread itself
            // and only posts the final call to the UI.
            var command = new AldenoApiCommand();
            // Uses the same action as StoreFile, but the main window gets the keys itemName,
            // itemXml, itemParent and itemPath instead of a file path and an Item.
            command.Action = AldenoApiAction.StoreFileWithProfileData;
            command.Parameters = new Dictionary<string, string>();
            command.Parameters.Add("itemName", itemName);
            command.Parameters.Add("itemXml", itemXml);
            // Only positive ids are passed on, so both the default -1 and 0 mean no parent.
            if (parentId > 0)
            {
                // For example, a parentId of 42 is added as the string "42".
                command.Parameters.Add("itemParent", parentId.ToString());
            }
            // An empty or null path omits the key, so no store path is given.
            if(!string.IsNullOrEmpty(storePath))
            {
                command.Parameters.Add("itemPath", storePath);
            }
            // The post happens on the service thread that received the call, and the operation
            // returns once the callback is queued.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
            }));
        }

        /// <summary>
        /// Person records carry the record id instead of a file path.
        /// </summary>
        private void StoreQuickBooksPerson(AldenoApiAction apiAction, string itemName, string itemXml, string itemId)
        {
            // Same keys as the file-based helper, except itemId replaces filePath.
            var command = new AldenoApiCommand();
            command.Action = apiAction;
            command.Parameters = new Dictionary<string, string>();
            command.Parameters.Add("itemName", itemName);
            command.Parameters.Add("itemXml", itemXml);
            command.Parameters.Add("itemId", itemId);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
            }));
        }

        /// <summary>
        /// The tag "Bill" is fixed here, so callers send only the path and the XML.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksBill(string filePath, string billXml)
        {
            Task.Factory.StartNew(()=>
                {
                    StoreQuickBooksItem(AldenoApiAction.StoreQuickBooksBill, "Bill", billXml, filePath);
                });
        }

        /// <summary>
        /// Same pattern as the bill operation with the "PurchaseOrder" tag and its own action.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksPurchaseOrder(string filePath, string purchaseOrderXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksItem(AldenoApiAction.StoreQuickBooksPurchaseOrder, "PurchaseOrder", purchaseOrderXml, filePath);
            });
        }

        /// <summary>
        /// Same pattern with the "Invoice" tag.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksInvoice(string filePath, string invoiceXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksItem(AldenoApiAction.StoreQuickBooksInvoice, "Invoice", invoiceXml, filePath);
            });
        }

        /// <summary>
        /// Same pattern with the "SalesOrder" tag.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksSalesOrder(string filePath, string salesOrderXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksItem(AldenoApiAction.StoreQuickBooksSalesOrder, "SalesOrder", salesOrderXml, filePath);
            });
        }

        /// <summary>
        /// Same pattern with the "ReceivePayment" tag.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksReceivePayment(string filePath, string receivePaymentXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksItem(AldenoApiAction.StoreQuickBooksReceivePayment, "ReceivePayment", receivePaymentXml, filePath);
            });
        }

        /// <summary>
        /// The record id comes first in the contract but is passed last to the person helper, where
        /// it becomes itemId.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksCustomer(string customerId, string customerXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksPerson(AldenoApiAction.StoreQuickBooksCustomer, "Customer", customerXml, customerId);
            });
        }

        /// <summary>
        /// Same pattern as the customer operation with the "Employee" tag.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksEmployee(string employeeId, string employeeXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksPerson(AldenoApiAction.StoreQuickBooksEmployee, "Employee", employeeXml, employeeId);
            });
        }

        /// <summary>
        /// Same pattern with the "Vendor" tag.
        /// </summary>
        [OperationContract]
        void StoreQuickBooksVendor(string vendorId, string vendorXml)
        {
            Task.Factory.StartNew(() =>
            {
                StoreQuickBooksPerson(AldenoApiAction.StoreQuickBooksVendor, "Vendor", vendorXml, vendorId);
            });
        }

        [OperationContract]
        void QuickBooksSearch(string itemId, string itemType, string itemXml)
        {
            Task.Factory.StartNew(() =>
            {
                var command = new AldenoApiCommand();
                command.Action = AldenoApiAction.QuickBooksSearch;
                command.Parameters = new Dictionary<string, string>();
                command.Parameters.Add("itemId", itemId);
                // The item type travels under the "itemName" key, the same key the store commands
                // use.
                command.Parameters.Add("itemName", itemType);
                command.Parameters.Add("itemXml", itemXml);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    (Application.Current.MainWindow as winMainWindow).RunWCFCommand(command);
                }));
            });
        }

        /// <summary>
        /// Answers on the service thread and returns the result to the caller. With a current
        /// UserID of 7, a request for 7 while logout is not allowed still returns false.
        /// </summary>
        [OperationContract]
        bool IsClientAuthenticated(long userId)
        {
            // True only when the caller names the logged-in user and a logout is currently
            // allowed.
            return (AldenoUser.Current.UserID == userId && weldeRel.GUI.aldenoCommands.LogOutAlowed);
        }
    }

    /// <summary>
    /// This is the unit of work handed to the main window. Parameters stays null unless it is set,
    /// and Item holds whatever object the action needs.
    /// </summary>
    public class AldenoApiCommand
    {
        /// <summary>
        /// Selects how RunWCFCommand handles the command, and stays at the enum's default value
        /// when the parameterless constructor is used without setting it.
        /// </summary>
        public AldenoApiAction Action { get; set; }
        /// <summary>
        /// Holds string arguments keyed by name. The key names differ between actions, for example
        /// itemName against file.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
        /// <summary>
        /// Carries a typed argument such as a profile, file, search, id or string array, depending
        /// on the action.
        /// </summary>
        public object Item { get; set; }

        public AldenoApiCommand()
        {
        }

        /// <summary>
        /// Lets a caller set the action at construction, as NewWindow does before filling Item.
        /// </summary>
        public AldenoApiCommand(AldenoApiAction action)
        {
            Action = action;
        }
    }
}
