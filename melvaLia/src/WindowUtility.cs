/*
 * Brings a WPF window to the front by making it topmost, activating it and calling the Win32
 * foreground functions on its handle. Topmost is dropped again once the window renders its
 * content.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;

namespace melvaLia.GUI
{
	public class WindowUtility
	{
		[DllImport("User32.dll", SetLastError = true)]
		private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

		[DllImport("User32.dll")]
		public static extern int SetForegroundWindow(int hWnd);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		public static void ForceForeGroundWindow(Window window)
		{
			window.Topmost = true;

			window.ContentRendered += new EventHandler(window_ContentRendered_ResetTopMost);

			window.Focus();
			window.Activate();

			IntPtr handle = new WindowInteropHelper(window).Handle;

			SetForegroundWindow(handle.ToInt32());
			SwitchToThisWindow(handle, true);
		}

		/// <summary>
		/// Runs on the window's ContentRendered event, removes itself, and clears Topmost so the
		/// window stops staying above others.
		/// </summary>
		static void window_ContentRendered_ResetTopMost(object sender, EventArgs e)
		{
			(sender as Window).ContentRendered -= new EventHandler(window_ContentRendered_ResetTopMost);
			(sender as Window).Topmost = false;
		}

	}
}
