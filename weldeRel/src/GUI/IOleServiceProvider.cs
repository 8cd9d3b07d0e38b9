using System;
using System.Runtime.InteropServices;

namespace weldeRel.ComObject
{
    /// <summary>
    /// The COM IServiceProvider of an HTML document, through which the hosting web browser object
    /// is reached.
    /// </summary>
    [ComImport]
    [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleServiceProvider
    {
        [PreserveSig]
        int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
    }
}
