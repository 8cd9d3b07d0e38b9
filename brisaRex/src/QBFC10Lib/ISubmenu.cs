/*
 * Reaches a submenu's menu-item list through a single read-only property; the getter, dispatch ID
 * 5, returns the list marshaled as a COM interface.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("089A0504-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface ISubmenu : IQBBase
    {
        [DispId(5)]
        IMenuItemList MenuItemList
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
