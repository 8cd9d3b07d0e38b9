/*
 * Acts on drawer commands that arrive through the legacy API, keeps track of extra main windows
 * and store windows, and switches the ribbon content area between the profile, user and workflow
 * admin pages, showing each page's contextual tab group while it is open. Many public members hand
 * their work to _mainOutLookPage or to whichever admin page is currently shown. Dropped paths are
 * stored under a parent on a background task. The per-run fields set in OnProcessItemsToStore
 * carry results from that task back to the dispatcher. There, stored files can be sent on to the
 * parent drawer's MelreRa folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using selnoTo.Pages;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Classes.ServerTask;
using weldeRel.Commands;
using weldeRel.Data;
using e4Classes;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using melvaLia.GUI;
using GalaSoft.MvvmLight.Command;
using ICSharpCode.SharpZipLib.Zip;
using Infragistics.Controls.Menus;
using Infragistics.Windows.Controls;
using Infragistics.Windows.OutlookBar;
using Infragistics.Windows.Ribbon;
using Newtonsoft.Json.Converters;

namespace selnoTo
{
	public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
	{
		/// <summary>
		/// Asks the server to resolve the command to a drawer and navigates to it if one is found.
		/// The profile editor is opened only after the client has been closed, and only if a mapped
		/// profile was obtained.
		/// </summary>
		private void HandleOpenDrawerCommand(OpenDrawerCommand command)
		{
			AldenoDrawer drawer = null;
			AldenoProfile profileToUse = null;
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					LegacyApiResponse response = client.DocGetDrawerFromLegacyApiCommand(command);
					// The command is replaced by the one the server returns, so every flag read
					// after this point comes from the response.
					command = response.OpenDrawer;
					if (!string.IsNullOrEmpty(response.ErrorMessage))
					{
						ShowLegacyApiError(response.ErrorMessage);
						return;
					}
					else
					{
						drawer = response.Drawer;
						if (drawer != null)
						{
							GoToDoc(drawer);
						}

						// A profile is needed when UpdateIfExists is set and a drawer was found,
						// or when CreateIfNotExists is set and none was found. For example,
						// UpdateIfExists=true with a found drawer leads to a profile lookup, while
						// CreateIfNotExists=true with a found drawer does not.
						if ((command.UpdateIfExists && drawer != null) || (command.CreateIfNotExists && drawer == null))
						{
							if (!command.BypassUserInteraction)
							{
								profileToUse = GetMappedProfileForLegacyDrawer(client, command);
							}
						}
					}
				}
				catch (EndpointNotFoundException eEndpoint)
				{
					DebugLogger.WriteException(eEndpoint);
				}
				catch (FaultException<AldenoServerError> eServer)
				{
					AldenoUtil.RunServerErrorHandler(eServer.Detail);
				}
				finally
				{
					// Closes the connection whether the call succeeded, returned an error message,
					// or threw one of the caught exceptions.
					if (client != null) client.Close();
				}
			}

			// profileToUse stays null after an error message, a caught exception, a bypassed
			// interaction or a non-matching flag set, so none of those cases opens the editor.
			if (profileToUse != null)
			{
				bool isNew = false;

				// The new drawer exists only locally at this point. Its name comes from the
				// command fields and its cabinet from the command's CUID.
				if (drawer == null && command.CreateIfNotExists)
				{
					drawer = new AldenoDrawer { DisplayName = command.Fields.DrawerName, CabinetID = command.CUID };
					isNew = true;
				}

				AldenoDrawerModel drawerDecorator = new AldenoDrawerModel(drawer);
				drawerDecorator.Profile = profileToUse;
				drawerDecorator.ProfileID = profileToUse.ProfileID;
				// Each profile attribute is wrapped in its own AldenoAttributeModel, so the editor
				// works on models rather than on the profile's attribute objects.
				drawerDecorator.Attributes = profileToUse.Attributes.ConvertAll<AldenoAttributeModel>(a => { return new AldenoAttributeModel(a); });


				melvaLia.GUI.UserControlEditDocProfile editProfile = new melvaLia.GUI.UserControlEditDocProfile();
				editProfile.ProfileInfo = drawerDecorator;

				if (isNew)
				{
					// New items receive permissions through ApplyPermissionsNewItem when they are
					// saved. An existing drawer keeps its own permissions.
					drawerDecorator.OnSaveDoc += (AldenoDoc d) => { ApplyPermissionsNewItem(d); };
					editProfile.CloseOutAction += (bool b) =>
					{
						// Navigation to the new drawer happens only when the editor closes with
						// true.
						if (b)
						{
							GoToDoc(drawerDecorator);
						}
					};
				}
				InitiateInPageDialog(editProfile);
			}
		}

		private void HandleOpenFileCommand(OpenFileCommand command)
		{
			//the command forbids a populate active view, meaning the command is to select a file in the Active view. This command is kind of pointless 
			//since this application does not have the active view concept, so it does nothing.
			return;
		}

		private void HandleSearchDrawerCommand(SearchDrawerCommand command)
		{
			//no command of this kind is known.
			return;
		}

		private void HandleExportCabinets()
		{
			//no command of this kind is known
			return;
		}

		/// <summary>
		/// The child window reuses this window's UserDecorator and is added to _childWindows before
		/// it is shown. This lets MainWindowClose and CloseAllChildWindows reach it later.
		/// </summary>
		public void OpenNewWindow(bool handleStartupCommands = false)
		{
			winMainWindow childWindow = new winMainWindow();
			try
			{
				childWindow.UserDecorator = this.UserDecorator;

				_childWindows.Add(childWindow);
				childWindow.isChildWindow = true;
				childWindow.Show();

				childWindow.doPostLogin();
				// System messages are checked on this window, not on the child.
				CheckSystemMessages(true);

				// Legacy commands go to the child only when the caller asks for it. The catch
				// block below hands them over in every failure case.
				if (handleStartupCommands)
				{
					childWindow.HandleLegacyApiCommands();
				}

			}
			catch (Exception eAll)
			{
				//let's be sure to not drop any legacy command should something during the GUI init fail
				childWindow.HandleLegacyApiCommands();
				DebugLogger.WriteExceptionWithComments(eAll, "Error during new window opening");
			}
		}

		public void RemoveChildWindow(winMainWindow child)
		{
			_childWindows.Remove(child);
		}

		/// <summary>
		/// The loop ends only if closing a child takes it out of _childWindows, for example through
		/// RemoveChildWindow. Close itself does not remove the entry here.
		/// </summary>
		public void CloseAllChildWindows()
		{
			while (_childWindows.Count > 0)
			{
				_childWindows[0].Close();
			}
		}

		/// <summary>
		/// When this window closes, the first child becomes the application's main window and
		/// starts the main client tasks. With no children, nothing happens.
		/// </summary>
		private void MainWindowClose()
		{
			if (_childWindows.Count > 0)
			{
				winMainWindow childWindow = _childWindows[0];
				//set current window to topmost window
				_childWindows.Remove(childWindow);
				childWindow.isChildWindow = false;
				Application.Current.MainWindow = childWindow;
				childWindow.StartMainClientTasks();
			}
		}

		private bool AreStoreWindowsOpen()
		{
			return _storeWindows.Count > 0;
		}

		/// <summary>
		/// Unlike the child-window loop, each store window is removed here explicitly right after
		/// it is closed.
		/// </summary>
		private void CloseAllStoreWindows()
		{
			while (_storeWindows.Count > 0)
			{
				_storeWindows[0].Close();
				_storeWindows.RemoveAt(0);
			}
		}
		#region public methods
		public ClientLastActiveWorkArea ActiveWorkArea
		{
			get
			{
				// Defaults to tree view.
				if (_mainOutLookPage != null)
					return _mainOutLookPage.ActiveWorkArea;
				// Any time no main Outlook page exists, the property reports TreeView.
				return ClientLastActiveWorkArea.TreeView;
			}
		}

		public void GoToMainOutLookPage()
		{
			if (_mainOutLookPage != null)
				ribbonMenuBarContentArea.Navigate(_mainOutLookPage);
		}

		public bool IsProfileAdminPageVisible()
		{
			return (this.ribbonMenuBarContentArea != null && this.ribbonMenuBarContentArea.Content is pageListProfiles);
		}

		/// <summary>
		/// Each admin page opens the same way: the ribbon is expanded, the page is shown in the
		/// content area, and its contextual group becomes visible with the group's first tab
		/// selected. When the page unloads, the group is hidden and the tab selected beforehand is
		/// put back.
		/// </summary>
		public void GoToProfileAdminPage()
		{
			pageListProfiles profilePage = new pageListProfiles();
			profilePage.Unloaded += (object a, RoutedEventArgs b) =>
			{
				// Retain current tab when returning to main page.
				RibbonTabItem curTab = ribbonMenu.SelectedTab;

				ctgProfiles.IsVisible = false;
				ribbonMenu.SelectedTab = curTab;
			};
			// The ribbon is expanded so that the selected contextual tab can be seen.
			ribbonMenu.IsMinimized = false;
			ribbonMenuBarContentArea.Navigate(profilePage);
			ctgProfiles.IsVisible = true;
			((TabItem)ctgProfiles.Tabs[0]).IsSelected = true;
		}

		public bool IsUserAdminPageVisible()
		{
			return (this.ribbonMenuBarContentArea != null && this.ribbonMenuBarContentArea.Content is pageListUsers);
		}

		public void GoToUserAdminPage()
		{
			pageListUsers usersPage = new pageListUsers();
			usersPage.Unloaded += (object a, RoutedEventArgs b) =>
			{
				// Retain current tab when returning to main page.
				RibbonTabItem curTab = ribbonMenu.SelectedTab;

				ctgUsers.IsVisible = false;
				ribbonMenu.SelectedTab = curTab;
			};
			ribbonMenu.IsMinimized = false;
			ribbonMenuBarContentArea.Navigate(usersPage);
			ctgUsers.IsVisible = true;
			((TabItem)ctgUsers.Tabs[0]).IsSelected = true;
		}

		public bool IsWorkflowTabSelected()
		{
			return ribbonMenu.SelectedTab != null && ctgWorkflow.Tabs.Contains(ribbonMenu.SelectedTab);
		}

		public bool IsLegacyWorkflowTabSelected()
		{
			return ribbonMenu.SelectedTab != null && ctgLegacyWorkflow.Tabs.Contains(ribbonMenu.SelectedTab);
		}

		/// <summary>
		/// The legacy workflow group stays visible only while one of its own tabs is selected.
		/// </summary>
		public void CloseAdditionalContextualTabs()
		{
			if (IsLegacyWorkflowTabSelected())
				return;
			ctgLegacyWorkflow.IsVisible = false;
		}

		public bool IsWorkflowAdminPageVisible()
		{
			return (this.ribbonMenuBarContentArea != null && this.ribbonMenuBarContentArea.Content is melvaLia.GUI.Client.UserControls.UserControlListWorkflows);
		}

		public void GoToWorkflowAdminPage()
		{
			melvaLia.GUI.Client.UserControls.UserControlListWorkflows workflowsPage = new melvaLia.GUI.Client.UserControls.UserControlListWorkflows();
			workflowsPage.Unloaded += (object a, RoutedEventArgs b) =>
			{
				// Leaving the workflow list hides the workflow group only if the user is not on
				// one of its tabs at that moment.
				if (!IsWorkflowTabSelected())
				{
					// Retain current tab when returning to main page.
					RibbonTabItem curTab = ribbonMenu.SelectedTab;

					ctgWorkflow.IsVisible = false;
					ribbonMenu.SelectedTab = curTab;
				}
			};
			ribbonMenu.IsMinimized = false;
			ribbonMenuBarContentArea.Navigate(workflowsPage);
			ctgWorkflow.IsVisible = true;
			((TabItem)ctgWorkflow.Tabs[0]).IsSelected = true;
		}

		public bool IsWorkflowEditPageVisible()
		{
			return (this.ribbonMenuBarContentArea != null && this.ribbonMenuBarContentArea.Content is melvaLia.GUI.Client.UserControls.UserControlEditWorkflow);
		}

		public void GoToWorkflowEditPage(weldeRel.GUI.WorkflowModel workflow)
		{
			melvaLia.GUI.Client.UserControls.UserControlEditWorkflow workflowPage = new melvaLia.GUI.Client.UserControls.UserControlEditWorkflow(workflow);
			// The design tab is always collapsed on unload, but the workflow group is hidden only
			// when no workflow tab is selected. Re-querying makes the ribbon commands re-check
			// whether they can run once the editor is gone.
			workflowPage.Unloaded += (object a, RoutedEventArgs b) =>
			{
				// Retain current tab when returning to main page.
				RibbonTabItem curTab = ribbonMenu.SelectedTab;

				tabWorkflowDesign.Visibility = System.Windows.Visibility.Collapsed;
				if (!IsWorkflowTabSelected())
				{
					ctgWorkflow.IsVisible = false;
				}
				ribbonMenu.SelectedTab = curTab;
				CommandManager.InvalidateRequerySuggested();
			};
			ribbonMenu.IsMinimized = false;
			ribbonMenuBarContentArea.Navigate(workflowPage);
			ctgWorkflow.IsVisible = true;
			this.tabWorkflowDesign.Visibility = System.Windows.Visibility.Visible;
			((TabItem)(this.tabWorkflowDesign)).IsSelected = true;
		}

		public AldenoProfileModel GetActiveProfile()
		{
			// Returns a profile only while the profile admin page is the current content. On any
			// other page the result is null.
			pageListProfiles curPage = this.ribbonMenuBarContentArea.Content as pageListProfiles;
			if (curPage != null)
			{
				return curPage.GetActiveProfile();
			}
			else
				return null;
		}

		public List<AldenoProfileModel> GetSelectedProfiles()
		{
			pageListProfiles curPage = this.ribbonMenuBarContentArea.Content as pageListProfiles;
			if (curPage != null)
			{
				return curPage.GetSelectedProfiles();
			}
			return null;
		}

		public void RefreshProfiles()
		{
			pageListProfiles curPage = this.ribbonMenuBarContentArea.Content as pageListProfiles;
			if (curPage != null)
			{
				curPage.RefreshProfiles();
			}
		}

		public AldenoUserModel GetActiveUser()
		{
			pageListUsers curPage = this.ribbonMenuBarContentArea.Content as pageListUsers;
			if (curPage != null)
			{
				return curPage.GetActiveUser();
			}
			else
				return null;
		}

		public List<AldenoUserModel> GetSelectedUsers()
		{
			pageListUsers curPage = this.ribbonMenuBarContentArea.Content as pageListUsers;
			if (curPage != null)
			{
				return curPage.GetSelectedUsers();
			}
			return null;
		}

		public List<AldenoUserModel> GetUserList()
		{
			pageListUsers curPage = this.ribbonMenuBarContentArea.Content as pageListUsers;
			if (curPage != null)
			{
				return curPage.GetUserList();
			}
			// Unlike GetSelectedUsers, this returns an empty list rather than null when the users
			// page is not shown.
			return new List<AldenoUserModel>();
		}

		public void RefreshUsers()
		{
			pageListUsers curPage = this.ribbonMenuBarContentArea.Content as pageListUsers;
			if (curPage != null)
			{
				curPage.RefreshUsers();
			}
		}
		#endregion

		// Climbs through the tree until we find the proper CUID.
		public TreeViewViewBase FindNode(long CabID, long DocID)
		{
			// This member, and several below that lack a null check, need _mainOutLookPage to
			// exist. ActiveTreeNode, SetSearchInProgress and RefreshCabinetList check for null
			// instead.
			return _mainOutLookPage.FindNode(CabID, DocID);
		}

		public void SetOutlookBarSelectedNode(string NodePath)
		{
			if (_mainOutLookPage != null)
				_mainOutLookPage.SetOutlookBarSelectedNode(NodePath);
		}

		public void SetAndDisplayNewSearchResults(List<AldenoDoc> dList)
		{
			_mainOutLookPage.SetAndDisplayNewSearchResults(dList);
		}

		public void SetAndDisplaySavedSearchResults(List<AldenoDoc> dList, AldenoSavedSearchViewView savedSearchView)
		{
			_mainOutLookPage.SetAndDisplaySavedSearchResults(dList, savedSearchView);
		}

		public void SetSearchInProgress(bool searching)
		{
			if (_mainOutLookPage != null)
			{
				_mainOutLookPage.SetSearchInProgress(searching);
			}
		}

		public List<AldenoDocDataGridView> SelectedItems
		{
			get
			{
				return _mainOutLookPage.SelectedItems;
			}
		}

		public List<AldenoDocDataGridView> AllItems
		{
			get
			{
				return _mainOutLookPage.AllItems;
			}
		}

		public IAldenoTreeViewContentLoadable ActiveTreeNode
		{
			get
			{
				if (_mainOutLookPage != null)
					return _mainOutLookPage.ActiveTreeNode;
				return null;
			}
		}

		public AldenoDocDataGridView ActiveViewItem
		{
			get
			{
				return _mainOutLookPage.ActiveViewItem;
			}
		}

		public void RefreshCabinetList()
		{
			if (_mainOutLookPage != null)
				_mainOutLookPage.RefreshCabinetList();
		}

		private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
		{
			// By marking this event as handled, it won't propogate up and close this dialog.
			e.Handled = true;
		}

		private void Image_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
		{
			AldenoUtil.LaunchWebSite(StringExt.GetStringFromResource("UpdatesNewsLinkUrl"));
		}

		/// <summary>
		/// Returns straight away. The storing runs on a thread-pool task while the wait status is
		/// shown, and that status is cleared on the dispatcher when the task finishes.
		/// </summary>
		public void ProcessItemsToStore(List<string> items, DocModelBase parent)
		{
			Activate();
			SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusStoreItems"), true);
			Task.Factory.StartNew(() => OnProcessItemsToStore(items, parent));
		}

		private void OnProcessItemsToStore(List<string> items, DocModelBase parent)
		{
			// A negative DocID marks a cabinet as the drop target. Items stored into a cabinet are
			// never sent on to a melrera.
			itemsAreBeingDraggedIntoACabinet = (parent.DocID < 0);
			// These per-run fields are reset so that choices and files from an earlier drop do not
			// carry into this one. storedFiles is a new empty list whose count decides the send
			// step below.
			applyProfileToAllItems = false;
			sendFileToMelreRa = false;
			profileToApply = null;
			storedFiles = new List<AldenoFileModel>();

			if (items != null) {
				StoreAllItems(items, parent);
			}
			// UI work goes back to the dispatcher because this method runs on a background task.
			// For example, if parent.DocID is -3 (a cabinet), nothing is sent even when files were
			// stored.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				SetWaitDialogStatus(string.Empty, false);

				if (!itemsAreBeingDraggedIntoACabinet && storedFiles.Count > 0)
				{
					SendSelectedFilesToMelreRa(parent);
				}
			}));
			
		}

		/// <summary>
		/// Cabinets use their effective permissions. Other parents use the document's own
		/// permissions, and if those are null the result is false.
		/// </summary>
		private bool CanStoreItems(DocModelBase parent)
		{
			if (parent is AldenoCabinetModel)
			{
				return ((AldenoCabinetModel)parent).EffectivePermissions.UserCanEdit;
			}
			else
			{
				return parent.Doc.Permissions?.UserCanEdit ?? false;
			}
		}

		/// <summary>
		/// If permission is denied, the user sees a message and the parent is not refreshed.
		/// Permissions for new items are fetched once, for the parent and the current user, and
		/// then shared by every item.
		/// </summary>
		private void StoreAllItems(List<string> items, DocModelBase parent)
		{
			if (!CanStoreItems(parent))
			{
				MessageBox.Show(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));
				return;
			}
			List<AldenoDocPermissions> newPermissions = ClientPermissionsManager.GetInstance(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(parent.DocID, AldenoUser.Current.UserID);

			// The first exception stops the remaining items. The parent is still refreshed
			// afterwards, so anything stored up to that point shows up.
			try
			{
				foreach (string item in items)
				{
					StoreItem(item, parent, newPermissions);
				}
			}
			catch (Exception eStore)
			{
				DebugLogger.WriteExceptionWithComments(eStore, "Cannot store items");
				MessageBox.Show(StringExt.GetStringFromResource("StoreFilesErrorText"), StringExt.GetStringFromResource("StoreFilesErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			// The parent is refreshed only if it implements IRefreshable.
			IRefreshable refreshable = parent as IRefreshable;
			if (refreshable != null)
			{
				refreshable.Refresh();
			}
		}

		private void SendSelectedFilesToMelreRa(DocModelBase parent)
		{
			if (storedFiles.Count > 0)
			{
				AldenoDrawerModel drawer = RetrieveParentDrawer(parent);
				if (drawer == null)
				{
					WindowExceptionViewer.Show(Application.Current.MainWindow, StringExt.GetStringFromResource("winMainWindowSendToMelreRaErrorRetrievingDrawer"));
				}
				else
				{
					SendFilesToMelreRa(drawer);
				}
			}
		}

		/// <summary>
		/// In the ndNavigation work area, the drawer comes from the server. Otherwise the tree is
		/// walked upward from the parent's folder until a drawer node is reached. Any exception,
		/// including running off the top of the tree without finding a drawer, results in null.
		/// </summary>
		private AldenoDrawerModel RetrieveParentDrawer(DocModelBase parent)
		{
			AldenoDrawerModel drawer;
			try
			{
				if (ActiveWorkArea == ClientLastActiveWorkArea.ndNavigation)
				{
					var drawerFromDatabase = GetParentDrawerFromDatabase(parent.DocID);
					if (drawerFromDatabase != null)
					{
						drawer = new AldenoDrawerModel(drawerFromDatabase);
					}
					else
					{
						drawer = null;
					}
				}
				else
				{ 
					if (parent.DocType == DocType.Drawerr)
					{
						drawer = parent as AldenoDrawerModel;
					}
					else
					{
						// Example: for a file inside a folder inside a drawer, node starts at the
						// folder. Its type is not Drawerr, so node moves to the folder's parent,
						// which is the drawer node, and the loop stops. If that node's Doc is not
						// an AldenoDrawerModel, the cast gives null.
						AldenoDirectoryTreeViewView node = parent.ParentFolder as AldenoDirectoryTreeViewView;
						while (node.Doc.DocType != DocType.Drawerr)
						{
							node = node.Parent as AldenoDirectoryTreeViewView;
						}
						drawer = node.Doc as AldenoDrawerModel;
					}
				}
			}
			catch
			{
				drawer = null;
			}
			return drawer;
		}

		/// <summary>
		/// Each caught failure is logged or passed to the server error handler, and the method then
		/// returns null.
		/// </summary>
		private AldenoDrawer GetParentDrawerFromDatabase(long docID)
		{
			using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
			{
				try
				{
					return client.DocGetDocParentDrawer(docID);
				}
				catch (EndpointNotFoundException eEndpoint)
				{
					DebugLogger.WriteLine("winMainWindows", "Failed to talk to server in GetParentDrawerFromDatabase");
					DebugLogger.WriteException(eEndpoint);
				}
				catch (FaultException<AldenoServerError> eServer)
				{
					AldenoUtil.RunServerErrorHandler(eServer.Detail);
				}
				catch (Exception e)
				{
					DebugLogger.WriteExceptionWithComments(e, "Unable to retrieve parent drawer from server in winMainWindow.GetParentDrawerFromDatabase");
				}
				finally
				{
					if (client != null) client.Close();
				}
				return null;
			}
		}

		private void SendFilesToMelreRa(AldenoDrawerModel drawer)
		{
			// An empty error string means the folder exists or was just created, and the upload
			// can go ahead.
			string error = string.Empty;
			try
			{
				// A missing secure folder is created only when the user can edit the drawer. The
				// drawer is refreshed so that GetMelreRaFolder sees the new folder.
				if (!drawer.HasMelreRaFolder)
				{
					var doc = drawer as IDocPermissions;
					if (doc != null && doc.Permissions != null && doc.Permissions.UserCanEdit)
					{
						if (drawer.CreateMelreRaFolder())
						{
							// The drawer is refreshed so that GetMelreRaFolder below can see the
							// folder that was just created.
							drawer.Refresh();
						}
						else
						{
							error = string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToAdd"), drawer.DisplayName);
						}
					}
					else
					{
						error = string.Format(StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToAdd"), drawer.DisplayName);
					}
				}

				if (error != string.Empty)
				{
					WindowExceptionViewer.Show(Application.Current.MainWindow, error);
				}
				else
				{
					melvaLia.GUI.Client.UserControls.UserControlMelreRaFileUploadDriver upload = new melvaLia.GUI.Client.UserControls.UserControlMelreRaFileUploadDriver(storedFiles, new AldenoMelreRaFolderModel(drawer.GetMelreRaFolder(), null, true));
					// Whatever value the upload dialog closes with, the drawer is refreshed and
					// then every tree's MelreRa folders are refreshed on a background task.
					upload.CloseOutAction += (bool b) =>
					{
						drawer.Refresh();

						Task.Factory.StartNew(() =>
						{
							RefreshAllMelreRaFoldersInAllTreeViews();
						});
					};
					InitiateInPageDialog(upload);
				}
			}
			catch (Exception e)
			{
				WindowExceptionViewer.Show(Application.Current.MainWindow, string.Format(StringExt.GetStringFromResource("winMainWindowSendToMelreRaErrorCreatingMelreRaFolder"), e.Message));
			}
		}

		/// <summary>
		/// Same upload flow as SendFilesToMelreRa, but the target folder is given directly, so no
		/// folder lookup or creation takes place.
		/// </summary>
		private void ExportFilesToMelreRa(AldenoMelreRaFolderModel melreRaFolder, List<AldenoFileModel> selectedFiles)
		{
			melvaLia.GUI.Client.UserControls.UserControlMelreRaFileUploadDriver upload = new melvaLia.GUI.Client.UserControls.UserControlMelreRaFileUploadDriver(selectedFiles, melreRaFolder);
			upload.CloseOutAction += (bool b) =>
			{
				melreRaFolder.Refresh();

				Task.Factory.StartNew(() =>
				{
					RefreshAllMelreRaFoldersInAllTreeViews();
				});
			};
			InitiateInPageDialog(upload);
		}

		/// <summary>
		/// Search result views are left alone. If the active node is the drawer itself, the drawer
		/// model is refreshed. Otherwise the walk goes up to the node whose Doc is a drawer, and
		/// that node is refreshed.
		/// </summary>
		private void RefreshDrawerAfterDragFromWindows(AldenoDrawerModel drawer)
		{
			IAldenoTreeViewContentLoadable activeTreeNode = GetActiveTreeNode();
			if (activeTreeNode != null &&
				!(activeTreeNode is AldenoNewSearchViewView) &&
				!(activeTreeNode is AldenoSavedSearchViewView))
			{
				if (drawer.DocID == activeTreeNode.DocID)
				{
					drawer.Refresh();
					return;
				}
				// This loop assumes the active node has a drawer among its ancestors.
				while (activeTreeNode.Doc.DocType != DocType.Drawerr)
				{
					activeTreeNode = activeTreeNode.Parent;
				}
				activeTreeNode.Refresh();
			}
		}

		/// <summary>
		/// A path that is neither an existing file nor an existing directory is skipped without any
		/// message.
		/// </summary>
		private void StoreItem(string itemPath, DocModelBase parent, List<AldenoDocPermissions> newPermissions)
		{
			if (itemPath.IsExistingFilePath())
			{
				StoreFile(itemPath, parent, newPermissions);
			}
			else if (itemPath.IsExistingDirectoryPath())
			{
				StoreDirectory(itemPath, parent, newPermissions);
			}
		}
	}
}
