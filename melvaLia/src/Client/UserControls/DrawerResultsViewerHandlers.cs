using System.Linq;
using weldeRel.Data;
using System.Windows;
using weldeRel.GUI;
using CefSharp;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Every download asks the user where to save, starting from the suggested file name.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public void OnBeforeDownload(CefSharp.IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // The callback may already be disposed when the download is cancelled; using it then
            // would throw.
            if (!callback.IsDisposed)
            {
                // The callback is disposed once Continue is called, so it is used only once.
                using (callback)
                {
                    callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
                }
            }
        }

        /// <summary>
        /// Progress and completion are not tracked.
        /// </summary>
        public void OnDownloadUpdated(CefSharp.IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
        }
    }

    /// <summary>
    /// Clears every entry so the embedded browser shows no context menu.
    /// </summary>
    class StandardMenuCustomHandler : IContextMenuHandler
    {
        /// <summary>
        /// Called before a context menu is displayed.
        /// </summary>
        /// <param name="browserControl">The webcontrol this context menu belongs to</param>
        /// <param name="browser">the browser</param>
        /// <param name="frame">the frame</param>
        /// <param name="parameters">contextual blah</param>
        /// <param name="model">the model for the context menu</param>
        public void OnBeforeContextMenu(CefSharp.IWebBrowser browserControl,
                                          CefSharp.IBrowser browser,
                                          CefSharp.IFrame frame,
                                          IContextMenuParams parameters,
                                          IMenuModel model)
        {
            // With the model empty, the default menu has nothing to display.
            model.Clear();           
        }

        /// <summary>
        /// Called to execute a command selected from the context menu
        /// </summary>
        /// <param name="browserControl">The webcontrol this context menu belongs to</param>
        /// <param name="browser">the browser</param>
        /// <param name="frame">the frame</param>
        /// <param name="parameters">contextual blah</param>
        /// <param name="commandId">the selected command</param>
        /// <param name="eventFlags">any extra blah</param>
        /// <returns>true if it was handled or false for the default processing</returns>
        public bool OnContextMenuCommand(CefSharp.IWebBrowser browserControl,
                                           CefSharp.IBrowser browser,
                                           CefSharp.IFrame frame,
                                           IContextMenuParams parameters,
                                           CefMenuCommand commandId,
                                           CefEventFlags eventFlags)
        {
            // No commands can reach here because the menu is empty.
            return false;
        }

        /// <summary>
        /// Called when the context menu is dismissed irregardless of whether the menu was empty.
        /// </summary>
        /// <param name="browserControl">The webcontrol this context menu belongs to</param>
        /// <param name="browser">the browser</param>
        /// <param name="frame">the frame</param>
        public void OnContextMenuDismissed(CefSharp.IWebBrowser browserControl, CefSharp.IBrowser browser, CefSharp.IFrame frame)
        {

        }

        /// <summary>
        /// Called to allow custom display of the context menu
        /// </summary>
        /// <param name="browserControl">The webcontrol this context menu belongs to</param>
        /// <param name="browser">the browser</param>
        /// <param name="frame">the frame</param>
        /// <param name="parameters">contextual blah</param>
        /// <param name="model">the model for the context menu</param>
        /// <param name="callback">the callback to continue processing</param>
        /// <returns>true if we handled it false otherwise</returns>
        public bool RunContextMenu(CefSharp.IWebBrowser browserControl,
                                     CefSharp.IBrowser browser,
                                     CefSharp.IFrame frame,
                                     IContextMenuParams parameters,
                                     IMenuModel model,
                                     IRunContextMenuCallback callback)
        {
            // Returning false leaves display to the default handling, which shows nothing for an
            // empty model.
            return false;
        }
    }
}
