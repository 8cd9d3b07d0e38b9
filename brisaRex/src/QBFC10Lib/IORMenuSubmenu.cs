namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM interop type, compiled into the QBFC10Lib stand-in; the Guid must stay as it is so the
    /// runtime can match it to the SDK's type.
    /// </summary>
    [Guid("089A0422-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface IORMenuSubmenu : IQBBase
    {
        [DispId(4)]
        ISubmenu Submenu
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
