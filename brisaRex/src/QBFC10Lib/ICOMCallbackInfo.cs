/*
 * Declares a COM interface, bound to its GUID, that exposes an application name and a program-ID
 * choice as read-only properties returning further COM interfaces.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    [ComImport]
    [Guid( "089A0782-58A7-48AE-B17E-297095B9E311" )]
    public interface ICOMCallbackInfo : IQBBase
    {
        [DispId( 4 )]
        IQBStringType AppName
        {
            // This getter has no body; the COM object supplies it as dispatch member 4.
            [MethodImpl( MethodImplOptions.InternalCall )]
            [DispId( 4 )]
            [return: MarshalAs( UnmanagedType.Interface )]
            get;
        }

        [DispId( 5 )]
        IORProgCLSID ORProgCLSID
        {
            [MethodImpl( MethodImplOptions.InternalCall )]
            [DispId( 5 )]
            [return: MarshalAs( UnmanagedType.Interface )]
            get;
        }
    }
}
