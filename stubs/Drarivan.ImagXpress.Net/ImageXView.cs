// Stand-in for the viewer control of the maker's ImagXpress SDK (ImageXView), which ZonalOCR's
// image previewer hosts in a WindowsFormsHost and the tree lacks. Only the members the product
// calls: a WinForms control that keeps the image, zoom and border settings. Showing an ImageX
// needs the imaging engine, which is not available here.
using System.Windows.Forms;

namespace Drarivan.ImagXpressSdk
{
    public enum ImageXViewBorderStyle { None, FixedSingle, Fixed3D }

    public enum AutoResizeType { CropImage, BestFit, BestFitShrinkOnly, ResizeImage }

    public enum ZoomToFitType { FitBest, FitWidth, FitHeight, FitAlways }

    public enum Tool { None, Zoom, Hand, Select }

    public class ImageXView : Control
    {
        public ImageXView(ImagXpress imagXpress)
        {
            ZoomFactor = 1.0;
        }

        public ImageX Image { get; set; }
        public ImageXViewBorderStyle BorderStyle { get; set; }
        public AutoResizeType AutoResize { get; set; }
        public double ZoomFactor { get; set; }

        public void ZoomToFit(ZoomToFitType type)
        {
            AutoResize = AutoResizeType.BestFit;
            ZoomFactor = 1.0;
        }

        /// <summary>Picks the mouse tool of the viewer; the engine's tools don't run here.</summary>
        public void ToolSet(Tool tool, MouseButtons button, Keys modifier)
        {
        }
    }
}
