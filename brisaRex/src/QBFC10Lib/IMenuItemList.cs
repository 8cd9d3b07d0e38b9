/*
 * Declares a COM list of menu entries whose single member, Append, returns an IMenuItem from
 * dispatch member 6.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    [ComImport]
    [Guid( "089A0966-58A7-48AE-B17E-297095B9E311" )]
    public interface IMenuItemList : IQBBase
    {
        [MethodImpl( MethodImplOptions.InternalCall )]
        [DispId( 6 )]
        [return: MarshalAs( UnmanagedType.Interface )]
        IMenuItem Append();
    }
}
