/*
 * Describes a subscription-delete request: the subscriber's GUID and the subscription type are
 * each exposed as a typed property object that the caller fills in.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("089A0424-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface ISubscriptionDel : IQBBase
    {
        /// <summary>
        /// Read-only; the ID is set through the returned IQBGUIDType's SetValue.
        /// </summary>
        [DispId(4)]
        IQBGUIDType SubscriberID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(5)]
        IQBENSubscriptionTypeType SubscriptionType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
