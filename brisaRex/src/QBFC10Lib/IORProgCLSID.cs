/*
 * Exposes a COM object's CLSID sub-element as a GUID-typed property; the runtime binds this
 * interface by the IID in its Guid attribute.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("089A0305-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface IORProgCLSID : IQBBase
    {
        [DispId(5)]
        IQBGUIDType CLSID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
