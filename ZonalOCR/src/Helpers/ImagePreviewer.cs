/*
 * Wraps an ImagXpress viewer, a NotateXpress annotation layer and PdfXpress so a host can show a
 * PDF or image file page by page and draw, move, select and delete rectangular zones on it. The
 * loaded file is kept, as a PdfXpress Document or as a GDI+ Bitmap with its stream, so any page
 * can be rendered again into the viewer. Loading a file or showing a page clears all zones first,
 * so the host must recreate the zones for the page it shows. Each zone is a RectangleTool paired
 * with a TextTool label through a shared UserString, and the code finds a zone's label by that
 * string. NotateXpress events become the public Annotation events, and page index or limit changes
 * raise the navigation events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Drarivan.ImagXpressSdk;
using Drarivan.NotateXpressSdk;
using Drarivan.PdfXpressSdk;
using DrarivanOCR;
using weldeRel.Util;
using GalaSoft.MvvmLight;
using ZonalOCR.Extensions;

namespace ZonalOCR.Helpers
{
    public class ImagePreviewer : IDisposable
    {

        #region DrarivanControls

        /// <summary>
        /// The viewer, the annotation layer and PDF rendering all depend on these three SDK
        /// objects, which Dispose releases.
        /// </summary>
        private readonly ImagXpress imageXpress = new ImagXpress();
        /// <summary>
        /// Built in InitImageViewer from imageXpress. Its window handle becomes the NotateXpress
        /// client window, so it must exist before InitNotateXpress runs.
        /// </summary>
        private ImageXView imageViewer;

        private readonly NotateXpress notateXpress = new NotateXpress();

        private readonly PdfXpress pdfXpress = new PdfXpress();

        #endregion DrarivanControls

        /// <summary>
        /// Raised only for rectangles a user draws, because AddZone detaches the add handler while
        /// zones are placed by code.
        /// </summary>
        public event Action<RectangleTool> AnnotationCreated;
        public event Action<RectangleTool> AnnotationSelected;
        public event Action<RectangleTool> AnnotationMoved;
        /// <summary>
        /// Carries the guid held in lastSelectedZone, not a value read from the deleted element.
        /// </summary>
        public event Action<string> AnnotationDeleted;
        /// <summary>
        /// These two carry the new CanNavigate value each time the current page or a page limit
        /// changes.
        /// </summary>
        public event Action<bool> ChangedCanNavigatePreviousPage;
        public event Action<bool> ChangedCanNavigateNextPage;
        /// <summary>
        /// Raised only when CurrentPageIndex actually changes. CloseImage resets the index through
        /// the field and raises nothing.
        /// </summary>
        public event Action PageChanged;

        #region Variables

        /// <summary>
        /// Recomputed from the label font and pen width each time GetTextBoundingRectangle runs, so
        /// this start value is overwritten before any label is placed.
        /// </summary>
        private int textHeight = 25;
        /// <summary>
        /// Fixed width of every zone label, whatever the length of its text.
        /// </summary>
        private int textWidth = 120;

        private static Color defaultAnnotationColor = Color.White;
        private static Color selectedborderAnnotationColor = Color.FromArgb(255, 98, 155, 230);

        private static Color selectedAnnotationTextColor = Color.White;
        private static Color annotationTextColor = Color.White;
        /// <summary>
        /// Border of an unselected zone, and also the background and border of its label.
        /// </summary>
        private static Color borderAnnotationColor = Color.FromArgb(255, 18, 86, 135);
        /// <summary>
        /// Must stay open as long as imageBitmap exists, because a GDI+ Bitmap built from a stream
        /// keeps reading that stream. The two are disposed together.
        /// </summary>
        private MemoryStream bitmapStream;
        private Bitmap imageBitmap;
        /// <summary>
        /// UserString (zone guid) of the zone last selected, moved or deselected.
        /// notate_AnnotationDeleted reports this value.
        /// </summary>
        private string lastSelectedZone;
        // Zones that DeselectZone locked; selecting one again unlocks it. Zones locked in view
        // mode are not among them and stay locked.
        private readonly HashSet<RectangleTool> zonesLockedOnDeselect = new HashSet<RectangleTool>();

        /// <summary>
        /// The single layer that holds every zone rectangle and label. Its toolbar is hidden and
        /// driven from code.
        /// </summary>
        private Layer mainLayer;

        /// <summary>
        /// Pen width for zones and labels. It is also the amount by which a label overlaps its zone
        /// in GetTextBoundingRectangle.
        /// </summary>
        private static int penWidth = 5;
        private const string fontName = "Sergoe UI";
        private const int fontSize = 12;

        private int currentPageIndex;
        /// <summary>
        /// Extension passed to LoadFile. IsPdfFile reads it on every page change to choose PDF or
        /// image rendering.
        /// </summary>
        private string fileType;

        /// <summary>
        /// Open PDF kept for page rendering. LoadPdf disposes the previous document before it
        /// replaces it.
        /// </summary>
        public Document pdfDocument;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Set to at least 1 on load, even when the file reports no pages, so the page range
        /// 0..PageCount-1 is never empty.
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// Setting this only moves the index and raises events. Rendering the page is done by
        /// ShowPage.
        /// </summary>
        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            set
            {
                if (currentPageIndex != value)
                {
                    currentPageIndex = value;
                    OnChangedCanNavigateNextPage();
                    OnChangedCanNavigatePreviousPage();
                    OnPageChanged();
                }
            }
        }

        private bool IsPdfFile
        {
            get { return FileExtensionHelper.IsPdfExtension(fileType); }
        }

        public string LoadedFilePath { get; set; }

        /// <summary>
        /// Last zone the user selected. ClearAllSelections deselects it, and it is not reset when
        /// zones are cleared.
        /// </summary>
        private Drarivan.NotateXpressSdk.RectangleTool selectedZone;

        /// <summary>
        /// Lowest page index that navigation may reach. Changing it re-evaluates both navigation
        /// flags.
        /// </summary>
        public int MinPageLimit
        {
            get { return minPageLimit; }
            set
            {
                if (minPageLimit != value)
                {
                    minPageLimit = value;
                    OnChangedCanNavigateNextPage();
                    OnChangedCanNavigatePreviousPage();
                }
            }
        }

        /// <summary>
        /// Highest page index that navigation may reach. Changing it re-evaluates both navigation
        /// flags.
        /// </summary>
        public int MaxPageLimit
        {
            get { return maxPageLimit; }
            set
            {
                if (maxPageLimit != value)
                {
                    maxPageLimit = value;
                    OnChangedCanNavigateNextPage();
                    OnChangedCanNavigatePreviousPage();
                }
            }
        }

        private int minPageLimit;
        private int maxPageLimit;

        #endregion Properties

        #region Init/Close

        /// <summary>
        /// The order matters: the viewer needs imageXpress, NotateXpress attaches to the viewer's
        /// handle, and the layer is added only once NotateXpress is set up.
        /// </summary>
        public ImagePreviewer(Drarivan.Forms.LicenseKeychain license)
        {
            InitImagXpess(license.ImagXpress);
            InitImageViewer();
            InitNotateXpress();
            InitPdfXpress(license.PdfXpress);
            HideContextMenuItems();
            CreateLayer();
        }

        private void InitImageViewer()
        {
            imageViewer = new ImageXView(imageXpress) {Dock = DockStyle.Fill};
        }

        public void InitNotateXpress()
        {
            // Annotations are drawn over the viewer window through its handle.
            notateXpress.ClientWindow = imageViewer.Handle;
            notateXpress.AllowPaint = true;
            notateXpress.AnnotationAdded += notate_AnnotationAdded;
            notateXpress.AnnotationDeleted += notate_AnnotationDeleted;
            notateXpress.AnnotationSelected += notate_AnnotationSelected;
            notateXpress.AnnotationMoved += notate_AnnotationMoved;
        }

        private void InitImagXpess(Drarivan.Forms.ComponentLicense license)
        {
            imageXpress.SetLicense(license);
        }

        private void InitPdfXpress(Drarivan.Forms.ComponentLicense license)
        {
            // The PDF engine is initialized before its license is set.
            pdfXpress.Initialize();
            pdfXpress.SetLicense(license);
        }

        private void CreateLayer()
        {
            // New rectangles drawn from the toolbar take the defaults set here. The layer is
            // activated and selected so that drawing and selection go to it.
            mainLayer = new Layer();
            mainLayer.Toolbar.Visible = false;
            notateXpress.Layers.Add(mainLayer);
            mainLayer.Toolbar.RectangleToolbarDefaults.FillColor = defaultAnnotationColor;
            mainLayer.Toolbar.RectangleToolbarDefaults.PenColor = borderAnnotationColor;
            mainLayer.Toolbar.RectangleToolbarDefaults.PenWidth = penWidth;

            mainLayer.Active = true;
            mainLayer.Select();
        }

        private void HideContextMenuItems()
        {
            // Hides entries of the element context menu by their numeric ids.
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 39, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 38, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 1000, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 1001, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 1002, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 1, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 5, 0, false, false);
            notateXpress.MenuSetItemVisible(MenuType.ElementContextMenu, 0, 26, 0, false, false);
        }

        #endregion Init/Close

        #region Image Viewing

        public ImageXView GetImageViewer()
        {
            return imageViewer;
        }

        public Bitmap GetBitmap()
        {
            return imageViewer.Image.ToBitmap(false);
        }

        /// <summary>
        /// Does the same range check and clamping as LimitPages, and also returns the resulting
        /// index. Example: with PageCount 5 and index 0, calling (2,4) sets limits 2..4, moves the
        /// index to 2 and returns 2.
        /// </summary>
        public int getCurrentPageNumber(int minPage, int maxPage)
        {
            if (minPage < 0 || maxPage >= PageCount)
            {
                throw new ArgumentException(string.Format("Incorrect pages range: {0}-{1}", minPage, maxPage));
            }
            MinPageLimit = minPage;
            MaxPageLimit = maxPage;
            if (CurrentPageIndex < minPage || CurrentPageIndex > maxPage)
            {
                CurrentPageIndex = minPage;
            }

            return CurrentPageIndex;
        }

        /// <summary>
        /// Throws when minPage is below 0 or maxPage is past the last page. When the current page
        /// falls outside the range, the index jumps to minPage without rendering, so the caller
        /// calls ShowPage if the image must follow.
        /// </summary>
        public void LimitPages(int minPage, int maxPage)
        {
            if (minPage < 0 || maxPage >= PageCount)
            {
                throw new ArgumentException(string.Format("Incorrect pages range: {0}-{1}", minPage, maxPage));
            }
            MinPageLimit = minPage;
            MaxPageLimit = maxPage;
            if (CurrentPageIndex < minPage || CurrentPageIndex > maxPage)
            {
                CurrentPageIndex = minPage;
            }
        }

        /// <summary>
        /// Opens navigation to the whole file. For example, PageCount 3 gives limits 0..2.
        /// </summary>
        public void ResetPagesLimit()
        {
            MinPageLimit = 0;
            MaxPageLimit = PageCount - 1;
        }

        /// <summary>
        /// Shows message boxes on failure.
        /// </summary>
        public bool LoadFile(string file)
        {
            return LoadFile(file, true);
        }

        /// <summary>
        /// A read error from ReadAllBytes propagates to the caller. Load errors are caught in the
        /// byte overload and return false.
        /// </summary>
        public bool LoadFile(string file, bool showWarnings)
        {
            bool res = false;
            byte[] byteArray = null;
            string fileExtension = System.IO.Path.GetExtension(file);
            try
            {
                byteArray = System.IO.File.ReadAllBytes(file);
                res = LoadFile(byteArray, fileExtension, showWarnings);
            }
            finally
            {
                if (byteArray != null)
                {
                    // Only PDF bytes are zero-filled. Image bytes must stay intact, because
                    // MemoryStream(byte[]) uses the given array, so that array is the data behind
                    // imageBitmap.
                    if (FileExtensionHelper.IsPdfExtension(fileExtension))
                    {
                        Array.Clear(byteArray, 0, byteArray.Length);
                        byteArray = null;
                    }
                }
            }
            // Set whether or not the load succeeded.
            LoadedFilePath = file;
            return res;
        }

        /// <summary>
        /// Detects an XFA PDF by trying to open the file and matching the SDK's exception message.
        /// A file that opens returns false.
        /// </summary>
        public bool IsPdfXfaFile(string file)
        {
            if (!FileExtensionHelper.IsPdfFile(file))
            {
                return false;
            }
            
            try
            {
                using (var doc = new Document(pdfXpress, file))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ZonalOcrLogger.Logger.Error(e);
                return e.Message.Contains("Unable to open XFA PDF files");
                
            }            
        }

        public bool LoadFile(byte[] file, string fileType)
        {
            return LoadFile(file, fileType, true);
        }

        /// <summary>
        /// Every exception from loading is caught and logged. When showWarnings is true, an
        /// XFA-specific or a general message box is shown. The viewer is then emptied and false is
        /// returned.
        /// </summary>
        private bool LoadFile(byte[] file, string fileType, bool showWarnings)
        {
            try
            {
                // Stored before loading so IsPdfFile picks the right path here and on later page
                // changes.
                this.fileType = fileType;

                if (IsPdfFile)
                    LoadPdf(file);
                else
                    LoadImage(file);

                // Fits the first page to the viewer after either kind of load.
                imageViewer.ZoomToFit(ZoomToFitType.FitAlways);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteException(ex);
                if (ex.Message.Contains("Unable to open XFA PDF files"))
                {
                    if (showWarnings)
                        MessageBox.Show(
                            "Sorry, PDF files that contain editable forms fields are not supported. Please remove the fields and try again.",
                            "PDF Not Supported");
                }
                else
                    if (showWarnings)
                {
                    MessageBox.Show("Unable to open file. File type is either not supported or the file is corrupted.",
                        "File Open Error");   
                }
                ClearImage();
                
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the PDF from memory, resets the page count and limits, drops the zones and the old
        /// image, then renders page 0.
        /// </summary>
        private void LoadPdf(byte[] file)
        {
            if (pdfDocument != null)
            {
                pdfDocument.Dispose();
                pdfDocument = null;
            }

            pdfDocument =
                new Document(pdfXpress, new OpenOptions(),
                                file);
            PageCount = pdfDocument.PageCount > 0 ? pdfDocument.PageCount : 1;
            ResetPagesLimit();
            ClearAllZones();
            ClearImage();
            // Raises PageChanged only if the previous file was on another page.
            CurrentPageIndex = 0;
            ShowPdfPage(0);
        }

        /// <summary>
        /// Decodes the bytes into a Bitmap, shows its first frame and sets the page count from its
        /// page frames.
        /// </summary>
        private void LoadImage(byte[] file)
        {
            if (imageBitmap != null)
            {
                bitmapStream.Dispose();
                imageBitmap.Dispose();
            }
            bitmapStream = new MemoryStream(file);
            imageBitmap = (Bitmap)Bitmap.FromStream(bitmapStream);

            ClearAllZones();
            ClearImage();
            imageViewer.Image = ImageX.FromBitmap(imageXpress, imageBitmap);
            // A three-page TIFF gives PageCount 3. A frame count of 0 still counts as one page.
            PageCount = imageBitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page) > 0  ? imageBitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page) : 1;
            ResetPagesLimit();
            CurrentPageIndex = 0;
        }

        /// <summary>
        /// Releases the loaded file and resets the path and limits. The field currentPageIndex is
        /// written directly, so PageChanged is not raised, while the limit setters may still raise
        /// the navigation events.
        /// </summary>
        public void CloseImage()
        {
            ClearAllZones();
            ClearImage();

            if (pdfDocument != null) pdfDocument.Dispose();
            if (imageBitmap != null)
            {
                bitmapStream.Dispose();
                imageBitmap.Dispose();
            }
            LoadedFilePath = string.Empty;
            currentPageIndex = 0;
            MaxPageLimit = 0;
            MinPageLimit = 0;
        }
        
        public bool HasImageLoaded
        {
            get { return imageViewer.Image != null; }
        }

        /// <summary>
        /// Disposes the viewer's image before dropping it. Each load and page render calls this
        /// before it assigns a new image.
        /// </summary>
        public void ClearImage()
        {
            if (imageViewer.Image != null)
            {
                imageViewer.Image.Dispose();
                imageViewer.Image = null;
            }
        }

        /// <summary>
        /// Each step multiplies the zoom by 1.15 while it is below 30, so the last step can pass
        /// 30; for example, 29 becomes 33.35.
        /// </summary>
        public void ZoomIn()
        {
            if (imageViewer.ZoomFactor < 30.00)
            {
                imageViewer.AutoResize = AutoResizeType.BestFitShrinkOnly;
                imageViewer.ZoomFactor = imageViewer.ZoomFactor*1.15;
            }
        }

        /// <summary>
        /// Each step multiplies the zoom by 0.85 while it is at least 0.15, so the lowest value
        /// reached falls just under that; for example, 0.15 becomes 0.1275.
        /// </summary>
        public void ZoomOut()
        {
            if (imageViewer.ZoomFactor >= 0.15)
            {
                imageViewer.AutoResize = AutoResizeType.BestFitShrinkOnly;
                imageViewer.ZoomFactor = imageViewer.ZoomFactor*.85;
            }
        }

        /// <summary>
        /// Example: with limits 1..3 and current page 3, this returns false.
        /// </summary>
        public bool CanNavigateNextPage
        {
            get { return CurrentPageIndex < MaxPageLimit; }
        }

        public bool CanNavigatePreviousPage
        {
            get { return CurrentPageIndex > MinPageLimit; }
        }

        /// <summary>
        /// With refreshPage false, only the index moves and the events fire. The viewer keeps the
        /// old page and its zones.
        /// </summary>
        public void NextPage(bool refreshPage = true)
        {
            if (!CanNavigateNextPage)
                return;

            CurrentPageIndex++;
            if(refreshPage)
                ShowPage(CurrentPageIndex);
        }

        public void PreviousPage(bool refreshPage = true)
        {
            if (!CanNavigatePreviousPage)
                return;

            CurrentPageIndex--;
            if (refreshPage)
                ShowPage(CurrentPageIndex);
        }

        /// <summary>
        /// Out-of-range numbers are ignored. A valid page clears all zones before rendering, so the
        /// host must re-add zones for the new page.
        /// </summary>
        public void ShowPage(int pageNumber)
        {
            if (pageNumber >= 0 && pageNumber < PageCount)
            {
                CurrentPageIndex = pageNumber;
                ClearAllZones();
                ClearImage();
                if (IsPdfFile)
                    ShowPdfPage(pageNumber);
                else
                    ShowImagePage(pageNumber);
            }
        }

        /// <summary>
        /// Rasterizes the PDF page at 200 dpi in both directions, including the PDF's own
        /// annotations, and places it in the viewer.
        /// </summary>
        private void ShowPdfPage(int pageNumber)
        {
            RenderOptions renderOptions = null;
            try
            {
                renderOptions = new RenderOptions();
                renderOptions.ResolutionX = 200;
                renderOptions.ResolutionY = 200;
                renderOptions.RenderAnnotations = true;

                using (Bitmap pageBitmap = pdfDocument.RenderPageToBitmap(pageNumber, renderOptions))
                {
                    imageViewer.Image = ImageX.FromBitmap(imageXpress, pageBitmap);
                }
            }
            finally
            {
                if (renderOptions != null)
                    renderOptions = null;
            }
        }

        private void ShowImagePage(int pageNumber)
        {
            // Saving as BMP writes only the active frame, so only the requested page is copied
            // into the viewer.
            imageBitmap.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, pageNumber);
            using (MemoryStream stream = new MemoryStream())
            {
                imageBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                imageViewer.Image = ImageX.FromByteArray(imageXpress, stream.ToArray());
            }
        }

        /// <summary>
        /// The parameter hides the imageBitmap field. Zones are cleared and the image is replaced,
        /// but the loaded file, page count and limits stay as they are.
        /// </summary>
        public void ShowImage(Image imageBitmap)
        {
            ClearAllZones();
            ClearImage();            
            using (MemoryStream stream = new MemoryStream())
            {
                imageBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                imageViewer.Image = ImageX.FromByteArray(imageXpress, stream.ToArray());
            }
        }

        #endregion Image Viewing

        #region Annotation events

        /// <summary>
        /// Keeps a zone's label above it when the user moves the rectangle, then passes the zone
        /// on. Only the first label with the same guid is moved.
        /// </summary>
        private void notate_AnnotationMoved(object sender, AnnotationMovedEventArgs e)
        {
            var e_RectangleTool = e.Element as RectangleTool;
            if (e_RectangleTool == null)
                return;

            lastSelectedZone = e_RectangleTool.UserString;
            foreach (var element in mainLayer.Elements)
            {
                if (element is TextTool && element.UserString == e_RectangleTool.UserString)
                {
                    var text = element as TextTool;
                    text.BoundingRectangle = GetTextBoundingRectangle(e_RectangleTool, text);
                    break;
                }
            }
            OnAnnotationMoved(e_RectangleTool);
        }

        /// <summary>
        /// A selection can arrive on the label rather than on the rectangle. In that case the
        /// rectangle with the same UserString is looked up.
        /// </summary>
        private void notate_AnnotationSelected(object sender, AnnotationSelectedEventArgs e)
        {
            var e_RectangleTool = e.Element as RectangleTool;
            if (e_RectangleTool == null)
            {
                foreach (var element in mainLayer.Elements)
                {
                    if (element is RectangleTool && element.UserString == e.Element.UserString)
                    {
                        e_RectangleTool = element as RectangleTool;
                        break;
                    }
                }
            }

            selectedZone = e_RectangleTool;
            // Highlights the zone, and then its label, in the selected colors.
            e_RectangleTool.PenColor = selectedborderAnnotationColor;
            e_RectangleTool.ShowHandles = false;
            // Only zones that DeselectZone locked are unlocked here. The label is unlocked under
            // the same condition.
            var unlock = zonesLockedOnDeselect.Remove(e_RectangleTool);
            if (unlock)
                e_RectangleTool.Locked = false;
            lastSelectedZone = e_RectangleTool.UserString;
            foreach (var element in mainLayer.Elements)
            {
                if (element is TextTool && element.UserString == e_RectangleTool.UserString)
                {
                    (element as TextTool).BackColor = selectedborderAnnotationColor;
                    (element as TextTool).TextColor = selectedAnnotationTextColor;
                    (element as TextTool).PenColor = selectedborderAnnotationColor;
                    if (unlock)
                        (element as TextTool).Locked = false;
                    break;
                }
            }
            OnAnnotationSelected(e_RectangleTool);
        }

        /// <summary>
        /// Only user-drawn rectangles reach this handler. After the host is notified, all other
        /// selections are cleared, the new zone is selected and drawing mode is switched off, so
        /// each DrawNewZone call yields one rectangle.
        /// </summary>
        private void notate_AnnotationAdded(object sender, AnnotationAddedEventArgs e)
        {
            var e_RectangleTool = e.Element as RectangleTool;
            if (e_RectangleTool == null)
                return;

            OnAnnotationCreated(e_RectangleTool);
           
            ClearAllSelections();
            e_RectangleTool.Selected = true;
          
            ResetToolbar();
        }

        /// <summary>
        /// Reports lastSelectedZone as the deleted zone's guid.
        /// </summary>
        private void notate_AnnotationDeleted(object sender, AnnotationDeletedEventArgs e)
        {
            OnAnnotationDeleted(lastSelectedZone);
        }

        #endregion Annotation events

        #region Annotation management

        /// <summary>
        /// Restores the normal colors, locks the zone and its label, and records the zone in
        /// lastSelectedZone. A null zone is ignored, so ClearAllSelections can pass selectedZone
        /// before anything has been selected.
        /// </summary>
        public void DeselectZone(RectangleTool zone)
        {
            if (zone == null) 
                return;

            zone.PenColor = borderAnnotationColor;
            lastSelectedZone = zone.UserString;
            // The zone is recorded only when this call is what locks it.
            if (!zone.Locked)
                zonesLockedOnDeselect.Add(zone);
            zone.Locked = true;
            foreach (var element in mainLayer.Elements)
            {
                if (element is TextTool && element.UserString == zone.UserString)
                {
                    (element as TextTool).BackColor = borderAnnotationColor;
                    (element as TextTool).TextColor = annotationTextColor;
                    (element as TextTool).PenColor = borderAnnotationColor;
                    (element as TextTool).Locked = true;
                    // Stops at the first label with the zone's guid.
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the zone, its label and any other element with the same UserString, and disposes
        /// those that are disposable. Matches are gathered first so the layer's collection is not
        /// changed while it is being enumerated.
        /// </summary>
        public void RemoveZone(RectangleTool zone)
        {
            var elementsToRemove = new List<Element>();
            foreach (var element in mainLayer.Elements)
            {
                if (element.UserString == zone.UserString)
                {
                    elementsToRemove.Add(element);
                }
            }
            if (elementsToRemove.Count > 0)
            {
                foreach (var element in elementsToRemove)
                {
                    mainLayer.Elements.Remove(element);
                    if (element is IDisposable)
                    {
                        (element as IDisposable).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// selectedZone is not cleared here, so a later call deselects, and therefore locks, that
        /// zone again.
        /// </summary>
        public void ClearAllSelections()
        {
            mainLayer.Elements.SelectAll(false);
            DeselectZone(selectedZone);
            ResetToolbar();
        }

        /// <summary>
        /// The delete handler is detached while the layer is wiped, so clearing does not raise
        /// AnnotationDeleted. The lock bookkeeping is emptied along with the layer.
        /// </summary>
        public void ClearAllZones()
        {
            notateXpress.AnnotationDeleted -= notate_AnnotationDeleted;
            foreach (var element in mainLayer.Elements)
            {
                if (element is IDisposable)
                {
                    (element as IDisposable).Dispose();
                }
            }
            mainLayer.Elements.Clear();
            zonesLockedOnDeselect.Clear();
            notateXpress.AnnotationDeleted += notate_AnnotationDeleted;
        }

        /// <summary>
        /// Builds a transparent rectangle tagged with the zone guid but does not place it. Call
        /// AddZone to add it to the layer.
        /// </summary>
        public RectangleTool CreateZone(string zonaGuid, int x, int y, int width, int height)
        {
            var newRectangleTool = new RectangleTool();
            newRectangleTool.FillColor = defaultAnnotationColor;
            newRectangleTool.PenColor = borderAnnotationColor;
            newRectangleTool.PenWidth = penWidth;
            newRectangleTool.BackStyle = BackStyle.Transparent;

            newRectangleTool.BoundingRectangle = new Rectangle(x, y, width, height);

            newRectangleTool.UserString = zonaGuid;
            return newRectangleTool;
        }

        /// <summary>
        /// Builds a zone's label, which takes the zone's UserString, sits above the zone, has no
        /// handles and cannot be moved on its own. Call this after the zone's bounding rectangle is
        /// set, then add the label with AddZoneDescription.
        /// </summary>
        public TextTool CreateDescriptionForZone(RectangleTool zone, string text)
        {
            var newTextTool = new TextTool();
            newTextTool.AutoSize = AutoSize.ToBoundingRectangle;
            newTextTool.BackColor = borderAnnotationColor;

            newTextTool.TextFont = new Font(fontName, fontSize);

            newTextTool.PenWidth = penWidth;

            newTextTool.TextJustification = TextJustification.TopLeft;
            newTextTool.PenColor = borderAnnotationColor;

            newTextTool.BoundingRectangle = GetTextBoundingRectangle(zone, newTextTool);

            newTextTool.TextColor = annotationTextColor;
            newTextTool.Text = text;
            newTextTool.UserString = zone.UserString;
            newTextTool.ShowHandles = false;
            newTextTool.Moveable = false;
            return newTextTool;
        }

        /// <summary>
        /// The label height is the font height plus two pen widths, and that value is also stored
        /// in textHeight. The label starts at the zone's left edge, and its bottom overlaps the
        /// zone's top by penWidth. Example: font height 20 and pen width 5 give a height of 30 and
        /// Y = zone.Y - 25.
        /// </summary>
        private System.Drawing.Rectangle GetTextBoundingRectangle(RectangleTool zone, TextTool textTool)
        {
            textHeight = textTool.TextFont.Height + (textTool.PenWidth * 2);
            return new Rectangle(zone.BoundingRectangle.X, zone.BoundingRectangle.Y - textHeight + penWidth, textWidth,
                                 textHeight);
        }

        /// <summary>
        /// The add handler is detached around the insert so zones placed by code do not raise
        /// AnnotationCreated.
        /// </summary>
        public void AddZone(RectangleTool zone)
        {
            notateXpress.AnnotationAdded -= notate_AnnotationAdded;
            mainLayer.Elements.Add(zone);
            notateXpress.AnnotationAdded += notate_AnnotationAdded;
        }

        public void SelectZone(RectangleTool zone)
        {            
        }

        /// <summary>
        /// If the layer reports this add, notate_AnnotationAdded ignores it because a label is not
        /// a rectangle.
        /// </summary>
        public void AddZoneDescription(TextTool zoneDescription)
        {
            mainLayer.Elements.Add(zoneDescription);
        }

        /// <summary>
        /// Arms the hidden toolbar's rectangle tool, so the next rectangle the user drags gets
        /// these defaults, including zonaGuid as its UserString, and is drawn in the selected
        /// color. The viewer's own left-button tool is cleared and the cursor becomes a cross.
        /// </summary>
        public void DrawNewZone(string zonaGuid)
        {   
            mainLayer.Toolbar.RectangleToolbarDefaults.FillColor = defaultAnnotationColor;
            mainLayer.Toolbar.RectangleToolbarDefaults.PenColor = selectedborderAnnotationColor;
            mainLayer.Toolbar.RectangleToolbarDefaults.PenWidth = penWidth;
            mainLayer.Toolbar.RectangleToolbarDefaults.BackStyle = BackStyle.Transparent;
            mainLayer.Toolbar.Selected = AnnotationTool.Rectangle;
            mainLayer.Toolbar.RectangleToolbarDefaults.UserString = zonaGuid;
            
            imageViewer.ToolSet(Tool.None, MouseButtons.Left, System.Windows.Forms.Keys.None);
            imageViewer.Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Ends drawing mode and restores the default cursor.
        /// </summary>
        private void ResetToolbar()
        {
            mainLayer.Toolbar.Selected = AnnotationTool.None;
            imageViewer.ToolSet(Tool.None, MouseButtons.Left, System.Windows.Forms.Keys.None);
            imageViewer.Cursor = Cursors.Default;
        }

        #endregion Annotation management

        #region Dispose functions

        /// <summary>
        /// Closes the loaded file first, then releases the SDK objects and any remaining document,
        /// bitmap, layer and stream.
        /// </summary>
        public void Dispose()
        {
            CloseImage();
            if (imageViewer != null)
                imageViewer.Dispose();
            if (imageXpress != null)
                imageXpress.Dispose();
            if (notateXpress != null)
                notateXpress.Dispose();
            if (pdfXpress != null)
                pdfXpress.Dispose();
            if (pdfDocument != null)
                pdfDocument.Dispose();
            if (imageBitmap != null)
                imageBitmap.Dispose();
            if (mainLayer != null)
                mainLayer.Dispose();
            if (bitmapStream != null)
                bitmapStream.Dispose();
        }

        #endregion Dispose functions

        #region OnChanged
        
        private void OnAnnotationCreated(RectangleTool zone)
        {
            if (AnnotationCreated != null)
            {
                AnnotationCreated(zone);
            }
        }

        private void OnAnnotationSelected(RectangleTool zone)
        {
            if (AnnotationSelected != null)
            {
                AnnotationSelected(zone);
            }
        }

        private void OnAnnotationMoved(RectangleTool zone)
        {
            if (AnnotationMoved != null)
            {
                AnnotationMoved(zone);
            }
        }

        private void OnAnnotationDeleted(string zoneGuid)
        {
            if (AnnotationDeleted != null)
            {
                AnnotationDeleted(zoneGuid);
            }
        }

        /// <summary>
        /// Passes the value computed at call time, so it reflects the index and limits that were
        /// just set.
        /// </summary>
        private void OnChangedCanNavigatePreviousPage()
        {
            if (ChangedCanNavigatePreviousPage != null)
            {
                ChangedCanNavigatePreviousPage(CanNavigatePreviousPage);
            }
        }

        private void OnChangedCanNavigateNextPage()
        {
            if (ChangedCanNavigateNextPage != null)
            {
                ChangedCanNavigateNextPage(CanNavigateNextPage);
            }
        }

        private void OnPageChanged()
        {
            if (PageChanged != null)
            {
                PageChanged();
            }
        }
        #endregion OnChanged
    }
}
