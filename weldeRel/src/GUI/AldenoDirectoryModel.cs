namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;

    using Classes;

    using Classes.Util.MelreRa;

    using Commands;

    using Data;

    using Data.FolderTemplates;

    using Ext;

    using Settings;

    using Util;

    /// <summary>
    /// View model of a file.
    /// </summary>
    public class AldenoFileModel : AldenoDocModel, IDocPermissions
    {
        public AldenoFileModel(AldenoFile file)
            : base(file)
        {
        }

        public AldenoFile File
        {
            get { return Doc as AldenoFile; }
        }

        /// <summary>
        /// Raised when GetPreviewCopy has the file from the server.
        /// </summary>
        public event Action FileRetreivedFromServer = () => { };

        /// <summary>
        /// Checked out by this client.
        /// </summary>
        public bool IsCheckedOut
        {
            get { return ClientFileManager.Instance.CurrentlyCheckedOut.Exists(i => i.DocID == DocID); }
            set
            {
                // Only a checked-out copy can be forgotten; checking out goes through CheckOutFile.
                if (!value)
                    ClientFileManager.Instance.RemoveCheckedOutFile(DocID);
                Changed("IsCheckedOut");
            }
        }

        /// <summary>
        /// Tagged by this client.
        /// </summary>
        public bool IsTagged
        {
            get { return ClientFileManager.Instance.IsTagged(DocID); }
        }

        AldenoDocPermissions IDocPermissions.Permissions
        {
            get { return Doc.Permissions; }
            set { Doc.Permissions = value; }
        }

        /// <summary>
        /// The file as the server holds it (the version shown).
        /// </summary>
        public AldenoFile GetActiveDoc()
        {
            return File;
        }

        /// <summary>
        /// Takes the server's newer copy of the file's data.
        /// </summary>
        public void UpdateDoc(AldenoDoc doc)
        {
            Doc = doc;
            Changed("IsCheckedOut");
            Changed("DisplayName");
        }

        /// <summary>
        /// Downloads a copy into the working folder and opens it with the program Windows opens
        /// it with.
        /// </summary>
        public void OpenFile()
        {
            string path = Download(Path.Combine(DirectoryExt.GetWorkingTempLocation(), "Open", DocID.ToString()));
            if (path != null)
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Prints a copy on the default printer.
        /// </summary>
        public void PrintFile()
        {
            string path = Download(Path.Combine(DirectoryExt.GetWorkingTempLocation(), "Print", DocID.ToString()));
            if (path != null)
                Process.Start(new ProcessStartInfo(path) { Verb = "print", UseShellExecute = true, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden });
        }

        /// <summary>
        /// Opens a new message of the user's mail program with the file attached.
        /// </summary>
        public void EmailFile()
        {
            ClientFileManager.Instance.BatchEmail(new List<AldenoFileModel> { this });
        }

        /// <summary>
        /// Asks where to save a copy and writes it there; the path, or null when cancelled or failed.
        /// </summary>
        public string SaveAsFile()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { FileName = DisplayName, OverwritePrompt = true };
            if (dialog.ShowDialog() != true)
                return null;
            string path = Download(Path.Combine(DirectoryExt.GetWorkingTempLocation(), "SaveAs", DocID.ToString()));
            if (path == null)
                return null;
            System.IO.File.Copy(path, dialog.FileName, true);
            return dialog.FileName;
        }

        /// <summary>
        /// Checked out by anyone, as the server last said.
        /// </summary>
        public bool IsCheckedOutOnServer
        {
            get { return File.CheckedOutOnServer; }
        }

        public string CheckedOutUserName
        {
            get { return File.CheckedOutByUserName; }
        }

        /// <summary>
        /// Stores the file's data (name, retention ...) as it is now.
        /// </summary>
        public void SaveFileToDB()
        {
            AldenoFile saved = GuiServer.Call("AldenoFileModel", c => c.DocSaveFileToDB(File), null);
            if (saved != null)
                Doc = saved;
        }

        public void TagFile()
        {
            ClientFileManager.Instance.TagFile(DocID);
        }

        public void UnTagFile()
        {
            ClientFileManager.Instance.UnTagFile(DocID);
        }

        /// <summary>
        /// Downloads the file into the working folder and opens a preview copy of it, then raises
        /// FileRetreivedFromServer.
        /// </summary>
        public void GetPreviewCopy()
        {
            if (Download(Path.Combine(DirectoryExt.GetWorkingTempLocation(), "Preview", DocID.ToString())) != null)
            {
                File.CreatePreviewCopy();
                FileRetreivedFromServer();
            }
        }

        /// <summary>
        /// Downloads the file for editing; the server keeps it checked out to this user until it
        /// is checked in.
        /// </summary>
        public void CheckOutFile()
        {
            string path = Download(Path.Combine(DirectoryExt.GetWorkingTempLocation(), "CheckedOut", DocID.ToString()));
            if (path != null)
            {
                ClientFileManager.Instance.AddCheckedOutFile(DocID, path);
                File.CheckedOutOnServer = true;
                File.CheckedOutByUserName = AldenoUser.Current.Name;
                Changed("IsCheckedOut");
            }
        }

        /// <summary>
        /// Stores the checked-out copy back over the file; false when it could not be stored.
        /// </summary>
        public bool CheckInFile()
        {
            return CheckIn(ActionToExisting.CheckIn, null);
        }

        /// <summary>
        /// Stores the checked-out copy as a new version of the file, reporting the upload's
        /// progress to progress (when given).
        /// </summary>
        public bool CheckInFile_AsNewVersion(ProgressStreamReportDelegate progress)
        {
            return CheckIn(ActionToExisting.CheckInAsNewVersion, progress);
        }

        private bool CheckIn(ActionToExisting action, ProgressStreamReportDelegate progress)
        {
            CheckedOutItem item = ClientFileManager.Instance.CurrentlyCheckedOut.Find(i => i.DocID == DocID);
            if (item == null || !System.IO.File.Exists(item.LocalFilePath))
                return false;
            int port = UserSettings.Instance.MostRecentServer.Port;
            bool stored = GuiServer.Call("AldenoFileModel", c =>
            {
                using (var source = System.IO.File.OpenRead(item.LocalFilePath))
                using (var stream = new ProgressStream(source))
                {
                    if (progress != null)
                        stream.BytesRead += progress;
                    File.SizeInBytes = source.Length;
                    c.DocStoreFile(new AldenoFileStream(port) { File = File, UserID = AldenoUser.Current.UserID, Action = action, Stream = stream });
                }
                return true;
            }, false);
            if (stored)
            {
                ClientFileManager.Instance.RemoveCheckedOutFile(DocID);
                File.CheckedOutOnServer = false;
                Changed("IsCheckedOut");
            }
            return stored;
        }

        /// <summary>
        /// Writes the file from the server into folder; returns its path, or null on failure.
        /// </summary>
        private string Download(string folder)
        {
            int port = UserSettings.Instance.MostRecentServer.Port;
            return GuiServer.Call("AldenoFileModel", c =>
            {
                System.IO.Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, DisplayName);
                AldenoFileStream stream = c.DocGetFile(new AldenoFileMessage(port, File, AldenoUser.Current.UserID));
                using (FileStream output = System.IO.File.Create(path))
                {
                    ClientFileManager.StreamFileFromServer(stream.Stream, output, File, DateTime.Now.Ticks.ToString());
                }
                stream.Stream.Close();
                File.LocalPath = path;
                return path;
            }, null);
        }

        /// <summary>
        /// Reads the file with this DocID from the server; null when it no longer exists or the
        /// server cannot be reached.
        /// </summary>
        public static AldenoFileModel GetDocByDocID(long docID)
        {
            return GuiServer.CallIn<AldenoFileModel>("AldenoFileModel", "GetDocByDocID", client =>
            {
                AldenoFile file = client.DocGetAldenoFile(docID);
                if (file != null)
                    return new AldenoFileModel(file);
                return null;
            }, null);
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

        private ObservableCollection<AldenoTemplateModel> _activeTemplates;

        /// <summary>
        /// The folder templates offered here (the cabinet's), read by GetActiveTemplates.
        /// </summary>
        public ObservableCollection<AldenoTemplateModel> ActiveTemplates
        {
            get
            {
                if (_activeTemplates == null)
                    GetActiveTemplates();
                return _activeTemplates;
            }
        }

        public void GetActiveTemplates()
        {
            List<Template> templates = CabID > 0 ? GuiServer.Call("AldenoDirectoryModel", c => c.TemplateGetActive(CabID), null) : null;
            _activeTemplates = new ObservableCollection<AldenoTemplateModel>(
                (templates ?? new List<Template>()).Select(t => new AldenoTemplateModel(t, CabID)));
            Changed("ActiveTemplates");
        }

        /// <summary>
        /// Offers the given templates here instead of the cabinet's (for a preview).
        /// </summary>
        public void SetActiveTemplates(List<AldenoTemplateModel> templates)
        {
            _activeTemplates = new ObservableCollection<AldenoTemplateModel>(templates);
            Changed("ActiveTemplates");
        }

        /// <summary>
        /// Makes the templates' folders below this folder (or drawer), then shows them.
        /// </summary>
        public void ApplyTemplates(List<long> tids, bool overwritePermissions)
        {
            GuiServer.Call("AldenoDirectoryModel", c =>
            {
                if (Doc is AldenoDrawer)
                    c.DocApplyTemplatesDrawer((AldenoDrawer)Doc, tids, overwritePermissions);
                else
                    c.DocApplyTemplatesDirectory(Directory, tids, overwritePermissions);
            });
            HasChildren = true;
            Refresh();
        }

        /// <summary>
        /// Takes the templates' folders away again (and their files when removeFiles).
        /// </summary>
        public void RemoveTemplates(List<long> tids, bool removeFiles)
        {
            GuiServer.Call("AldenoDirectoryModel", c => c.DocRemoveTemplatesDrawer(Directory, tids, removeFiles));
            Refresh();
        }

        /// <summary>
        /// Stores the folder (or drawer) as it is now.
        /// </summary>
        public void SaveToServer()
        {
            AldenoDoc saved = GuiServer.Call<AldenoDoc>("AldenoDirectoryModel", c =>
            {
                if (Doc is AldenoDrawer)
                    return c.DocSaveDrawerToDB((AldenoDrawer)Doc);
                return c.DocSaveDirectoryToDB(Directory);
            }, null);
            if (saved != null)
            {
                Doc = saved;
                Changed("DisplayName");
            }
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
            GuiServer.CallIn("AldenoDirectoryModel", "LoadChildren", client =>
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
            });
            return ret;
        }

        /// <summary>
        /// Saves a new folder under this one, then reloads the children.
        /// </summary>
        public void AldenoDirectoryCreate(AldenoDirectory theDir)
        {
            GuiServer.CallIn("AldenoDirectoryModel", "AldenoDirectoryCreate", client =>
            {
                theDir.ParentID = DocID;
                theDir.CabinetID = CabID;
                client.DocSaveDirectoryToDB(theDir);
                HasChildren = true;
            });
            Refresh();
        }
    }

    /// <summary>
    /// View model of a drawer.
    /// </summary>
    public class AldenoDrawerModel : AldenoDirectoryModel, IDocPermissions
    {
        public AldenoDrawerModel(AldenoDrawer drawer)
            : base(drawer)
        {
        }

        public long CabinetID
        {
            get { return Doc.CabinetID; }
            set { Doc.CabinetID = value; }
        }

        AldenoDocPermissions IDocPermissions.Permissions
        {
            get { return Doc.Permissions; }
            set { Doc.Permissions = value; }
        }

        /// <summary>
        /// The melrera (client portal) folder the drawer is linked to; null when none.
        /// </summary>
        public AldenoMelreRaFolder GetMelreRaFolder()
        {
            return MelreRaClientInterface.GetMelreRaFolder(DocID);
        }

        public bool HasMelreRaFolder => GetMelreRaFolder() != null;

        public bool CreateMelreRaFolder()
        {
            return MelreRaClientInterface.CreateMelreRaFolder(CabID, DocID);
        }

        public bool DeleteMelreRaFolder()
        {
            return MelreRaClientInterface.DeleteMelreRaFolder(CabID, DocID);
        }

        public AldenoDrawer Drawer
        {
            get { return Doc as AldenoDrawer; }
        }
    }
}
