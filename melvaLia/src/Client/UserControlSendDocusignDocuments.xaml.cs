/*
 * Shows a DocuSign sending page for one document in an embedded Chromium browser and lets the user
 * widen or narrow the browser panel by dragging its side edges. Once the browser is initialized,
 * the server is asked for the sending URL. The waiting panel is replaced by the close button when
 * loading finishes or when no URL comes back. The mouse handlers share _mouseHitType,
 * _dragInProgress and _lastPoint: MouseDown starts a drag only on an edge band, MouseMove resizes
 * while dragging or updates the cursor otherwise, and MouseUp ends the drag.
 */
namespace melvaLia.GUI.Client {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CefSharp;
    using weldeRel.Ext;
    using weldeRel.GUI;

    public partial class UserControlSendDocusignDocuments: IClosableInPageControl {
        private long DocumentId = -1;
        private enum HitType { None, Left, Right };
        private HitType _mouseHitType;
        private bool _dragInProgress;
        private Point _lastPoint;

        public event Action<bool> CloseOutAction;
        public Window CurentWindow { get; set; }
        public string Title {
            get { return ResourceUtility.RetrieveResource("DocusignSendDocs"); }
            set { }
        }
        public bool ShowTitleBox {
            get { return false; }
            set { }
        }
        

        public UserControlSendDocusignDocuments(long docId) {
            InitializeComponent();
            webBrowser.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
            webBrowser.LoadingStateChanged += OnBrowserLoadingStateChanged;
            webBrowser.BrowserSettings = new BrowserSettings() {ApplicationCache = CefState.Disabled};
            DocumentId = docId;
        }

        /// <summary>
        /// Only the end of a load hides the waiting panel; the start of a load is ignored.
        /// </summary>
        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs e) {
            if (e.IsLoading)
                return;
            HideWaitingPanel();
        }

        private void HideWaitingPanel() {
            // Posted through the Dispatcher because CefSharp raises its loading events off the UI
            // thread.
            Dispatcher.BeginInvoke(new Action(() => {
                                                waitingPanel.Visibility = Visibility.Collapsed;
                                                CloseBtn.Visibility = Visibility.Visible;
                                                }));
        }

        private void OnIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            if (webBrowser.IsDisposed)
                return;

            var strUrl = GetDocuSignUrl(DocumentId);
            // A null URL, which GetDocuSignUrl returns after showing its error, still hides the
            // waiting panel so the close button can be reached.
            if (string.IsNullOrEmpty(strUrl)) {
                HideWaitingPanel();
                return;
            }

            webBrowser.Load(strUrl);
        }

        private string GetDocuSignUrl(long docId) {
            try {
                using (var proxy = ServerTaskClientExt.GetServerTaskClient()) {
                    return proxy.DocusignSendDocument(DocumentId);
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Disposing on unload is why OnIsBrowserInitializedChanged checks IsDisposed before
        /// loading.
        /// </summary>
        private void UserControlSendDocusignDocuments_OnUnloaded(object sender, RoutedEventArgs e) {
            webBrowser?.Dispose();
        }

        private void CallClose(bool result) {
            if (CloseOutAction != null) {
                CloseOutAction(result);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e) {
            CallClose(false);
        }

        /// <summary>
        /// Returns Left or Right when the point is inside the panel and within 5 pixels of that
        /// edge. With a width of 400, X = 2 gives Left, X = 397 gives Right and X = 200 gives None.
        /// </summary>
        private HitType SetHitType(Point point) {
            var right = browserPanel.Width;
            var bottom = browserPanel.Height;

            if (point.X < 0 || point.X > right || point.Y < 0 || point.Y > bottom) {
                return HitType.None;
            }
            if (point.X < 5) {
                return HitType.Left;
            }
            if (right - point.X < 5) {
                return HitType.Right;
            }
            return HitType.None;
        }

        private void SetMouseCursor() {
            if (_mouseHitType == HitType.Left || _mouseHitType == HitType.Right) {
                Mouse.OverrideCursor = Cursors.SizeWE;
            }
            else {
                Mouse.OverrideCursor = null;
            }
        }

        private void browserPanel_MouseMove(object sender, MouseEventArgs e) {
            // Window Drag and Size:
            if (e.LeftButton != MouseButtonState.Pressed) {
                _dragInProgress = false;
                Mouse.Capture(null);
            }

            // The width changes by twice the horizontal movement. On the Right edge with
            // ActualWidth 400, moving 10 pixels right gives 420; on the Left edge, moving 10
            // pixels left also gives 420. Results of zero or less are not applied.
            if (_dragInProgress) {
                var position = Mouse.GetPosition(browserPanel);
                var offsetX = position.X - _lastPoint.X;
                var newWidth = browserPanel.ActualWidth;

                switch (_mouseHitType) {
                    case HitType.Left:
                        newWidth -= offsetX * 2;
                        break;
                    case HitType.Right:
                        newWidth += offsetX * 2;
                        break;
                }

                if (newWidth > 0) {
                    browserPanel.Width = newWidth;
                    if (_mouseHitType == HitType.Right) {
                        _lastPoint = new Point(position.X + offsetX, position.Y);
                    }
                }
            }
            else {
                _mouseHitType = SetHitType(Mouse.GetPosition(browserPanel));
                SetMouseCursor();
            }
        }

        /// <summary>
        /// Capturing the mouse keeps move and up events coming to the panel while the pointer is
        /// outside it during a drag.
        /// </summary>
        private void browserPanel_MouseDown(object sender, MouseButtonEventArgs e) {
            _mouseHitType = SetHitType(Mouse.GetPosition(browserPanel));
            SetMouseCursor();

            if (_mouseHitType == HitType.None) return;
            Mouse.Capture(browserPanel);
            _lastPoint = Mouse.GetPosition(browserPanel);
            _dragInProgress = true;
        }

        private void browserPanel_MouseUp(object sender, MouseButtonEventArgs e) {
            Mouse.Capture(null);
            _dragInProgress = false;
        }

        /// <summary>
        /// OverrideCursor applies to the whole application, so it is cleared when the pointer
        /// leaves the panel.
        /// </summary>
        private void browserPanel_OnMouseLeave(object sender, MouseEventArgs e) {
            Mouse.OverrideCursor = null;
        }
    }
}
