/*
 * Lets a user build an advanced search on a shared search model that is passed to the constructor.
 * On load it fills the autocomplete lists. It then runs a background worker that fetches cabinets,
 * users and profiles from the server one after another and writes them into the model; the profile
 * combo box is filled through the dispatcher. Most load failures are gathered in a dictionary and
 * shown in one dialog when the worker finishes. Search raises CloseOutAction(true) only if some
 * filter narrows the search, and Cancel raises CloseOutAction(false).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using weldeRel;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using Infragistics.Windows.Editors;
using System.ComponentModel;
using Commands = weldeRel.Commands;

namespace melvaLia.GUI
{
    public partial class UserControlAdvancedSearch : UserControl, IClosableInPageControl
    {
        #region Fields
        
        /// <summary>
        /// Keyed by the error text, so each kind of failure is listed once and the first detail
        /// message for it is kept; it is filled on the worker thread and read and cleared in the
        /// completion handler.
        /// </summary>
        Dictionary<string, string> errorMessages = new Dictionary<string, string>();

        /// <summary>
        /// Starts with an empty handler, so raising the event without subscribers does not throw;
        /// the argument is true when a search was accepted and false when it was cancelled.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };
        /// <summary>
        /// The loaders write lists and the profile into this model, it becomes the panel's
        /// DataContext after loading, and HasSetSearchFilters reads it.
        /// </summary>
        AldenoSearchModel searchDecorator;
        
        public Window CurentWindow { get; set; }

        /// <summary>
        /// Always returns the resource string; any assigned value is ignored.
        /// </summary>
        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("AdvancedSearchTitle");
            }
            set
            {
            }
        }


        #endregion
                
        public UserControlAdvancedSearch(AldenoSearchModel decorator)
        {
            InitializeComponent();
            searchDecorator = decorator;            
        }

        #region Loading Functions
        /// <summary>
        /// Autocomplete sources are set synchronously, before the background load starts.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateAutoComplete();
            LoadData();                     
        }

        /// <summary>
        ///     Loads all of the cabinets
        /// </summary>
        private void LoadCabinets()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoCabinet> cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, Commands.GetCabinetsOption.Main));
                    // Removes the first cabinet whose ID is 0, if there is one; when none exists
                    // Find returns null and Remove(null) returns false without throwing.
                    cabinets.Remove(cabinets.Find((c) => { return c.CabinetID == 0; }));
                    searchDecorator.AllCabinets = cabinets;
                    // Runs only after AllCabinets has been replaced, so the selection is set up
                    // against the freshly loaded list.
                    searchDecorator.SetSelectedCabinets();
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Failed to talk to server in LoadCabinets()");
                    DebugLogger.WriteException(ex);
                    this.AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> f)
                {
                    // Server-reported faults go to the shared handler instead of errorMessages, so
                    // they do not appear in the summary dialog.
                    AldenoUtil.RunServerErrorHandler(f.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Unhandled exception in LoadCabinets()");
                    DebugLogger.WriteException(ex);
                    this.AddErrorMessage(StringExt.GetStringFromResource("UserControlAdvancedSearchUnableToLoadCabinets"), ex.Message);
                }
                finally
                {
                    // Closes the channel in the finally block on success and on failure; the using
                    // block then disposes it.
                    client.CloseOrAbortQuietly();
                }
            }
        }

        private void LoadUsers()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var users = new List<AldenoUser>(client.UserGetList(Commands.GetUserOptions.ActiveOnly, true));

                    foreach (AldenoUser u in users)
                    {
                        // A DeletedByUserID above -1 marks a deleted user, whose name gets the
                        // localized suffix in parentheses, so "X" is shown as "X (<deleted
                        // text>)".
                        if (u.DeletedByUserID > -1)
                        {
                            u.Name = string.Format("{0} ({1})", u.Name, StringExt.GetStringFromResource("UserControlAdvancedSearchDeleted"));
                        }
                    }

                    searchDecorator.AllUsers = users;
                    searchDecorator.SetSelectedUsers();
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Failed to talk to server in LoadUsers()");
                    DebugLogger.WriteException(ex);
                    this.AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> f)
                {
                    AldenoUtil.RunServerErrorHandler(f.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Unhandled exception in LoadUsers()");
                    DebugLogger.WriteException(ex);
                    this.AddErrorMessage(StringExt.GetStringFromResource("UserControlAdvancedSearchUnableToLoadUsers"), ex.Message);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        private void LoadProfiles()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Load pare down version profile with all attributes
                    AldenoSearchProfile profileWithAllAttributes = client.SearchGetAllAttributesInProfile();
                    
                    // Load all profiles                                      
                    AldenoSearchProfile[] profiles = client.SearchGetAllProfiles(); 
                    
                    // If the profile list comes back null, nothing is bound, even when the
                    // all-attributes profile loaded.
                    if (profiles != null)
                    {
                        // This method runs on the worker thread, so the combo box is filled by
                        // queuing the work to the UI dispatcher; an exception thrown inside the
                        // lambda is not caught by the catch blocks below.
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Set all profiles
                            searchDecorator.AllProfiles = new List<AldenoSearchProfile>(profiles);
                           
                            // Add basic search profile to the available profiles
                            if (profileWithAllAttributes != null)
                            {
                                // Inserted at index 0, so the all-attributes profile becomes the
                                // default when the else branch selects index 0.
                                searchDecorator.AllProfiles.Insert(0, profileWithAllAttributes);
                            }
                           
                            this.cboProfiles.ItemsSource = searchDecorator.AllProfiles;
                            this.cboProfiles.DisplayMemberPath = "DisplayName";

                            // Looks up the model's current profile by ProfileID, which means
                            // searchDecorator.Profile must already be set at this point.
                            AldenoSearchProfile profile = searchDecorator.AllProfiles.Find((p) => { return searchDecorator.Profile.ProfileID == p.ProfileID; });
                            if (profile != null)
                            {
                                // Copies attribute values from the saved search into the matching
                                // profile by attribute ID; for example, a saved attribute 7 with
                                // value "abc" sets the value of the profile's attribute 7 to
                                // "abc".
                                AldenoSearchProfile searchedProfile = searchDecorator.Search.ProfileFromXML();
                                if (searchedProfile != null)
                                {
                                    foreach (AldenoAttribute attrb1 in profile.Attributes)
                                    {
                                        foreach (AldenoAttribute attrb2 in searchedProfile.Attributes)
                                        {
                                            if (attrb1.AttributeID == attrb2.AttributeID)
                                            {
                                                attrb1.Value = attrb2.Value;
                                            }
                                        }
                                    }
                                }
                                // Profile is assigned before SelectedItem, so if
                                // Profiles_SelectionChanged is already attached, its ProfileID
                                // check sees no change and does nothing.
                                searchDecorator.Profile = profile;
                                this.cboProfiles.SelectedItem = profile;
                            }
                            else
                            {
                                // With an empty list nothing gets selected, and Profile becomes
                                // null.
                                cboProfiles.SelectedIndex = 0;
                                searchDecorator.Profile = cboProfiles.SelectedItem as AldenoSearchProfile;
                            }
                        }));
                    }
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    // Unlike the other loaders, this catch adds no error message, so the failure
                    // is only logged.
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Failed to talk to server in LoadProfiles");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> f)
                {
                    AldenoUtil.RunServerErrorHandler(f.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Unhandled exception in LoadProfiles()");
                    DebugLogger.WriteException(ex);
                    this.AddErrorMessage(StringExt.GetStringFromResource("UserControlAdvancedSearchUnableToLoadProfiles"), ex.Message);
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }
        }

        private void Profiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AldenoSearchProfile profile = cboProfiles.SelectedItem as AldenoSearchProfile;
            // Reacts only when a profile with a different ID is picked; the attribute editors are
            // then rebound to the decorators for the new profile.
            if (profile != null && profile.ProfileID != searchDecorator.Profile.ProfileID)
            {
                searchDecorator.Profile = profile;
                icProfileAttributes.ItemsSource = searchDecorator.AttributeDecorators;
            }
        }

        private void LoadData()
        {
            BackgroundWorker worker = new BackgroundWorker();  
            worker.DoWork += new DoWorkEventHandler((a, b) => { bgwLoadData(); });
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwLoadData_RunWorkerCompleted);
            
            // Disables the main panel before the worker starts, so the user cannot edit while the
            // lists load.
            SetWaitDialog(true);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread; each loader catches its own exceptions, so a failure in one
        /// still lets the next one run.
        /// </summary>
        private void bgwLoadData()
        {
            LoadCabinets();
            LoadUsers();
            LoadProfiles();
        }

        private void bgwLoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The selection handler is attached only once loading has finished.
            cboProfiles.SelectionChanged += Profiles_SelectionChanged;

            // The DataContext is set after loading, so the bindings see the filled lists.
            dpnlMain.DataContext = searchDecorator;
            SetWaitDialog(false);

            // Error is set only for exceptions that escape bgwLoadData, such as a failure creating
            // the client, which happens outside each loader's try block.
            if (e.Error != null)
            {
                DebugLogger.WriteException(e.Error);
                this.AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), e.Error.Message);
            }

            if (errorMessages.Count > 0)
            {
                this.ShowErrorDialog();
                // Cleared so that a later load does not show earlier messages again.
                errorMessages.Clear();
            }
        }

        /// <summary>
        ///     Adds error message to a list of other error messages, it does not allow 
        ///     dublicate error messages.
        /// </summary>
        /// <param name="error">The error that occurred</param>
        /// <param name="message">The message to give more detail about the error</param>
        private void AddErrorMessage(string error, string message)
        {
            // If cabinets and users both fail with the same communication error, the text key
            // matches, so only the cabinet detail is kept.
            if (errorMessages.ContainsKey(error) == false)
            {
                errorMessages.Add(error, message);
            }
        }

        /// <summary>
        ///     Displays a dialog with the error message if any occurred.
        /// </summary>
        private void ShowErrorDialog()
        {
            StringBuilder errors = new StringBuilder();
            errors.Append(StringExt.GetStringFromResource("UserControlAdvancedSearchErrorsoccurred"));
            foreach (KeyValuePair<string, string> k in errorMessages)
            {
                // Each entry becomes a tab-indented line such as "- key:  detail" under the
                // heading.
                errors.AppendFormat("\t- {0}:  {1}\n", k.Key.ToString(), k.Value.ToString());
            }

            MessageBox.Show(errors.ToString(), StringExt.GetStringFromResource("UserControlAdvancedSearchError"));
        }

        /// <summary>
        ///     Hides the main stack panel when loading data and shows the wait dialog.
        /// </summary>
        /// <param name="showWait">Prompt to hide or show the wait dialog</param>
        private void SetWaitDialog(bool showWait)
        {
            dpnlMain.IsEnabled = !showWait;
            grdWait.Visibility = (showWait) ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion

        #region AutoComplete Functions

        private void ResetInvalidDates()
        {
            DateTime dateToCheck;

            // Convert.ToString of a null value gives an empty string, which fails to parse; an
            // empty start therefore becomes DateTime.MinValue and an empty end becomes
            // DateTime.MaxValue, leaving the range open at that side.
            if (DateTime.TryParse(Convert.ToString(dpkStart.Value), out dateToCheck) == false)
            {
                dpkStart.Value = DateTime.MinValue;
            }
            if (DateTime.TryParse(Convert.ToString(dpkEnd.Value), out dateToCheck) == false)
            {
                dpkEnd.Value = DateTime.MaxValue;
            }
        }

        private void UpdateAutoComplete()
        {
            // Each box gets its own result from the call.
            txtTextInName.ItemsSource = UserSettings.Instance.GetAutoCompleteSearch();
            txtTextInFiles.ItemsSource = UserSettings.Instance.GetAutoCompleteSearch();
        }
        
        private void AddTextToAutoComplete()
        {
            // Both texts are added independently, so when both are filled UpdateAutoComplete runs
            // twice.
            if (string.IsNullOrEmpty(searchDecorator.TextInName) == false)
            {
                UserSettings.Instance.AddAutoCompleteSearch(searchDecorator.TextInName);
                UpdateAutoComplete();
            }
            if (string.IsNullOrEmpty(searchDecorator.TextInFiles) == false)
            {
                UserSettings.Instance.AddAutoCompleteSearch(searchDecorator.TextInFiles);
                UpdateAutoComplete();
            }
        }

        #endregion

        /// <summary>
        ///     Verifies that the user has set some search parameters.
        /// </summary>
        private bool HasSetSearchFilters()
        {
            // When looking at date, this is always set if the "All" checkbox is not checked.
            if (searchDecorator.AllDates == false)
            {
                // Returns at the first filter that narrows the search, so the checks after it are
                // skipped.
                return true;
            }

            // When choosing some cabinets but not all of them.
            if (searchDecorator.SelectedCabinets.Count > 0 && searchDecorator.SelectedCabinets.Count < searchDecorator.AllCabinets.Count)
            {
                // A selection of 3 out of 5 cabinets counts as a filter, while selecting none or
                // all 5 falls through to the next check.
                return true;
            }

            // Text in filename or document name.
            if (searchDecorator.TextInName.Trim() != string.Empty)
            {
                // Trim is called on the text directly, so TextInName and TextInFiles must not be
                // null here.
                return true;
            }
            if (searchDecorator.TextInFiles.Trim() != string.Empty)
            {
                return true;
            }

            // When choosing drawers but not folders or documents,
            // when choosing folders but not drawers or documents, or
            // when choosing documents but not drawers or folders.
            if ((searchDecorator.IncludeDrawers == true ||
                searchDecorator.IncludeFolders == true ||
                searchDecorator.IncludeFiles) &&
                !(searchDecorator.IncludeDrawers == true &&
                searchDecorator.IncludeFolders == true &&
                searchDecorator.IncludeFiles == true))
            {
                // True when one or two of the three kinds are ticked; ticking none or all three
                // falls through.
                return true;
            }

            // When choosing some users but not all
            if (searchDecorator.SelectedUsers.Count > 0 && searchDecorator.SelectedUsers.Count < searchDecorator.AllUsers.Count)
            {
                return true;
            }

            // If a profile was set
            foreach (AldenoAttribute a in searchDecorator.Profile.Attributes)
            {
                // Any attribute with a non-blank value counts as a filter; every Value must be
                // non-null for Trim.
                if (a.Value.Trim() != string.Empty)
                {
                    return true;
                }
            }

            // Reached only when no check above found a narrowing filter.
            return false;
        }

        #region Events
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // Dates are normalized and the model prepared before the check, so the check sees
            // final values; the texts go into autocomplete even when the search is then rejected.
            ResetInvalidDates();

            searchDecorator.PrepareSearchValues();
            AddTextToAutoComplete();

            if (this.HasSetSearchFilters() == false)
            {
                MessageBox.Show(StringExt.GetStringFromResource("UserControlAdvancedSearchRefineSearch"), StringExt.GetStringFromResource("UserControlAdvancedSearchRefineSearchTitle"));
            }
            else
            {
                if (CloseOutAction != null)
                {
                    CloseOutAction(true);
                }
            }                
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        private void Users_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            lstUsers.SelectAll();
        }

        private void Users_SelectNone_Click(object sender, RoutedEventArgs e)
        {
            lstUsers.UnselectAll();
        }

        private void Cabinets_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            lstCabinets.SelectAll();
        }

        private void Cabinets_SelectNone_Click(object sender, RoutedEventArgs e)
        {
            lstCabinets.UnselectAll();
        }

        private void AllDates_Checked(object sender, RoutedEventArgs e)
        {
            // While "All" is checked the date range cannot be edited; HasSetSearchFilters treats
            // an unchecked "All" as a filter.
            dpnlDateRange.IsEnabled = false;
        }

        private void AllDates_Unchecked(object sender, RoutedEventArgs e)
        {
            dpnlDateRange.IsEnabled = true;
        }
        
        #endregion
    }
}
