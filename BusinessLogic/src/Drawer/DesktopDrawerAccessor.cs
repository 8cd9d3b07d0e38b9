/*
 * Reads and saves drawers in desktop mode by calling the server through a ServerTasksClient built
 * from ServerConnection's address and port. Each of the four server-calling methods opens its own
 * client and logs any error before rethrowing it as a new exception. Each also closes its client
 * in finally. SaveDrawer sends the converted drawer and then, in the same connection, copies the
 * cabinet's permissions onto the saved drawer through the two conversion helpers. Account-level
 * lookup never calls the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using ZonalOcrLogger;

namespace BusinessLogic.Drawer
{
    public class DesktopDrawerAccessor : DrawerAccessor
    {
        /// <summary>
        /// base() runs first; the constructor then sets two accessor fields that are not declared
        /// in this class to their desktop versions.
        /// </summary>
        public DesktopDrawerAccessor()
            : base()
        {
            profileAccessor = new BusinessLogic.Profile.DesktopProfileAccessor();
            cabinetAccessor = new BusinessLogic.Cabinet.DesktopCabinetAccessor();
        }

        /// <summary>
        /// Server faults and other errors are logged and rethrown as new exceptions, so the
        /// original type is lost; the server fault's detail text is kept in the message.
        /// </summary>
        public override IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetID)
        {
            List<AldenoDrawer> drawers = null;
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // The empty string and true are fixed arguments. If the server returns null,
                    // the List constructor throws ArgumentNullException, and the general catch
                    // below rethrows it as a CommunicationException.
                    drawers = new List<AldenoDrawer>(client.DocGetAllDrawersByCabinet(cabinetID, string.Empty, true));
                }
                catch (FaultException<AldenoServerError> fex)
                {
                    Logger.Error(fex);
                    // The new exception has no inner exception, so the fault's stack trace
                    // survives only in the log.
                    throw new Exception(string.Format("Exception returned from server: {0}", fex.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // This catch also receives errors raised inside this try, such as the list
                    // constructor's. Only the message is kept, with no inner exception.
                    throw new CommunicationException(string.Format("Exception returned from server: {0}", ex.Message));
                }
                finally
                {
                    // Close also runs from the using block's Dispose; the explicit call comes
                    // first in finally.
                    client.CloseOrAbortQuietly();
                }
            }

            // This line is reached only when the try succeeded, so drawers is a list here and
            // never null.
            return drawers;
        }

        /// <summary>
        /// Permissions are copied only when the server returns the saved drawer, and within the
        /// same client connection; a failure there surfaces as a save failure although the drawer
        /// is already stored.
        /// </summary>
        protected override AldenoDrawer SaveDrawer(AldenoDrawer drawer)
        {
            AldenoDrawer aldenoDrawer = null;
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // The server's reply, not the input drawer, is what the method returns.
                    aldenoDrawer = client.DocSaveDrawerToDB(AldenoDocConverter.ToAldenoDrawer(drawer));
                    // A null reply skips the permission copy, and the caller gets null.
                    if (aldenoDrawer != null)
                    {
                        // Uses the ids the server returned, not the ones on the input drawer, so a
                        // newly assigned DocID is used.
                        CopyCabinetPermissionsToDrawer(client, aldenoDrawer.CabinetID, aldenoDrawer.DocID);
                    }
                }
                catch (EndpointNotFoundException enef)
                {
                    // This catch has to come before the general catch, because C# rejects a more
                    // specific catch that follows a general one. The inner exception is kept.
                    Logger.Error(enef);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), enef);
                }
                catch (FaultException<AldenoServerError> fex)
                {
                    Logger.Error(fex);
                    throw new Exception(string.Format("Exception returned from server: {0}", fex.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // This catch also covers failures while copying permissions, and it keeps the
                    // original exception as the inner exception.
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
            return aldenoDrawer;
        }

        /// <summary>
        /// Works on the caller's open client, so it must be called before that client is closed.
        /// </summary>
        private void CopyCabinetPermissionsToDrawer(ServerTasksClient client, long cabinetId, long drawerId)
        {
            // Each cabinet entry becomes one document entry with the same user and flags; an empty
            // cabinet list saves an empty permission list.
            List<AldenoCabinetPermissions> cabinetPermissions = client.CabinetGetPermissions(cabinetId);
            client.DocSavePermissions(drawerId, ConvertCabinetPermissionsToDocPermissions(cabinetPermissions));
        }

        /// <summary>
        /// If the input is null, the foreach throws. Inside SaveDrawer that error becomes a
        /// CommunicationException.
        /// </summary>
        private List<AldenoDocPermissions> ConvertCabinetPermissionsToDocPermissions(List<AldenoCabinetPermissions> permissionsToConvert)
        {
            var aldenoDocPermissionsList = new List<AldenoDocPermissions>();
            foreach (var cabinetPermission in permissionsToConvert)
            {
                var documentPermission = CreateDocPermissionFromCabinetPermission(cabinetPermission);
                aldenoDocPermissionsList.Add(documentPermission);
            }
            return aldenoDocPermissionsList;
        }

        private AldenoDocPermissions CreateDocPermissionFromCabinetPermission(AldenoCabinetPermissions cabinetPermission)
        {
            // Copies seven values one by one. Any other members of AldenoDocPermissions keep their
            // defaults.
            return new AldenoDocPermissions()
            {
                UserCanAdmin = cabinetPermission.UserCanAdmin,
                UserCanDelete = cabinetPermission.UserCanDelete,
                UserCanEdit = cabinetPermission.UserCanEdit,
                UserCanOpen = cabinetPermission.UserCanOpen,
                UserCanView = cabinetPermission.UserCanView,
                UserID = cabinetPermission.UserID,
                UserRestricted = cabinetPermission.UserRestricted
            };
        }

        public override AldenoDrawer GetDrawerById(long id)
        {
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // The value is returned from inside try, so finally closes the client before
                    // the caller receives it. A null from the server is passed through unchanged.
                    return client.DocGetAldenoDrawer(id);
                }
                catch (FaultException<AldenoServerError> fex)
                {
                    Logger.Error(fex);
                    throw new Exception(string.Format("Exception returned from server: {0}", fex.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Exception returned from server: {0}", ex.Message));
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        public override AldenoDrawer GetDrawerByName(string drawerName, long cabID)
        {
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // The name and cabinet id are sent as given, so the server decides how names
                    // match.
                    return client.DocGetDrawerByNameAndCabinetId(drawerName, cabID);
                }
                catch (FaultException<AldenoServerError> fex)
                {
                    Logger.Error(fex);
                    throw new Exception(string.Format("Exception returned from server: {0}", fex.Detail.Error.ToString()));
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Exception returned from server: {0}", ex.Message));
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        /// <summary>
        /// This mode has no account-level drawers; always an empty list, never null.
        /// </summary>
        internal override IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId)
        {
            // Each call builds a new list, so callers can change it without affecting later calls.
            return new List<AldenoDrawer>();
        }
    }
}
