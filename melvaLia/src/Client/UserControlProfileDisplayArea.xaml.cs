/*
 * Shows the details of one selected document in a tabbed area with profile, preview, security,
 * retention, comments, alerts and OCR text tabs. Setting CurrentItem runs Load on the UI thread,
 * which clears every tab's loaded flag, decides which tabs are visible and selects a tab, and then
 * writes an audit entry for the tab in view. Each tab fills lazily: when its inner control becomes
 * visible, the matching Update method sets its flag and hands over the document, so each tab loads
 * at most once per item. Preview and OCR work run on background tasks and post their UI changes
 * through the Dispatcher, while _lockCurrentItem guards reads and swaps of the current item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Xps.Packaging;

using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;

using GalaSoft.MvvmLight.Messaging;

using Infragistics.Windows.Controls;

namespace melvaLia.GUI.Client
{
    public partial class UserControlProfileDisplayArea : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// True only while Load runs, so that tab selection changes made by Load itself are not
        /// recorded as audit entries by xamTabControlProfileInfo_SelectionChanged.
        /// </summary>
        bool isLoading = false;
        /// <summary>
        /// Guards _currentItem, because background tasks for preview, OCR text and audit logging
        /// read it while the UI thread may replace it.
        /// </summary>
        object _lockCurrentItem = new object();

        #region Current Item
        /// <summary>
        /// Setting a new value unhooks the old item, stores the new one, reloads all tabs
        /// synchronously on the UI thread and then writes an audit entry for the selected tab.
        /// Assigning the same instance does nothing at all.
        /// </summary>
        public AldenoDocModel CurrentItem
        {
            get
            {
                return _currentItem;
            }

            set
            {
                if (_currentItem != value)
                {
                    lock (_lockCurrentItem)
                    {
                        if (_currentItem != null)
                        {
                            // Unhooked before the swap so that permission changes on the previous
                            // document stop refreshing this control's permissions view; Load hooks
                            // the new item.
                            CurrentItem.PermissionsChanged -= CurrentItem_PermissionsChanged;
                        }
                        // A model with DocID 0 or below counts as no selection, so the tabs are
                        // hidden just as they are for null.
                        _currentItem = value != null && value.DocID > 0 ? value : null;
                    }

                    // Invoke waits until Load has finished, so CreateAuditLog reads the tab index
                    // that Load selected for the new item.
                    this.Dispatcher.Invoke(new Action(() =>
                            {
                                Load();
                            }));
                    CreateAuditLog();
                }
            }
        }
        private AldenoDocModel _currentItem = null;
        #endregion

        #region Back Image Property
        /// <summary>
        /// Pack URI of the background image, set by UpdateBackgroundImage, which raises the change
        /// notification itself because this auto-property does not notify.
        /// </summary>
        public string BackImageURI { get; set; }
        #endregion

        #region Property: FixAirspace
        bool _fixAirspace = false;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is the same, so bindings always
        /// re-read it.
        /// </summary>
        public bool FixAirspace
        {
            get
            {
                return _fixAirspace;
            }
            set
            {
                _fixAirspace = value;
                Changed("FixAirspace");
            }
        } 
        #endregion

        #region Register Mvvm Messages
        /// <summary>
        /// Called once from the constructor; the registration ties this instance to the panel state
        /// messages.
        /// </summary>
        void RegisterMvvmMessenger()
        {
            Messenger.Default.Register<SystemMessagesPanelStateChanged>(this, UsercontrolBackgroundFix);
        }

        /// <summary>
        /// Copies the panel's open state into FixAirspace so bindings can react while the system
        /// messages panel is open.
        /// </summary>
        void UsercontrolBackgroundFix(SystemMessagesPanelStateChanged mvvmMsg)
        {
            FixAirspace = mvvmMsg.IsOpened;
        }
        #endregion

        #region Property: ShowProfileTab
        /// <summary>
        /// Read by SetProfileVisible on every Load, so it decides whether the profile tab appears
        /// for each new item; ShowHideProfileView changes it.
        /// </summary>
        public bool ShowProfileTab { get; set; }
        #endregion

        /// <summary>
        /// Extensions with a built-in preview, in lowercase with the leading dot, since callers
        /// compare them against lowercased Path.GetExtension results. The constructor appends
        /// ImageExtensions, so this list ends up holding both sets.
        /// </summary>
        List<String> ViewableExtensions = new List<String>() { ".pdf", ".txt", ".rtf", ".msg" };
        /// <summary>
        /// Also used by BindFileToPreview to send image files to the image viewer rather than
        /// another viewer.
        /// </summary>
        List<String> ImageExtensions = new List<String>() { ".jpg", ".jpeg", ".gif", ".png", ".bmp", ".tiff", ".tif" };

        public UserControlProfileDisplayArea()
        {
            try
            {
                InitializeComponent();

                // With the Acrobat provider selected and no previewer loaded, the warning is shown
                // from a background task so construction does not wait on the client call.
                if (!previewPane.PreviewerLoaded && ServerSettings.Instance.SelectedPreviewProvider == AldenoPreviewProvider.Acrobat)
                {
                    Task.Factory.StartNew(() =>
                    {
                        using (var client = ClientTasksClient.CreateClient())
                        {
                            client.ShowAdobeWarning("No installation of Adobe Reader detected.\n\nPreviewing PDF documents may not function correctly.\n\nPlease install Adobe Reader and relaunch the client to fix this problem.", "User Warning");
                        }
                    });
                }

                // Runs once per instance, making ViewableExtensions a superset of ImageExtensions
                // for IsPreviewAvailableForFileType.
                ViewableExtensions.AddRange(ImageExtensions);

                // Lets the tab control bind to this control's own properties such as BackImageURI
                // and FixAirspace.
                this.xamTabControlProfileInfo.DataContext = this;

                BackImageURI = string.Empty;
                ShowProfileTab = false;

                // Each handler calls the matching Update method, which is how a tab's content
                // loads the first time its inner control becomes visible.
                this.ucViewDocPermissions.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ucViewDocPermissions_IsVisibleChanged);
                this.ucViewDocProfile.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ucViewDocProfile_IsVisibleChanged);
                this.grdLoadingPreview.IsVisibleChanged += new DependencyPropertyChangedEventHandler(grdLoadingPreview_IsVisibleChanged);
                this.ucViewDocRetention.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ucViewDocRetention_IsVisibleChanged);
                this.ucCommentsViewer.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ucCommentsViewer_IsVisibleChanged);
                this.txtOcrText.IsVisibleChanged += new DependencyPropertyChangedEventHandler(txtOcrText_IsVisibleChanged);

                RegisterMvvmMessenger();
            }
            catch (Exception ex)
            {
                // Construction errors are logged and swallowed, so the control is still created
                // even if part of this setup did not run.
                DebugLogger.WriteException(ex);
            }
        }

        #region Loading
        /// <summary>
        /// Resets all per-item state on the UI thread. The six loaded flags are cleared so every
        /// tab reloads for the new item, then preview hosts are hidden and tab visibility is
        /// recomputed. Selecting the tab comes last because SetSelectedTab checks which tabs ended
        /// up visible.
        /// </summary>
        private void Load()
        {
            isLoading = true;

            ocrTextLoaded = previewLoaded = commentsLoaded = retentionLoaded = securityLoaded = profileLoaded = false;

            previewPaneHost.Visibility =
                previewTextHost.Visibility =  
                ucImageViewer.Visibility =
                previewOfficeError.Visibility =
                msgViewerHost.Visibility =
                docViewer.Visibility = Visibility.Collapsed;

            // When this changes the grid's visibility, grdLoadingPreview_IsVisibleChanged calls
            // UpdatePreview, which now finds previewLoaded cleared and starts a fresh preview.
            grdLoadingPreview.Visibility = Visibility.Visible;

            // Also closes the XPS document that belonged to the previous item.
            ResetPreviewTab();

            SetTabsVisible();
            SetPreviewVisible();
            SetRetentionVisible();
            SetProfileVisible();
            SetOcrTextVisible();
            SetAlertsVisible();

            lock (_lockCurrentItem)
            {
                if (CurrentItem != null)
                {
                    UpdateBackgroundImage();

                    // Paired with the removal in the CurrentItem setter, so only the current
                    // item's permission changes call CurrentItem_PermissionsChanged.
                    CurrentItem.PermissionsChanged += CurrentItem_PermissionsChanged;
                }
            }

            // Runs after all visibility decisions so that it never selects a tab that Load just
            // hid.
            SetSelectedTab();

            isLoading = false;
        }

        #region Show/Hide Tabs
        /// <summary>
        /// Keeps a hidden profile tab from staying selected by clearing its selection when
        /// ShowProfileTab is false.
        /// </summary>
        private void SetProfileVisible()
        {
            tabItemProfile.Visibility = ShowProfileTab ? Visibility.Visible : Visibility.Collapsed;
            if (tabItemProfile.Visibility != Visibility.Visible && tabItemProfile.IsSelected)
            {
                tabItemProfile.IsSelected = false;
            }
        }
    
        /// <summary>
        /// When the saved default tab is already selected, SelectedIndex does not change and no
        /// visibility event fires, so the matching Update method is called directly to load that
        /// tab's content. In every other case the index is assigned and the tab's visibility change
        /// loads it.
        /// </summary>
        private void SetSelectedTab()
        {
            var defaultTab = UserSettings.Instance.DefaultProfileAreaTab;

            if (defaultTab > -1 && defaultTab == this.xamTabControlProfileInfo.SelectedIndex)
            {
                if (tabItemProfile.IsSelected)
                {
                    UpdateProfile();
                }
                else if (tabItemView.IsSelected)
                {
                    UpdatePreview();
                }
                else if (tabItemComments.IsSelected)
                {
                    UpdateComments();
                }
                else if (tabItemRetention.IsSelected)
                {
                    UpdateRetention();
                }
                else if (tabItemSecurity.IsSelected)
                {
                    UpdatePermissions();
                }
                else if (tabItemText.IsSelected)
                {
                    UpdateOcrText();
                }
            }
            else
            {
                // Uses the saved tab only if it lies in range and is visible, and otherwise falls
                // back to 0 when the profile tab shows or 2 when it does not. For example,
                // defaultTab -1 with the profile tab hidden selects index 2.
                xamTabControlProfileInfo.SelectedIndex = (defaultTab > -1 && defaultTab < xamTabControlProfileInfo.Items.Count && (xamTabControlProfileInfo.Items[defaultTab] as TabItemEx).Visibility == System.Windows.Visibility.Visible) ?
                    defaultTab : ((tabItemProfile.Visibility == Visibility.Visible) ? 0 : 2);
            }
        }

        /// <summary>
        /// Shows the OCR tab only when the document has OCR text. With no current item the tab
        /// keeps whatever visibility it had before.
        /// </summary>
        private void SetOcrTextVisible()
        {
            lock (_lockCurrentItem)
            {
                if (CurrentItem != null)
                {
                    tabItemText.Visibility = (CurrentItem.Doc.HasOcrText) ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            if (tabItemText.Visibility != System.Windows.Visibility.Visible && tabItemText.IsSelected)
            {
                tabItemText.IsSelected = false;
            }
        }

        /// <summary>
        /// The retention tab shows whenever there is an item. The real retention view replaces the
        /// ad only when the retention key is enabled; otherwise both keep their existing
        /// visibility.
        /// </summary>
        private void SetRetentionVisible()
        {
            tabItemRetention.Visibility = (CurrentItem != null) ? Visibility.Visible : Visibility.Collapsed;
            if (tabItemRetention.Visibility != Visibility.Visible && tabItemRetention.IsSelected)
            {
                tabItemRetention.IsSelected = false;
            }

            if (ServerSettings.Instance.KeyEnabledRetention)
            {
                ucViewDocRetention.Visibility = Visibility.Visible;
                RetentionAd.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hands the current item, which may be null, to the alerts manager on every Load, and
        /// swaps the ad for the manager only when the alerts key is enabled.
        /// </summary>
        private void SetAlertsVisible()
        {
            ucManageAlerts.Doc = CurrentItem;

            if (ServerSettings.Instance.KeyEnabledAlerts)
            {
                ucManageAlerts.Visibility = Visibility.Visible;
                AlertsAd.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The preview tab shows only when Doc is an AldenoFile whose name passes
        /// IsPreviewAvailableForFileType, so documents of other kinds hide it. With no current item
        /// the tab is left as it was.
        /// </summary>
        private void SetPreviewVisible()
        {
            lock (_lockCurrentItem)
            {
                if (CurrentItem != null)
                {
                    var file = CurrentItem.Doc as AldenoFile;

                    tabItemView.Visibility = (file != null && IsPreviewAvailableForFileType(file.DisplayName)) ? Visibility.Visible : Visibility.Collapsed;
                    if (tabItemView.Visibility != Visibility.Visible && tabItemView.IsSelected)
                    {
                        tabItemView.IsSelected = false;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// With the Drarivan provider, every file except msg is previewable. Otherwise the
        /// lowercased extension must be in ViewableExtensions, or OfficeToXps must accept the path.
        /// For example, "scan.PNG" gives ".png", which is in the list, so the result is true.
        /// </summary>
        private bool IsPreviewAvailableForFileType(string fileName)
        {
            // LastIndexOf gives -1 when the name has no dot, so the +1 makes the whole name count
            // as the extension here.
            string extension = fileName.Substring(fileName.LastIndexOf(".") + 1);
            if (ServerSettings.Instance.SelectedPreviewProvider == AldenoPreviewProvider.Drarivan && extension.ToLower() != "msg")
            {
                return true;
            }

            return ViewableExtensions.Contains(Path.GetExtension(fileName).ToLower()) || OfficeToXps.IsConvertableFilePath(fileName);
        }

        /// <summary>
        /// The whole tab control is hidden while nothing is selected.
        /// </summary>
        private void SetTabsVisible()
        {
            xamTabControlProfileInfo.Visibility = (CurrentItem == null) ?
                System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Picks the background image from the document type, and any type other than folder or
        /// cabinet gets the file image. It reads CurrentItem without a null check, so Load calls it
        /// only when an item is set.
        /// </summary>
        private void UpdateBackgroundImage()
        {
            switch (CurrentItem.Doc.DocType)
            {
                case DocType.File:
                    BackImageURI = "/selnoTo;component/Resource/file128x128.png";
                    break;

                case DocType.Folder:
                    BackImageURI = "/selnoTo;component/Resource/folder128x128.png";
                    break;

                case DocType.Cabinet:
                    BackImageURI = "/selnoTo;component/Resource/drawer128x128.png";
                    break;

                default:
                    BackImageURI = "/selnoTo;component/Resource/file128x128.png";
                    break;
            }
            Changed("BackImageURI");
        }

        #region Ocr Text
        /// <summary>
        /// Called from the background task in UpdateOcrText while that task holds _lockCurrentItem.
        /// On an endpoint or server fault the text stays empty but is still posted, so the loading
        /// notice is hidden either way; other exceptions leave this method.
        /// </summary>
        void LoadOcrText()
        {
            string ocrText = string.Empty;

            using (var f = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    ocrText = f.DocGetOcrText(CurrentItem.DocID);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }

            // BeginInvoke rather than Invoke, because this runs on a background thread that holds
            // the lock and should not wait for the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtOcrText.Text = ocrText;
                    txtLoadingOcrText.Visibility = Visibility.Collapsed;
                }));
        }
        #endregion

        #region File
        /// <summary>
        /// Hides the five preview hosts, shows the loading grid and releases the XPS document, so
        /// no viewer from the previous item stays on screen.
        /// </summary>
        private void ResetPreviewTab()
        {
            previewPaneHost.Visibility = Visibility.Collapsed;
            previewTextHost.Visibility = Visibility.Collapsed;
            ucImageViewer.Visibility = Visibility.Collapsed;
            docViewer.Visibility = Visibility.Collapsed;
            previewOfficeError.Visibility = Visibility.Collapsed;
            msgViewerHost.Visibility = Visibility.Collapsed;
            grdLoadingPreview.Visibility = Visibility.Visible;
            
            CleanUpXpsDocument();
        }

        /// <summary>
        /// Runs on the background task started by UpdatePreview. The Drarivan provider with an msg
        /// file is bound directly. Otherwise a previewable file is bound at once if it has a local
        /// copy, or else a preview copy is requested and binding waits for the model's retrieval
        /// event.
        /// </summary>
        void InitializePreview()
        {
            lock (_lockCurrentItem)
            {
                if (CurrentItem != null)
                {
                    AldenoFile result = CurrentItem.Doc as AldenoFile;
                    string extension = "";
                    if (result != null)
                    {
                        // Takes the lowercased text after the last dot, so "Mail.MSG" gives "msg";
                        // it stays empty when Doc is not an AldenoFile.
                        extension = result.DisplayName.Substring(result.DisplayName.LastIndexOf('.') + 1).ToLower();
                    }

                    if (!(ServerSettings.Instance.SelectedPreviewProvider == AldenoPreviewProvider.Drarivan && extension == "msg"))
                    {
                        if (result != null && IsPreviewAvailableForFileType(result.DisplayName))
                        {
                            if (!string.IsNullOrEmpty(result.LocalPath))
                            {
                                BindFileToPreview(result);
                            }
                            else
                            {
                                var aldenoFile = CurrentItem as AldenoFileModel;
                                if (aldenoFile != null)
                                {
                                    // With no local copy yet, a preview copy is requested, and
                                    // binding happens later in
                                    // aldenoFile_FileRetreivedFromServer. That handler checks
                                    // LocalPath again before binding.
                                    aldenoFile.FileRetreivedFromServer += aldenoFile_FileRetreivedFromServer;
                                    aldenoFile.GetPreviewCopy();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached only for Drarivan with an "msg" extension, which requires a
                        // non-null AldenoFile, so the file passed here is set.
                        var file = ((AldenoFileModel) CurrentItem).Doc as AldenoFile;
                        BindFileToPreview(file);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the model reports the file was retrieved, and binds only once LocalPath has
        /// been filled. It holds the lock so the item cannot be swapped during binding.
        /// </summary>
        void aldenoFile_FileRetreivedFromServer()
        {
            lock (_lockCurrentItem)
            {
                if (CurrentItem != null)
                {
                    AldenoFile aldenoFile = ((AldenoFileModel)CurrentItem).Doc as AldenoFile;
                    if (!string.IsNullOrEmpty(aldenoFile.LocalPath))
                    {
                        BindFileToPreview(aldenoFile);
                    }
                }
            }
        }

        /// <summary>
        /// Records which of the two viewer hosts shows the current preview, so
        /// ShowHideWinFormPreviews knows which host to toggle.
        /// </summary>
        private enum WinFormPreviewType
        {
            None,
            PDFViewer,
            MsgViewer
        }

        /// <summary>
        /// Reset by BindFileToPreview and set inside the queued UI actions of DisplayPDF and
        /// PreviewMsgFile.
        /// </summary>
        WinFormPreviewType previewType = WinFormPreviewType.None;

        /// <summary>
        /// Routes on the lowercased extension in this order: pdf (or any non-msg file under
        /// Drarivan), txt, images, msg, then Office types. A file matching none leaves every host
        /// hidden. For example, ".docx" under Drarivan goes to DisplayPDF. The loading grid is
        /// hidden afterwards in every case.
        /// </summary>
        void BindFileToPreview(AldenoFile file)
        {
            // Cleared first so that a viewer type left from the previous item is not toggled while
            // the new file uses another viewer.
            previewType = WinFormPreviewType.None;

            // Called before any branch reads file.PreviewPath.
            file.CreatePreviewCopy();

            string ext = Path.GetExtension(file.DisplayName).ToLower();
            if (ext == ".pdf" || (ServerSettings.Instance.SelectedPreviewProvider == AldenoPreviewProvider.Drarivan && ext != ".msg"))
            {
                DisplayPDF(file);
            }
            else if (ext == ".txt")
            {
                DisplayText(file);
            }
            else if (ImageExtensions.Contains(ext))
            {
                DisplayImage(file);
            }
            else if (ext == ".msg")
            {
                // The msg viewer needs PreviewPath, so when it is missing a copy is requested and
                // this method runs again from aldenoFile_FileRetreivedFromServer.
                if (string.IsNullOrEmpty(file.PreviewPath))
                {
                    var aldenoFile = CurrentItem as AldenoFileModel;
                    aldenoFile.FileRetreivedFromServer += aldenoFile_FileRetreivedFromServer;
                    aldenoFile.GetPreviewCopy();
                }
                else
                {
                    PreviewMsgFile(file);
                }
            }
            else if (OfficeToXps.IsConvertableExtension(ext))
            {
                DisplayOffice(file);
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // UpdatePreview adds the wait bar as the second child, so removing index 1
                    // takes it away and keeps the first child. This action is queued after the
                    // display steps queued above.
                    if (pnlLoadingPreview.Children.Count > 1)
                    {
                        pnlLoadingPreview.Children.RemoveAt(1);
                    }
                    grdLoadingPreview.Visibility = Visibility.Collapsed;
                }));
        }

        /// <summary>
        /// The two actions are queued separately, so ScaleToFit runs in a later dispatcher item,
        /// after the path and visibility have been applied.
        /// </summary>
        void DisplayImage(AldenoFile file)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ucImageViewer.CurrentImagePath = file.PreviewPath;
                ucImageViewer.Visibility = Visibility.Visible;
            }));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ucImageViewer.ScaleToFit();
            }));
        }

        /// <summary>
        /// Shows the text host first and then reads the whole preview file into the label. A failed
        /// read is logged with the DocID, and the label is left unchanged.
        /// </summary>
        void DisplayText(AldenoFile file)
        {

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                previewTextHost.Visibility = Visibility.Visible;
            }));

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    lblPreviewText.Text = System.IO.File.ReadAllText(file.PreviewPath);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to preview file: {0}", file.DocID));
                }
            }));
        }

        /// <summary>
        /// Assigns the file to the preview pane and marks the PDF viewer as active. While previews
        /// are suppressed the host stays collapsed and restorePdfPreview records that it should
        /// appear later; otherwise it is shown and FocusGridView is executed.
        /// </summary>
        void DisplayPDF(AldenoFile file)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                previewPane.CurrentFile = file;

                previewType = WinFormPreviewType.PDFViewer;

                if (!hidePdfPreview)
                {
                    previewPaneHost.Visibility = Visibility.Visible;

                    aldenoCommands.FocusGridView.Execute(null, this);
                }
                else
                {
                    restorePdfPreview = true;
                }
            }));
        }

        /// <summary>
        /// Loads the msg preview copy into the viewer, shows its host and marks the msg viewer as
        /// active, all on the UI thread.
        /// </summary>
        void PreviewMsgFile(AldenoFile file)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                msgViewer.ShowFile(file.PreviewPath);

                msgViewerHost.Visibility = Visibility.Visible;

                previewType = WinFormPreviewType.MsgViewer;
            }));
        }


        /// <summary>
        /// Except under Drarivan, converts the Office preview copy to an XPS file beside it, opens
        /// it and shows it in docViewer. Each failed conversion result shows its own localized
        /// error text. Under Drarivan the file goes to DisplayPDF instead.
        /// </summary>
        void DisplayOffice(AldenoFile file)
        {
            if (ServerSettings.Instance.SelectedPreviewProvider != AldenoPreviewProvider.Drarivan)
            {
                // Closes any open XPS document before this method opens a new one.
                CleanUpXpsDocument();

                // For example, a preview copy named "report.docx" gives "report.xps" in the same
                // folder.
                string xpsFilePath = Path.ChangeExtension(file.PreviewPath, ".xps");
                OfficeToXpsConversionResult result;
                // An XPS file already on disk counts as a successful conversion, so viewing the
                // same document again skips the conversion.
                if (File.Exists(xpsFilePath))
                {
                    result = new OfficeToXpsConversionResult(ConversionResult.OK);
                }
                else
                {
                    // Passed by ref so the converter can change the output path; the document
                    // opened below is whichever path it leaves.
                    result = OfficeToXps.ConvertToXps(file.PreviewPath, ref xpsFilePath);
                }

                switch (result.Result)
                {
                    case ConversionResult.OK:
                        try
                        {
                            // Kept in a field so CleanUpXpsDocument can close it on the next reset
                            // or when the viewer unloads.
                            _currentXPsDoc = new XpsDocument(xpsFilePath, FileAccess.ReadWrite);

                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    try
                                    {
                                        // Checked because CleanUpXpsDocument may clear the field
                                        // before this queued action runs.
                                        if (_currentXPsDoc != null)
                                        {
                                            docViewer.Document = _currentXPsDoc.GetFixedDocumentSequence();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        // The document is closed and the exception rethrown, so
                                        // the outer catch shows the unexpected error and logs it.
                                        this.CleanUpXpsDocument();
                                        throw;
                                    }

                                    docViewer.Visibility = Visibility.Visible;
                                    // Closes the XPS document when the viewer unloads, so the file
                                    // is released.
                                    docViewer.Unloaded += delegate
                                    {
                                        this.CleanUpXpsDocument();
                                    };
                                }
                                catch (Exception ex)
                                {
                                    SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorUnexpected"));
                                    DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to preview xps document: {0}", xpsFilePath));
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorUnexpected"));
                            DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to preview xps document: {0}", xpsFilePath));
                        }
                        break;

                    case ConversionResult.InvalidFilePath:
                        SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorInvalidFilePath"));
                        break;

                    case ConversionResult.UnexpectedError:
                        SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorUnexpected"));
                        break;

                    case ConversionResult.ErrorUnableToInitializeOfficeApp:
                        SetOfficeError(string.Format(StringExt.GetStringFromResource("OfficeViewerErrorApplicationMissing"), result.ResultText));
                        break;

                    case ConversionResult.ErrorUnableToOpenOfficeFile:
                        SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorOpeningFile"));
                        break;

                    case ConversionResult.ErrorUnableToAccessOfficeInterop:
                        SetOfficeError(string.Format(StringExt.GetStringFromResource("OfficeViewerErrorApplicationMissing"), result.ResultText));
                        break;

                    case ConversionResult.ErrorUnableToExportToXps:
                        SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorExportToXps"));
                        break;

                    case ConversionResult.PasswordProtected:
                        SetOfficeError(StringExt.GetStringFromResource("OfficeViewerErrorPasswordProtected"));
                        break;
                }

                // Any exception the converter captured is logged, whatever the result code was.
                if (result.ResultError != null)
                {
                    DebugLogger.WriteExceptionWithComments(result.ResultError, string.Format("Attempting to convert office document: {0}", file.DisplayName));
                }
            }
            else
            {
                DisplayPDF(file);
            }
        }

        /// <summary>
        /// Posts to the UI thread because DisplayOffice can run on the background preview task.
        /// </summary>
        private void SetOfficeError(string error)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.previewOfficeError.Visibility = Visibility.Visible;
                    this.txtOfficeError.Text = error;
                }));
        }
        #endregion

        XpsDocument _currentXPsDoc = null;
        /// <summary>
        /// Closes and forgets the current XPS document. Close errors are ignored and the field is
        /// cleared regardless, so a later call does nothing.
        /// </summary>
        private void CleanUpXpsDocument()
        {
            if (_currentXPsDoc != null)
            {
                try
                {
                    _currentXPsDoc.Close();
                }
                catch (Exception)
                {
                    
                }
                _currentXPsDoc = null;
            }
        }
        #endregion

        /// <summary>
        /// Stores the flag for later Load calls and applies it at once. Hiding while the profile
        /// tab (index 0) is selected moves the selection to the preview tab (1) if that is visible,
        /// or else to 2.
        /// </summary>
        public void ShowHideProfileView(bool show)
        {
            ShowProfileTab = show;

            tabItemProfile.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (!show && xamTabControlProfileInfo.SelectedIndex == 0)
            {
                xamTabControlProfileInfo.SelectedIndex = (tabItemView.Visibility == Visibility.Visible) ? 1 : 2;
            }
        }

        /// <summary>
        /// Toggles only the viewer type that was last bound; with None nothing changes.
        /// </summary>
        public void ShowHideWinFormPreviews(bool show)
        {
            if (previewType == WinFormPreviewType.PDFViewer)
            {
                HandleShowHidePdfPreview(show);
            }
            else if (previewType == WinFormPreviewType.MsgViewer)
            {
                HandleShowHideMsgPreview(show);
            }
        }

        /// <summary>
        /// hidePdfPreview means the caller has suppressed previews; restorePdfPreview means a PDF
        /// preview is waiting to be shown again.
        /// </summary>
        bool hidePdfPreview = false;
        bool restorePdfPreview = false;

        /// <summary>
        /// Records the suppression even when the view tab is not selected, so a later DisplayPDF
        /// respects it. Host visibility changes only while the view tab is selected.
        /// </summary>
        private void HandleShowHidePdfPreview(bool show)
        {
            hidePdfPreview = !show;

            if (tabItemView.IsSelected)
            {
                if (show && restorePdfPreview && previewPaneHost.Visibility != Visibility.Visible)
                {
                    previewPaneHost.Visibility = Visibility.Visible;
                    restorePdfPreview = false;
                }
                else if (!show && previewPaneHost.Visibility == Visibility.Visible)
                {
                    previewPaneHost.Visibility = Visibility.Collapsed;
                    restorePdfPreview = true;
                }
            }
        }

        /// <summary>
        /// There is no restore flag for msg previews, so showing makes the host visible whenever it
        /// is not already visible on the view tab.
        /// </summary>
        private void HandleShowHideMsgPreview(bool show)
        {
            if (tabItemView.IsSelected)
            {
                if (show && msgViewerHost.Visibility != Visibility.Visible)
                {
                    msgViewerHost.Visibility = Visibility.Visible;
                }
                else if (!show && msgViewerHost.Visibility == Visibility.Visible)
                {
                    msgViewerHost.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Lets other code refresh the comments tab without reloading the whole item.
        /// </summary>
        public void ReloadDocumentComments()
        {
            ucCommentsViewer.LoadDocumentComments();
        }

        /// <summary>
        /// Writes one audit entry for the current item, choosing the action from the selected tab
        /// index. Indices 0 to 5 map to profile, document, security, retention, comments and alerts
        /// views, and any other index writes nothing. Nothing is written when tracking is off or no
        /// item is set. The server call is made while the lock is held.
        /// </summary>
        void CreateAuditLog()
        {
            int tabindex = 0;
            // Invoke is used because this can run on a background task, and it blocks so tabindex
            // is set before it is read below.
            this.Dispatcher.Invoke(new Action(() =>
                {
                    tabindex = xamTabControlProfileInfo.SelectedIndex;
                }));

            lock (_lockCurrentItem)
            {
                if (!ServerSettings.Instance.CanTrackAuditLogs() || CurrentItem == null)
                {
                    return;
                }

                AldenoAuditLogAction action;
                // For example, index 4 records ViewDocComments and index 6 returns without
                // logging.
                if (tabindex == 0)
                {
                    action = AldenoAuditLogAction.ViewDocProfile;
                }
                else if (tabindex == 1)
                {
                    action = AldenoAuditLogAction.ViewDocument;
                }
                else if (tabindex == 2)
                {
                    action = AldenoAuditLogAction.ViewDocSecurity;
                }
                else if (tabindex == 3)
                {
                    action = AldenoAuditLogAction.ViewDocRetention;
                }
                else if (tabindex == 4)
                {
                    action = AldenoAuditLogAction.ViewDocComments;
                }
                else if (tabindex == 5)
                {
                    action = AldenoAuditLogAction.ViewDocAlerts;
                }
                else
                {
                    return;
                }

                AldenoAuditLogItem itemType;

                // Cabinets and folders get their own categories; every other type is logged as
                // Files.
                if (CurrentItem.DocType == DocType.Cabinet)
                {
                    itemType = AldenoAuditLogItem.Cabinets;
                }
                else if (CurrentItem.DocType == DocType.Folder)
                {
                    itemType = AldenoAuditLogItem.Folders;
                }
                else
                {
                    itemType = AldenoAuditLogItem.Files;
                }

                // Endpoint failures are logged and server faults go to the error handler; other
                // exceptions leave the method.
                using (var f = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        f.AuditAddDocLog(CurrentItem.DocID, CurrentItem.CabID, itemType, action, string.Empty);
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteLine("UserControlProfileDisplayArea", "Failed to talk to server in xamTabControlProfileInfo_SelectionChanged");
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                }
            }
        }

        #region Update UX
        /// <summary>
        /// Runs once per item because of previewLoaded. The flag is set before the task starts, so
        /// repeated visibility events do not start a second preview. The wait bar is added as the
        /// panel's second child only if it is not already there.
        /// </summary>
        private void UpdatePreview()
        {
            if (!previewLoaded)
            {
                previewLoaded = true;

                if (pnlLoadingPreview.Children.Count < 2)
                {
                    GifImage i = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"))
                    {
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    pnlLoadingPreview.Children.Add(i);
                }

                Task.Factory.StartNew(
                            () =>
                            {
                                InitializePreview();
                            });
            }
        }

        /// <summary>
        /// Assigns the profile once per item; it is called both from SetSelectedTab and from a
        /// background task in ucViewDocProfile_IsVisibleChanged.
        /// </summary>
        private void UpdateProfile()
        {
            if (!profileLoaded)
            {
                profileLoaded = true;

                ucViewDocProfile.ProfileInfo = CurrentItem;
            }
        }

        /// <summary>
        /// Assigns the permissions view once per item, so later refreshes come from
        /// CurrentItem_PermissionsChanged.
        /// </summary>
        private void UpdatePermissions()
        {
            if (!securityLoaded)
            {
                securityLoaded = true;

                ucViewDocPermissions.PermissionsInfo = CurrentItem;
            }
        }

        /// <summary>
        /// Assigns the comments viewer once per item.
        /// </summary>
        private void UpdateComments()
        {
            if (!commentsLoaded)
            {
                commentsLoaded = true;

                ucCommentsViewer.Doc = CurrentItem;
            }
        }

        /// <summary>
        /// Loads only while the retention view is visible. If it is not, the flag stays false, so a
        /// later visibility change can still load it.
        /// </summary>
        private void UpdateRetention()
        {
            if (ucViewDocRetention.IsVisible && !retentionLoaded)
            {
                retentionLoaded = true;
                lock (_lockCurrentItem)
                {
                    var model = CurrentItem;
                    if (model != null)
                    {
                        ucViewDocRetention.Doc = model;
                    }
                }
            }
        }

        /// <summary>
        /// Once per item, the OCR text is fetched on a background task that holds the lock during
        /// the server call. With no current item nothing loads, but the flag stays set.
        /// </summary>
        private void UpdateOcrText()
        {
            if (!ocrTextLoaded)
            {
                ocrTextLoaded = true;

                Task.Factory.StartNew(
                        () =>
                        {
                            lock (_lockCurrentItem)
                            {
                                if (CurrentItem != null)
                                    LoadOcrText();
                            }
                        });
            }
        }
        #endregion

        /// <summary>
        /// One flag per tab, cleared by Load and set by the matching Update method.
        /// </summary>
        bool previewLoaded = false;
        bool commentsLoaded = false;
        bool retentionLoaded = false;
        bool securityLoaded = false;
        bool profileLoaded = false;
        bool ocrTextLoaded = false;

        /// <summary>
        /// Loads once the control is loaded outside the designer. SelectionChanged is hooked after
        /// Load, so the selection Load makes is not audited by the handler.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Don't run load code when in the Designer.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                Load();

                this.xamTabControlProfileInfo.SelectionChanged += new SelectionChangedEventHandler(xamTabControlProfileInfo_SelectionChanged);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves the selected tab as the default used by SetSelectedTab next time, then unhooks
            // the handler added in UserControl_Loaded.
            UserSettings.Instance.DefaultProfileAreaTab = this.xamTabControlProfileInfo.SelectedIndex;

            this.xamTabControlProfileInfo.SelectionChanged -= new SelectionChangedEventHandler(xamTabControlProfileInfo_SelectionChanged);
        }

        /// <summary>
        /// Raised by the current item, which Load subscribes, and refreshes the permissions view in
        /// place.
        /// </summary>
        void CurrentItem_PermissionsChanged()
        {
            this.ucViewDocPermissions.RefreshPermissions();
        }

        /// <summary>
        /// Only a double-click inside a Border named "Bd" toggles preview expansion; any error
        /// during the lookup is ignored.
        /// </summary>
        private void tabItemView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var border = Infragistics.Windows.Utilities.GetAncestorFromType((e.OriginalSource as DependencyObject), typeof(Border), true) as Border;
                if (border != null && border.Name == "Bd")
                {
                    aldenoCommands.TogglePreviewExpand.Execute(null, this);
                }
            }
            catch (Exception){ }
        }

        /// <summary>
        /// Ignores the -1 index and changes made during Load. The audit entry is written on a
        /// background task, which is why CreateAuditLog reads the index through Invoke.
        /// </summary>
        void xamTabControlProfileInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.xamTabControlProfileInfo.SelectedIndex > -1 && !isLoading)
            {
                Task.Factory.StartNew(() =>
                {
                    CreateAuditLog();
                });
            }
        }

        /// <summary>
        /// A mouse down inside a Border named "Bd" saves the current SelectedIndex as the default
        /// tab; any error is ignored.
        /// </summary>
        private void tabItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var border = Infragistics.Windows.Utilities.GetAncestorFromType((e.OriginalSource as DependencyObject), typeof(Border), true) as Border;
                if (border != null && border.Name == "Bd")
                {
                    UserSettings.Instance.DefaultProfileAreaTab = this.xamTabControlProfileInfo.SelectedIndex;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens a web site when the retention ad is clicked.
        /// </summary>
        private void RetentionAd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AldenoUtil.LaunchWebSite("http://www.vendor.example");
        }

        /// <summary>
        /// Fires when Load or ResetPreviewTab changes the loading grid's visibility, which starts
        /// the preview for the current item.
        /// </summary>
        void grdLoadingPreview_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Loads the profile on a background task instead of inside the visibility event.
        /// </summary>
        void ucViewDocProfile_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                UpdateProfile();
            });
        }

        /// <summary>
        /// Loads permissions the first time the permissions view becomes visible for the current
        /// item.
        /// </summary>
        void ucViewDocPermissions_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdatePermissions();
        }

        /// <summary>
        /// Loads comments the first time the comments viewer becomes visible for the current item.
        /// </summary>
        void ucCommentsViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateComments();
        }

        /// <summary>
        /// Retention loading also needs the view to be visible, and that is checked inside
        /// UpdateRetention.
        /// </summary>
        void ucViewDocRetention_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateRetention();
        }

        /// <summary>
        /// Starts the OCR fetch the first time the text box becomes visible for the current item.
        /// </summary>
        void txtOcrText_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateOcrText();
        }
        
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
