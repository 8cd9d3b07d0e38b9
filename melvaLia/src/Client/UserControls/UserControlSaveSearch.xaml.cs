/*
 * Lets the user name a search before saving it, with the name box bound to the wrapped search
 * object. Save trims the name, asks the server whether a search with that name already exists, and
 * otherwise checks that the name is safe for Windows. On any error the message is shown and the
 * name box is reselected. Only a valid name raises CloseOutAction(true), while Cancel raises it
 * with false, and the caller reads the renamed search back through Search.
 */
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Util;
using System;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlSaveSearch.xaml
    /// </summary>
    public partial class UserControlSaveSearch : UserControl, weldeRel.GUI.IClosableInPageControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// It starts with an empty handler, so raising it before anyone subscribes does nothing.
        /// </summary>
        public event Action<bool> CloseOutAction = b =>  { };

        AldenoSearch search;

        public UserControlSaveSearch(AldenoSearch search)
        {
            InitializeComponent();
            this.search = search;
            // The data context is this control, so bindings to SearchName go through the setter
            // that writes into the wrapped search and raises PropertyChanged.
            dpnlSearchName.DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtSearchName.SelectAll();
            txtSearchName.Focus();
        }

        public string SearchName
        {
            get { return search.SearchName; }

            set
            {
                // Notification fires only on a real change, so assigning the same text again
                // raises nothing.
                if (search.SearchName != value)
                {
                    search.SearchName = value;
                    Changed("SearchName");
                }
            }
        }

        public AldenoSearch Search
        {
            get { return search; }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null) CloseOutAction(false);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (DataIsValid())
            {
                if (CloseOutAction != null) CloseOutAction(true);
            }
        }   

        private bool DataIsValid()
        {
            string error = string.Empty;
            // Trimming goes through the setter, so the bound box shows the trimmed name before any
            // error appears.
            SearchName = SearchName.Trim();

            // A duplicate error takes precedence, and the safety check runs only when no duplicate
            // is found.
            if (DuplicateNameExists())
            {
                error = StringExt.GetStringFromResource("UserControlSearchDuplicateNameExists");
            }
            else
            {
                // see that we don't have invalid file chars
                error = DirectoryExt.IsWindowsSafeName(SearchName, false);
            }

            // An empty string from either check means the name passed.
            if (error == string.Empty)
            {
                return true; // it's ok to close
            }
            else
            {
                txtInvalidName.Visibility = Visibility.Visible;
                txtInvalidName.Text = error;
                txtSearchName.SelectAll();
                txtSearchName.Focus();
                return false;
            }
        }

        private bool DuplicateNameExists()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoSearch[] searches = client.UserGetSearches().ToArray();

                    foreach (AldenoSearch search in searches)
                    {
                        // Both sides are lower-cased, so "My Search " matches a stored "my
                        // search".
                        if (SearchName.Trim().ToLower() == search.SearchName.ToLower())
                            return true;
                    }

                    return false;
                }

                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    // After logging, control falls through to the final return true, which blocks
                    // the save.
                    DebugLogger.WriteLine("UserControlRenameSearch", "Failed to talk to server in DuplicateNameExists()");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> ex)
                {
                    // The server error is handled here and the method still returns true below.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }

            // when in doubt, just make it true and it won't let them name it a duplicate
            return true;
        }

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return StringExt.GetStringFromResource("UserControlSaveSearchTitle"); }
            // Assigned values are ignored, and the title always comes from resources.
            set { }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
