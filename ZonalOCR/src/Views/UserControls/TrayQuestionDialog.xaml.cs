using System.Windows.Controls;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для TrayQuestionDialog.xaml
	/// </summary>
	public partial class TrayQuestionDialog : UserControl
	{
		public TrayQuestionDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets a new QuestionModel built from the message as the DataContext, replacing any
		/// context set by the XAML.
		/// </summary>
		public TrayQuestionDialog(string message)
		{
			InitializeComponent();

			DataContext = new QuestionModel(message);
		}
	}
}
