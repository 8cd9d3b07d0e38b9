using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlNewDrawer.xaml
    /// </summary>
    public partial class UserControlNewDrawer : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Fires when the drawer is saved
        /// </summary>
        public event Action<AldenoDrawerModel, AldenoCabinet> SaveDrawerEvent;

        public CabinetTreeViewView SelectedCabinet
        {
            get
            {
                return this.cbxCabinets.SelectedItem as CabinetTreeViewView;
            }
        }
        
        /// <summary>
        /// One drawer model per control. Only the profile constructor wires it to the editor and
        /// subscribes to its save.
        /// </summary>
        private AldenoDrawerModel drawer = new AldenoDrawerModel(new AldenoDrawer());
        private AldenoCabinet selectedCabinet;
        private ObservableCollection<AldenoCabinet> cabinetCollection = new ObservableCollection<AldenoCabinet>();
       
        /// <summary>
        /// Where the new drawer collects the information.
        /// This will be displayed for doc or image index only drawers
        /// </summary>
        public UserControlNewDrawer()
        {
            InitializeComponent();
        }
        /// <summary>
        /// When a user selects a doc drawer from within a cabinet in the left hand side this is called.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="drawerName"></param>
        public UserControlNewDrawer(AldenoProfile profile, string drawerName)
        {
            InitializeComponent();
            ucEditDocProfile.DialogClosing += ucEditDocProfile_DialogClosing;
            drawer.DisplayName = drawerName;
            drawer.Profile = profile;
            ucEditDocProfile.ProfileInfo = drawer;
            ucEditDocProfile.LoadProfile(profile);
                
            drawer.OnSaveDoc += drawer_OnSaveDoc;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Cabinets load on a separate thread so the UI stays responsive. The cabinet panel and
            // profile editor stay disabled from the XAML until loading ends.
            Thread thread = new Thread(new ThreadStart(Thread_LoadCabinets));
            thread.Start();
        }

        /// <summary>
        /// When dialog pops up it will load all cabinets to show.  
        /// This loads the cabinets in a background thread 
        /// and then loads them back to the main thread.
        /// </summary>
        private void Thread_LoadCabinets()
        {
            // Null means the server call failed, while an empty list is a successful load with no
            // cabinets.
            List<AldenoCabinet> cabinets = GetAllCabinets();
            if (cabinets != null)
                cabinets.ForEach(delegate(AldenoCabinet cabinet)
                {
                    // This fills a collection on the background thread before anything is bound to
                    // it. Items are added in order, so on a first load cabinetCollection[0] is the
                    // same object as cabinets[0].
                    this.cabinetCollection.Add(cabinet);
                });

            if (cabinets != null)
            {
                // Invoke blocks this thread until the UI update has run.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.tbLoadingCabinets.Visibility = System.Windows.Visibility.Collapsed;
                    this.spCabinets.IsEnabled = true;
                    this.ucEditDocProfile.IsEnabled = true;
                    this.cbxCabinets.ItemsSource = cabinets;
                    // Selecting the first cabinet raises SelectionChanged, which stamps its
                    // CabinetID onto the drawer.
                    if (cabinets.Count > 0)
                        this.cbxCabinets.SelectedItem = this.cabinetCollection[0];
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // A failed load is reported and then closes the control, since a drawer cannot
                    // be created without a cabinet.
                    MessageBox.Show(
                        StringExt.GetStringFromResource("CouldNotLoadCabinetsFromServer"),
                        StringExt.GetStringFromResource("Error"));
                    CallClosing();
                }));
            }
        }

        /// <summary>
        /// Loads all cabinets from the server.
        /// </summary>
        /// <returns>Returns a list of cabinets</returns>
        private List<AldenoCabinet> GetAllCabinets()
        {
            List<AldenoCabinet> cabinets = null;

            // Close or Abort in the finally block runs before the using block disposes the client.
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Any failure here leaves cabinets null, which the caller treats as a load
                    // error.
                    cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, GetCabinetsOption.NoAutoIndex));
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    client.CloseOrAbort();
                }
            }
            return cabinets;
        }

        /// <summary>
        /// Handler when the user saves a doc/drawer
        /// </summary>
        /// <param name="doc"></param>
        private void drawer_OnSaveDoc(AldenoDoc doc)
        {
            // The saved drawer is reported only once a cabinet has been chosen.
            if (this.selectedCabinet != null)
            {
                this.SaveDrawerEvent(this.drawer, this.selectedCabinet);
            }
        }

        private void ucEditDocProfile_DialogClosing()
        {
            CallClosing();
        }

        private void cbxCabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.selectedCabinet = this.cbxCabinets.SelectedItem as AldenoCabinet;
            // The drawer's cabinet follows whatever the combo box currently selects.
            this.drawer.CabinetID = this.selectedCabinet.CabinetID;
        }

        #region IClosableInPageControl

        public delegate void DialogClosingDelegate();

        public event Action<bool> CloseOutAction;
        public event DialogClosingDelegate DialogClosing;

        private void CallClosing()
        {
            // Listeners to DialogClosing are told first, then CloseOutAction is invoked with true.
            if (this.DialogClosing != null)
            {
                this.DialogClosing();
            }

            if (this.CloseOutAction != null)
            {
                this.CloseOutAction.Invoke(true);
            }
        }

        public Window CurentWindow { get; set; }

        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("EditDocProfileDrawerNew");
            }
            // Assignments are ignored, so the title always comes from the resource string.
            set
            {
            }
        }

        #endregion IClosableInPageControl
    }
}
