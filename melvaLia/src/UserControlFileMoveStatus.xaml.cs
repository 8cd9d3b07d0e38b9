/*
 * Shows the name, size, direction icon and percentage of one file transfer, refreshed by repeated
 * LoadUpdate calls. It raises FileMoveComplete when the percentage reaches 100 and
 * CloseFileMoveStatus when the icon is clicked. What happens to the item in either case is left to
 * the container that handles those events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;

using weldeRel;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Classes;
using System.Windows.Threading;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlFileMoveStatus.xaml
    /// </summary>
    public partial class UserControlFileMoveStatus : UserControl, INotifyPropertyChanged
    {
        private string _imageSource = string.Empty;

        public event Action<UserControlFileMoveStatus> FileMoveComplete;
        public event Action<UserControlFileMoveStatus> CloseFileMoveStatus;

        public long DocId { get; set; }

        public string FileMoveHash { get; set; }

        /// <summary>
        /// Raises the change notice only when the path actually differs, so repeated updates with
        /// the same direction send no notice.
        /// </summary>
        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                if (_imageSource != value)
                {
                    _imageSource = value;
                    ChangeProperty("ImageSource");
                }
            }
        }

        public UserControlFileMoveStatus()
        {
            InitializeComponent();
            // Makes this control the binding source for pnlMain and its children, such as anything
            // bound to ImageSource.
            this.pnlMain.DataContext = this;
        }

        public void LoadUpdate(weldeRel.Classes.UpdateFileStatusArgs args)
        {
            DocId = args.DocId;
            FileMoveHash = args.FileMoveHash;
            // A zero-byte file counts as done. Otherwise, for example, 512 of 2048 bytes gives 25.
            // The result is then clamped to 0..100, so byte counts above the size still show as
            // complete.
            double fileMovePercentage = args.FileSizeBytes == 0 ? 100 : ((double)args.BytesMoved / (double)args.FileSizeBytes) * 100;
            fileMovePercentage = fileMovePercentage > 100 ? 100 : fileMovePercentage < 0 ? 0 : fileMovePercentage;

            // Name and size come from the first update only, while the text is still empty.
            if (string.IsNullOrEmpty(txtFileMoveName.Text))
            {
                txtFileMoveName.Text = args.FileName;
                txtFileMoveSize.Text = string.Format("- {0}", args.FileSizeBytes.ToFileSize());
            }
            pgbFileMoveProgress.Value = fileMovePercentage;
            if (args.MelreRa)
            {
                // Melrera icons go through BrandingImageSource.GetPath; the plain icons use
                // the pack path directly.
                ImageSource = BrandingImageSource.GetPath(args.IsDownload ? "/selnoTo;component/Resource/arrow_down_melrera48x48.png" : "/selnoTo;component/Resource/arrow_up_melrera48x48.png");
            }
            else
            {
                ImageSource = args.IsDownload ? "/selnoTo;component/Resource/arrow_down48x48.png" : "/selnoTo;component/Resource/arrow_up48x48.png";
            }

            // Fires on every update at or above 100, not only the first one.
            if (fileMovePercentage >= 100)
            {
                OnMoveComplete();
            }
        }

        private void OnMoveComplete()
        {
            if (FileMoveComplete != null) { FileMoveComplete(this); }
        }

        /// <summary>
        /// Only raises the event; collapsing or removing the item is left to the handler.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CloseFileMoveStatus != null) { CloseFileMoveStatus(this); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void ChangeProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion        
    }
}
