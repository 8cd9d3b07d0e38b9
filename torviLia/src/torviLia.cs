using System;

namespace torviLia
{
    using System.IO;
    using System.Diagnostics;
    using System.EnterpriseServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using weldeRel.Util;
    using weldeRel.Classes.Util;
    using weldeRel.Install;

    using QBSDKEVENTLib;

    /// <summary>
    /// This fixed GUID is the CLSID QuickBooks uses to find this handler, so changing it breaks
    /// registration with existing installs.
    /// </summary>
    [Guid("633890A5-B0EC-45C3-AA4A-9E1B786FF428")]
    [ComVisible(true)]
    public class QuickBooksEventHandler : ServicedComponent, IQBEventCallback
    {
        public QuickBooksEventHandler()
        {
        }

        /// <summary>
        /// Every event, whatever its XML, gets the same handling: an update prompt when the addin
        /// is outdated, otherwise just a log entry.
        /// </summary>
        public void inform(string eventXml)
        {
            // Nothing escapes to QuickBooks: any failure, including a missing setup file, is
            // logged and the user is told to reinstall.
            try
            {
                //The Legacy QB Addin can't handle these events. Just tell the user to update QB and install the new addin.
                if (QuickBooksSettings.IsAddinOutdated())
                {
                    MessageBox.Show(
                        "The sybeLix QuickBooks Addin needs to be updated.\nClick OK to start the update.",
                        "Update Required");

                    // The setup program is expected inside the client install folder.
                    string setupPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, "brisaRex.exe");

                    //our primary goal here is to launch the update
                    //So that messaging doesn't matter *too* much
                    using (var addinInstallProc = new Process())
                    {
                        addinInstallProc.StartInfo.FileName = setupPath;
                        addinInstallProc.StartInfo.Arguments = "-update";
                    
                        // Start returns without waiting, so disposing the Process only releases
                        // its handle and leaves the setup program running.
                        addinInstallProc.Start();
                    }
                }
                else
                {
                    //theoretically, this shouldn't fire. But we still *could* receive an event
                    //If QB's Addin list was cached from the previous version, and didn't properly
                    //refesh the event list. In which case, our legacy addin is trying to service
                    //Events it cannot parse properly. In that case, silently ignore the event.
                    DebugLogger.WriteLine("torviLia",
                        "The Legacy QB Addin was run, but the new addin is installed.");
                }
            }
            catch(Exception ex)
            {
                DebugLogger.WriteException(ex);
                MessageBox.Show("Unable to update the sybeLix QuickBooks Addin. Please reinstall the Addin.");
            }
        }
    }
}

namespace QBSDKEVENTLib
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// This is the callback interface into the event handler dll. One of these exists
    /// right now so we can update the DLL like we do our addin to get around 
    /// QuickBooks Caching Event handlers. 
    /// </summary>
    [ComImport()]
    [Guid("A3A4E33E-E747-48CF-947B-93FDE67FF72F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier()]
    public interface IQBEventCallback
    {
        /// <summary>
        /// QuickBooks passes the event as a COM BSTR; the legacy handler never parses it, so its
        /// content does not affect what happens.
        /// </summary>
        void inform([In] [MarshalAs(UnmanagedType.BStr)] string eventXML);
    }
}
