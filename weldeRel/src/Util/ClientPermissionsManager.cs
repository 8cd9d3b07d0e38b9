using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;

namespace weldeRel.Util
{
    public class ClientPermissionsManager
    {
        /// <summary>
        /// Dictionary of instances which is static so that all clients
        /// can access the same set of instances, keyed by port
        /// </summary>
        private static Dictionary<int, ClientPermissionsManager> _instanceDictionary = new Dictionary<int, ClientPermissionsManager>();
        /// <summary>
        /// List of all created ClientPermissionsManager instances
        /// </summary>
        public static List<ClientPermissionsManager> Instances
        {
            get
            {
                // Created lazily so the list exists even if the setter was never used; setting it
                // to null yields a fresh empty list on the next read.
                if (_instances == null)
                {
                    _instances = new List<ClientPermissionsManager>();
                }
                return _instances;
            }
            set
            {
                _instances = value;
            }
        }
        /// <summary>
        /// Keep track of list of instances
        /// </summary>
        static List<ClientPermissionsManager> _instances;
        /// <summary>
        /// port associated with this instance. it is also the key in the instance dictionary
        /// </summary>
        private int _port;
        /// <summary>
        /// Constuctor for class which initializes port field
        /// </summary>
        /// <param name="port"></param>
        public ClientPermissionsManager(int port)
        {
            _port = port;
        }
        /// <summary>
        /// Always returns an instance. If it had been called at an earlier time 
        /// with the same port a new instance will not be created and the earlier one returned
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static ClientPermissionsManager GetInstance(int port)
        {
            // Instances are reused per port; the dictionary and list are not locked, so concurrent
            // first calls for one port can make CreateInstance throw on the duplicate key.
            if (!_instanceDictionary.ContainsKey(port))
            {
                return CreateInstance(port);
            }
            return _instanceDictionary[port];
        }

        /// <summary>
        /// Create a new instance and add it to the dictionary
        /// </summary>
        /// <returns></returns>
        public static ClientPermissionsManager CreateInstance(int port)
        {
            // CreateInstance throws if the port is already registered; GetInstance checks first to
            // avoid that.
            ClientPermissionsManager ServiceHost = new ClientPermissionsManager(port);
            _instanceDictionary.Add(port, ServiceHost);
            Instances.Add(ServiceHost);
            return ServiceHost;
        }

        /// <summary>
        /// Returns a set of individaul/member item level permission flags to apply when pasting
        /// a new item. This code handles two cases:
        ///   The user is a non-admin user who has admin privileges on the current item
        ///  In this case we want to inherit the parent container permissions and add
        ///   permissions for the current user based on his current rights
        ///   
        /// The opposite case is a non-admin user who cannot admin the current item. In this case
        /// we just inherit the parent container permissions exactly
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="currentUserID"></param>
        /// <returns></returns>
        public List<AldenoDocPermissions> GetPermissionsSetForPastedItem(long parentID, long currentUserID, Func<int, long, AldenoDocPermissions[]> FGetParentPermissions)
        {
            // The caller supplies the parent lookup, which receives this instance's port and the
            // parent ID.
            return GetNewPermissionsSet(parentID, false, currentUserID, FGetParentPermissions);
        }

        /// <summary>
        /// Returns the permission set for a new item. These permissions are inherited from the parent
        /// and the current user is granted full rights.
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public List<AldenoDocPermissions> GetPermissionsSetForNewItem(long parentID, long currentUserID)
        {
            return GetNewPermissionsSet(parentID, false, currentUserID, ClientGetParentPermissions);
        }

        public List<AldenoDocPermissions> GetPermissionsSetForImportedItem(long currentUserID)
        {
            // Import passes -1 as the parent, so no parent rights are fetched.
            return GetNewPermissionsSet(-1, true, currentUserID, ClientGetParentPermissions);
        }

        private List<AldenoDocPermissions> GetNewPermissionsSet(long parentID, bool usedForImportPermissions,
            long currentUserID, 
            Func<int, long, AldenoDocPermissions[]> FGetParentPermissions)
        {
            List<AldenoDocPermissions> oPerms = new List<AldenoDocPermissions>();
            // Imports, and any call with parentID -1, skip the server lookup and start from a
            // single entry for user 0 with every right turned off.
            if (usedForImportPermissions || parentID == -1)
            {

                AldenoDocPermissions adminPerms = new AldenoDocPermissions()
                {
                    UserID = 0,
                    UserCanAdmin = false,
                    UserCanEdit = false,
                    UserCanDelete = false,
                    UserCanOpen = false,
                    UserCanView = false
                };
                oPerms.Add(adminPerms);
            }
            else
            {
                // A null result, such as after a failed server call, leaves the list empty, so the
                // current user may end up as its only entry.
                AldenoDocPermissions[] perms = FGetParentPermissions(_port, parentID);
                if (perms != null)
                {
                    // Copying into a new list means adding an entry for the current user does not
                    // grow the array returned by the server.
                    oPerms = new List<AldenoDocPermissions>(perms);
                }
            }
            // admin inherits from parent 
            if (currentUserID != 1L &&
                !Settings.ServerSettings.GetInstance(Settings.UserSettings.Instance.MostRecentServer.Port)
                    .InheritOnlyParentDirectoryPermissions)
            {
                // An existing entry for the current user is upgraded in place rather than
                // duplicated, so the user appears at most once from this step.
                AldenoDocPermissions cup = oPerms.Find(p => p.UserID == currentUserID);
                if (cup == null)
                {
                    cup = new AldenoDocPermissions() { UserID = currentUserID };
                    oPerms.Add(cup);
                }
                cup.UserCanAdmin = true;
                cup.UserCanDelete = true;
                cup.UserCanEdit = true;
                cup.UserCanOpen = true;
                cup.UserCanView = true;
            }
            return oPerms;
        }

        private AldenoDocPermissions[] ClientGetParentPermissions(int instancePort, long parentID)
        {
            // Endpoint-not-found and server faults are logged or handed to the error handler and
            // produce null; any other exception propagates to the caller.
            using (ServerTasksClient serverTasksClient = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return serverTasksClient.DocGetPermissions(parentID);
                }
                catch (System.ServiceModel.EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("ClientFileManager", "Failed to talk to server in GetNewPermissionsSet");
                    DebugLogger.WriteException(e);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> e)
                {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                finally
                {
                    serverTasksClient.CloseOrAbort();
                }
            }
            return null;
        }
    }
}
