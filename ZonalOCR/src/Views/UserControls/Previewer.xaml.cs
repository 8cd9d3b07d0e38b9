/*
 * Places the PreviewerModel's image control into windowsFormHost once this control loads, after
 * giving it an opaque dark gray background and no border.
 */
using System.Windows;
using System.Windows.Controls;
using System.Drawing;

namespace ZonalOCR.Views.UserControls
{
    public partial class Previewer : UserControl
    {
        protected ViewModels.PreviewerModel PreviewerModel
        {
            get { return this.DataContext as ViewModels.PreviewerModel; }
        }

        public Previewer()
        {
            InitializeComponent();
            Loaded += TemplatePreviewer_Loaded;
        }

        private void TemplatePreviewer_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must already be a PreviewerModel when Loaded fires; otherwise
            // nothing is placed in the host.
            if (PreviewerModel != null)
            {
                PreviewerModel.Image.BackColor = Color.FromArgb(255, 51, 51, 51);
                PreviewerModel.Image.BorderStyle = Drarivan.ImagXpressSdk.ImageXViewBorderStyle.None;
                windowsFormHost.Child = PreviewerModel.Image;
            }
        }
    }
}
