using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using ZonalOCR.Constants;
using ZonalOCR.Models;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// Counts of the file list by state, kept up to date as files are added, removed or change state.
    /// </summary>
    public class FileStatisticsModel : ViewModelBase
    {
        private readonly ObservableCollection<FileView> fileList;

        public FileStatisticsModel(ObservableCollection<FileView> fileList)
        {
            this.fileList = fileList;
            fileList.CollectionChanged += FileListChanged;
            foreach (var file in fileList)
            {
                file.PropertyChanged += FileChanged;
            }
        }

        public int FilesCount { get { return fileList.Count; } }

        public int QueuedCount { get { return fileList.Count(f => f.FileState == FileState.NotProcessed); } }

        public int CompleteCount { get { return fileList.Count(f => f.FileState == FileState.Saved); } }

        public int FailedCount
        {
            get { return fileList.Count(f => f.FileState != FileState.NotProcessed && f.FileState != FileState.Saved && f.FileState != FileState.NotSaved); }
        }

        private void FileListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (FileView file in e.OldItems)
                {
                    file.PropertyChanged -= FileChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (FileView file in e.NewItems)
                {
                    file.PropertyChanged += FileChanged;
                }
            }

            RaiseAll();
        }

        private void FileChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FileState")
            {
                RaiseAll();
            }
        }

        private void RaiseAll()
        {
            RaisePropertyChanged(() => FilesCount);
            RaisePropertyChanged(() => QueuedCount);
            RaisePropertyChanged(() => CompleteCount);
            RaisePropertyChanged(() => FailedCount);
        }
    }
}
