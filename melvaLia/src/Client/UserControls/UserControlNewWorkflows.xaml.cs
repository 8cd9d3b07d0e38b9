using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using Newtonsoft.Json;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// The automated-workflow designer and work list: the server's workflow web application in a
    /// browser, on the server's workflow port, at the route the host asks for (for example
    /// "/#/workflows/main"). The page calls the host through the bound native-methods object; the
    /// answers the host raises (RaiseEvent) are handed back to the page's named callbacks.
    /// </summary>
    public partial class UserControlNewWorkflows : UserControl
    {
        /// <summary>
        /// The name the page reaches the host's native methods under.
        /// </summary>
        private const string NativeMethodsObjectName = "nativeMethods";

        private readonly INativeMethodsEvents _nativeMethods;
        private string _route;

        /// <summary>
        /// Set by the host while the page holds unsaved changes; leaving the page then asks first.
        /// </summary>
        public bool HasChanges { get; set; }

        public UserControlNewWorkflows(INativeMethodsEvents nativeMethods, string route)
        {
            InitializeComponent();

            _nativeMethods = nativeMethods;
            _route = route;
            webBrowser.BrowserSettings = new BrowserSettings { ApplicationCache = CefState.Disabled };
            webBrowser.LoadingStateChanged += WebBrowser_LoadingStateChanged;

            // Objects are bound before the browser is created, so the page finds them at once.
            if (_nativeMethods != null)
            {
                webBrowser.RegisterJsObject(NativeMethodsObjectName, _nativeMethods);
                _nativeMethods.RaiseEvent += NativeMethods_RaiseEvent;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!webBrowser.IsDisposed)
                Reload(_route);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_nativeMethods != null)
                _nativeMethods.RaiseEvent -= NativeMethods_RaiseEvent;
            webBrowser.LoadingStateChanged -= WebBrowser_LoadingStateChanged;
            if (!webBrowser.IsDisposed)
                webBrowser.Dispose();
        }

        /// <summary>
        /// Shows another route of the workflow application in this page.
        /// </summary>
        public void Reload(string route)
        {
            _route = route ?? string.Empty;
            if (webBrowser.IsDisposed)
                return;
            string url = _route;
            try
            {
                url = GetWorkflowApplicationUrl() + _route;
                grdLoading.Visibility = Visibility.Visible;
                webBrowser.Load(url);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "UserControlNewWorkflows loading " + url);
                txtLoading.Text = "The workflow page could not be loaded.";
            }
        }

        /// <summary>
        /// Asks the page to show its own "leave without saving?" question.
        /// </summary>
        public void ShowConfirmation()
        {
            if (!webBrowser.IsDisposed)
                webBrowser.ExecuteScriptAsync("if (window.showConfirmation) { window.showConfirmation(); }");
        }

        /// <summary>
        /// The workflow web application runs on the connected server, on the workflow port from
        /// the server settings.
        /// </summary>
        private static string GetWorkflowApplicationUrl()
        {
            var server = UserSettings.Instance.MostRecentServer;
            return string.Format("http://{0}:{1}", server.Address, ServerSettings.Instance.WorkflowServerPort);
        }

        private void WebBrowser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                grdLoading.Visibility = e.IsLoading ? Visibility.Visible : Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Calls the page's function args.Name with the result (or error) serialized as JSON.
        /// </summary>
        private void NativeMethods_RaiseEvent(object sender, NatineMethodsEventArgs args)
        {
            string argument;
            try
            {
                object value = args.Argument is Exception ? ((Exception)args.Argument).GetBaseException().Message : args.Argument;
                argument = JsonConvert.SerializeObject(value);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "UserControlNewWorkflows serializing the answer for " + args.Name);
                argument = "null";
            }

            string script = string.Format("if (window[{0}]) {{ window[{0}]({1}); }}", JsonConvert.SerializeObject(args.Name), argument);
            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (!webBrowser.IsDisposed)
                    webBrowser.ExecuteScriptAsync(script);
            }));
        }
    }
}
