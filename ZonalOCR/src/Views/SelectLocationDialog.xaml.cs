/*
 * Dialog window for picking a location, whose state lives in a SelectLocationDialogModel read from
 * its DataContext. The path-taking constructor seeds that model, and callers read the choice back
 * through GetSelectedPath and GetSelectedNodeId.
 */
using ZonalOCR.ViewModels;
using System.Windows;
using ZonalOCR.Models;

namespace ZonalOCR.Views
{
	public partial class SelectLocationDialog : Window
	{
		private SelectLocationDialogModel SelectLocationDialogModel
		{
			get => DataContext as SelectLocationDialogModel;
		}

		public SelectLocationDialog()
		{
			InitializeComponent();
		}

		public SelectLocationDialog(string selectedPath, bool shownOnlyThisBranchPath = false, bool isParentPath = false)
		{
			InitializeComponent();
			// The model comes from DataContext, so it must already be set once InitializeComponent
			// returns. If it is not, the property returns null and these assignments throw.
			SelectLocationDialogModel.SelectedPath = selectedPath;
			SelectLocationDialogModel.ShowOnlySelectedBranch = shownOnlyThisBranchPath;
			SelectLocationDialogModel.IsParent = isParentPath;
		}


		public string GetSelectedPath()
		{
			return SelectLocationDialogModel.SelectLocationModel.SelectedPath;
		}

		/// <summary>
		/// Maps the selected tree item to an id. A cabinet yields its CabinetID, and a drawer or
		/// directory yields its DocID. Any other item, including no selection, yields 0.
		/// </summary>
		public long GetSelectedNodeId()
		{
			if (SelectLocationDialogModel.SelectLocationModel.SelectedItem is HierarchicalCabinet cabinet)
			{
				return cabinet.Cabinet.CabinetID;
			}
			else if (SelectLocationDialogModel.SelectLocationModel.SelectedItem is HierarchicalDrawer drawer)
			{
				return drawer.Drawer.DocID;
			}
			else if (SelectLocationDialogModel.SelectLocationModel.SelectedItem is HierarchicalDirectory directory)
			{
				return directory.Directory.DocID;
			}

			return 0;
		}
	}
}
