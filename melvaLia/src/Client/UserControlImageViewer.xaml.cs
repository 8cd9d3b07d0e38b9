using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Shows an image file of the document area's View tab, fitted to the area.
    /// </summary>
    public partial class UserControlImageViewer : UserControl
    {
        private string _currentImagePath;

        public UserControlImageViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The image file shown. The file is read whole, so it is not kept locked; an empty path
        /// or an unreadable file shows nothing.
        /// </summary>
        public string CurrentImagePath
        {
            get
            {
                return _currentImagePath;
            }
            set
            {
                _currentImagePath = value;
                imgDisplay.Source = null;
                if (String.IsNullOrEmpty(value) || !File.Exists(value))
                    return;

                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(value);
                    image.EndInit();
                    imgDisplay.Source = image;
                    SetScale(1d);
                }
                catch (Exception ex)
                {
                    weldeRel.Util.DebugLogger.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Scales the image down to fit the visible area; a smaller image keeps its size.
        /// </summary>
        public void ScaleToFit()
        {
            BitmapSource source = imgDisplay.Source as BitmapSource;
            if (source == null || source.PixelWidth == 0 || source.PixelHeight == 0)
                return;

            double width = scrollViewer.ViewportWidth > 0 ? scrollViewer.ViewportWidth : scrollViewer.ActualWidth;
            double height = scrollViewer.ViewportHeight > 0 ? scrollViewer.ViewportHeight : scrollViewer.ActualHeight;
            if (width <= 0 || height <= 0)
                return;

            double scale = Math.Min(width / source.Width, height / source.Height);
            SetScale(Math.Min(scale, 1d));
        }

        private void SetScale(double scale)
        {
            scaleTransform.ScaleX = scale;
            scaleTransform.ScaleY = scale;
        }
    }
}
