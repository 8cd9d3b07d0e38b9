using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// Mouse.GetPosition is not updated while a drag runs (DoDragDrop holds the input), so the
    /// position is read from the system cursor and mapped into the visual.
    /// </summary>
    public static class MouseUtilities
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        public static Point CorrectGetPosition(Visual relativeTo)
        {
            var w32Mouse = new Win32Point();
            GetCursorPos(ref w32Mouse);
            return relativeTo.PointFromScreen(new Point(w32Mouse.X, w32Mouse.Y));
        }
    }
}
