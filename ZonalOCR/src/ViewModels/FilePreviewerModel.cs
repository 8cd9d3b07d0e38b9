using System.Collections.ObjectModel;
using ZonalOCR.Helpers;
using ZonalOCR.Models;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// The previewer of the recognition page: shows the file (or the part of a split file) selected
    /// in the file list.
    /// </summary>
    public class FilePreviewerModel : PreviewerModel
    {
        private readonly ObservableCollection<FileView> fileViewList;

        public FilePreviewerModel(ImagePreviewer imagePreviewer, ObservableCollection<FileView> fileViewList)
            : base(imagePreviewer)
        {
            this.fileViewList = fileViewList;
        }

        /// <summary>
        /// A null file empties the viewer.
        /// </summary>
        public void LoadFile(FileView file)
        {
            LoadFile(file == null ? null : file.Path);
        }

        /// <summary>
        /// PDF files holding editable (XFA) forms can't be shown or processed.
        /// </summary>
        public bool IsPdfXfaFile(string fileName)
        {
            return imagePreviewer.IsPdfXfaFile(fileName);
        }
    }
}
