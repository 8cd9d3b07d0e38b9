using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    /// <summary>
    /// Numeric values cross the COM boundary, so they must not be renumbered.
    /// </summary>
    [TypeIdentifier( "a8794a33-4648-4735-9ca8-65cd56ebbb84", "QBFC10Lib.ENSubscriptionType" )]
    public enum ENSubscriptionType
    {
        stData = 0,
        stUI = 1,
        stUIExtension = 2,
    }
}
