/*
 * A user control that searches the server for packages, lets the user pick one, attaches the given
 * files to it and reports the outcome through CloseOutAction. A search clears the list box and
 * starts a background task that calls the server. The task returns the result list, or null on
 * failure. A continuation then marshals back to the UI thread with Dispatcher.Invoke and refills
 * both the evrinixPackages cache and the list box. Select depends on those two lists keeping
 * matching indexes. On success selectedPackage holds the chosen package and CloseOutAction(true)
 * is raised, while Cancel raises CloseOutAction(false).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using weldeRel.Data;
using weldeRel.Data.Evrinix;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.ServiceModel;

namespace melvaLia.GUI.Client.UserControls.Evrinix {
    /// <summary>
    /// Interaction logic for EvrinixPackageSelector.xaml
    /// </summary>
    public partial class EvrinixPackageSelector : UserControl, IClosableInPageControl, INotifyPropertyChanged {
        /// <summary>
        /// Backing field for Files. The setter raises PropertyChanged only when the reference
        /// changes, so assigning the same list instance again sends no notification.
        /// </summary>
        private List<AldenoFile> _files;
        public List<AldenoFile> Files {
            get { return _files; }
            set {
                if (_files != value) {
                    _files = value;
                    Changed("Files");
                }
            }
        }
        /// <summary>
        /// Set only by Select, just before CloseOutAction(true), so a true result comes with the
        /// package that has the files added. It stays null after Cancel.
        /// </summary>
        public EvrinixPackage selectedPackage { get; set; }

        /// <summary>
        /// The list is stored as given, and Select later adds each of its files to the chosen
        /// package.
        /// </summary>
        public EvrinixPackageSelector(List<AldenoFile> aldenoFiles) {
            InitializeComponent();
            Files = aldenoFiles;
        }

        /// <summary>
        /// Focusing and selecting the search text lets the user type a new query at once, replacing
        /// any existing text.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            txtSearch.Focus();
            txtSearch.SelectAll();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            CloseOutAction(false);
        }

        /// <summary>
        /// Cache of the last search results: index i holds the package whose name is shown at list
        /// box position i.
        /// </summary>
        private List<EvrinixPackage> evrinixPackages = new List<EvrinixPackage>();
        private void btnSelect_Click(object sender, RoutedEventArgs e) {
            if (lbxPackages.SelectedItems.Count == 0) {
                MessageBox.Show("Please Select a Package");
                return;
            }
            // Maps the selected index straight into evrinixPackages, so the list box items must
            // keep the same order as that list. LoadPackageList adds them in that order.
            EvrinixPackage tPackage = evrinixPackages[lbxPackages.SelectedIndex];
            // Each file is added to the package object held in the cache. An empty Files list
            // leaves the package untouched.
            Files.ForEach(c => {
                tPackage.AddADocumentToExsistingPackage(c);
            });
            selectedPackage = tPackage;
            CloseOutAction(true);
        }

        #region search script
        private void btnSearch_Click(object sender, RoutedEventArgs e) {
            SearchForPackages();
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                SearchForPackages();
            }
        }
        private void SearchForPackages() {
            lblSearching.Visibility = Visibility.Visible;
            // The list box is emptied at once, but evrinixPackages is only cleared when results
            // arrive. Until then, Select reports that nothing is selected.
            lbxPackages.Items.Clear();
            string searchText = txtSearch.Text;
            // The text is read here on the UI thread because the background task must not touch
            // controls. ContinueWith is given no scheduler, so the callback marshals itself back
            // with Dispatcher.Invoke.
            Task<List<EvrinixPackage>>.Factory.StartNew(() => SearchForPackages(searchText)).ContinueWith((result) => SearchForPackages_Callback(result.Result));
        }

        /// <summary>
        /// Runs off the UI thread. It returns the server's list, or null when any exception is
        /// caught: a missing endpoint is only logged, a server fault goes to the shared error
        /// handler, and anything else is logged with a comment. A null result leaves the list box
        /// empty.
        /// </summary>
        private List<EvrinixPackage> SearchForPackages(string textToSearchFor) {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient()) {
                try {
                    return client.EvrinixSearchForPackages(textToSearchFor);
                } catch (EndpointNotFoundException e1) {
                    DebugLogger.WriteLine("UserControlEvrinixPackageSelector", "Failed to search for packages");
                    DebugLogger.WriteException(e1);
                } catch (FaultException<weldeRel.Commands.AldenoServerError> ex) {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                } catch (Exception ex) {
                    DebugLogger.WriteExceptionWithComments(ex, "UserControlEvrinixPackageSelector");
                } finally {
                    if (client != null) {
                        client.Close();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Invoke blocks the task's thread until the list has been rebuilt on the UI thread.
        /// </summary>
        private void SearchForPackages_Callback(List<EvrinixPackage> packages) {
            this.Dispatcher.Invoke((Action)(() => {
                LoadPackageList(packages);
            }));
        }

        /// <summary>
        /// Hides the searching label, then clears and refills the cache and the list box together
        /// so their indexes line up. For example, results [A, B] give items "A", "B", and selecting
        /// index 1 picks B.
        /// </summary>
        private void LoadPackageList(List<EvrinixPackage> dPackages) {
            lblSearching.Visibility = Visibility.Collapsed;
            evrinixPackages.Clear();
            lbxPackages.Items.Clear();
            if (dPackages == null) {
                return;
            }
            evrinixPackages.AddRange(dPackages);
            foreach (var package in evrinixPackages) {
                lbxPackages.Items.Add(package.PackageName);
            }
        }
        #endregion

        #region IClosableInPageControl Members
        public System.Windows.Window CurentWindow {
            get;
            set;
        }

        /// <summary>
        /// Fixed title; the setter ignores assignments.
        /// </summary>
        public string Title {
            get {
                return "Evrinix Package";
            }
            set {
                
            }
        }

        /// <summary>
        /// Starting with a no-op handler means raising the event never needs a null check, unlike
        /// PropertyChanged in Changed.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
