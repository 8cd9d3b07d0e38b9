/*
 * Routes commands that arrive through the external API to main-window actions, links external
 * accounting items to stored documents and drawers, and opens the in-page editors for profiles and
 * permissions. ExecuteApiCommand picks a handler by action. Most item handlers first check the
 * server's QuickBooks key flag, then parse the item XML into an AldenoProfile through
 * QuickBooksManager, show a dialog, and only on confirmation save an item-id-to-DocID link and
 * refresh the tree. The profile and permission editors run inside inPageDialog, which hides the
 * WinForm previews while it is open. After a permissions edit, the server helpers re-check access,
 * each on its own client, to choose which views to reload.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Xml.Linq;

using Infragistics.Windows;
using Infragistics.Windows.Ribbon;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

using selnoTo.Pages;
using selnoTo.Properties;
using selnoTo.Windows;
using selnoTo.WCF;

using weldeRel;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using static weldeRel.GUI.aldenoCommands;
using ServerSettings = weldeRel.Settings.ServerSettings;
using UserSettings = weldeRel.Settings.UserSettings;
using weldeRel.Settings;
using weldeRel.Util;
using pelvaLia;

using melvaLia.GUI;
using melvaLia.GUI.Client.UserControls;

using GalaSoft.MvvmLight.Messaging;

using Infragistics.Controls.Menus;

using Newtonsoft.Json;



namespace selnoTo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        #region API COMMANDS

        /// <summary>
        /// Used to execute a command sent in from the ALDENO API DLL.
        /// </summary>
        /// <param name="cmd">The command to be executed.</param>
        public void ExecuteApiCommand(AldenoApiCommand cmd)
        {
            // no reason they logged in here as they're not logged in!
            if (cmd.Action == WCF.AldenoApiAction.LogIn)
            {
                // Login returns before Activate and the switch, so it is the only action that does
                // not bring the window forward.
                LogIn.Execute(cmd, this);
                return;
            }

            // bring EDM to front
            this.Activate();

            // could execute a new window command and we would open nothing on their machine but say something started
            switch (cmd.Action)
            {
                case WCF.AldenoApiAction.StoreFile:
                    OpenStore.Execute(cmd, this);
                    break;
                case WCF.AldenoApiAction.OpenFile:
                    // Item is cast directly, so an OpenFile command must carry an AldenoFile; any
                    // other type throws instead of being skipped.
                    new AldenoFileModel((AldenoFile)cmd.Item).OpenFile();
                    break;
                case WCF.AldenoApiAction.NewWindow:
                    // look for startup commands
                    string[] commands = cmd.Item as string[];
                    // A NewWindow command may carry startup commands as a string array, and these
                    // are handled before the window opens; any other Item just opens the window.
                    if (commands != null)
                    {
                        CheckForStartupCommands(commands);
                    }

                    OpenNewWindow(true);
                    break;
                case WCF.AldenoApiAction.GoToLocation:
                    // Item must be a boxed long, because unboxing to long fails for any other
                    // numeric type.
                    GoToLocation((long)cmd.Item);
                    break;
                case WCF.AldenoApiAction.PerformSearch:
                    // The constructor never returns null, so the check below always passes even
                    // when Item is not a AldenoSearch and the model wraps a null search.
                    AldenoSearchModel search = new AldenoSearchModel(cmd.Item as AldenoSearch, default(SearchTypes));
                    if (search != null)
                    {
                        PerformSearch(search, false, false);
                    }
                    break;
                case WCF.AldenoApiAction.StoreFileWithProfileData:
                    // executed only in the OS Add-in,
                    // initially was just StoreFile but found some errors come up for users who have Word 2007 installed.
                    // somewhere down stream StoreFile looks for a 2010 version of office
                    StoreFileWithProfile.Execute(cmd, this);
                    break;
                case WCF.AldenoApiAction.QuickBooksGoToDrawer:
                    // The as-cast passes null when Item is not a string, and QuickBooksGoToDrawer
                    // then looks up a null id.
                    QuickBooksGoToDrawer(cmd.Item as string);
                    break;
                // All five document kinds share one store path; the kind travels in itemName,
                // which the manager uses to choose how to parse itemXml.
                case WCF.AldenoApiAction.StoreQuickBooksBill:
                case WCF.AldenoApiAction.StoreQuickBooksPurchaseOrder:
                case WCF.AldenoApiAction.StoreQuickBooksInvoice:
                case WCF.AldenoApiAction.StoreQuickBooksSalesOrder:
                case WCF.AldenoApiAction.StoreQuickBooksReceivePayment:
                    StoreQuickBooksItem(cmd.Parameters["filePath"], cmd.Parameters["itemXml"], cmd.Parameters["itemName"]);
                    break;
                // Customers, employees and vendors become drawers rather than stored files, so
                // they get a separate creation flow.
                case WCF.AldenoApiAction.StoreQuickBooksCustomer:
                case WCF.AldenoApiAction.StoreQuickBooksEmployee:
                case WCF.AldenoApiAction.StoreQuickBooksVendor:
                    CreateQuickBooksDrawer(cmd.Parameters["itemName"], cmd.Parameters["itemId"],
                        cmd.Parameters["itemXml"]);
                    break;
                case WCF.AldenoApiAction.QuickBooksLinkItem:
                    QuickBooksLinkItem(cmd.Item as string);
                    break;
                case WCF.AldenoApiAction.QuickBooksUpdateItem:
                    // itemType decides in QuickBooksUpdateItem whether a folder or a file link is
                    // updated.
                    QuickBooksUpdateItem(cmd.Parameters["itemId"], cmd.Parameters["itemType"],
                        cmd.Parameters["itemXml"]);
                    break;
                case WCF.AldenoApiAction.QuickBooksSearch:
                    QuickBooksSearch(cmd.Parameters["itemId"], cmd.Parameters["itemName"],
                        cmd.Parameters["itemXml"]);
                    break;
            }
        }
        #endregion API COMMANDS

        #region QUICK BOOKS FUNCTIONALITY
        /// <summary>
        /// Opens the drawer linked to an external item id, or reports that the item has no link.
        /// </summary>
        private void QuickBooksGoToDrawer(string itemId)
        {
            // Every item handler that can be reached from the API starts with this same key gate;
            // when the flag is off it shows the purchase message and does nothing else.
            if (!ServerSettings.Instance.KeyEnabledQuickBooks)
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksKeyMustBePurchased"),
                    StringExt.GetStringFromResource("QuickBooksKeyRequired"));
                return;
            }

            // Any id of 0 or less counts as "not linked". For example, a lookup that returns 0
            // shows the QuickBooksItemNotLinked message instead of navigating.
            long id = QuickBooksManager.Instance.GetQuickBooksLink(itemId);
            if (id > 0)
            {
                // The window is restored from minimized before Activate and GoToFolder, so the
                // folder it opens can be seen.
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
                this.Activate();
                GoToFolder(id);
            }
            else
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksItemNotLinked"),
                    StringExt.GetStringFromResource("GoToDrawer"));
            }
        }

        /// <summary>
        /// Lets the user pick a document for an external item id. Only an explicit OK (true) saves
        /// the link; false or null from a closed dialog leaves any existing link as it is.
        /// </summary>
        private void QuickBooksLinkItem(string quickBooksItemId)
        {
            if (!ServerSettings.Instance.KeyEnabledQuickBooks)
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksKeyMustBePurchased"),
                    StringExt.GetStringFromResource("QuickBooksKeyRequired"));
                return;
            }

            var control = new UserControlQuickBooksLinkFile();
            var window = new WindowModalDialog(control) { MinHeight = 400, MinWidth = 700, ResizeMode = ResizeMode.CanResize, SizeToContent = SizeToContent.Manual };

            bool? result = window.ShowDialog();
            if (result == true)
            {
                // The control still holds its selection after the dialog closes, so the chosen
                // DocID is read from it here.
                long docId = control.SelectedDocID;
                QuickBooksManager.Instance.SaveQuickBooksLink(quickBooksItemId, docId);
            }
        }

        private void QuickBooksUpdateItem(string quickBooksItemId, string quickBooksItemType, string quickBooksItemXml)
        {
            if (!ServerSettings.Instance.KeyEnabledQuickBooks)
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksKeyMustBePurchased"),
                    StringExt.GetStringFromResource("QuickBooksKeyRequired"));
                return;
            }

            // The match is exact and case-sensitive. "Vendor" updates a folder link, while
            // "vendor" or any other type, such as an invoice type, goes down the file path.
            if (quickBooksItemType == "Customer" || quickBooksItemType == "Employee" || quickBooksItemType == "Vendor")
            {
                QuickBooksUpdateFolder(quickBooksItemId, quickBooksItemType, quickBooksItemXml);
            }
            else
            {
                QuickBooksUpdateFile(quickBooksItemId, quickBooksItemType, quickBooksItemXml);
            }
        }

        /// <summary>
        /// Relinks an item to a document chosen in a modal dialog owned by this window, can
        /// overwrite that document's profile, and then navigates to it.
        /// </summary>
        private void QuickBooksUpdateFile(string quickBooksItemId, string quickBooksItemType, string quickBooksItemXml)
        {
            var control = new UserControlQuickBooksLinkFile();
            var window = new WindowModalDialog(control) { MinHeight = 400, MinWidth = 700, ResizeMode = ResizeMode.CanResize, SizeToContent = SizeToContent.Manual, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this };
            bool? result = window.ShowDialog();
            if (result == true)
            {
                long newDocId = control.SelectedDocID;
                // When the dialog's UpdateProfile option is set, the parsed profile replaces the
                // chosen document's profile and is saved before the link is written.
                if (control.UpdateProfile)
                {
                    // update the profile
                    AldenoProfile profile = QuickBooksManager.Instance.ParseQuickBooksItem(quickBooksItemType, quickBooksItemXml);
                    AldenoDocModel newDoc = control.SelectedDoc;
                    newDoc.Profile = profile;
                    newDoc.SaveProfileData();
                }

                // The link is saved whether or not the profile was replaced.
                QuickBooksManager.Instance.SaveQuickBooksLink(quickBooksItemId, newDocId);

                // open the drawer and select the document
                control.SelectedParentDirectory.Refresh();
                GoToDoc(control.SelectedDoc.Doc);
            }
        }

        /// <summary>
        /// Same flow as QuickBooksUpdateFile but for drawers. The chosen node's Doc is treated as
        /// IProfileEditable for the profile overwrite, and its DocID becomes the link target.
        /// </summary>
        private void QuickBooksUpdateFolder(string quickBooksItemId, string quickBooksItemType, string quickBooksItemXml)
        {
            var control = new UserControlQuickBooksLinkFolder();
            var window = new WindowModalDialog(control) { MinHeight = 400, MinWidth = 400, ResizeMode = ResizeMode.CanResize, SizeToContent = SizeToContent.Manual, WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this };
            bool? result = window.ShowDialog();
            if (result == true)
            {
                if (control.UpdateProfile)
                {
                    // update the profile
                    AldenoProfile profile = QuickBooksManager.Instance.ParseQuickBooksItem(quickBooksItemType, quickBooksItemXml);
                    var iNode = control.selectedItem.Doc as IProfileEditable;
                    iNode.Profile = profile;
                    iNode.SaveProfileData();
                }

                QuickBooksManager.Instance.SaveQuickBooksLink(quickBooksItemId, control.selectedItem.DocID);

                // refresh the cabinet and open the drawer
                RefreshCabinet(control.selectedItem.CabID, control.selectedItem.DocID);
                GoToDoc(control.selectedItem.Doc.Doc);
            }
        }

        /// <summary>
        /// Builds a profile search from the item's parsed attributes and runs it across all
        /// profiles, then brings the window forward.
        /// </summary>
        private void QuickBooksSearch(string itemId, string itemName, string itemXml)
        {
            if (!ServerSettings.Instance.KeyEnabledQuickBooks)
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksKeyMustBePurchased"),
                    StringExt.GetStringFromResource("QuickBooksKeyRequired"));
                return;
            }

            AldenoProfile profile = QuickBooksManager.Instance.ParseQuickBooksItem(itemName, itemXml);
            AldenoSearch search = new AldenoSearch();
            search.Profile = new AldenoSearchProfile();
            // Each attribute value is rewritten in place by DoctorAndTokenizeText before it is
            // added, so the search matches the indexed form of the text. A profile with no
            // attributes produces a search with no attribute criteria.
            foreach (AldenoAttribute attr in profile.Attributes)
            {
                attr.Value = DtSearchDoctoring.DoctorAndTokenizeText(attr.Value, string.Empty);
                search.Profile.Attributes.Add(attr);
            }
            search.Profile.DisplayName = StringExt.GetStringFromResource("AllProfiles");
            search.Profile.ProfileID = 0;    // only using ALL
            AldenoSearchModel searchModel = new AldenoSearchModel(search, SearchTypes.Profile);
            PerformSearch(searchModel, false, false);
            this.Activate();
        }

        /// <summary>
        /// Creates a new drawer prefilled from the item's profile, with a name derived from that
        /// profile by CreateDrawerName. The link is saved only inside SaveDrawerEvent, so
        /// cancelling the dialog stores no link.
        /// </summary>
        private void CreateQuickBooksDrawer(string quickBooksItemName, string quickBooksItemId, string quickBooksItemXml)
        {
            if (!ServerSettings.Instance.KeyEnabledQuickBooks)
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksKeyMustBePurchased"),
                    StringExt.GetStringFromResource("QuickBooksKeyRequired"));
                return;
            }

            AldenoProfile profile = QuickBooksManager.Instance.ParseQuickBooksItem(quickBooksItemName, quickBooksItemXml);
            string itemName = QuickBooksManager.CreateDrawerName(profile);
            UserControlNewDrawer uc = new UserControlNewDrawer(profile, itemName);
            uc.SaveDrawerEvent += delegate(AldenoDrawerModel newDrawer, AldenoCabinet cabinet)
            {
                // quickBooksItemId is captured by the closure and links to the DocID the drawer
                // got when it was saved.
                QuickBooksManager.Instance.SaveQuickBooksLink(quickBooksItemId, newDrawer.DocID);

                CabinetTreeViewView view = GetCabinetView(cabinet.CabinetID);
                // If the cabinet's tree view is not found, the link is still saved but no tree is
                // updated.
                if (view != null)
                {
                    OnSaveNewDrawer(newDrawer, view);
                }
            };
            Window window = new WindowModalDialog(uc);
            window.ResizeMode = ResizeMode.CanResize;
            // Unlike the link dialogs, this one sizes itself to the drawer form rather than using
            // fixed minimum sizes.
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Owner = this;

            window.ShowDialog();
        }

        /// <summary>
        /// Stores an exported file with a profile and item id, both parsed from the same XML using
        /// the item name as the kind. A path that does not exist only shows a message.
        /// </summary>
        private void StoreQuickBooksItem(string filePath, string quickBooksXml, string quickBooksItemName)
        {
            if (!ServerSettings.Instance.KeyEnabledQuickBooks)
            {
                MessageBox.Show(StringExt.GetStringFromResource("QuickBooksKeyMustBePurchased"),
                    StringExt.GetStringFromResource("QuickBooksKeyRequired"));
                return;
            }

            if (File.Exists(filePath))
            {
                AldenoProfile profile = QuickBooksManager.Instance.ParseQuickBooksItem(quickBooksItemName, quickBooksXml);
                string quickBooksId = QuickBooksManager.Instance.ParseQuickBooksItemId(quickBooksItemName, quickBooksXml);
                // show store dialog window
                ShowQuickBooksStoreDialog(quickBooksId, filePath, profile);
            }
            else
            {
                MessageBox.Show(StringExt.GetStringFromResource("CannotStoreFileDoesntExist"),
                    StringExt.GetStringFromResource("QuickBooksStoreItem"));
            }
        }

        /// <summary>
        /// Opens the store dialog without blocking, prefilled with the parsed profile and the
        /// single item id wrapped in a list, and placed at the user's saved store-window position
        /// and size.
        /// </summary>
        private void ShowQuickBooksStoreDialog(string quickBooksId, string filePath, AldenoProfile profile)
        {
            var storedialog = new WindowStoreDialog(filePath);
            storedialog.LoadProfile(profile);
            storedialog.SetQuickBooksId(new List<string>() { quickBooksId });
            if (storedialog != null)
            {
                storedialog.Top = UserSettings.Instance.StoreWindowTop;
                storedialog.Left = UserSettings.Instance.StoreWindowLeft;
                storedialog.Width = UserSettings.Instance.StoreWindowWidth;
                storedialog.Height = UserSettings.Instance.StoreWindowHeight;
                // Saving a new item from the dialog refreshes that cabinet in every tree view.
                storedialog.ucStoreDialog.OnSaveNewItem += RefreshCabinetInAllTreeViews;

                // A dialog whose StoreCanceled is set by this point is never shown or tracked in
                // _storeWindows.
                if (!storedialog.StoreCanceled)
                {
                    _storeWindows.Add(storedialog);
                    // On unload, the handler restores the Outlook bar's last node, detaches the
                    // save handler and drops the dialog from _storeWindows, so the list only holds
                    // open store dialogs.
                    storedialog.Unloaded += delegate(object s, RoutedEventArgs er)
                    {
                        SetOutlookBarSelectedNode(UserSettings.Instance.LastDisplayedTreeViewNodePath);
                        storedialog.ucStoreDialog.OnSaveNewItem -= RefreshCabinetInAllTreeViews;
                        _storeWindows.Remove(s as WindowStoreDialog);
                    };

                    storedialog.Show();
                }
            }
        }

        /// <summary>
        /// Reloads one cabinet's tree and selects a given child. Nothing happens if no view exists
        /// for cabinetId.
        /// </summary>
        private void RefreshCabinet(long cabinetId, long selectItemDocId)
        {
            CabinetTreeViewView view = GetCabinetView(cabinetId);
            if (view != null)
            {
                // The child to select is set before the reload starts, so the selection is applied
                // when the background refresh completes.
                view.SelectedChildID = selectItemDocId;
                view.AddDummyIfEmpty();
                view.IsExpanded = true;
                // The search filter is cleared so the newly linked item is not hidden by an
                // earlier filter.
                view.SearchFilter = string.Empty;
                view.RefreshOnNewThread();
                // The other cabinet tree view on the main page is refreshed too, so both stay in
                // step.
                _mainOutLookPage.RefreshOtherCabinetTreeView(cabinetId);

                // reload the mapped drives in folder pane
                ShareFileClientInstanceMaster.Instance.GetShareFileFolders();
            }
        }
        #endregion QUICK BOOKS FUNCTIONALITY

        /// <summary>
        /// Shows a closable control in the in-page dialog. Only UserControl instances are shown;
        /// any other implementation is ignored without notice.
        /// </summary>
        private void InitiateInPageDialog(IClosableInPageControl control)
        {
            // Passing show=false hides the wait overlay and clears its text before the dialog
            // appears.
            SetWaitDialogStatus(string.Empty, false); // makes sure waitDlg and pgbWaitStatus are rebuilt with the right version of the gif
            if (control is UserControl)
            {
                control.CurentWindow = Application.Current.MainWindow;
                // WinForm previews stay hidden for as long as the dialog is open and come back
                // through CloseOutAction when it closes.
                control.CloseOutAction += delegate(bool val)
                {
                    ShowHideWinFormPreviews(true);
                };
                ShowHideWinFormPreviews(false);
                inPageDialog.Show(control);
            }
        }

        #region IN PAGE DIALOG METHODS

        /// <summary>
        /// In this overload the overlay is shown only when the text is non-empty, and progress -1
        /// means no progress bar.
        /// </summary>
        private void SetWaitDialogStatus(string statusText)
        {
            SetWaitDialogStatus(statusText, -1, !string.IsNullOrEmpty(statusText));
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            SetWaitDialogStatus(statusText, -1, show);
        }

        /// <summary>
        /// The update is queued on the Dispatcher with BeginInvoke, so it can be called from any
        /// thread, but the change happens later and not before this method returns.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            // The panel's first two children are fixed, and the animated bar is the third child at
            // index 2. For example, show=true with progress -1 and 2 children adds the gif;
            // progress 40 removes it and shows the bar at 40.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                // let's not show the loading logo and the progress bar - just show the progress bar
                if (show && spnlWaitContent.Children.Count < 3 && progress < 0) // only show when not the up and downloading of files, which have progress bar values set
                    spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                else if (!show || progress > 0)
                {
                    if (spnlWaitContent.Children.Count > 2)
                        spnlWaitContent.Children.RemoveAt(2);
                }
                // The bar is visible only for progress above 0. Progress 0 with show=true leaves
                // the gif as it is and collapses the bar.
                pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
                // Out-of-range values show as 0; for example, progress 150 makes the bar visible
                // with value 0.
                pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0d;
                waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                txtWaitStatus.Text = statusText;
            }));
        }

        /// <summary>
        /// Only the ribbon menu bar's content area is enabled or disabled; the rest of the window
        /// is not affected.
        /// </summary>
        private void SetControlsEnabled(bool enabled)
        {
            this.ribbonMenuBarContentArea.IsEnabled = enabled;
        }

        #endregion IN PAGE DIALOG METHODS

        /// <summary>
        /// Opens the profile editor for a node; a null node is ignored.
        /// </summary>
        private void DoEditProfile(IProfileEditable iNode)
        {
            if (iNode != null)
            {
                UserControlEditDocProfile ucEditDocProfile = new UserControlEditDocProfile();
                ucEditDocProfile.ProfileInfo = iNode;

                if (iNode.Attributes != null)
                {
                    foreach (AldenoAttributeModel attribute in iNode.Attributes)
                    {
                        // ShowHiddenText is set on the node's own currency attribute models before
                        // the editor binds to them, so their values are shown in full.
                        if (attribute.Type == AldenoAttributeType.Currency)
                        {
                            attribute.ShowHiddenText = true;
                        }
                    }
                }

                InitiateInPageDialog(ucEditDocProfile);
            }
        }

        /// <summary>
        /// Opens the permission editor for a node. When the editor unloads, the server is asked
        /// whether the user can still reach the item, and the tree is refreshed or navigated away
        /// from it.
        /// </summary>
        private void DoEditPermissions(IDocPermissionsEditable iNode, bool isCabinet)
        {
            if (iNode != null)
            {
                long cabinetID = 0;
                UserControlEditDocPermissions ucEditDocPermissions = new UserControlEditDocPermissions();
                ucEditDocPermissions.DocPermissions = iNode;
                ucEditDocPermissions.IsCabinet = isCabinet;
                ucEditDocPermissions.CloseOutAction += delegate(bool closingIt) // saving as well, this allows us to save and continue to be saving in parallel
                {
                    // cabinetID is captured when the editor closes and is used later by the
                    // search-view branch; it stays 0 if CloseOutAction never fires.
                    cabinetID = ucEditDocPermissions.DocPermissions.Doc.CabinetID;
                };
                // forces a rebuild of the category tree after you have changes permissions and have clear permissions so you can see what categories you can see. the problem will then be if there is another item also elected that you may no longer have access to... but hey this is when you are going to clear permissions to something so you shouldn't have it selected anymore anyway. but we do deselect it just to be sure
                ucEditDocPermissions.Unloaded += delegate
                {
                    // The checks use the currently active item, which decides between the cabinet
                    // branch and the document branch.
                    DocModelBase iParentNode = GetActiveItem();
                    if (iParentNode is AldenoCabinetModel) // checking permissions for a cabinet
                    {
                        // If the cabinet can still be viewed, its effective permissions and tree
                        // are refreshed; if not, the whole cabinet list is reloaded so the cabinet
                        // no longer appears.
                        if (UserCanViewCabinet(iParentNode.CabID)) // check but don't use, this only must be done to fix a slowness issue
                        {
                            (iParentNode as ICabinetPermissions).RefreshEffectivePermissions();
                            (iParentNode as IRefreshable)?.Refresh();
                            _mainOutLookPage.RefreshOtherCabinetTreeView(iParentNode.CabID);
                        }
                        else
                            RefreshCabinetList();
                    }
                    else // checking permissions for a doc
                    {
                        // If the document is still reachable, the active node is refreshed only
                        // when it is the edited folder, and the other tree is updated for the
                        // node's cabinet.
                        if (UserCanOpenDoc(iParentNode.DocID))
                        {
                            IAldenoTreeViewContentLoadable iActiveTreeNode = GetActiveTreeNode();
                            if (iActiveTreeNode != null)
                            {
                                if (iParentNode.DocID == iActiveTreeNode.DocID) // parent folder
                                    GetActiveTreeNode()?.Refresh();
                                _mainOutLookPage.RefreshOtherCabinetTreeView(iActiveTreeNode.CabID);
                            }
                        }
                        else
                        {
                            // Access is lost here. In a folder view the tree moves up to the
                            // parent when the lost item is the open folder, and otherwise
                            // reselects the node. In a search view the cabinet is refreshed
                            // everywhere and the search node reselected. With no active node the
                            // workflow is reloaded.
                            IAldenoTreeViewContentLoadable iActiveTreeNode = GetActiveTreeNode();
                            if (iActiveTreeNode != null)
                            {
                                if (!(iActiveTreeNode is AldenoNewSearchViewView) && !(iActiveTreeNode is AldenoSavedSearchViewView))
                                {
                                    if (iParentNode.DocID == iActiveTreeNode.DocID) // parent folder
                                        iActiveTreeNode = iActiveTreeNode.Parent;
                                    else
                                        ReselectActiveTreeViewNode();
                                    iActiveTreeNode?.Refresh();
                                    _mainOutLookPage.RefreshOtherCabinetTreeView(iActiveTreeNode.CabID);
                                }
                                else
                                {
                                    RefreshCabinetInAllTreeViews(cabinetID);
                                    _mainOutLookPage.ucSearchBrowser.ReselectNode();
                                }
                            }
                            else
                                _mainOutLookPage.LoadWorkflow();
                        }
                    }
                };
                InitiateInPageDialog(ucEditDocPermissions);
            }
        }

        /// <summary>
        /// Asks the server on a separate client whether the current user may view a cabinet. A
        /// missing cabinet, an unreachable endpoint or a server fault all give false; any other
        /// exception propagates.
        /// </summary>
        private bool UserCanViewCabinet(long cabinetID)
        {
            bool UserCanViewCabinet = false;

            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            { // use a separate client as not to interfere with other client requests
                try
                {
                    AldenoCabinet targetCab = client.CabinetRetrieve(cabinetID);
                    if (targetCab != null)
                    {
                        UserCanViewCabinet = targetCab.Permissions.UserCanViewCabinet;
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in UserCanViewCabinet");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    // Server faults go to the shared error handler, and the result stays false.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
            return UserCanViewCabinet;
        }

        /// <summary>
        /// Any non-null document returned for the ID counts as openable. Endpoint failures and
        /// server faults give false.
        /// </summary>
        private bool UserCanOpenDoc(long docID)
        {
            bool UserCanOpenDoc = false;

            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            { // use a separate client as not to interfere with other client requests
                try
                {
                    UserCanOpenDoc = client.DocGetAldenoDoc(docID) != null;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in UserCanOpenDoc");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
            return UserCanOpenDoc;
        }

        /// <summary>
        /// Gives the current user a full set of rights on a new cabinet, saved as a single-entry
        /// permission list. It skips the call when the current user's ID is 1, and logs or handles
        /// failures without throwing.
        /// </summary>
        private void ApplyPermissionsNewCabinet(AldenoCabinet cabinet)
        {
            if (AldenoUser.Current.UserID == 1)
                return;
            
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            { // use a separate client as not to interfere with other client requests
                try
                {
                    List<AldenoCabinetPermissions> newPermissions = new List<AldenoCabinetPermissions>();
                    newPermissions.Add(new AldenoCabinetPermissions() { UserID = AldenoUser.Current.UserID, UserCanOpen = true, UserCanEdit = true, UserCanDelete = true, UserCanAdmin = true, UserCanViewCabinet = true, UserCanEditCabinet = true, UserCanPurgeItemsInCabinet = true });
                    client.CabinetSavePermissions(cabinet.CabinetID, newPermissions);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in ApplyPermissionsNewCabinet");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
        }

        /// <summary>
        /// Gets the permission set for a new item from the ClientPermissionsManager instance for
        /// the most recent server's port, based on the parent ID, and applies it. Any exception is
        /// logged and shown in a message box titled with the window title.
        /// </summary>
        private void ApplyPermissionsNewItem(AldenoDoc doc)
        {
            try
            {
                List<AldenoDocPermissions> newPermissions = ClientPermissionsManager.GetInstance(UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(doc.ParentID, AldenoUser.Current.UserID);
                doc = ApplyPermissionsNewItem(doc, newPermissions);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteException(ex);
                System.Windows.MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the permissions and then re-reads the document to get the current user's effective
        /// rights, taking the first element of the result. On an endpoint or server fault the
        /// document passed in is returned, and other exceptions reach the caller.
        /// </summary>
        private AldenoDoc ApplyPermissionsNewItem(AldenoDoc doc, List<AldenoDocPermissions> newPermissions)
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    client.DocSavePermissions(doc.DocID, newPermissions);
                    // reget the doc to get the effective rights and have the current user own the permissions it was used to create the item
                    doc = client.DocGetPermissionsByUserID(AldenoUser.Current.UserID, new List<AldenoDoc>() { doc })[0];
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in ApplyPermissionsNewItem");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            return doc;
        }

        /// <summary>
        /// Forwards directly to FindNode with the same cabinet and document IDs.
        /// </summary>
        private TreeViewViewBase FindTreeNode(long CabID, long DocID)
        {
            return FindNode(CabID, DocID);
        }
    }
}
