/*
 * Gives folder-tree access against the desktop server through a WCF client. The operations are
 * listing child directories, listing files, listing all child nodes, fetching one document by id,
 * and saving a directory. Each public method builds its own client from the current
 * ServerConnection address and port, makes its server calls inside a try, and closes the client in
 * a finally block. Every failure is logged and then rethrown in one shared pattern: a missing
 * endpoint and any other error become a CommunicationException that names the address and port,
 * and a server fault becomes a plain Exception carrying the server's error text. Saving adds a
 * second step that copies the parent's permissions onto the new directory over the same client.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Profile;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using ZonalOcrLogger;

namespace BusinessLogic.Folder
{
    /// <summary>
    /// Folder access on the desktop server, with cabinet, profile and drawer accessors for this
    /// backend.
    /// </summary>
    public class DesktopFolderAccessor : FolderAccessor
    {
        /// <summary>
        /// Each instance sets its cabinet, profile and drawer accessors to the desktop variants, so
        /// code that uses these fields through this object gets desktop implementations.
        /// </summary>
        public DesktopFolderAccessor()
        {
            cabinetAccessor = new DesktopCabinetAccessor();
            profileAccessor = new DesktopProfileAccessor();
            drawerAccessor = new DesktopDrawerAccessor();
        }

        /// <summary>
        /// Each call uses its own client. An unreachable server becomes a CommunicationException
        /// naming address and port, and a server fault becomes an Exception carrying the server's
        /// message; callers must handle both.
        /// </summary>
        public override IEnumerable<AldenoDirectory> GetDirectoriesByParentDocId(long parentDocID)
        {
            // If the server replies with null, AddRange throws ArgumentNullException. The
            // catch-all below then turns that into a CommunicationException, so the caller never
            // receives null from this method.
            var rs = new List<AldenoDirectory>();
            // Address and Port are read at the moment of the call, so a change to ServerConnection
            // applies to the next call without creating a new accessor.
            using (var client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    rs.AddRange(client.DocGetDirectoriesByParent(parentDocID));
                }
                catch (EndpointNotFoundException ex)
                {
                    Logger.Error(ex);
                    // The EndpointNotFoundException is kept as the inner exception, so callers can
                    // still reach the transport detail.
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // This clause must stay above the System.Exception catch; if it were below,
                    // server faults would be reported as communication errors instead.
                    Logger.Error(ex);
                    // Only the fault's Detail.Error text is passed on, and the FaultException
                    // itself is not attached as an inner exception.
                    throw new System.Exception(string.Format("Exception returned from server: {0}", ex.Detail.Error));
                }
                catch (System.Exception ex)
                {
                    // Every other failure lands here, including argument errors thrown while
                    // copying the reply.
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    // Runs on both success and failure, before the using block disposes the
                    // client.
                    client.CloseOrAbortQuietly();
                }
            }
            return rs;
        }

        /// <summary>
        /// Follows the same client and error pattern as GetDirectoriesByParentDocId, but returns a
        /// concrete List.
        /// </summary>
        public override List<AldenoDoc> GetFilesByFolderDocId(long folderDocID)
        {
            var rs = new List<AldenoDoc>();
            using (var client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    rs.AddRange(client.DocGetFilesByParent(folderDocID));
                }
                catch (EndpointNotFoundException ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    Logger.Error(ex);
                    throw new System.Exception(string.Format("Exception returned from server: {0}", ex.Detail.Error));
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
            return rs;
        }

        /// <summary>
        /// The saved directory takes its parent's permissions, so a new folder gets the same access
        /// rules as the folder that contains it.
        /// </summary>
        public override AldenoDirectory SaveDirectory(AldenoDirectory directory)
        {
            // Stays null when the server returns no saved directory. In that case the permission
            // copy is skipped and the caller receives null.
            AldenoDirectory rs = null;
            using (var client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // The directory is passed through AldenoDocConverter before it is sent. The
                    // returned object, not the argument, supplies ParentID and DocID for the
                    // permission copy.
                    rs = client.DocSaveDirectoryToDB(AldenoDocConverter.ToAldenoDirectory(directory));
                    // Permissions are copied only when the server returns the saved directory,
                    // since its new DocID is needed.
                    if (rs != null)
                    {
                        // The copy uses the same client as the save; if it fails after the save
                        // succeeded, the directory remains saved but the call still throws.
                        CopyParentPermissionsToChild(client, rs.ParentID, rs.DocID);
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    Logger.Error(ex);
                    throw new System.Exception(string.Format("Exception returned from server: {0}", ex.Detail.Error));
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
            return rs;
        }

        /// <summary>
        /// Reads the parent's permission entries and writes a copy of them onto the child.
        /// </summary>
        private void CopyParentPermissionsToChild(ServerTasksClient client, long parentId, long childId)
        {
            // Any failure here, such as a server fault, is handled by SaveDirectory's catch
            // clauses, because this method has no handling of its own.
            var parentPermissions = client.DocGetPermissions(parentId);
            // Copies the entries into a new list for the save call. If the server returned null,
            // the List constructor throws ArgumentNullException, which reaches the caller as a
            // CommunicationException.
            client.DocSavePermissions(childId, new List<AldenoDocPermissions>(parentPermissions));
        }

        /// <summary>
        /// Returns the server's answer unchanged, so an id the server does not know can yield null
        /// rather than an exception.
        /// </summary>
        public override AldenoDoc GetById(long id)
        {
            AldenoDoc rs = null;

            using (var client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    rs = client.DocGetAldenoDoc(id);
                }
                catch (EndpointNotFoundException ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    Logger.Error(ex);
                    throw new System.Exception(string.Format("Exception returned from server: {0}", ex.Detail.Error));
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
            return rs;
        }

        /// <summary>
        /// Results come directories first, then drawers, then files, and callers may rely on that
        /// order.
        /// </summary>
        public override IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentDocID)
        {
            // The three groups are appended in a fixed order. For example, 2 directories, 1 drawer
            // and 3 files give 6 items: directories at indexes 0–1, the drawer at 2, and files at
            // 3–5.
            var rs = new List<AldenoDoc>();
            using (var client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // Passing true is kept as is; its meaning lies in the server contract.
                    var childrenAldenoDocs = client.DocGetChildrenByParent(parentDocID, true);
                    // If any of the three collections is null, AddRange throws and the whole call
                    // fails with a CommunicationException. Partial results are not returned.
                    rs.AddRange(childrenAldenoDocs.Directories);
                    rs.AddRange(childrenAldenoDocs.Drawers);
                    rs.AddRange(childrenAldenoDocs.Files);
                }
                catch (EndpointNotFoundException ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    Logger.Error(ex);
                    throw new System.Exception(string.Format("Exception returned from server: {0}", ex.Detail.Error));
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), ex);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
            // The list is returned only after the client has been closed. A caller that gets here
            // received every group without error.
            return rs;
        }
    }
}
