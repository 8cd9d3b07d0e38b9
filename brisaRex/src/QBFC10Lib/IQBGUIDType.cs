/*
 * Holds a GUID-valued COM property that is set from text: SetValue passes the string across as a
 * BSTR.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("1ECE6404-DE66-42B4-9452-335B563FA7EA")]
    [ComImport]
    public interface IQBGUIDType : IBasicPropertyType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void SetValue([MarshalAs(UnmanagedType.BStr)] string val);
    }
}
