/*
 * Numbers three subscription kinds (data, UI and UI extension), starting from 0.
 */
using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    public enum ENSubscriptionType
    {
        stData = 0,
        stUI = 1,
        stUIExtension = 2,
    }
}
