using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using weldeRel.Classes.Util.ShareFile;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI.Client;
using weldeRel.Util;

namespace weldeRel.Classes.Data
{
    /// <summary>
    /// The client's list of the links between drawers and ShareFile folders, kept in step with the
    /// server: links are made and removed through the server, and re-read from it. The server
    /// answers for one drawer at a time (DocGetShareFileFolder), so the list holds the links this
    /// client has made or been told of.
    /// </summary>
    public class ShareFileClientInstanceMaster
    {
        private static ShareFileClientInstanceMaster _instance;
        private readonly object _lock = new object();
        private List<AldenoShareFileFolder> _shareFileFolders = new List<AldenoShareFileFolder>();

        public static ShareFileClientInstanceMaster Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShareFileClientInstanceMaster();
                }
                return _instance;
            }
        }

        /// <summary>
        /// A copy of the known links, safe to enumerate while the list is reloaded.
        /// </summary>
        public List<AldenoShareFileFolder> ShareFileFolders
        {
            get
            {
                lock (_lock)
                {
                    return new List<AldenoShareFileFolder>(_shareFileFolders);
                }
            }
        }

        /// <summary>
        /// Re-reads from the server the link of each drawer the list holds; links the server no
        /// longer has are dropped.
        /// </summary>
        public void GetShareFileFolders()
        {
            List<long> drawerIds;
            lock (_lock)
            {
                drawerIds = _shareFileFolders.Select(f => f.ALDENODrawerID).Distinct().ToList();
            }

            var reloaded = new List<AldenoShareFileFolder>();
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    foreach (long drawerId in drawerIds)
                    {
                        AldenoShareFileFolder folder = client.DocGetShareFileFolder(drawerId);
                        if (folder != null)
                        {
                            reloaded.Add(folder);
                        }
                    }
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine("ShareFileClientInstanceMaster", "Failed to talk to server in GetShareFileFolders()");
                    DebugLogger.WriteException(exception);
                    return;
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                    return;
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Unable to read the ShareFile folders in GetShareFileFolders()");
                    return;
                }
            }

            lock (_lock)
            {
                _shareFileFolders = reloaded;
            }
        }

        /// <summary>
        /// Links a ShareFile folder to a drawer on the server and adds the link to the list.
        /// </summary>
        public bool MapShareFileFolder(AldenoShareFileFolder folder)
        {
            if (folder == null || !ShareFileClientInterface.SaveMapping(folder))
            {
                return false;
            }
            lock (_lock)
            {
                _shareFileFolders.RemoveAll(f => f.ALDENODrawerID == folder.ALDENODrawerID && f.ShareFileFolderId == folder.ShareFileFolderId);
                _shareFileFolders.Add(folder);
            }
            return true;
        }

        /// <summary>
        /// Removes the link on the server and from the list; false when there is no link or the
        /// server refuses.
        /// </summary>
        public bool DeleteShareFileFolderMapping(AldenoShareFileFolder folder)
        {
            if (folder == null || !ShareFileClientInterface.DeleteShareFileFolder(folder.ALDENOCabinetID, folder.ALDENODrawerID))
            {
                return false;
            }
            lock (_lock)
            {
                _shareFileFolders.RemoveAll(f => f.ALDENODrawerID == folder.ALDENODrawerID && f.ShareFileFolderId == folder.ShareFileFolderId);
            }
            return true;
        }
    }
}
