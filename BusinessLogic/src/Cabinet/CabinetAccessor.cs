/*
 * Finds and creates cabinets for whichever backend the login mode selects. CabinetAccessorManager
 * is a static instance built by the first GetInstance(loginMode) call. Desktop and AldenoOnline go
 * through the abstract CabinetAccessor, which lists cabinets and searches that list by id or name.
 * Utopia goes through ExpressCabinetAccessor, whose calls take an account id because cabinets are
 * child nodes of an account. CreateByName works as get-or-create on top of these: it looks a
 * cabinet up by name and saves a new one only when none is found. DesktopCabinetAccessor opens a
 * fresh server client per call and logs failures before rethrowing them.
 */
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using gardeNix;
using gardeNix.Models;
using ExpressApiClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZonalOcrLogger;

namespace BusinessLogic.Cabinet
{
    /// <summary>
    /// Picks one accessor by login mode: Desktop and AldenoOnline fill cabinetAccessor, Utopia fills
    /// expressAccessor. The other stays null, and the methods branch on which one is set.
    /// </summary>
    public class CabinetAccessorManager
    {
        /// <summary>
        /// Set once by GetInstance(loginMode) and shared by all callers afterwards.
        /// </summary>
        private static CabinetAccessorManager cabinetAccessorManager = null;

        private CabinetAccessor cabinetAccessor { get; set; }
        private ExpressCabinetAccessor expressAccessor { get; set; }
        /// <summary>
        /// Only the branch for the given mode assigns anything; with Off neither accessor is set.
        /// </summary>
        public CabinetAccessorManager(Enums.LoginMode loginMode)
        {
            if (loginMode == Enums.LoginMode.Desktop)
            {
                cabinetAccessor = new DesktopCabinetAccessor();
            }
            if (loginMode == Enums.LoginMode.AldenoOnline)
            {
                cabinetAccessor = new OnlineCabinetAccessor();
            }
            if (loginMode == Enums.LoginMode.Utopia)
            {
                expressAccessor = new ExpressCabinetAccessor();
            }
        }

        /// <summary>
        /// The mode is used only when no instance exists yet; later calls return the first instance
        /// whatever mode is passed.
        /// </summary>
        public static CabinetAccessorManager GetInstance(Enums.LoginMode loginMode)
        {
            if (cabinetAccessorManager == null)
            {
                cabinetAccessorManager = new CabinetAccessorManager(loginMode);

            }
            return cabinetAccessorManager;
        }


        public static CabinetAccessorManager GetInstance()
        {
            if (cabinetAccessorManager == null)
            {
                throw new Exception("please initialize drawerAccessorManager object before using it");
            }

            return cabinetAccessorManager;
        }

       /// <summary>
       /// Serves only the Desktop and AldenoOnline paths; in Utopia mode cabinetAccessor is null
       /// and this throws. A null list becomes an exception, but an empty list is returned as is.
       /// </summary>
       public IEnumerable<AldenoCabinet> GetAvailableCabinets()
       {
            if (cabinetAccessor == null)
            {
                throw new Exception("cabinetAccessor is not created");
            }
            IEnumerable<AldenoCabinet> cabinets = cabinetAccessor.GetAvailableCabinets();
            if (cabinets == null)
            {
                throw new Exception("User does not have access to any cabinets");
            }

            return cabinets;

        }

       /// <summary>
       /// Utopia counterpart that lists the cabinets under one account. The express accessor
       /// returns null for an accountId of zero or below, so such ids end in the no-access
       /// exception here.
       /// </summary>
       public IEnumerable<AldenoCabinet> GetAvailableCabinets(long accountId)
       {
            if (expressAccessor == null)
            {
                throw new Exception("expressAccessor is not created");
            }
            IEnumerable<AldenoCabinet> cabinets = expressAccessor.GetAvailableCabinets(accountId);
            if (cabinets == null)
            {
                throw new Exception("User does not have access to any cabinets");
            }

            return cabinets;

        }

        /// <summary>
        /// The express accessor takes precedence whenever it exists; the constructor sets at most
        /// one of the two.
        /// </summary>
        public AldenoCabinet GetById(long cabinetId)
        {
            if(expressAccessor != null)
            {
                return expressAccessor.GetById(cabinetId);
            }

            return cabinetAccessor.GetById(cabinetId);

        }

        /// <summary>
        /// In Utopia mode the search covers one account's cabinets only, so a null accountId
        /// returns null. Other modes ignore accountId.
        /// </summary>
        public AldenoCabinet GetByName(string name, int? accountId = null)
        {
            if (expressAccessor != null)
            {
                if (accountId == null)
                {
                    return null;
                }
                return expressAccessor.GetByName(accountId.Value, name);
            }

            return cabinetAccessor.GetByName(name);
        }

        /// <summary>
        /// Works as get-or-create: a cabinet already found under the exact name is returned rather
        /// than saved again. Null or empty names return null before any lookup.
        /// </summary>
        public AldenoCabinet CreateByName(string name, int? accountId = null)
        {
            if(string.IsNullOrEmpty(name))
            {
                return null;
            }
            var namedCabinet = GetByName(name, accountId);
            if(namedCabinet != null)
            {
                return namedCabinet;
            }

            var cabinet = new AldenoCabinet { Name = name };
            if (expressAccessor != null)
            {
                // In Utopia mode a cabinet needs an account, so a null accountId gives null.
                if (accountId == null)
                {
                    return null;
                }
                return expressAccessor.SaveCabinet(cabinet, accountId.Value);
            }

            // Desktop and AldenoOnline save without an account, and the accessor returns the saved
            // cabinet.
            return cabinetAccessor.SaveCabinet(cabinet);
            
        }

    }

    /// <summary>
    /// Base for the list-based backends. Subclasses supply the full cabinet list and the save, and
    /// the lookups here filter that list.
    /// </summary>
    public abstract class CabinetAccessor
    {
        public abstract IEnumerable<AldenoCabinet> GetAvailableCabinets();

        /// <summary>
        /// Fetches the whole list on every call and returns the first cabinet whose CabinetID
        /// matches, or null.
        /// </summary>
        public AldenoCabinet GetById(long cabinetId)
        {
            var cabinets = GetAvailableCabinets();
            if(cabinets == null)
            {
                return null;
            }
            return cabinets.Where(item => item.CabinetID==cabinetId).FirstOrDefault();
        }

        /// <summary>
        /// Exact, case-sensitive match; with duplicate names the first in list order wins.
        /// </summary>
        public AldenoCabinet GetByName(string name)
        {
            var cabinets = GetAvailableCabinets();
            if (cabinets == null)
            {
                return null;
            }
            return cabinets.Where(item => item.Name == name).FirstOrDefault();
        }

        public abstract AldenoCabinet SaveCabinet(AldenoCabinet cabinet);

        

    }

    /// <summary>
    /// Not derived from CabinetAccessor, because listing and name lookup need an account id; the
    /// manager calls it directly.
    /// </summary>
    public class ExpressCabinetAccessor
    {
        /// <summary>
        /// Fetched from the singleton on each access rather than cached.
        /// </summary>
        private ExpressApiClient.ExpressApiClient apiClient
        {
            get
            {
                return ExpressApiClient.ExpressApiClient.GetInstance();
            }
        }

        /// <summary>
        /// Returns the children of the account node that have the Cabinet type; other child types
        /// are dropped.
        /// </summary>
        public IEnumerable<AldenoCabinet> GetAvailableCabinets(long accountId)
        {
            if(accountId <= 0)
            {
                return null;
            }

            IEnumerable<ExpressApiClient.Models.ExpressNode> nodes = apiClient.GetChildrens(accountId);
            if(nodes == null)
            {
                return null;
            }
            return from n in nodes where n.systemType == ExpressApiClient.Models.ExpressNodeType.Cabinet select new AldenoCabinet { CabinetID = Convert.ToInt64(n.id), Name = n.name, HasChildren = n.hasChildren };

        }

        public AldenoCabinet GetById(long cabinetId)
        {
           // Ids of zero or below return null without calling the service.
           if(cabinetId <=0)
            {
                return null;
            }

            var cab = apiClient.GetNode((int)cabinetId);
            // A node of any type other than Cabinet counts as not found.
            if(cab == null || cab.systemType != ExpressApiClient.Models.ExpressNodeType.Cabinet)
            {
                return null;
            }
            return  new AldenoCabinet { CabinetID = Convert.ToInt64(cab.id), Name = cab.name, HasChildren = cab.hasChildren };
        }

        /// <summary>
        /// Searches only that account's cabinets; the int accountId widens to the long overload's
        /// parameter.
        /// </summary>
        public AldenoCabinet GetByName(int accountId, string name)
        {
            var cabinets = GetAvailableCabinets(accountId);
            if (cabinets == null)
            {
                return null;
            }
            return cabinets.Where(item => item.Name == name).FirstOrDefault();
        }

        public AldenoCabinet SaveCabinet(AldenoCabinet cabinet, int accountId)
        {
            ExpressApiClient.Models.ExpressNode node = null;
      
            // The node's parentID is the accountId passed in, while its accountID field comes from
            // apiClient.CurrentAccount, not from the parameter.
            var oNode = new ExpressApiClient.Models.ExpressNode
            {
                id = cabinet.CabinetID.ToString(),
                name = cabinet.Name,
                parentID = accountId.ToString(),
                systemType = ExpressApiClient.Models.ExpressNodeType.Cabinet,
                accountID = apiClient.CurrentAccount.accountID,
               createdBy = apiClient.UserName
            };
            node = apiClient.CreateNode(oNode);
            // A null node means the server did not create it, and null is returned.
            if (node == null)
            {
                return null;
            }

            // The server-assigned id is written back into the caller's cabinet object, and that
            // same object is returned.
            cabinet.CabinetID = Convert.ToInt64(node.id);
            return cabinet;
        }

    }

    /// <summary>
    /// Backend for AldenoOnline mode, using the OnlineApiClient singleton on each access.
    /// </summary>
    public class OnlineCabinetAccessor :CabinetAccessor
    {
        private OnlineApiClient onlineApiClient { get { return OnlineApiClient.GetInstance(); } }

        public override IEnumerable<AldenoCabinet> GetAvailableCabinets()
        {
        
            // Every cabinet is reported with HasChildren true, whatever it contains.
            return from c in onlineApiClient.GetCabinets() select new AldenoCabinet { CabinetID = c.AldenoObjectId, Name = c.Name, HasChildren = true };

          
        }

        public override AldenoCabinet SaveCabinet(AldenoCabinet cabinet)
        {
            AldenoObject aldenoObject = null;

       
           
                // The id sent is whatever CabinetID the cabinet already holds, and the current
                // user is attached as creator.
                var oAldenoObject = new AldenoObject { AldenoObjectId = cabinet.CabinetID, Name = cabinet.Name, TypeEnum = AldenoObjectType.Cabinet };
                oAldenoObject.CreatedByUser = onlineApiClient.GetCurrentUser();

                aldenoObject = onlineApiClient.CreateAldenoObject(oAldenoObject);



            // Copies the created object's id back onto the caller's cabinet, which is then
            // returned.
            cabinet.CabinetID = aldenoObject.AldenoObjectId;
            return cabinet;

        }

    }

    public class DesktopCabinetAccessor : CabinetAccessor
    {
        /// <summary>
        /// Internal, so only code in this assembly, such as the manager, can create it.
        /// </summary>
        internal DesktopCabinetAccessor()
        {
        }

        public override IEnumerable<AldenoCabinet> GetAvailableCabinets()
        {
            // A new client is created for each call and closed in finally, whether the call
            // succeeds or fails.
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    IEnumerable<AldenoCabinet> cabinets = client.CabinetGetList(applyPermissions: true, GetCabinetsOption.ValidCabinets);
                    // Entries with CabinetID 0 are dropped from the server's list.
                    return cabinets.Where(c => c.CabinetID != 0);
                }
                catch (EndpointNotFoundException epnfe)
                {
                    // Each failure is logged first. Endpoint and general errors are rethrown as
                    // CommunicationException naming the address and port, with the original as
                    // inner exception.
                    Logger.Error(epnfe);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), epnfe);
                }
                catch (FaultException<AldenoServerError> fEx)
                {
                    Logger.Error(fEx);
                    // A server fault becomes a plain Exception whose message carries the fault's
                    // error detail.
                    throw new Exception(string.Format("Exception returned from server: {0}", fEx.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        /// <summary>
        /// Grants the signed-in user every listed right on the cabinet, so it needs the CabinetID
        /// the server has just assigned.
        /// </summary>
        private void AddPermissions(AldenoCabinet cabinet, ServerTasksClient client)
        {
            List<AldenoCabinetPermissions> permissions = new List<AldenoCabinetPermissions>();
            permissions.Add(new AldenoCabinetPermissions { UserID = weldeRel.Data.AldenoUser.Current.UserID, UserCanOpen = true, UserCanEdit = true, UserCanDelete = true, UserCanAdmin = true, UserCanViewCabinet = true, UserCanEditCabinet = true, UserCanPurgeItemsInCabinet = true });
            client.CabinetSavePermissions(cabinet.CabinetID, permissions);
        }

        public override AldenoCabinet SaveCabinet(AldenoCabinet cabinet)
        {
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    AldenoCabinet cabinetFromServer = client.CabinetSaveToDB(cabinet);
                    // Runs on the same client right after the save. If it fails, the cabinet has
                    // already been saved, and the error still passes through the catches below.
                    AddPermissions(cabinetFromServer, client);
                    return cabinetFromServer;
                }
                catch (EndpointNotFoundException epnfe)
                {
                    Logger.Error(epnfe);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), epnfe);
                }
                catch (FaultException<AldenoServerError> fEx)
                {
                    Logger.Error(fEx);
                    throw new Exception(string.Format("Exception returned from server: {0}", fEx.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    // Runs after a successful return and on every rethrow path.
                    client.CloseOrAbortQuietly();
                }
            }
        }
    }
}
