/*
 * Declares a COM interface for one menu entry that returns its displayed text and an event tag as
 * IQBStringType objects, through dispatch members 4 and 5.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    [ComImport]
    [Guid( "089A0863-58A7-48AE-B17E-297095B9E311" )]
    public interface IMenuItem : IQBBase
    {
        [DispId( 4 )]
        IQBStringType MenuText
        {
            [MethodImpl( MethodImplOptions.InternalCall )]
            [DispId( 4 )]
            [return: MarshalAs( UnmanagedType.Interface )]
            get;
        }

        [DispId( 5 )]
        IQBStringType EventTag
        {
            [MethodImpl( MethodImplOptions.InternalCall )]
            [DispId( 5 )]
            [return: MarshalAs( UnmanagedType.Interface )]
            get;
        }
    }
}
