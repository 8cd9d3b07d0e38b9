// Stand-in for CefSharp's JavaScript binding (ChromiumWebBrowser.RegisterJsObject) and
// WebBrowserExtensions.ExecuteScriptAsync, which no registry here serves. There is no JavaScript
// engine here: bound objects are kept by name (one name once per browser) and scripts go nowhere.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public static class WebBrowserExtensions
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IWebBrowser, Dictionary<string, object>> Bound =
            new System.Runtime.CompilerServices.ConditionalWeakTable<IWebBrowser, Dictionary<string, object>>();

        /// <summary>
        /// Makes objectToBind reachable from the page's scripts as window[name].
        /// </summary>
        public static void RegisterJsObject(this IWebBrowser browser, string name, object objectToBind)
        {
            if (browser == null) throw new ArgumentNullException("browser");
            if (objectToBind == null) throw new ArgumentNullException("objectToBind");
            lock (Bound)
            {
                Dictionary<string, object> objects = Bound.GetOrCreateValue(browser);
                if (objects.ContainsKey(name))
                    throw new ArgumentException("An object is already bound under the name " + name);
                objects[name] = objectToBind;
            }
        }

        /// <summary>
        /// Runs script in the page's main frame without waiting for it.
        /// </summary>
        public static void ExecuteScriptAsync(this IWebBrowser browser, string script)
        {
            if (browser == null) throw new ArgumentNullException("browser");
            if (script == null) throw new ArgumentNullException("script");
        }
    }
}
