/*
 * Wraps a property holding an ENSubscriptionType value; SetValue, dispatch ID 5, passes the enum
 * to the COM object.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("089A0425-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface IQBENSubscriptionTypeType : IBasicPropertyType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void SetValue(ENSubscriptionType val);
    }
}
