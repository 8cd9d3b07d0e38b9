/*
 * Dialog for renaming a saved search, editing the name directly on the AldenoSearch it is given.
 * On Rename, the name is trimmed and checked against the user's other searches on the server,
 * ignoring case and skipping this search, and only then against Windows name rules. Any error is
 * shown inline and the text is reselected; CloseOutAction(true) fires only when both checks pass.
 * The caller then reads the renamed search from Search.
 */
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlRenameSearch.xaml
    /// </summary>
    public partial class UserControlRenameSearch : UserControl, IClosableInPageControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The empty delegate means the null checks below always pass.
        /// </summary>
        public event Action<bool> CloseOutAction = delegate { };
        private AldenoSearch search;


        public UserControlRenameSearch(AldenoSearch search)
        {
            InitializeComponent();
            // Held by reference: SearchName reads and writes this object's name.
            this.search = search;
            // Only the name panel is bound to this control.
            dpnlSearchName.DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting the whole name lets typing replace it at once.
            txtSearchName.SelectAll();
            txtSearchName.Focus();
        }

        #region Properties

        public string SearchName
        {
            get
            {
                return search.SearchName;
            }
            set
            {
                if (search.SearchName != value)
                {
                    search.SearchName = value;
                    Changed("SearchName");
                }
            }
        }

        public AldenoSearch Search
        {
            get
            {
                return search;
            }
        }

        #endregion

        #region Event Handlers
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs first, so CloseOutAction(true) fires only for an accepted name.
            if (DataIsValid() && CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }
        #endregion

        #region Private Methods

        private bool DataIsValid()
        {
            string error = string.Empty;
            // Trimming writes back through the setter, e.g. "  Q1  " becomes "Q1" and raises
            // PropertyChanged.
            SearchName = SearchName.Trim();
            // The safe-name check runs only when no duplicate is found, so only one error is shown
            // at a time.
            if (DuplicateNameExists())
            {
                error = StringExt.GetStringFromResource("UserControlSearchDuplicateNameExists");
            }
            else
            {
                error = DirectoryExt.IsWindowsSafeName(SearchName, false);
            }
            // An empty error string marks the name as accepted.
            if (error == string.Empty)
            {
                return true;
            }

            txtInvalidName.Visibility = Visibility.Visible;
            txtInvalidName.Text = error;
            txtSearchName.SelectAll();
            txtSearchName.Focus();
            return false;
        }

        private bool DuplicateNameExists()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoSearch> curSearches = client.UserGetSearches();
                    foreach (AldenoSearch curSearch in curSearches)
                    {
                        // Case-insensitive: "Invoices" matches an existing "INVOICES" with a
                        // different SearchID, while this search's own entry is skipped.
                        if (search.SearchID != curSearch.SearchID && (SearchName.Trim().ToLower() == curSearch.SearchName.ToLower()))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("UserControlRenameSearch", "Failed to talk to server in DuplicateNameExists()");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> se)
                {
                    AldenoUtil.RunServerErrorHandler(se.Detail);
                }
                finally
                {
                    client.CloseOrAbort();
                }
            }
            // Reached only after a caught server error; returning true makes DataIsValid show the
            // duplicate-name error and keep the dialog open.
            return true;
        }

        #endregion

        #region IClosableInPageControl Members

        public Window CurentWindow
        {
            get;
            set;
        }

        /// <summary>
        /// The title comes from a resource; values given to the setter are ignored.
        /// </summary>
        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("UserControlRenameSearchTitle");
            }
            set
            {
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
