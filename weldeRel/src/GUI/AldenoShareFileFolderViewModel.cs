using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using aldenoShareFileApi.Api;
using aldenoShareFileApi.Models.Items;
using weldeRel.Data;
using weldeRel.Settings;
using weldeRel.Util;

namespace weldeRel.GUI
{
    /// <summary>
    /// A ShareFile folder (or file) as a tree item. GetChildren reads the items below it from
    /// ShareFile off the UI thread; folders become Children, and every item becomes a row in
    /// FilesAndDirectories. ChildrenLoaded turns true when the read is over.
    /// </summary>
    public class AldenoShareFileFolderViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly ShareFileItemModel _item;

        public AldenoShareFileFolderViewModel(ShareFileItemModel item)
        {
            _item = item;
            Children = new ObservableCollection<AldenoShareFileFolderViewModel>();
            FilesAndDirectories = new List<AldenoDocModel>();
        }

        public ShareFileItemModel Item => _item;

        public string ShareFileId => _item.Id;

        public string FolderGUID => _item.Id;

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Changed("IsSelected");
                }
            }
        }

        public string DisplayName => _item.Name ?? _item.FileName;

        /// <summary>
        /// ShareFile names a folder's type "ShareFile.Api.Models.Folder"; files have other types.
        /// </summary>
        public bool IsShareFileFolder => _item.ODataType != null && _item.ODataType.EndsWith("Folder", StringComparison.OrdinalIgnoreCase);

        public long DocId { get; set; }

        public long CabId { get; set; }

        public bool ChildrenLoaded { get; private set; }

        public ObservableCollection<AldenoShareFileFolderViewModel> Children { get; private set; }

        public List<AldenoDocModel> FilesAndDirectories { get; private set; }

        public void GetChildren()
        {
            ChildrenLoaded = false;
            Task.Factory.StartNew(() => LoadChildren(false));
        }

        /// <summary>
        /// Reads the items again; the tree node then rebuilds its child nodes.
        /// </summary>
        public void Refresh()
        {
            ChildrenLoaded = false;
            Task.Factory.StartNew(() => LoadChildren(true));
        }

        private void LoadChildren(bool isRefresh)
        {
            try
            {
                List<ShareFileItemModel> items = new ShareFileApi().GetFolders(UserSettings.Instance.ShareFileAccessToken, new[] { ShareFileId });
                var children = new List<AldenoShareFileFolderViewModel>();
                var rows = new List<AldenoDocModel>();
                foreach (var item in items)
                {
                    var child = new AldenoShareFileFolderViewModel(item) { CabId = CabId };
                    AldenoDoc doc;
                    if (child.IsShareFileFolder)
                    {
                        children.Add(child);
                        doc = new AldenoDirectory { DocType = DocType.ShareFileFolder };
                    }
                    else
                        doc = new AldenoFile();
                    doc.DisplayName = child.DisplayName;
                    doc.CabinetID = CabId;
                    rows.Add(new AldenoShareFileDocModel(doc, item.Id));
                }
                FilesAndDirectories = rows;
                Action addChildren = () =>
                {
                    Children.Clear();
                    children.ForEach(Children.Add);
                };
                if (System.Windows.Application.Current != null)
                    System.Windows.Application.Current.Dispatcher.Invoke(addChildren);
                else
                    addChildren();
                if (isRefresh)
                    Changed("UpdateMelreRaFolders");
                Changed("UpdateMelreRaFiles");
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Loading the ShareFile folder " + DisplayName);
            }
            finally
            {
                ChildrenLoaded = true;
            }
        }

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
