/*
 * Wraps an ENAddToMenu enum property of a COM request; callers assign the value through SetValue,
 * dispatched as member 5.
 */
namespace QBFC10Lib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("089A0732-58A7-48AE-B17E-297095B9E311")]
    [ComImport]
    public interface IQBENAddToMenuType : IBasicPropertyType
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void SetValue(ENAddToMenu val);
    }
}
