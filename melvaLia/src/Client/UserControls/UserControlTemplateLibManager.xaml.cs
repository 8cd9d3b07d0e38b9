/*
 * Shows the template libraries as a tree and lets the user create, rename, activate, shred, import
 * and export libraries and templates, and move or copy templates between libraries by cut/paste or
 * drag and drop. The bound Libs collection is rebuilt by ReloadLibs from
 * AldenoTemplateLibraryDecorator.TemplateLibrariesWithInactive after most server-changing actions,
 * and libraries keep their expanded state by ID. Context menus route through three handlers that
 * switch on each MenuItem's Name, so the XAML names must match the case strings. Cut/copy state
 * lives in _pCut and _toPast until a paste, drag state lives in the drag fields, and closing is
 * signalled to the host through CloseOutAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Markup;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using weldeRel.Settings;
using weldeRel.Data.FolderTemplates;
using System.ServiceModel;
using System.Linq;
using System.Windows.Threading;
using melvaLia.GUI.Client.Utilities;
using melvaLia.GUI.Client.UserControls.Templates;
using Microsoft.Win32;
using weldeRel.Ext;

namespace melvaLia.GUI.Client.UserControls
{
	/// <summary>
	/// Interaction logic for UserControlTemplateLibManager.xaml
	/// </summary>
	public partial class UserControlTemplateLibManager : UserControl, IClosableInPageControl
	{
		/// <summary>
		/// Called without a null check by ucTemplateNotification_RefreshCabinets when the tutorial
		/// notification raises RefreshCabinets, so the host must assign it before the tutorial
		/// button is used.
		/// </summary>
		public Action RefreshCabinet;

		/// <summary>
		/// ReloadLibs clears and refills this same instance rather than replacing it, so the tree's
		/// binding to Libs stays attached.
		/// </summary>
		private ObservableCollection<AldenoTemplateLibTreeViewView> _libs;

		#region Drag Drop
		/// <summary>
		/// Set on a button press outside the scroll chrome; PreviewMouseMove only considers
		/// starting a drag while this is true.
		/// </summary>
		private bool _DoDrag;
		/// <summary>
		/// True for the duration of DragDrop.DoDragDrop, so mouse moves during the drag cannot
		/// start a second one.
		/// </summary>
		private bool _IsDragging;
		/// <summary>
		/// Window-relative press position (GetPosition(null)), compared against the system minimum
		/// drag distances.
		/// </summary>
		private Point _startPoint;


		/// <summary>
		/// Template received by the last accepted drop, kept so DoDragMenuAction can act on it
		/// after the drag menu closes.
		/// </summary>
		private AldenoTemplateTreeViewView _toDrop;
		/// <summary>
		/// Header presenter the template was dropped on; its Content is the target library view,
		/// and it is also the drag menu's placement target.
		/// </summary>
		private ContentPresenter _targetDropLibGui;
		#endregion

		#region Context menu

		#region Explorer
		/// <summary>
		/// Node marked as cut; on paste its Parent is cleared so it leaves its source library.
		/// </summary>
		private AldenoTemplateTreeViewView _pCut;
		/// <summary>
		/// Node whose decorator is added on paste; for a copy it is a clone with TemplateId -1, and
		/// LibPaste is enabled only while this is non-null.
		/// </summary>
		private AldenoTemplateTreeViewView _toPast;

		#endregion

		#endregion

		/// <summary>
		/// Library IDs 1 and 2 cannot be shredded: LibMenu_Opened disables LibShred for them, and
		/// ShredLib skips them even if reached.
		/// </summary>
		private List<long> _protectedLibs = new List<long> { 1, 2 };

		/// <summary>
		/// Set by the host; passed to the tutorial notification and checked by
		/// DetermineIfNoTemplatesExist before the tutorial opens.
		/// </summary>
		public bool hasCabinetStructure = false;

		/// <summary>
		/// ReloadLibs runs before DataContext is set so the first binding pass sees a filled
		/// collection; the Libs setter raises no change notification.
		/// </summary>
		public UserControlTemplateLibManager()
		{
			InitializeComponent();
			
			ReloadLibs();
			DataContext = this;
		}

		public ObservableCollection<AldenoTemplateLibTreeViewView> Libs
		{
			get { return _libs; }
			set { _libs = value; }
		}

		/// <summary>
		/// Remembers which libraries are expanded, rebuilds one view per library (inactive ones
		/// included) and re-expands by ID. Example: with libraries 1 and 5 expanded, the new views
		/// with IDs 1 and 5 come back expanded while a newly added library stays collapsed. On the
		/// first call there is nothing to remember.
		/// </summary>
		public void ReloadLibs()
		{
			List<long> expandedLibIds = new List<long>();
			if (_libs == null)
				_libs = new ObservableCollection<AldenoTemplateLibTreeViewView>();
			else
			{
				expandedLibIds = _libs.Where(l => l.IsExpanded).Select(l => l.ID).ToList();
				_libs.Clear();
			}

			AldenoTemplateLibraryDecorator.TemplateLibrariesWithInactive.ForEach(c => _libs.Add(new AldenoTemplateLibTreeViewView(c)));
			_libs.ForEach(l =>
			{
				if (expandedLibIds.Contains(l.ID))
					l.IsExpanded = true;
			});
		}

		#region Save template library to server
		/// <summary>
		/// SaveToServer(true) throws TemplateLibColisions when the name is taken; save then stays
		/// false, so the reload happens only after a successful save, and the audit entry is
		/// written only when server settings allow audit tracking.
		/// </summary>
		private void SaveTemplateLibToServer(AldenoTemplateLibraryDecorator tLibDeq)
		{
			bool save = false;
			try
			{
				tLibDeq.SaveToServer(true);
				save = true;

				if (ServerSettings.Instance.CanTrackAuditLogs())
				{
					CreateAuditLog(AldenoAuditLogAction.AddTemplateLibrary, tLibDeq.DisplayName);
				}
			}
			catch (TemplateLibColisions)
			{
				HandleLibNameColision(tLibDeq);
			}
			if (save)
				ReloadLibs();
		}

		/// <summary>
		/// Merge merges the imported library into the existing one of the same name. Rename asks for a
		/// new name and retries the whole save, which may collide again. Any other result drops the
		/// import.
		/// </summary>
		private void HandleLibNameColision(AldenoTemplateLibraryDecorator tLibDeq)
		{
			UserControlLibraryImportCollision impColl = new UserControlLibraryImportCollision();
			WindowModalDialog dlg = new WindowModalDialog(impColl, Application.Current.MainWindow.Title);

			// Owned by CurentWindow, which the host must set before an import can collide.
			dlg.ShowDialog(CurentWindow);

			if (impColl.ReturnCode == ColisionResults.Merge)
				tLibDeq.MergeToExsisting();
			else if (impColl.ReturnCode == ColisionResults.Rename)
				if (LibRename(tLibDeq))
					SaveTemplateLibToServer(tLibDeq);//Add with new name
		}

		/// <summary>
		/// Prompts with the current name and, on Ok, rejects an exact, case-sensitive match with
		/// any other library; the library's own ID is excluded, so keeping the same name is
		/// allowed. A collision answered with Rename reopens this prompt recursively; any other
		/// answer returns false. Returns true only after the new name is saved. Example: renaming
		/// library 7 to "HR" while library 3 is named "HR" opens the collision dialog.
		/// </summary>
		private bool LibRename(AldenoTemplateLibraryDecorator LibToRename)
		{
			UserControlInputDialog ucipd = new UserControlInputDialog();

			ucipd.ImpCancelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateLibImpCancelText");
			ucipd.ImpLabelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateLibImpLabelText");
			ucipd.ImpOkText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateLibImpOkText");
			ucipd.ImpTitelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateLibImpTitelText");
			ucipd.ImpInputText = LibToRename.DisplayName;

			WindowModalDialog dlg = new WindowModalDialog(ucipd, ucipd.ImpTitelText);

			dlg.ShowDialog(Application.Current.MainWindow);

			if (ucipd.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
			{
				if (_libs.Any(l => (l.DisplayName == ucipd.ImpInputText) && (l.LibDeq.LibraryID != LibToRename.LibraryID)))
					return HandleLibraryNameColision() && LibRename(LibToRename);
				else
				{
					LibToRename.DisplayName = ucipd.ImpInputText;
					LibToRename.SaveToServer();
					return true;
				}
			}
			return false;
		}
		#endregion

		#region page actions

		private void btnLibManagerClose_Click(object sender, RoutedEventArgs e)
		{
			CallClosing();
		}

		/// <summary>
		/// The tutorial opens only when DetermineIfNoTemplatesExist returns true, meaning both a
		/// folder structure and a template exist; otherwise that method has already shown a message
		/// and the control asks the host to close it.
		/// </summary>
		private void btnLibManagerTutorial_Click(object sender, RoutedEventArgs e)
		{
            if (DetermineIfNoTemplatesExist())
            {
                this.SetWaitDialogStatus("Loading Tutorial...");
                UserControlTemplateWizardNotification ucTemplateNotification = new UserControlTemplateWizardNotification();
                ucTemplateNotification.hasCabinetStructure = hasCabinetStructure;
                Window dlg = new WindowModalDialog(ucTemplateNotification, "Template Tutorial Notification");
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ucTemplateNotification.RefreshCabinets += ucTemplateNotification_RefreshCabinets;
                dlg.ShowDialog();

                this.SetWaitDialogStatus(string.Empty);
            }
            else
            {
                this.CallClosing();
            }

            
		}
        /// <summary>
        /// Returns true only when hasCabinetStructure is set and at least one library holds a
        /// template; otherwise it shows a message naming what is missing and returns false.
        /// Example: a structure exists but every library has zero templates, so the "No Templates"
        /// message is shown and false is returned.
        /// </summary>
        private bool DetermineIfNoTemplatesExist()
        {
            bool hasTemplates = false;
            foreach (AldenoTemplateLibTreeViewView LibTreeView in this.Libs)
            {
                if (LibTreeView.Templates.Count() > 0)
                {
                    hasTemplates = true;
                }
            }
            if (!hasCabinetStructure && !hasTemplates)
            {
                MessageBox.Show("No templates or folder structure was found. Please create a template and create a folder structure to continue.", "No Templates and Structure");
                return false;
            }
            else if (!hasCabinetStructure)
            {
                MessageBox.Show("No folder structure was found. Please create a folder structure to continue.", "No Folder Structure");
                return hasCabinetStructure;
            }
            else if (!hasTemplates)
            {
                MessageBox.Show("No templates were found. Please create a template to continue.", "No Templates");
                return hasTemplates;
            }

            return true;
        }
        private void ucTemplateNotification_RefreshCabinets()
        {
            RefreshCabinet();
        }
		/// <summary>
		/// A progress value of -1 means indeterminate, so the animated gif is shown instead of the
		/// progress bar.
		/// </summary>
		private void SetWaitDialogStatus(string statusText)
		{
			SetWaitDialogStatus(statusText, -1);
		}
		/// <summary>
		/// Posted through Dispatcher.BeginInvoke, so it runs asynchronously on the UI thread. The
		/// panel's first two children are fixed, and the gif is added as a third child at most
		/// once. Empty text hides the overlay and removes the gif; progress above 0 shows the bar
		/// and removes the gif; values outside 0..100 show as 0. Example: ("Loading", -1) adds the
		/// gif and collapses the bar; ("Saving", 40) removes the gif and sets the bar to 40;
		/// progress 0 with text neither adds nor removes the gif.
		/// </summary>
		private void SetWaitDialogStatus(string statusText, int progress)
		{
			bool show = !String.IsNullOrEmpty(statusText);
			Dispatcher.BeginInvoke(new Action(() =>
				{
					if ((show) && (spnlWaitContent.Children.Count < 3) && (progress < 0))
						spnlWaitContent.Children.Add(new GifImage(new System.Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/wait_bar.gif")));
					else if ((!show) || (progress > 0))
					{
						if (spnlWaitContent.Children.Count > 2)
							spnlWaitContent.Children.RemoveAt(2);
					}
					pgbWaitStatus.Visibility = ((progress > 0) ? Visibility.Visible : Visibility.Collapsed);
					pgbWaitStatus.Value = ((progress >= 0) && (progress <= 100) ? progress : 0);
					waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
					txtWaitStatus.Text = statusText;
				}));
		}


		#endregion

		#region menu actions
		/// <summary>
		/// Actions apply to LibTreeView.SelectedItem, which LibMenu_Opened sets to the clicked
		/// library. Activate and Deactivate save the flag through the decorator without reloading
		/// the tree.
		/// </summary>
		private void LibMenuHandler(object sender, RoutedEventArgs e)
		{
			switch ((sender as MenuItem).Name)
			{
				case "LibPaste": PastToLib(); break;
				case "LibActivate": (LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView).IsActive = true; (LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView).LibDeq.SaveToServer() ; break;
				case "LibDeactivate": (LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView).IsActive = false; (LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView).LibDeq.SaveToServer(); break;
				case "LibRename": RenameTemplateLib(); break;
				case "LibNewTemplate": NewTemplate(); break;
				case "LibShred": ShredLib(); break;
				case "LibExport": ExportLibrary(); break;
			}
		}
		/// <summary>
		/// Relies on TemplateMenu_Opened having selected the clicked template, since every action
		/// reads LibTreeView.SelectedItem.
		/// </summary>
		private void TemplateMenuHandler(object sender, RoutedEventArgs e)
		{
			switch ((sender as MenuItem).Name)
			{
				case "TemplateCut": CutTemplate(); break;
				case "TemplateCopy": CopyTemplate(); break;
				case "TemplateEdit": EditTemplate(); break;
				case "TemplateView": ViewTemplate(); break;
				case "TemplateRename": RenameTemplate(); break;
				case "TemplateActivate": (LibTreeView.SelectedItem as AldenoTemplateTreeViewView).IsActive = true; (LibTreeView.SelectedItem as AldenoTemplateTreeViewView).SaveToServer(); break;
				case "TemplateDeactivate": (LibTreeView.SelectedItem as AldenoTemplateTreeViewView).IsActive = false; (LibTreeView.SelectedItem as AldenoTemplateTreeViewView).SaveToServer(); break;
				case "TemplateShred": ShredTemplate(); break;
				case "TemplateExport": ExportTemplate(); break;
			}
		}
		private void TreeMenuHandler(object sender, RoutedEventArgs e)
		{
			switch ((sender as MenuItem).Name)
			{
				case "TreeAddLib": AddNewLib(); break;
				case "TreeExpandAll": ExpandAll(); break;
				case "TreeColapseAll": ColapseAll(); break;
				case "TreeImportLib": ImportLib(); break;
			}
		}

		/// <summary>
		/// Selects the library under the menu so the handlers act on it. An active library shows
		/// the full item set, an inactive one only Activate and Shred, and a protected library gets
		/// Shred disabled. Marking the routed event handled keeps handlers further up from
		/// reacting.
		/// </summary>
		private void LibMenu_Opened(object sender, RoutedEventArgs e)
		{
			List<string> aWaintedItems = new List<string>() { "LibPaste", "LibDeactivate", "LibRename", "LibNewTemplate", "LibShred", "LibExport" };
			List<string> iWintedItems = new List<string>() { "LibActivate", "LibShred" };
			ContextMenu MnuOpnd = sender as ContextMenu;

			AldenoTemplateLibTreeViewView LibTreeView = ((MnuOpnd.PlacementTarget as StackPanel).DataContext as AldenoTemplateLibTreeViewView);
			LibTreeView.IsSelected = true;
			IActiveAware aBase = LibTreeView;
			SetMenuItemDisplayValue(aBase.IsActive ? aWaintedItems : iWintedItems, MnuOpnd, aBase);

			// check to see if its a protected libbrary
			if (_protectedLibs.Contains(LibTreeView.ID))
			{
				foreach (MenuItem itm in MnuOpnd.Items)
				{
					if (itm.Name == "LibShred")
						itm.IsEnabled = false;
				}
			}

			e.Handled = true;
		}

		/// <summary>
		/// An active template shows its full item set, an inactive one only Activate and Shred.
		/// </summary>
		private void TemplateMenu_Opened(object sender, RoutedEventArgs e)
		{
			List<string> aWaintedItems = new List<string>() { "TemplateCut", "TemplateCopy", "TemplateEdit", "TemplateView", "TemplateRename", "TemplateDeactivate", "TemplateShred", "TemplateExport" };
			List<string> iWintedItems = new List<string>() { "TemplateActivate", "TemplateShred" };
			ContextMenu MnuOpnd = sender as ContextMenu;

			BasicTreeViewBase TmpltView = (MnuOpnd.PlacementTarget as StackPanel).DataContext as BasicTreeViewBase;
			TmpltView.IsSelected = true;

			IActiveAware aBase = TmpltView as IActiveAware;
			SetMenuItemDisplayValue(aBase.IsActive ? aWaintedItems : iWintedItems, MnuOpnd, aBase);
		}

		/// <summary>
		/// Each item is visible only if its name is in wantedItems, and LibPaste is enabled only
		/// while _toPast is set. Every entry in the menu must be a MenuItem because the loop casts
		/// each one. A null aBase leaves the menu unchanged.
		/// </summary>
		private void SetMenuItemDisplayValue(List<string> wantedItems, ContextMenu cMenu, IActiveAware aBase)
		{
			if (aBase != null)
			{
				foreach (MenuItem itm in cMenu.Items)
				{
					if (itm.Name == "LibPaste")
					{
						if (_toPast != null)
							itm.IsEnabled = true;
						else
							itm.IsEnabled = false;
					}

					itm.Visibility = wantedItems.Contains(itm.Name) ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}


		/// <summary>
		/// Adds _toPast's decorator to the selected library. If the selection is not a library
		/// nothing happens and _toPast is kept. After a cut, the cut node is detached from its old
		/// library and the system clipboard is cleared before the tree reloads.
		/// </summary>
		private void PastToLib()
		{

			IDataObject iData = System.Windows.Clipboard.GetDataObject();
			bool needToRefresh = false;
			// get target library
			AldenoTemplateLibTreeViewView nTargetLibrary = LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView;

			if (nTargetLibrary != null)
			{
				TemplatesUtility.AddTemplateToLibrary(nTargetLibrary.ID, _toPast.Decorator);
				needToRefresh = true;
			}

			if (needToRefresh)
			{
				_toPast = null;
				if (_pCut != null)
				{
					_pCut.Parent = null;
					System.Windows.Clipboard.Clear();
				}
				ReloadLibs();
			}
		}

		/// <summary>
		/// Only marks the node; nothing moves until PastToLib adds it to the target and detaches it
		/// from its source.
		/// </summary>
		private void CutTemplate()
		{
			ClearCutNode();
			_pCut = LibTreeView.SelectedItem as AldenoTemplateTreeViewView;
			_pCut.IsCut = true;
			_toPast = LibTreeView.SelectedItem as AldenoTemplateTreeViewView;
		}

		/// <summary>
		/// The earlier cut marking is cleared first so a later paste does not detach it; TemplateId
		/// -1 is the value this control also uses when creating new items.
		/// </summary>
		private void CopyTemplate()
		{
			ClearCutNode();
			AldenoTemplateTreeViewView cNode = LibTreeView.SelectedItem as AldenoTemplateTreeViewView;
			_toPast = cNode.Clone() as AldenoTemplateTreeViewView;
			_toPast.Decorator.TemplateId = -1;
		}

		private void ClearCutNode()
		{
			if (_pCut != null)
			{
				_pCut.IsCut = false;
				_pCut = null;
			}
		}


		/// <summary>
		/// Affects only top-level library nodes.
		/// </summary>
		private void ColapseAll()
		{
			foreach (AldenoTemplateLibTreeViewView l in _libs)
			{
				l.IsExpanded = false;
			}
		}

		private void ExpandAll()
		{
			foreach (AldenoTemplateLibTreeViewView l in _libs)
			{
				l.IsExpanded = true;
			}
		}

		/// <summary>
		/// The default name is preselected. An exact duplicate name opens the collision dialog, and
		/// Rename restarts this method with a fresh prompt showing the default name, not the
		/// rejected one. Otherwise a new active library with ID -1 is saved and the tree reloads.
		/// </summary>
		private void AddNewLib()
		{
			UserControlInputDialog ucipd = new UserControlInputDialog();

			ucipd.ImpCancelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerAddNewLibImpCancelText");
			ucipd.ImpLabelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerAddNewLibImpLabelText");
			ucipd.ImpOkText = StringExt.GetStringFromResource("UserControlTemplateLibManagerAddNewLibImpOkText");
			ucipd.ImpTitelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerAddNewLibImpTitelText");
			ucipd.ImpInputText = StringExt.GetStringFromResource("UserControlTemplateLibManagerAddNewLibDefaultName");
			ucipd.ImpSelectTextOnShow = true;

			WindowModalDialog dlg = new WindowModalDialog(ucipd, ucipd.ImpTitelText);

			dlg.ShowDialog(Application.Current.MainWindow);
			if (ucipd.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
			{
				string LibName = ucipd.ImpInputText;

				if (_libs.Any(l => l.DisplayName == LibName))
				{
					// there is a library that already has this name and we don't allow name dupes
					if (HandleLibraryNameColision())
						AddNewLib();
				}
				else
				{
					TemplateLibrary tLib = new TemplateLibrary(-1, LibName, true);
					new AldenoTemplateLibraryDecorator(tLib).SaveToServer(); //save to server
					ReloadLibs();
				}
			}
		}

		/// <summary>
		/// Returns true only for Rename, meaning "ask for a name again"; every other result,
		/// including Merge, abandons the operation.
		/// </summary>
		private bool HandleLibraryNameColision()
		{
			UserControlTemplateNameCollision impColl = new UserControlTemplateNameCollision("There is a Library that already has this name.", "You can rename the library or discard your changes.");

			WindowModalDialog dlg = new WindowModalDialog(impColl, Application.Current.MainWindow.Title);

			dlg.ShowDialog(Application.Current.MainWindow);

			if (impColl.ReturnCode == ColisionResults.Merge || impColl.ReturnCode == ColisionResults.Cancel)
				return false;
			else if (impColl.ReturnCode == ColisionResults.Rename)
				return true;
			else
				return false;
		}

		/// <summary>
		/// The existing file is deleted and rewritten with File.WriteAllText, which writes UTF-8 by
		/// default.
		/// </summary>
		private void WriteOutTemplateExpFile(string Content, String fPath)
		{
			if (File.Exists(fPath))
				File.Delete(fPath);
			File.WriteAllText(fPath, Content);
		}

		/// <summary>
		/// After confirmation a non-protected library is shredded and its view removed from _libs
		/// directly, without a full reload; a protected ID is skipped silently.
		/// </summary>
		private void ShredLib()
		{
			UserControlShredItem shdItm = new UserControlShredItem();

			WindowModalDialog dlg = new WindowModalDialog(shdItm, StringExt.GetStringFromResource("UserControlTemplateLibManagerShredLibDialotTitle"));

			dlg.ShowDialog(Application.Current.MainWindow);

			if (shdItm.DoShredAction)
			{
				AldenoTemplateLibTreeViewView LibToDel = LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView;
				if (!_protectedLibs.Contains(LibToDel.ID))
				{
					LibToDel.Shred();
					_libs.Remove(LibToDel);
				}
			}
		}

		/// <summary>
		/// Assumes the selected template's Parent is a library view, from which it is removed after
		/// the shred.
		/// </summary>
		private void ShredTemplate()
		{
			UserControlShredItem shdItm = new UserControlShredItem();

			WindowModalDialog dlg = new WindowModalDialog(shdItm, StringExt.GetStringFromResource("UserControlTemplateLibManagerShredTemplateDialotTitle"));

			dlg.ShowDialog(Application.Current.MainWindow);

			if (shdItm.DoShredAction)
			{
				//Template shred
				AldenoTemplateTreeViewView TemplateToDel = LibTreeView.SelectedItem as AldenoTemplateTreeViewView;
				TemplateToDel.Shred();
				(TemplateToDel.Parent as AldenoTemplateLibTreeViewView).RemoveTemplate(TemplateToDel);
			}
		}

		private void ViewTemplate()
		{
			List<AldenoTemplateModel> templates = new List<AldenoTemplateModel>() { (LibTreeView.SelectedItem as AldenoTemplateTreeViewView).Decorator.CloneTemplate() };
			UserControlApplyTemplate uctAplTemp = new UserControlApplyTemplate(templates);

			WindowModalDialog dlg = new WindowModalDialog(uctAplTemp, StringExt.GetStringFromResource("UserControlTemplateLibManagerViewTemplateTitleText"));

			dlg.ShowDialog(Application.Current.MainWindow);
		}

		/// <summary>
		/// The local LibTreeView shadows the tree control, which is reached through
		/// this.LibTreeView. The editor gets the result of CloneTemplate and its LibraryID, and the
		/// tree reloads afterwards to show saved changes.
		/// </summary>
		private void EditTemplate()
		{
			AldenoTemplateTreeViewView LibTreeView = this.LibTreeView.SelectedItem as AldenoTemplateTreeViewView;
			AldenoTemplateModel tModel = LibTreeView.Decorator.CloneTemplate();
			string dlgTitle = StringExt.GetStringFromResource("ButtonManagerEditTemplateTitle");
			TemplatesUtility.EditTemplate(tModel.LibraryID, tModel, dlgTitle);
			ReloadLibs();
		}

		/// <summary>
		/// The new model uses -1 and is tied to the selected library by ID before the editor opens;
		/// the tree reloads afterwards.
		/// </summary>
		private void NewTemplate()
		{
			AldenoTemplateModel newTemplate = new AldenoTemplateModel(new weldeRel.Data.FolderTemplates.Template(), -1);
			newTemplate.LibraryID = (LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView).ID;
			string dlgTitle = StringExt.GetStringFromResource("ButtonManagerNewTemplateTitle");
			TemplatesUtility.EditTemplate(newTemplate.LibraryID, newTemplate, dlgTitle);
			ReloadLibs();
		} 

		private void RenameTemplate()
		{
			AldenoTemplateTreeViewView nTreeLibView = LibTreeView.SelectedItem as AldenoTemplateTreeViewView;
			TemplatesUtility.RenameAndCheckTemplate(nTreeLibView.Decorator);
		}

		private void RenameTemplateLib()
		{
			AldenoTemplateLibraryDecorator LibToRename = (LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView).LibDeq;
			LibRename(LibToRename);
		}

		/// <summary>
		/// The chosen .eft file is parsed with XElement.Load, which throws on malformed XML and is
		/// not caught here, then re-serialized for the TemplateLibrary constructor. Permissions are
		/// remapped before the save, which handles name collisions.
		/// </summary>
		private void ImportLib()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = ".eft";
			dlg.Filter = "sybeLix Template export (.eft)|*.eft";
			dlg.RestoreDirectory = true;

			Nullable<Boolean> result = dlg.ShowDialog(Application.Current.MainWindow);
			if (result == true)
			{
				if (File.Exists(dlg.FileName.Trim()))
				{
					AldenoTemplateLibraryDecorator tLibDeq = new AldenoTemplateLibraryDecorator(new TemplateLibrary(System.Xml.Linq.XElement.Load(dlg.FileName.Trim()).ToString()));

					// fix permisions
					FixTemplatePermissions(tLibDeq);

					SaveTemplateLibToServer(tLibDeq);
				}
			}
		}

		/// <summary>
		/// This method maps the users found in the exported template to users and groups on the server
		/// </summary>
		/// <param name="tLibDeq"></param>
		private void FixTemplatePermissions(AldenoTemplateLibraryDecorator tLibDeq)
		{
			// If fetching the server's users fails, this list stays empty, so every folder
			// permission is dropped during remapping.
			List<AldenoUser> allUsersAndGroups = new List<AldenoUser>();
			//get users and groups
			using (ServerTasksClient tasks = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					allUsersAndGroups = new List<AldenoUser>(tasks.UserGetList(GetUserOptions.Both,false));
				}
				catch (EndpointNotFoundException exFault)
				{
					DebugLogger.WriteLine("AldenoDocClientDecorator", "Failed to talk to server in LoadPermissions");
					DebugLogger.WriteException(exFault);
				}
				catch (FaultException<AldenoServerError> fExcept)
				{
					AldenoUtil.RunServerErrorHandler(fExcept.Detail);
				}
			}

			//loop through templates in library and corect the permisions
			foreach (AldenoTemplateModel t in tLibDeq.Templates)
			{
				foreach (BasicTreeViewBase node in t.ChildNodes)
					FixTemplatePermissionsOnNode(node, allUsersAndGroups);
				t.SaveContent();
			}
		}

		/// <summary>
		/// Only folder nodes are handled. Each permission is kept only if a server user or group
		/// has the same name (case-insensitive), and it is rebuilt with that server entry's UserID
		/// and the same flag; others are dropped. Recursion goes only into folder children.
		/// Example: an exported "editors" entry matches server "Editors" with ID 42, so it becomes
		/// a permission for ID 42; a name missing on the server is removed.
		/// </summary>
		private void FixTemplatePermissionsOnNode(BasicTreeViewBase node, List<AldenoUser> allUsersAndGroups)
		{
			AldenoTemplateFolderTreeViewView folder = node as AldenoTemplateFolderTreeViewView;
			if (folder != null)
			{
				List<AldenoDocPermissionsModel> perms = new List<AldenoDocPermissionsModel>();
				foreach (AldenoDocPermissionsModel permission in folder.Permissions)
				{
					AldenoUser tmpUser = allUsersAndGroups.Find(u => string.Compare(u.Name, permission.User.Name, true) == 0);
					if (tmpUser != null)
						perms.Add(new AldenoDocPermissionsModel( new AldenoDocPermissions((int)permission.Permissions.PermissionFlag) { UserID = tmpUser.UserID }) { User = tmpUser });
				}
				folder.Permissions = perms;

				foreach (BasicTreeViewBase node2 in folder.ChildNodes)
					FixTemplatePermissionsOnNode(node2, allUsersAndGroups);
			}
		}

		/// <summary>
		/// Does nothing unless a template is selected; the default file name is the template's
		/// DisplayName plus ".eft".
		/// </summary>
		private void ExportTemplate()
		{
			AldenoTemplateTreeViewView tTreeLibView = LibTreeView.SelectedItem as AldenoTemplateTreeViewView;

			//if we are a real template get exported
			if (tTreeLibView != null)
			{
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.FileName = string.Format("{0}.{1}", tTreeLibView.DisplayName, "eft");
				dlg.DefaultExt = ".eft";
				dlg.Filter = "sybeLix Template export (.eft)|*.eft";
				dlg.RestoreDirectory = true;

				Nullable<Boolean> result = dlg.ShowDialog(Application.Current.MainWindow);
				if (result == true)
				{
					string fName = dlg.FileName;
					WriteOutTemplateExpFile(tTreeLibView.ToXElement().ToString(), fName);
					MessageBox.Show(Application.Current.MainWindow, StringExt.GetStringFromResource("ExportCompleted"), Application.Current.MainWindow.Title);
				}
			}

		}

		/// <summary>
		/// Any exception from writing the file or logging the audit entry is swallowed, and the
		/// completion message is then not shown.
		/// </summary>
		private void ExportLibrary()
		{
			AldenoTemplateLibTreeViewView tLibView = LibTreeView.SelectedItem as AldenoTemplateLibTreeViewView;

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = string.Format("{0}.{1}", tLibView.DisplayName, "eft");
			dlg.DefaultExt = ".eft";
			dlg.Filter = "sybeLix Template export (.eft)|*.eft";
			dlg.RestoreDirectory = true;

			Nullable<Boolean> result = dlg.ShowDialog(Application.Current.MainWindow);
			if (result == true)
			{
				string fName = dlg.FileName;
				try
				{
					WriteOutTemplateExpFile(tLibView.ToXElement().ToString(), fName);

					if (ServerSettings.Instance.CanTrackAuditLogs())
					{
						CreateAuditLog(AldenoAuditLogAction.ExportCabinet, tLibView.DisplayName);
					}
					MessageBox.Show(Application.Current.MainWindow, StringExt.GetStringFromResource("ExportCompleted"), Application.Current.MainWindow.Title);
				}
				catch
				{

				}
			}

		}

		/// <summary>
		/// Logged under the TemplateLibraries item with the name formatted into a resource string.
		/// An unreachable endpoint is only written to the debug log, server faults go to the server
		/// error handler, and other exceptions propagate to the caller.
		/// </summary>
		private void CreateAuditLog(AldenoAuditLogAction action, string name)
		{
			using (ServerTasksClient tasks = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					tasks.AuditAddLog(AldenoAuditLogItem.TemplateLibraries, action, string.Format(StringExt.GetStringFromResource("TemplateLibraryName"), name));
				}
				catch( EndpointNotFoundException exFault)
				{
					DebugLogger.WriteLine("UserControlTemplateLibManager", "Failed to talk to server in CreateAuditLog()");
					DebugLogger.WriteException(exFault);
				}
				catch(FaultException<AldenoServerError> fExcept)
				{
					AldenoUtil.RunServerErrorHandler(fExcept.Detail);
				}
			
			}
		}
		#endregion

		#region Drag Drop
		#region Common
		private DataObject PackageToDataObject(object sender)
		{
			return PackageToDataObject(sender, false, false);
		}

		/// <summary>
		/// Only template views are packaged, under the "aldenoTemplate" format; anything else
		/// returns null and no drag starts. doCopy packs a clone, and copying or packing for the
		/// clipboard clears Parent. The plain drag overload keeps Parent, which PART_Header_Drop
		/// reads to reject drops onto the same library.
		/// </summary>
		private DataObject PackageToDataObject(object sender, bool doCopy, bool forClipboard)
		{
			DataObject dObj = null;

			if (sender is AldenoTemplateTreeViewView)
			{
				AldenoTemplateTreeViewView iNode = sender as AldenoTemplateTreeViewView;

				if (doCopy)
					iNode = iNode.Clone() as AldenoTemplateTreeViewView;

				if (forClipboard || doCopy)
					iNode.Parent = null;

				dObj = new DataObject("aldenoTemplate", iNode);

			}

			return dObj;
		}
		#endregion

		#region  Source class
		/// <summary>
		/// Selects the item under the pointer so the context menu and a right-button drag act on
		/// it; presses on the scroll chrome are ignored so scrollbar use never starts a drag.
		/// </summary>
		private void LibTreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome))
			{
				_DoDrag = true;
				_startPoint = e.GetPosition(null);
				FrameworkElement fe = e.OriginalSource as FrameworkElement;
				if (fe.DataContext is BasicTreeViewBase)
					(fe.DataContext as BasicTreeViewBase).IsSelected = true;
				// this is a tweek so that when the right button is clicked the 
				//  correct item get selected, it fixes the Copy / Cut tweek too
			}
		}

		/// <summary>
		/// A drag starts once the pointer has moved past the system threshold on either axis while
		/// a button is held.
		/// </summary>
		private void LibTreeView_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Get the current mouse position
			if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
			{
				if (_DoDrag && !_IsDragging)
				{
					Point mousePos = e.GetPosition(null);

					if (Math.Abs(mousePos.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(mousePos.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
					{ StartDrag(e); }
				}
			}
		}

		private void LibTreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (!(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome))
			{
				_DoDrag = true;
				_startPoint = e.GetPosition(null);
			}
			else
				_DoDrag = false;
		}

		/// <summary>
		/// A left-button drag allows only Move, which PART_Header_Drop applies at once; a
		/// right-button drag allows All, which makes it show the drag menu. DoDragDrop blocks until
		/// the drop finishes, after which _IsDragging is reset.
		/// </summary>
		private void StartDrag(MouseEventArgs e)
		{
			_IsDragging = true;

			object o = LibTreeView.SelectedItem;

			DataObject dobj = PackageToDataObject(o);

			if (dobj != null)
			{
				DragDropEffects allowedEffects = DragDropEffects.Move;
				if (e.RightButton == MouseButtonState.Pressed)
					allowedEffects = DragDropEffects.All;

				DragDrop.DoDragDrop(LibTreeView, dobj, allowedEffects);
			}
			_IsDragging = false;
		}
		#endregion

		#region Target Class

		/// <summary>
		/// Opens the dragDropMenu resource at the target header; the user's choice arrives in
		/// DoDragMenuAction.
		/// </summary>
		private void getDesiredEffect()
		{
			ContextMenu mnu = this.Resources["dragDropMenu"] as ContextMenu;
			if (mnu != null)
			{
				mnu.PlacementTarget = _targetDropLibGui;
				mnu.IsOpen = true;
			}
		}

		/// <summary>
		/// Any item other than CancleDragDrop adds the template to the target library. CopyHere
		/// adds a clone with TemplateId -1, and otherwise the original is moved. On success the
		/// added node's Parent is cleared; the tree is not reloaded here.
		/// </summary>
		private void DoDragMenuAction(object sender, RoutedEventArgs e)
		{
			MenuItem mItem = sender as MenuItem;
			if (mItem.Name != "CancleDragDrop")
			{
				AldenoTemplateTreeViewView nToDrop = _toDrop;
				if (mItem.Name == "CopyHere")
				{
					nToDrop = _toDrop.Clone() as AldenoTemplateTreeViewView;
					nToDrop.Decorator.TemplateId = -1;
				}

				if (TemplatesUtility.AddTemplateToLibrary((_targetDropLibGui.Content as AldenoTemplateLibTreeViewView).ID, nToDrop.Decorator))
					nToDrop.Parent = null;
			}
		}

		/// <summary>
		/// The handler skips drops whose key state is exactly the right button. It accepts only a
		/// packaged template and rejects a target library whose FullPath equals the template's
		/// current parent. A Move-only drag adds at once and reloads; otherwise the drag menu asks
		/// for the effect. Example: after a right-button drag is released, AllowedEffects is All,
		/// so the menu opens.
		/// </summary>
		private void PART_Header_Drop(object sender, DragEventArgs e)
		{
			if (e.KeyStates != DragDropKeyStates.RightMouseButton)
			{
				_targetDropLibGui = sender as ContentPresenter;

				if (_targetDropLibGui != null)
				{
					IDataObject dataObject = e.Data;

					if (dataObject.GetDataPresent("aldenoTemplate"))
						_toDrop = (AldenoTemplateTreeViewView)dataObject.GetData("aldenoTemplate");
					else
						_toDrop = null;

					if (_toDrop != null)
					{
						// do some target cheacking
						AldenoTemplateLibTreeViewView targetLib = _targetDropLibGui.Content as AldenoTemplateLibTreeViewView;

						if ((targetLib != null) && (targetLib.FullPath != _toDrop.Parent.FullPath ))
						{
							if (e.AllowedEffects == DragDropEffects.Move)
							{
								if (TemplatesUtility.AddTemplateToLibrary(targetLib.ID,_toDrop.Decorator))
								{
									_toDrop.Parent = null;
									ReloadLibs();
								}
							} 
							else
								getDesiredEffect();
						}
					}
				}
			}
			// Always marked handled so outer elements do not process the same drop.
			e.Handled = true;
		}
		#endregion
		#endregion

		private void PreeDisplayCode(object sender, RoutedEventArgs e)
		{
		}


		#region IClosableInPageControl Members

		/// <summary>
		/// Raised with true by CallClosing, both from the close button and when the tutorial checks
		/// fail.
		/// </summary>
		public event System.Action<bool> CloseOutAction;
		private void CallClosing()
		{
			if (CloseOutAction != null)
				CloseOutAction(true);
		}

		/// <summary>
		/// Owner for the import collision dialog; set by the host.
		/// </summary>
		public Window CurentWindow { get; set; }

		/// <summary>
		/// Read from resources; assignments are ignored.
		/// </summary>
		public string Title
		{
			get
			{
				return StringExt.GetStringFromResource("TemplateLibManager");
			}
			set { }
		}

		#endregion
	}
}
