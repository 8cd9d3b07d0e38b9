/*
 * Lets the user pick drawers and send a set of file models to each of them, or create a guest user
 * whose drawer then becomes selected. The constructor copies the documents, starts a background
 * drawer load and ties the observable drawer collection to the list display. Filtering runs on
 * background tasks that make each list change through the Dispatcher, and a version counter lets
 * only the newest refilter touch the list. Guest creation and sharing run on tasks whose
 * continuations hide the wait panel and show any messages collected in the shared results viewer.
 * Afterwards the guest flow returns to the drawer view, and sharing closes through CloseOutAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaFileShareDialogue.xaml
    /// </summary>
    public partial class UserControlMelreRaFileShareDialogue : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Placeholder text for the filter box; FilterDrawers treats it like an empty filter, so
        /// while it shows, every drawer is listed.
        /// </summary>
        private const string filterString = "Filter Drawers...";
        /// <summary>
        /// Gathers messages from guest creation, drawer reloads and file send errors on background
        /// tasks; the task continuations show them in one dialog and then clear it.
        /// </summary>
        private MelreRaResultsViewer resultsViewer = new MelreRaResultsViewer();
        private string _title;
        private Window _currentWindow;
        private List<AldenoFileModel> _docs;
        private ObservableCollection<MelreRaShareViewItem> _sdDrawers;        
        private bool hasErrors = false;
        /// <summary>
        /// Raised by every RefilterList call; each filter task compares its captured value with
        /// this one to know whether it is still the newest.
        /// </summary>
        private int refilterVersion = 0;

        private GifImage waitImage;        
        
        public UserControlMelreRaFileShareDialogue(IEnumerable<AldenoFileModel> docs, Window thisWindow)
        {            
            foreach (AldenoFileModel doc in docs)
            {
                // The Docs getter creates the list on first use, so the documents can be copied
                // before InitializeComponent runs.
                Docs.Add(doc);
            }

            InitializeComponent();

            // The wait bar is added to the wait panel once here; SetWaitDialogStatus shows and
            // hides it.
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);                  

            // Load Account Drawers
            string loadDrawerId = Guid.NewGuid().ToString();
            // Drawers load on a background task that the constructor never waits for. The first
            // list is built from whatever AccessableDrawers holds when RefilterList runs, so it
            // can start out partial or empty until the load finishes and the list is refiltered.
            System.Threading.Tasks.Task loadAccDrawers = new System.Threading.Tasks.Task(() =>
            {                
                MelreRaClientInterface.LoadAccountDrawers(loadDrawerId);
                Dispatcher.Invoke(new Action(() =>
                {
                    // Errors are looked up by the id made for this call, so this load reads only
                    // its own error.
                    if (MelreRaErrors.HasError(loadDrawerId))
                        MessageBox.Show(string.Format("Unable to load account drawers: {0}", MelreRaErrors.Error(loadDrawerId)));
                    RefilterList(this.DrawerFilter.Text.ToString());
                }));
            });
            loadAccDrawers.Start();           

            Title = "Share Files";
            CurentWindow = thisWindow;

            // This first read of SdDrawers creates the collection and starts an initial unfiltered
            // refilter; CallClose removes the handler.
            SdDrawers.CollectionChanged += new NotifyCollectionChangedEventHandler(SdDrawers_CollectionChanged);
        }        

        // Updates DrawerListDisplay when SdDrawers has been changed
        private void SdDrawers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The same collection is assigned again on every add or clear, so the display is
            // refreshed after each change.
            DrawerListDisplay.DataSource = SdDrawers;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // SelectedIds is static on MelreRaShareViewItem, so it is shared by every
            // instance of this dialog. Clearing it here stops drawers chosen in an earlier dialog
            // from showing as selected.
            MelreRaShareViewItem.SelectedIds.Clear();
            // Docs were filled in the constructor, so the file names are already known when the
            // control loads.
            SelectedFilesText.Text = FilesToUpload;

            DrawerListDisplay.DataSource = SdDrawers;
            DrawerFilter.Text = filterString;
        }

        public string Title
        {
            get { return this._title; }
            set { this._title = value; }
        }

        public Window CurentWindow
        {
            get { return this._currentWindow; }
            set { this._currentWindow = value; }
        }

        public List<AldenoFileModel> Docs
        {
            get
            {
                if (_docs == null)
                {
                    _docs = new List<AldenoFileModel>();
                }
                return _docs;
            }
        }

        public ObservableCollection<MelreRaShareViewItem> SdDrawers
        {
            get
            {
                if (_sdDrawers == null)
                {
                    _sdDrawers = new ObservableCollection<MelreRaShareViewItem>();
                    RefilterList("");
                }
                return _sdDrawers;
            }
        }

        private string FilesToUpload
        {
            get
            {
                string result = "";
                foreach (AldenoFileModel doc in Docs)
                {
                    result += doc.DisplayName;
                    // A separator follows each name except the last one, so documents A, B and C
                    // give "A, B, C", and no documents give an empty string.
                    if (doc != Docs.Last())
                        result += ", ";
                }

                return result;
            }
        }

        private void BackToDrawers_Click(object sender, RoutedEventArgs e)
        {
            CreateNewUserView.Visibility = Visibility.Collapsed;
            DrawerSelectView.Visibility  = Visibility.Visible;

            // Clearing on the way back means the next guest form starts blank.
            ClearNewUserFields();
        }

        private void CreateGuestUser_Click(object sender, RoutedEventArgs e)
        {
            CreateNewUserView.Visibility = Visibility.Visible;
            DrawerSelectView.Visibility = Visibility.Collapsed;
        }

        private SdNewGuestUser CreateNewGuestUserObject()
        {
            // The text box supplies both the login and the drawer name, so typing "guest1" sets
            // both to "guest1". Convert.ToBoolean turns an unset (null) check box into false.
            SdNewGuestUser newUser = new SdNewGuestUser()
            {
                companyName = "",
                fullName = "",
                addDrawer = true,
                write     = Convert.ToBoolean(NewUserWriteChck.IsChecked),
                notify    = Convert.ToBoolean(NewUserNotifyChck.IsChecked),
                delete    = Convert.ToBoolean(NewUserDeleteChck.IsChecked),
                login     = NewUserTxtBox.Text,
                drawerName = NewUserTxtBox.Text,
                userGroupID = null,
                password = string.Empty,
                confirmPassword = string.Empty,
                phoneNumber = string.Empty
            };

            return newUser;          
        }

        // Gets the error associated with an error id.
        private string GetCreateGuestUserError(string errorId)
        {
            if (MelreRaErrors.HasError(errorId))
                return MelreRaErrors.Error(errorId);

            // Fallback text when no error was stored under the id.
            return "Unable to create guest user";
        }
        
        // Create a new guest user that will be given to the logged in account.
        private SdGuestUser CreateGuestUser(SdNewGuestUser newGuestUser)
        {
            string createGuestUserErrorId = Guid.NewGuid().ToString();
            SdGuestUser newAccount = MelreRaClientInterface.CreateGuestUser(createGuestUserErrorId, newGuestUser);
            // A null account means creation failed; the message is queued so it appears in the
            // continuation's results dialog.
            if (newAccount == null)
                resultsViewer.AddMessage(string.Format("Unable to create guest user: {0} -- Error: {1}", newGuestUser.login, GetCreateGuestUserError(createGuestUserErrorId)));

            return newAccount;
        }

        // Reloads Account Drawers
        private void ReloadAccountDrawers()
        {
            string loadAccDrawerId = Guid.NewGuid().ToString();
            // Blocking call; it runs inside the guest creation task, so the UI thread does not
            // wait on it.
            MelreRaClientInterface.LoadAccountDrawers(loadAccDrawerId);
            if(MelreRaErrors.HasError(loadAccDrawerId))            
                resultsViewer.AddMessage(string.Format("Unable to reload account drawers: {0}", MelreRaErrors.Error(loadAccDrawerId)));
        }

        private void CreateNewUser_CreateClick(object sender, RoutedEventArgs e)
        {
            // An empty name does nothing and the wait panel is not shown.
            if (String.IsNullOrEmpty(NewUserTxtBox.Text))            
                return;            

            SdNewGuestUser newGuestUser = CreateNewGuestUserObject();

            System.Threading.Tasks.Task.Factory
            .StartNew(() =>
            {
                SdGuestUser newUser  = CreateGuestUser(newGuestUser);
                // The reload runs before the null check, so drawers are reloaded even when
                // creation failed.
                ReloadAccountDrawers();

                if (newUser == null)
                    return;

                // The new drawer is taken to be the folder of the first permission; its id goes
                // into the static SelectedIds so the list can mark it selected after the refilter.
                int drawerNum = newUser.sdFolderPermissions[0].folderID;              
                MelreRaShareViewItem.SelectedIds.Add(drawerNum);

                // Refilter list so the new drawer appears
                Dispatcher.Invoke(new Action(() => { RefilterList(this.DrawerFilter.Text.ToString()); }));
            })
            .ContinueWith(t =>
            {                
                // After send
                Dispatcher.Invoke(new Action(() =>
                {
                    // The continuation runs whether the task finished, returned early or faulted,
                    // so the wait panel is always hidden.
                    SetWaitDialogStatus(string.Empty , false);

                    if (t.IsFaulted)
                        resultsViewer.AddMessage(t.Exception.GetBaseException().Message);

                    // With messages present the dialog stays on the new user form with its fields
                    // kept; the return skips the switch back to drawers.
                    if (resultsViewer.HasMessages)
                    {
                        resultsViewer.ShowResultsDialog(StringExt.GetStringFromResource("UserControlMelreRaSendFilesToMelreRa"));
                        resultsViewer.Clear();
                        return;
                    }


                    ClearNewUserFields();
                    CreateNewUserView.Visibility = Visibility.Collapsed;
                    DrawerSelectView.Visibility = Visibility.Visible;
                }));
            });
            
            // The wait panel is shown after the task starts, but the hide in the continuation must
            // go through the UI thread, which is busy with this handler until it returns, so it
            // cannot run before this show.
            SetWaitDialogStatus(StringExt.GetStringFromResource("NewMelreRaAccountsTitle") , true);
        }

        // Creates a melrera file sender and subscribes to its error notification
        private MelreRaFileSender CreateMelreRaFileSender(MelreRaShareViewItem selectedDrawer)
        {
            MelreRaFileSender sender = new MelreRaFileSender(selectedDrawer.DrawerName);
            // Every sender reports to the same handler, so send errors from all drawers end up in
            // one results viewer.
            sender.FileSendError += new Action<long, string>(sender_FileSendError);
            return sender;
        }

        private void sender_FileSendError(long docID, string error)
        {
            resultsViewer.AddMessage(error);
            this.hasErrors = true;
        }

        private void ShareFiles_Click(object sender, RoutedEventArgs e)
        {            
            System.Threading.Tasks.Task.Factory
            .StartNew(() =>
            {
                List<MelreRaShareViewItem> selectedDrawers = null;
                // SdDrawers is bound to the UI, so the selection is read on the UI thread and
                // copied into a list; later refilters cannot change the loop.
                Dispatcher.Invoke(new Action(() => { selectedDrawers = SdDrawers.Where(w => w.IsSelected).ToList(); }));
                foreach (MelreRaShareViewItem selectedDrawer in selectedDrawers)
                {
                    // One sender per drawer; all documents are queued on it and then sent in one
                    // SendFiles call to that drawer's id.
                    MelreRaFileSender sender = CreateMelreRaFileSender(selectedDrawer);

                    foreach (AldenoFileModel doc in Docs)
                    {
                        SdFileUpload newFile = new SdFileUpload();
                        newFile.name     = doc.DisplayName;
                        newFile.size     = doc.SizeInBytes;
                        newFile.folderID = selectedDrawer.DrawerId;                        

                        // The two empty strings and the default DateTime are passed as they stand
                        // for every document.
                        sender.AddFile(doc, doc.DocID, string.Empty, string.Empty, new DateTime());
                    } 

                    // Send all files to user drawer
                    sender.SendFiles(selectedDrawer.DrawerId);
                }
            })            
            .ContinueWith(t =>
            {                
                // After send
                Dispatcher.Invoke(new Action(() =>
                {
                    SetWaitDialogStatus(string.Empty, false);

                    // An exception from one drawer ends the loop, so the later drawers are not
                    // sent to; the message is added to the results.
                    if (t.IsFaulted)
                        resultsViewer.AddMessage(t.Exception.GetBaseException().Message);

                    if (resultsViewer.HasMessages)
                    {
                        resultsViewer.ShowResultsDialog(StringExt.GetStringFromResource("UserControlMelreRaSendFilesToMelreRa"));
                        resultsViewer.Clear();
                    }

                    // The dialog closes with false whether or not any errors were reported.
                    CallClose(false);
                }));
            });

            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlMelreRaSendFilesToMelreRa") , true);
        }

        private void SetWaitDialogStatus(string statusText , bool show)
        {
            txtWaitStatus.Text = statusText;


            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CallClose(false);
        }

        private void DrawerFilterGotFocus(object sender, RoutedEventArgs e)
        {
            // Removes the placeholder on focus so the user types into an empty box.
            if (DrawerFilter.Text == filterString)
                DrawerFilter.Text = "";
        }

        private void DrawerFilterLostFocus(object sender, RoutedEventArgs e)
        {
            // Puts the placeholder back when the box is left empty.
            if (String.IsNullOrEmpty(DrawerFilter.Text))
                DrawerFilter.Text = filterString;
        }

        private void DrawerFilterTextChanged(object sender, RoutedEventArgs e)
        {
            string filterText = DrawerFilter.Text.ToString();
            // The handler already runs on the UI thread, so this Invoke runs at once; RefilterList
            // then does its work on a task.
            Dispatcher.Invoke(new Action(() => { RefilterList(filterText); }));         
        }

        private void ClearNewUserFields()
        {
            NewUserWriteChck.IsChecked = false;
            NewUserNotifyChck.IsChecked = false;
            NewUserDeleteChck.IsChecked = false;
            NewUserTxtBox.Text = string.Empty;
        }

        private void RefilterList(string filter)
        {
            // Interlocked gives each call its own number; a later call makes every earlier task
            // stale.
            int version = System.Threading.Interlocked.Increment(ref refilterVersion);
            System.Threading.Tasks.Task filterTask = new System.Threading.Tasks.Task(() =>
            {
                List<SdFolder> filteredResults = new List<SdFolder>();

                // Filter drawers based on search filter
                filteredResults = FilterDrawers(filter);

                // Clear the ui list
                Dispatcher.Invoke(new Action(() => { if (version == refilterVersion) SdDrawers.Clear(); }));

                // Refilter the ui list
                foreach (SdFolder drawer in filteredResults)
                {
                    // Each drawer is added in its own Invoke, so the list fills step by step, and
                    // once a newer refilter starts, the stale task adds nothing more.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Typing quickly can start overlapping refilter tasks; only the newest one
                        // changes the list. The id check keeps each drawer from being listed twice.
                        if (version == refilterVersion && SdDrawers.Where(w => w.DrawerId == drawer.id).ToList().Count < 1)
                            SdDrawers.Add(new MelreRaShareViewItem(drawer));
                    }));
                }
            });
            filterTask.Start();
        }

        // Filter Drawers by search filter criteria
        private List<SdFolder> FilterDrawers(string filter)
        {
            List<SdFolder> filteredResults = new List<SdFolder>();

            // Empty text and the placeholder both mean no filter.
            if (String.IsNullOrEmpty(filter) || filter == filterString)
            {
                // Add all drawers
                foreach (SdFolder drawer in AldenoUser.Current.MelreRaAccountData.AccessableDrawers)
                    filteredResults.Add(drawer);
            }
            else
            {
                // Add matching drawers
                foreach (SdFolder drawer in AldenoUser.Current.MelreRaAccountData.AccessableDrawers)
                {
                    // The match ignores case and can be anywhere in the name, so "proj" matches
                    // "Old Project".
                    if (drawer.name.ToLower().Contains(filter.ToLower()))
                        filteredResults.Add(drawer);
                }
            }

            // Make sure selected drawers stay highlighted
            foreach (int id in MelreRaShareViewItem.SelectedIds)
            {
                // SingleOrDefault expects at most one item per id, which the duplicate check in
                // RefilterList keeps.
                MelreRaShareViewItem selectedDrawer = SdDrawers.Where(w => w.DrawerId == id).SingleOrDefault();
                if (selectedDrawer != null) selectedDrawer.IsSelected = true;
            }

            return filteredResults;
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;
        public void CallClose(bool result)
        {
            // A new delegate for the same method on this instance compares equal to the one added,
            // so this removes the constructor's handler.
            SdDrawers.CollectionChanged -= new NotifyCollectionChangedEventHandler(SdDrawers_CollectionChanged);
            // With no subscriber, closing only detaches the handler.
            if (CloseOutAction != null)
                CloseOutAction(result);                        
        }

        #endregion
    }
}
