/*
 * Declares a COM interface on top of IQBBase with two read-only, interface-typed properties: the
 * target menu and a menu-or-submenu choice.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    [ComImport]
    [Guid( "089A0731-58A7-48AE-B17E-297095B9E311" )]
    public interface IMenuExtensionSubscription : IQBBase
    {
        [DispId( 4 )]
        IQBENAddToMenuType AddToMenu
        {
            [MethodImpl( MethodImplOptions.InternalCall )]
            [DispId( 4 )]
            [return: MarshalAs( UnmanagedType.Interface )]
            get;
        }

        /// <summary>
        /// The COM object supplies this getter as dispatch member 5 and returns an interface
        /// pointer.
        /// </summary>
        [DispId( 5 )]
        IORMenuSubmenu ORMenuSubmenu
        {
            [MethodImpl( MethodImplOptions.InternalCall )]
            [DispId( 5 )]
            [return: MarshalAs( UnmanagedType.Interface )]
            get;
        }
    }
}
