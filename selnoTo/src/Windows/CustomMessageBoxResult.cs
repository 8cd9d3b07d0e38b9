/*
 * Two result values, 1 and 2, for a two-button custom message box; 0 is not a defined member.
 */
using System.Windows;

namespace selnoTo.Windows
{
    public enum CustomMessageBoxResult
    {
        Button1 = 1,
        Button2 = 2
    }
}
