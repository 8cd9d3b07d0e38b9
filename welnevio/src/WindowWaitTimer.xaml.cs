using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using weldeRel.GUI;

namespace welnevio
{
	/// <summary>
	/// Interaction logic for WindowWaitTimer.xaml
	/// </summary>
	public partial class WindowWaitTimer : Window
	{
		/// <summary>
		/// Written by the UI thread in ShowDialog and read and decremented by the background task,
		/// so it may be seen late across threads.
		/// </summary>
		int secondsRemaining;

		public WindowWaitTimer()
		{
			this.InitializeComponent();
			this.pnlMain.Children.Insert(0, new GifImage(new Uri("pack://application:,,,/welnevio;component/small_wait.gif")));
		}
		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="seconds">The number of seconds to wait anc count down before auto closing the window.</param>
		public void ShowDialog(int seconds)
		{
			secondsRemaining = seconds;
			// The countdown must start before ShowDialog, which blocks until the window closes;
			// the task ends by closing the window, which releases ShowDialog.
			Task.Factory.StartNew(DoWait);

			this.ShowDialog();
		}	
		private void DoWait()
		{
			while(secondsRemaining > 0)
			{
				// Use the dispacher to do the cross thread update of the text block
				this.Dispatcher.Invoke(
					 new Action(
						 () =>
						 {
							 txtStatus.Text = string.Format((this.FindResource("WindowWaitTimerStatusMessage") as string), secondsRemaining);
						 }));

				// One tick per second, so ShowDialog(5) shows 5, 4, 3, 2, 1 and closes about five
				// seconds later; zero or a negative count closes at once.
				Thread.Sleep(1000);

				secondsRemaining--;
			}

			// When the countdown is finished closed the window
			this.Dispatcher.BeginInvoke(
					new Action(
					delegate
					{
						this.Close();
					}));
		}

    }
}
