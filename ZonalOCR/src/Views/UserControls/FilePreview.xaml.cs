using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для FilePreview.xaml
	/// </summary>
	public partial class FilePreview : UserControl
	{
	
		/// <summary>
		/// Preview display is defined in XAML.
		/// </summary>
		public FilePreview()
		{
			InitializeComponent();
		}
	}
}
