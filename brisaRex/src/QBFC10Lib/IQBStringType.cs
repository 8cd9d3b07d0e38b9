/*
 * Sets a plain string property on a COM request object; the value crosses the interop boundary as
 * a BSTR.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("2078D7D5-1EC6-4914-BF41-4110278B1911")]
    [ComImport]
    public interface IQBStringType : IBasicPropertyType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void SetValue([MarshalAs(UnmanagedType.BStr)] string val);
    }
}
