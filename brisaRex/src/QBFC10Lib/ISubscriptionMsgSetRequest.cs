/*
 * Builds a subscription message set: each Append call adds a request and returns its object for
 * filling in, and ToXMLString renders the set as text.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("2475747D-40F6-4A01-9C08-972785744D4E")]
    [ComImport]
    public interface ISubscriptionMsgSetRequest
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ToXMLString();
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IUIExtensionSubscriptionAdd AppendUIExtensionSubscriptionAddRq();
        /// <summary>
        /// DispIds 2, 7 and 10 are not consecutive; each must match the COM type's own numbering.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISubscriptionDel AppendSubscriptionDelRq();
    }
}
