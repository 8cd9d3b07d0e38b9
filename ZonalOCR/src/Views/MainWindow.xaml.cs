/*
 * Switches the application between showing and hiding all of its windows through the Mode
 * property, and lets callers hide everything through ICollapsibleView. Setting Mode to Full shows
 * every hidden window in Application.Current.Windows, and setting it to Silent hides every visible
 * one. CanCollapse reports whether any window is currently visible.
 */
using System.Windows;
using System.Windows.Input;
using ZonalOCR.Constants;

namespace ZonalOCR.Views
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, ICollapsibleView
	{
		private MainWindowMode mode = MainWindowMode.Full;

		public MainWindow()
		{
			InitializeComponent();
		}

		public MainWindowMode Mode
		{
			get => mode;
			set
			{
				mode = value;
				switch (mode)
				{
					case MainWindowMode.Full:
						SetFullMode();
						break;
					case MainWindowMode.Silent:
						SetSilentMode();
						break;
				}
			}
		}

		private void SetFullMode()
		{
			foreach (Window window in Application.Current.Windows)
			{
				if (!window.IsVisible) window.Show();
			}
		}

		private void HideAllWindows()
		{
			foreach (Window window in Application.Current.Windows)
			{
				if (window.IsVisible) window.Hide();
			}
		}

		private void SetSilentMode()
		{
			HideAllWindows();
		}

		public bool CanCollapse()
		{
			foreach (Window window in Application.Current.Windows)
			{
				if (window.IsVisible)
				{
					return this != null;
				}
			}
			return false;
		}

		public void Collapse()
		{
			Mode = MainWindowMode.Silent;
			// Asks WPF to re-query CanExecute on commands, so command states that depend on
			// CanCollapse update now that the windows are hidden.
			CommandManager.InvalidateRequerySuggested();
		}
	}
}
