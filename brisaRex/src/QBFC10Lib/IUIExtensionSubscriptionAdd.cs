/*
 * Models a UI-extension subscription request made of three parts, each reached through a read-only
 * property whose returned COM object the caller fills in: the subscriber's GUID, the COM callback
 * details, and the menu extension.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("089A0761-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface IUIExtensionSubscriptionAdd : IQBBase
    {
        /// <summary>
        /// Set through IQBGUIDType.SetValue on the returned object.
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
        ICOMCallbackInfo COMCallbackInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(6)]
        IMenuExtensionSubscription MenuExtensionSubscription
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
