/*
 * Lets the user choose signed documents listed by the server and store them in a cabinet folder.
 * On load, the control restores the tree's last expanded node, shows a wait overlay and starts a
 * background thread that reads the server's signed-document list page by page as XML, retrying
 * each page. Rows are added to the grid on the UI thread. Selection events from the folder browser
 * record the target parent, cabinet and path, and reload the folder's contents. The Store button
 * saves each checked row and its permissions on another thread. A second small control shows an
 * account-upgrade web page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace melvaLia.GUI.Client.UserControls.RightSignature
{
    public partial class RightSignatureStoreSignedDocuments : UserControl, IClosableInPageControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by any failed load step; once true, later calls to LoadSignedDocuments skip the
        /// server and only report the failure.
        /// </summary>
        private bool error;
        /// <summary>
        /// Upper bound of the paging loop, reset to 1 and then overwritten by each response's
        /// total-pages value.
        /// </summary>
        private int totalPages;
        private GifImage waitImage;

        private string _selectedPath;
        /// <summary>
        /// Full path of the tree node chosen as the store target; it raises PropertyChanged only
        /// when the value really changes.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                return _selectedPath;
            }
            set
            {
                if (_selectedPath != value)
                {
                    _selectedPath = value;
                    Changed("SelectedPath");
                }
            }
        }

        /// <summary>
        /// Raised with the target cabinet ID after the store loop finishes; it starts as an empty
        /// delegate.
        /// </summary>
        public event Action<long> OnFinishedStoringDocuments = delegate { };
        /// <summary>
        /// Number of tries per page: after failures 1 to 7 the thread sleeps 1 s, 2 s … 7 s (28 s
        /// in all), and the eighth failure sets error.
        /// </summary>
        const int retryStrategyMaxAttempts = 8;
        private bool allSelected;
        /// <summary>
        /// Ensures the load result is reported only once, on the first call to LoadSignedDocuments.
        /// </summary>
        private bool showResults = true;

        /// <summary>
        /// Grid rows, one per signed document; rows are added and read for storing through this
        /// collection.
        /// </summary>
        ObservableCollection<SignedDocumentInfo> signedDocumentsInfo { get; set; }

        /// <summary>
        /// Rows showing the files and folders of the selected tree node, rebuilt by
        /// LoadChildrenIntoGrid.
        /// </summary>
        public ObservableCollection<AldenoDocDataGridView> GridCollection { get; set; }
        
        public IAldenoTreeViewContentLoadable selectedItem { get; set; }

        /// <summary>
        /// The next three values are copied from the selected tree node and decide where
        /// StoreDocuments files the documents.
        /// </summary>
        public bool IsParentCabinet { get; set; }
        public long SelectedParentID { get; set; }
        public long SelectedCabinetID { get; set; }

        public RightSignatureStoreSignedDocuments()
        {
            InitializeComponent();
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);

            signedDocumentsInfo = new ObservableCollection<SignedDocumentInfo>();
            // The grid binds its rows to signedDocumentsInfo, and its DataContext is the control
            // so bindings such as AllSelected reach these properties.
            grdSignedDocuments.DataSource = signedDocumentsInfo;
            grdSignedDocuments.DataContext = this;

            this.GridCollection = new ObservableCollection<AldenoDocDataGridView>();
            // Active-item changes reload the folder contents; selected-item changes only record
            // the new target.
            ucCabinetFolderBrowser.ActiveItemChanged += new Action<ClientLastActiveWorkArea>(Browser_ActiveItemChanged);
            ucCabinetFolderBrowser.SelectedItemChanged +=
                new Action<ClientLastActiveWorkArea>(Browser_SelectedItemChanged);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The cabinet list is refreshed before the tree is expanded, so that the nodes on the
            // saved path exist.
            this.ucCabinetFolderBrowser.RefreshCabinetList(false);
            // expand tree to last node
            if (UserSettings.Instance.LastDisplayedTreeViewNodePath.StartsWith(ClientLastActiveWorkArea.ndCabinetArea.ToString()))
            {
              // The C# string gives the regex one literal backslash, so only a leading
              // "ndCabinetArea\" segment is removed before expanding.
              ucCabinetFolderBrowser.ExpandToNode(System.Text.RegularExpressions.Regex.Replace(UserSettings.Instance.LastDisplayedTreeViewNodePath, "^ndCabinetArea\\\\", string.Empty));
            }
            else if (UserSettings.Instance.LastDisplayedTreeViewNodePath.StartsWith(ClientLastActiveWorkArea.ndMyCabinetArea.ToString()))
            {
              // Same as above for paths saved under the user's own cabinet area.
              ucCabinetFolderBrowser.ExpandToNode(System.Text.RegularExpressions.Regex.Replace(UserSettings.Instance.LastDisplayedTreeViewNodePath, "^ndMyCabinetArea\\\\", string.Empty));
            }

            // The selection flag and the raw XML are kept on each row but hidden as grid columns.
            this.grdSignedDocuments.Records.FieldLayout.Fields["IsSelected"].Visibility = Visibility.Collapsed;
            this.grdSignedDocuments.Records.FieldLayout.Fields["xmlData"].Visibility = Visibility.Collapsed;

            // The overlay stays up until LoadSignedDocumentsResults hides it from the UI thread.
            SetWaitDialogStatus(ResourceUtility.RetrieveResource("RightSignatureLoadingSignedDocuments"), true);
            // The server calls run off the UI thread; as a background thread it will not keep the
            // process alive on exit.
            var thread = new Thread(LoadSignedDocuments) { IsBackground = true };
            thread.Start();


        }

        private void setControlsEnabled(bool enabled)
        {
            dpnlMain.IsEnabled = enabled;
        }

        /// <summary>
        /// Runs on a worker thread. Every pass through the page loop ends once a page is added
        /// (break) or all eight tries are used up.
        /// </summary>
        private void LoadSignedDocuments()
        {
            if (!error)
            {
                using (var tasksClient = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // Starting at 1 makes the first page load; its total-pages value then
                        // extends the loop. For example, total-pages 3 adds pages 2 and 3.
                        totalPages = 1;
                        for (int currentPage = 1; currentPage <= totalPages; currentPage++)
                        {
                            for (int i = 0; i < retryStrategyMaxAttempts; i++)
                            {
                                string signedDocumentsResponse = tasksClient.SignedDocumentList(currentPage);
                                XDocument xDocument = XDocument.Parse(signedDocumentsResponse);
                                // A root "error" element marks a failed response; a good one
                                // carries total-pages and document elements.
                                var errorNode = xDocument.Root.Element("error");

                                if (errorNode != null)
                                {
                                    if (i >= retryStrategyMaxAttempts - 1)
                                    {
                                        DebugLogger.WriteLine("LoadSignedDocuments()", errorNode.Value);
                                        error = true;

                                    }
                                    else
                                    {
                                        // Linear back-off: try i waits (i + 1) seconds before the
                                        // next request.
                                        System.Threading.Thread.Sleep((i + 1) * 1000);
                                    }

                                    continue;
                                }

                                // If the value does not parse, TryParse sets totalPages to 0 and
                                // the page loop stops after this page.
                                int.TryParse(xDocument.Root.Element("total-pages").Value, out totalPages);

                                List<XElement> signedDocuments = xDocument.Root.Elements("document").ToList();

                              

                                AddSignedDocumentsToList(signedDocuments);

                                // Leaves the retry loop once a page succeeds, so each page is
                                // added only once.
                                break;
                            }
                        }
                    } catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                        error = true;
                    } catch (FaultException<AldenoServerError> ex)
                    {
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                        error = true;
                    } catch (Exception ex)  {
                        DebugLogger.WriteException(ex);
                        error = true;
                    }
                    finally
                    {
                        // Close can throw on a faulted channel; Abort then releases it.
                        if (tasksClient != null)
                        {
                            try { tasksClient.Close(); }
                            catch (Exception ex) { DebugLogger.WriteException(ex); tasksClient.Abort(); }
                        }
                    }
                }
            }
            // Called even when the load failed, so the overlay is cleared and the error is shown.
            if (showResults == true)
            {
                LoadSignedDocumentsResults();
                showResults = false;
            }
        }

        /// <summary>
        /// Builds one row per document element; a missing guid, original-filename or subject
        /// element throws here and is caught in LoadSignedDocuments.
        /// </summary>
        private void AddSignedDocumentsToList(List<XElement> signedDocuments)
        {


            foreach (XElement signedDocument in signedDocuments)
            {
                // The whole element is kept as text in xmlData and later sent to the server when
                // the row is stored.
                SignedDocumentInfo signedDocumentInfo = new SignedDocumentInfo
                {
                    RightSignatureId = signedDocument.Element("guid").Value,
                    Filename = signedDocument.Element("original-filename").Value,
                    Subject = signedDocument.Element("subject").Value,
                    xmlData = signedDocument.ToString()
                };


                // The collection is bound to the grid, so each add is queued on the UI thread
                // instead of being done on the worker thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.signedDocumentsInfo.Add(signedDocumentInfo);
                }), null);
            }

        }

        /// <summary>
        /// Hides the overlay on the UI thread; on failure it shows a message and closes the
        /// control.
        /// </summary>
        private void LoadSignedDocumentsResults()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetWaitDialogStatus(string.Empty, false);
                if (error)
                {
                    MessageBox.Show(ResourceUtility.RetrieveResource("RightSignatureUnableToLoadSignedDocuments"));

                    this.CloseOutAction.Invoke(true);
                }
            }), null);
        }

        /// <summary>
        /// Must be called on the UI thread because it sets control properties directly.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Only records the new target; the grid contents reload on the active-item event or
        /// through PostRefreshAction.
        /// </summary>
        private void Browser_SelectedItemChanged(ClientLastActiveWorkArea ignore)
        {
            selectedItem = ucCabinetFolderBrowser.SelectedNode;
            if (selectedItem != null)
            {
                // Lets the node reload this control's grid after the node itself refreshes.
                selectedItem.PostRefreshAction = LoadChildren;
                // A cabinet node at the root gives a cabinet; any other node type gives a folder.
                IsParentCabinet = (selectedItem is CabinetTreeViewView);
                SelectedParentID = selectedItem.DocID;
          
                SelectedPath  = selectedItem.FullPath;
                SelectedCabinetID = selectedItem.CabID;
            }

        }

        /// <summary>
        /// Does nothing until a node has been selected. Invoke is synchronous, so the wait cursor
        /// is set before loading starts.
        /// </summary>
        private void Browser_ActiveItemChanged(ClientLastActiveWorkArea ignore)
        {
           if (selectedItem != null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                  this.Cursor = Cursors.Wait;
                }));
                this.LoadChildren();
            }
        }

        /// <summary>
        /// Restores the arrow cursor after the grid update; both are queued on the Dispatcher, the
        /// cursor change after the grid update.
        /// </summary>
        private void LoadChildren()
        {
           this.LoadChildrenIntoGrid();
           this.Dispatcher.BeginInvoke(new Action(() =>
            {
              this.Cursor = Cursors.Arrow;
            }));
        }

        /// <summary>
        /// Nodes that cannot list contents leave the grid unchanged. The list is read on the
        /// calling thread, and the grid is rebuilt on the UI thread.
        /// </summary>
        private void LoadChildrenIntoGrid()
        {
            IContentGridDisplayLoadable folder = selectedItem as IContentGridDisplayLoadable;
            if (folder != null)
            {
                List<AldenoDocModel> filesAndDirectories = folder.FilesAndDirectories;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.GridCollection.Clear();
                    filesAndDirectories.ForEach(d => this.GridCollection.Add(new AldenoDocDataGridView(d)));
                }), null);
            }
        }

        /// <summary>
        /// Needs a positive parent ID and at least one checked row; otherwise the click does
        /// nothing.
        /// </summary>
        private void btnStore_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedParentID <= 0 || !FilesAreSelected())
            {
                return;
            }

            var thread = new Thread(StoreDocuments) {IsBackground = true};
            thread.Start();

            // The control closes at once while the store thread keeps running, so no result is
            // shown to the user.
            this.CloseOutAction.Invoke(true);
        }

        /// <summary>
        /// Any exception stops the loop, so rows after the failing one are not stored; rows stored
        /// before it remain on the server.
        /// </summary>
        private void StoreDocuments()
        {
            using (var tasksClient = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    foreach (SignedDocumentInfo signedDocumentInfo in signedDocumentsInfo)
                    {
                        if (signedDocumentInfo.IsSelected)
                        {
                            AldenoFile aldenoFile = new AldenoFile();
                            aldenoFile.CabinetID = SelectedCabinetID;
                            aldenoFile.CreatedByUserID = AldenoUser.Current.UserID;
                            aldenoFile.DisplayName = signedDocumentInfo.Filename;
                            aldenoFile.ParentID = SelectedParentID;
                            aldenoFile.ProfileID = 2;
                            // The server returns the saved file, and its DocID is then used for
                            // the permissions call.
                            aldenoFile = tasksClient.StoreSignedDocument(aldenoFile, signedDocumentInfo.xmlData);
                            // Permissions for the new item come from the target parent and the
                            // current user, through the manager for the last server's port.
                            List<AldenoDocPermissions> permissionsSetForNewItem = ClientPermissionsManager.GetInstance(UserSettings.Instance.MostRecentServer.Port).GetPermissionsSetForNewItem(SelectedParentID, AldenoUser.Current.UserID);
                            tasksClient.DocSavePermissions(aldenoFile.DocID, permissionsSetForNewItem);

                        }
                    }

                    // Reached only when every checked row was stored without an exception.
                    if (this.OnFinishedStoringDocuments != null)
                    {
                        this.OnFinishedStoringDocuments(this.SelectedCabinetID);
                    }

                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    if (tasksClient != null)
                    {
                        try { tasksClient.Close(); }
                        catch (Exception ex) { DebugLogger.WriteException(ex); tasksClient.Abort(); }
                    }
                }

            }
        }

        /// <summary>
        /// Returns on the first checked row; an empty list gives false.
        /// </summary>
        private bool FilesAreSelected()
        {

            foreach (SignedDocumentInfo signedDocumentInfo in signedDocumentsInfo)
            {
                if (signedDocumentInfo.IsSelected)
                {
                    return true;
                }
            }
            return false;
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOutAction.Invoke(true);
        }

        public event Action<bool> CloseOutAction;
        public Window CurentWindow { get; set; }
        public string Title
        {
            get { return ResourceUtility.RetrieveResource("RightSignatureStoreSignedDocuments"); }
            set { }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property; it is also used by SelectedPath and
        /// AllSelected.
        /// </summary>
        public void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Setting this checks or clears every loaded row; each row raises its own change so the
        /// grid updates.
        /// </summary>
        public bool AllSelected
        {
            get { return this.allSelected; }
            set
            {
                this.allSelected = value;
                Changed("AllSelected");
                foreach (SignedDocumentInfo signedDocumentInfo in signedDocumentsInfo)
                {
                    signedDocumentInfo.IsSelected = value;
                }
            }
        }
    }

    /// <summary>
    /// Grid row model. IsSelected raises PropertyChanged on every set, even when the value is
    /// unchanged.
    /// </summary>
    public class SignedDocumentInfo : INotifyPropertyChanged
    {
        public string thumbnailUrl;

        public string Subject { get; set; }

        public string Filename { get; set; }

        public string RightSignatureId { get; set; }

        private bool isSelected;

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                Changed("IsSelected");
            }
        }

        /// <summary>
        /// Raw XML of the document element, sent to the server when the row is stored.
        /// </summary>
        public string xmlData { get; set; }  

        public event PropertyChangedEventHandler PropertyChanged;

        public void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }


    }

    public partial class RightSignatureUpgradeAccount : UserControl, IClosableInPageControl
    {
        public RightSignatureUpgradeAccount()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads a fixed account-upgrade page in the embedded browser each time the control is
        /// loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            webUpgradeAccount.Navigate(new Uri("https://rightsignature.com/plans/choose?te=true&ts=true"));
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseUserControl();
        }

        /// <summary>
        /// Raises CloseOutAction only when something has subscribed to it.
        /// </summary>
        private void CloseUserControl()
        {
            if (this.CloseOutAction != null)
            {
                this.CloseOutAction.Invoke(true);
            }
        }

        public event Action<bool> CloseOutAction;
        public Window CurentWindow { get; set; }
        public string Title
        {
            get { return ResourceUtility.RetrieveResource("RightSignatureUpgradeAccount"); }
            set { }
        }
    }
  
  
}
