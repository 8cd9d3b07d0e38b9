/*
 * Editor control whose IsValid first pushes the current values of its inputs into their bindings,
 * then checks those inputs for validation errors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZonalOCR.Constants;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для ActionEditor.xaml
	/// </summary>
	public partial class ActionEditor : UserControl, IValidatableView
	{
		public ActionEditor()
		{
			InitializeComponent();
		}

		private void UpdateSource()
		{
			// Forces each binding to write back now, so its validation runs even if the user never
			// edited the field or its update would otherwise happen later.
			tbPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			tbFolderName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			tbDefaultName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			cbDrawer.GetBindingExpression(Selector.SelectedValueProperty).UpdateSource();

			// Commits the list boxes' binding groups so their item validation runs and
			// HasValidationError is up to date.
			lbZonalOcrFields.BindingGroup.CommitEdit();
			lbProfileFields.BindingGroup.CommitEdit();
		}

		public bool IsValid()
		{
			UpdateSource();

			// An error on tbPath counts only while pnlSelectFolderLocation is visible, and one on
			// tbDefaultName only while that box is enabled. tbFolderName, cbDrawer and both lists
			// must always be free of errors.
			if (!System.Windows.Controls.Validation.GetHasError(tbFolderName)
				&& (!System.Windows.Controls.Validation.GetHasError(tbPath) || pnlSelectFolderLocation.Visibility != Visibility.Visible)
				&& (!System.Windows.Controls.Validation.GetHasError(tbDefaultName) || !tbDefaultName.IsEnabled)
				&& !System.Windows.Controls.Validation.GetHasError(cbDrawer)
				&& !lbZonalOcrFields.BindingGroup.HasValidationError
				&& !lbProfileFields.BindingGroup.HasValidationError)
				return true;

			return false;
		}
	}
}
