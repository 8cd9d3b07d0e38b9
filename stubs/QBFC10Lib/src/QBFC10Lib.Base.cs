// Stand-in for QuickBooks' QBFC10 interop library (QBFC10Lib): the base interfaces and the response
// interface that the embedded interfaces of brisaRex and miveRo name but do not hold.
// QuickBooks is a host program that cannot run here, so only the members the code calls are declared.
namespace QBFC10Lib
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("97815312-B4CE-4EE4-8A96-8FA0AA57B76C")]
    public interface IQBBase
    {
    }

    [ComImport, Guid("1734CAB5-71B1-49C8-B4C2-1A6C049F43D4")]
    public interface IBasicPropertyType
    {
    }

    [ComImport, Guid("326D0CFF-A437-4B10-BDA3-BB4E476BFDDD")]
    public interface IMsgSetResponse
    {
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToXMLString();
    }

    /// <summary>
    /// The session with QuickBooks. miveRo creates it with new, brisaRex through its CLSID.
    /// </summary>
    [ComImport, Guid("94FFC39A-326A-479C-8261-BC6DAFF9AFCB")]
    [CoClass(typeof(QBSessionManagerClass))]
    public interface QBSessionManager
    {
        void OpenConnection2([MarshalAs(UnmanagedType.BStr)] string appID, [MarshalAs(UnmanagedType.BStr)] string appName, ENConnectionType connType);
        void BeginSession([MarshalAs(UnmanagedType.BStr)] string qbFile, ENOpenMode openMode);
        void EndSession();
        void CloseConnection();
        [return: MarshalAs(UnmanagedType.Interface)]
        IMsgSetRequest CreateMsgSetRequest([MarshalAs(UnmanagedType.BStr)] string country, short qbXMLMajorVersion, short qbXMLMinorVersion);
        [return: MarshalAs(UnmanagedType.Interface)]
        IMsgSetResponse DoRequests([MarshalAs(UnmanagedType.Interface)] IMsgSetRequest request);
        [return: MarshalAs(UnmanagedType.Interface)]
        ISubscriptionMsgSetRequest CreateSubscriptionMsgSetRequest(int qbXMLMajorVersion, short qbXMLMinorVersion);
    }
}
