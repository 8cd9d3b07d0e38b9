namespace weldeRel.GUI
{
    using System.Collections.Generic;
    using System.ServiceModel;

    using Commands;

    using Data;

    using Ext;

    using Util;

    /// <summary>
    /// View model of a file.
    /// </summary>
    public class AldenoFileModel : AldenoDocModel
    {
        public AldenoFileModel(AldenoFile file)
            : base(file)
        {
        }

        public AldenoFile File
        {
            get { return Doc as AldenoFile; }
        }

        public long SizeInBytes
        {
            get { return Doc.SizeInBytes; }
        }

        /// <summary>
        /// Reads the file with this DocID from the server; null when it no longer exists or the
        /// server cannot be reached.
        /// </summary>
        public static AldenoFileModel GetDocByDocID(long docID)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoFile file = client.DocGetAldenoFile(docID);
                    if (file != null)
                        return new AldenoFileModel(file);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoFileModel", "Failed to talk to server in GetDocByDocID");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            return null;
        }
    }

    /// <summary>
    /// View model of a folder. Its folders and files load from the server on first use and again
    /// after Refresh, which raises "Directories" and "FilesAndDirectorys".
    /// </summary>
    public class AldenoDirectoryModel : AldenoDocModel
    {
        private List<AldenoDocModel> _filesAndDirectories;

        public AldenoDirectoryModel(AldenoDirectory directory)
            : base(directory)
        {
        }

        public AldenoDirectory Directory
        {
            get { return Doc as AldenoDirectory; }
        }

        public bool HasChildren
        {
            get { return Directory != null && Directory.HasChildren; }
            set
            {
                if (Directory != null && Directory.HasChildren != value)
                {
                    Directory.HasChildren = value;
                    Changed("HasChildren");
                }
            }
        }

        /// <summary>
        /// The child folders, then the files, as the server lists them.
        /// </summary>
        public List<AldenoDocModel> FilesAndDirectories
        {
            get
            {
                if (_filesAndDirectories == null)
                    _filesAndDirectories = LoadChildren();
                return _filesAndDirectories;
            }
        }

        public List<AldenoDirectoryModel> Directories
        {
            get { return FilesAndDirectories.FindAll(d => d is AldenoDirectoryModel).ConvertAll(d => (AldenoDirectoryModel)d); }
        }

        public void Refresh()
        {
            _filesAndDirectories = null;
            Changed("Directories");
            Changed("FilesAndDirectorys");
        }

        private List<AldenoDocModel> LoadChildren()
        {
            var ret = new List<AldenoDocModel>();
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoDirectoriesAndFiles children = client.DocGetChildrenByParent(DocID, true);
                    if (children != null)
                    {
                        if (children.Directories != null)
                            children.Directories.ForEach(d => ret.Add(new AldenoDirectoryModel(d)));
                        if (children.Files != null)
                            children.Files.ForEach(f => ret.Add(new AldenoFileModel(f)));
                    }
                    HasChildren = ret.Exists(d => d is AldenoDirectoryModel);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoDirectoryModel", "Failed to talk to server in LoadChildren");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Saves a new folder under this one, then reloads the children.
        /// </summary>
        public void AldenoDirectoryCreate(AldenoDirectory theDir)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    theDir.ParentID = DocID;
                    theDir.CabinetID = CabID;
                    client.DocSaveDirectoryToDB(theDir);
                    HasChildren = true;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoDirectoryModel", "Failed to talk to server in AldenoDirectoryCreate");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            Refresh();
        }

        /// <summary>
        /// Deletes this folder (or drawer) on the server.
        /// </summary>
        public void Delete()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    if (Doc is AldenoDrawer)
                        client.DocDeleteDrawer((AldenoDrawer)Doc);
                    else
                        client.DocDeleteDirectory(Directory);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoDirectoryModel", "Failed to talk to server in Delete");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }
    }

    /// <summary>
    /// View model of a drawer.
    /// </summary>
    public class AldenoDrawerModel : AldenoDirectoryModel
    {
        public AldenoDrawerModel(AldenoDrawer drawer)
            : base(drawer)
        {
        }

        public AldenoDrawer Drawer
        {
            get { return Doc as AldenoDrawer; }
        }
    }
}
