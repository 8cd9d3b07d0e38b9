// Stand-in for QuickBooks' qbXML request processor interop library (QBXMLRP2Lib).
// QuickBooks is a host program that cannot run here. brisaRex creates the processor through its CLSID
// (45F5708E-3B43-4FA8-BE7E-A5F1849214CB) and casts it to this interface, so only the interface with the
// called members is declared: where QuickBooks is absent the creation fails and the caller reports it.
namespace QBXMLRP2Lib
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("4E8669C3-C9E3-44AA-80E5-AE7A887A14FC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface RequestProcessor2
    {
        void OpenConnection([MarshalAs(UnmanagedType.BStr)] string appID, [MarshalAs(UnmanagedType.BStr)] string appName);

        [return: MarshalAs(UnmanagedType.BStr)]
        string ProcessSubscription([MarshalAs(UnmanagedType.BStr)] string request);

        void CloseConnection();
    }
}
