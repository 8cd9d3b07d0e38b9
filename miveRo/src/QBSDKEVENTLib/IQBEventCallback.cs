/*
 * Declares an IUnknown-only COM callback whose inform method receives an event's XML as a BSTR,
 * marshalled to a managed string.
 */
namespace QBSDKEVENTLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("A3A4E33E-E747-48CF-947B-93FDE67FF72F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport, TypeIdentifier]
    public interface IQBEventCallback
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void inform([In, MarshalAs(UnmanagedType.BStr)] string eventXML);
    }
}
