/*
 * Collects result messages in one StringBuilder, one per line, and shows them together in an
 * exception viewer over the main window.
 */
using System;
using System.Linq;
using System.Text;
using weldeRel.GUI.Client;
using System.Windows;

namespace melvaLia.GUI.Client.UserControls
{
	public class MelreRaResultsViewer
	{
		public void ShowResultsDialog(string title)
		{
			WindowExceptionViewer.Show(Application.Current.MainWindow, resultMessages.ToString(), title);
		}

		public void AddMessage(string message)
		{
			resultMessages.AppendLine(message);
		}

		private StringBuilder resultMessages = new StringBuilder();

		public bool HasMessages { get { return this.resultMessages.Length > 0; } }

		public void AddTopMessage(string message)
		{			
			// With existing text, the message is a format string whose {0} receives a newline; on
			// empty text it is appended unformatted.
			if (resultMessages.Length == 0)
				resultMessages.Append(message);
			else
				resultMessages.Insert(0, string.Format(message, Environment.NewLine));
		}

		public void Clear()
		{
			resultMessages.Clear();
		}
	}
}
