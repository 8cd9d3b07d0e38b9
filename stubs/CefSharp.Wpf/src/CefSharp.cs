// Stand-in for CefSharp.Wpf (the Chromium browser control and the CefSharp handler interfaces), which no
// registry here serves. A browser is an engine: this control renders nothing; it reports itself initialized
// once loaded and reports each Load as a load that starts and ends.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp
{
    public enum CefState { Default, Enabled, Disabled }

    public enum CefMenuCommand { NotFound = -1 }

    [Flags]
    public enum CefEventFlags { None = 0 }

    public class BrowserSettings
    {
        public CefState ApplicationCache { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public interface IWebBrowser : IDisposable
    {
        void Load(string url);
    }

    public interface IBrowser { }

    public interface IFrame { }

    public interface IContextMenuParams { }

    public interface IRunContextMenuCallback { }

    public interface IDownloadItemCallback { }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);
        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register(
            "IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser),
            new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        public ChromiumWebBrowser()
        {
            Loaded += (s, e) =>
            {
                if (!IsDisposed)
                    SetValue(IsBrowserInitializedProperty, true);
            };
        }

        public BrowserSettings BrowserSettings { get; set; }
        public bool IsDisposed { get; private set; }
        public string Address { get; private set; }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public void Load(string url)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
            Address = url;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
