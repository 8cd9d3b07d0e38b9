using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlQuickSearch.xaml
    /// </summary>
    public partial class UserControlQuickSearch
    {
        public Func<object> GetActiveItem;
        public AldenoSearchModel searchDecorator;
        public long lastSelectedSearchComboxIndex;

        /// <summary>
        /// Create a UserControlSearchArea.
        /// </summary>
        public UserControlQuickSearch()
        {
            InitializeComponent();

            txtSearch.Tag = "SearchDrawersFoldersAndFiles".GetStringFromResource();

            searchDecorator = new AldenoSearchModel(SearchTypes.QuickSearch);
            lastSelectedSearchComboxIndex = UserSettings.Instance.LastSelectedQuickSearchCriteria;
            // The stored criteria index is a long, so it is converted to int for SelectedIndex;
            // the same value is kept in lastSelectedSearchComboxIndex for the change check below.
            quickSearchComboBox.SelectedIndex = Convert.ToInt32(UserSettings.Instance.LastSelectedQuickSearchCriteria);
        }

        /// <summary>
        /// This retrieves the collection of search text from the UserSettings object.  The actual source
        /// is the SearchTextHistory.xml file.  This method also provides the source for the AutoCompleteBox
        /// </summary>
        public void UpdateAutoComplete()
        {
            txtSearch.ItemsSource = UserSettings.Instance.GetAutoCompleteSearch();
        }
        
        /// <summary>
        /// This method add text search to the AutocompleteBox as well as the SearchTextHistory.xml file as
        /// a more permanent data store.
        /// </summary>
        private void AddTextToAutoComplete()
        {
            // Empty text is never written to the history; after adding, the source is re-read so
            // the box shows the new entry.
            if (!string.IsNullOrEmpty(txtSearch.Text))
            {
                UserSettings.Instance.AddAutoCompleteSearch(txtSearch.Text);
                UpdateAutoComplete();
            }
        }

        public void SetCurrentLocationForSearch()
        {
            // Forces searching from the node or path provided; not from the search combo box
            cmbCabinets.SelectedIndex = cmbCabinets.Items.Count - 1;
            // The AutoCompleteBox keeps its TextBox in its template under the part name "Text"; it
            // is null before the template is applied, so focus is skipped then.
            TextBox txtControlTemplate = this.txtSearch.Template.FindName("Text", this.txtSearch) as TextBox;
            if (txtControlTemplate != null)
            {
                txtControlTemplate.Focus();
            }

            AnimateBorderHighlighting();
        }
 
        private void AnimateBorderHighlighting()
        {
            ColorAnimation colorAnim = new ColorAnimation();
            colorAnim.To = Colors.Orange;
            colorAnim.From = Colors.Transparent;
            colorAnim.AutoReverse = true;
            // AutoReverse makes the flash go out and back, so one highlight lasts about 0.66
            // seconds and ends on the From colour.
            colorAnim.Duration = TimeSpan.FromSeconds(.33);

            SolidColorBrush brush = this.FindResource("backGroundBrush") as SolidColorBrush;
            SolidColorBrush txtBrush = this.FindResource("txtBoxbackGroundBrush") as SolidColorBrush;

            //Change 1: BG Brush
            brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);

            //Change 2: TXTBox Brush
            colorAnim.From = Colors.White;
            txtBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);
        }

        public void SetSearchInProgress(bool searching)
        {
            pnlSearchInProgress.Visibility = searching ? Visibility.Visible : Visibility.Collapsed;
            pnlSearchButton.Visibility = searching ? Visibility.Collapsed : Visibility.Visible;

            // The panel holds the "Searching..." text, so a count under 2 means no GIF yet; this
            // keeps repeated calls from stacking images, and stopping removes only the GIF at
            // index 0.
            if (searching && pnlSearching.Children.Count < 2)
            { 
                Uri uri = new Uri("pack://application:,,,/selnoTo;component/Resource/searching.gif");
                pnlSearching.Children.Insert(0, new GifImage(uri));
            }
            else if (!searching && pnlSearching.Children.Count > 1)
                pnlSearching.Children.RemoveAt(0);
        }
        
        /// <summary>
        /// Set the Quick Search function view to correspond to the current folder location
        /// </summary>
        public void RefreshSearch(AldenoSearchModel decorator)
        {
            searchDecorator = decorator;

            RefreshCabinets();

            // Clears the old context so that setting DataContext again in LoadProfiles makes the
            // binding read the new values.
            cmbCabinets.DataContext = null;
            /* This is necessary because the LoadProfiles call below sets the DataContext later,
             * and for some reason, the DataBinding for SearchLocations doesn't get the newly
             * loaded value.
             */

            BackgroundWorker bw = new BackgroundWorker();
            // Server calls run on a worker thread; LoadProfiles applies its results through the
            // Dispatcher.
            bw.DoWork += (a, b) => LoadProfiles();
            bw.RunWorkerAsync();
        }

        #region Data Loading

        /// <summary>
        /// Populates the SearchLocations combo box from the saved cabinets.
        /// </summary>
        public void RefreshCabinets()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (a, b) => ReloadCabinetsFromServer();
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Loads the cabinets from the server, populates those cabinets into the Cabinet selecting dropdown,
        /// and sets the data binding on the cabinet picker combobox
        /// </summary>
        private void ReloadCabinetsFromServer()
        {
            List<AldenoCabinet> cabinets;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, GetCabinetsOption.AccessibleOnly));

                    // Cabinet list layout: "All Cabinets" with ID 0 first, accessible cabinets
                    // next, "Current Location" with ID -1 last. PerformSearch tells the two apart
                    // only by ID >= 0 versus < 0.
                    cabinets.Insert(0, new AldenoCabinet()
                    {
                        CabinetID = 0, // All Cabinets have a Specific Cabinet ID 
                        Name = "AllCabinets".GetStringFromResource()
                    });

                    //CabinetID = -1 is Current Location
                    cabinets.Add(new AldenoCabinet()
                    {
                        CabinetID = -1, // Current Location has a Specific Cabinet ID 
                        Name = "CurrentLocation".GetStringFromResource()
                    });

                    // Runs on the worker thread before the UI update is queued, so SelectedDoc and
                    // SelectedCabinet are already set when the lambda reads them.
                    searchDecorator.SelectedDoc = client.DocGetAldenoDoc(searchDecorator.Search.DocID);
                    searchDecorator.AllCabinets = cabinets;
                    searchDecorator.SetSelectedItem();

                    // Update the UI with the loaded cabinets
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Set ItemsSource for the cabinet picker
                        this.cmbCabinets.ItemsSource = cabinets;

                        // Order of precedence: a document location wins, then a remembered
                        // cabinet, and only then the default at index 0.
                        if (searchDecorator.SelectedDoc != null) // If SelectedDoc is set, we're browsing inside a cabinet, and the Current Location is in the list, so pick it first!
                            this.cmbCabinets.SelectedIndex = this.cmbCabinets.Items.Count - 1;
                        else if (searchDecorator.SelectedCabinet != null)
                            this.cmbCabinets.SelectedItem = searchDecorator.SelectedCabinet;
                        else this.cmbCabinets.SelectedIndex = 0;    // Default All Cabinets
                    }));
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("UserControlQuickSearch", "Failed to talk to server in ReloadCabinetsFromServer");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> e)
                {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                finally
                {
                    // client cannot be null here; Close runs, and then Dispose runs again as the
                    // using block ends.
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This method allows us to go back to the server and retrieve any new profile types and categories not
        /// currently shown in our custom search criteria.  This is done every time we click a folder.
        /// </summary>
        private void LoadProfiles()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // When not null, this profile holding all attributes is placed at index 0, so
                    // the "no profile" fallback below selects it.
                    var dummyProfile = client.SearchGetAllAttributesInProfile();
                    AldenoSearchProfile[] allProfiles = client.SearchGetAllProfiles();

                    if (allProfiles != null)
                    {
                        // Match up the previous search settings with the new attributes
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            searchDecorator.AllProfiles = new List<AldenoSearchProfile>(allProfiles);

                            if (dummyProfile != null)
                                searchDecorator.AllProfiles.Insert(0, dummyProfile);


                            cboProfiles.ItemsSource = searchDecorator.AllProfiles;
                            cboProfiles.DisplayMemberPath = "DisplayName";

                            // Profile is dereferenced inside the predicate, so a null Profile
                            // throws here; the general catch below only sees exceptions from the
                            // worker-side calls, not from this Dispatcher callback.
                            AldenoSearchProfile activeProfile = searchDecorator.AllProfiles.Find(p =>
                                                       searchDecorator.Profile.ProfileID == p.ProfileID);
                            if (activeProfile != null)
                            {
                                // Here is where we take the last search data and put it back in to the control
                                AldenoSearchProfile previousSearchProfile = searchDecorator.Search.ProfileFromXML();
                                if (previousSearchProfile != null)
                                {
                                    // Copies the last search values onto the new attributes by
                                    // AttributeID. New attributes stay empty, and previous
                                    // attributes that no longer exist are dropped.
                                    foreach (AldenoAttribute activeAttribute in activeProfile.Attributes)
                                    {
                                        foreach (var previousAttribute in previousSearchProfile.Attributes)
                                        {
                                            if (activeAttribute.AttributeID == previousAttribute.AttributeID)
                                                activeAttribute.Value = previousAttribute.Value;
                                        }
                                    }
                                }

                                searchDecorator.Profile = activeProfile;
                                cboProfiles.SelectedItem = activeProfile;
                            }
                            else
                            {
                                // If nothing matches, default to the no profile option
                                cboProfiles.SelectedIndex = 0;
                                searchDecorator.Profile = cboProfiles.SelectedItem as AldenoSearchProfile;
                            }

                            this.icProfileAttributes.ItemsSource = searchDecorator.AttributeDecorators;

                            // Resetting DataContext after it was cleared in RefreshSearch makes
                            // the location and text bindings pick up the reloaded model.
                            this.dpnlMain.DataContext = searchDecorator;

                            // Opens the filter area by itself only when restored values give
                            // something to filter.
                            if (searchDecorator.HasAttributesToFilter())
                                this.expQuickSearch.IsExpanded = true;

                        }));
                    }
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Failed to talk to server in LoadProfiles");
                    DebugLogger.WriteException(e);
                }
                catch (FaultException<AldenoServerError> e)
                {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                catch (Exception e) // Wildcard
                {
                    DebugLogger.WriteLine("UserControlAdvancedSearch", "Unhandled exception in LoadProfiles()");
                    DebugLogger.WriteException(e);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }
        #endregion

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshCabinets();
			UpdateAutoComplete();
            

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (a, b) => LoadProfiles();
            bw.RunWorkerAsync();

            // Attached after load so that filling cboProfiles does not count as a user choice.
            cboProfiles.SelectionChanged += Profiles_SelectionChanged;

            dpnlMain.DataContext = searchDecorator;

            var txt = txtSearch.GetUnderlyingTextBox();
            if (txt != null)
            {
                // Copies the hint from the AutoCompleteBox to its inner TextBox, which draws it.
                txt.Tag = txtSearch.Tag;
                txt.Padding = new Thickness(5, 3, 3, 3);
            }
        }

        /// <summary>
        /// When the user selects a new profile, update the list of attributes we can search on
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Profiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedProfile = cboProfiles.SelectedItem as AldenoSearchProfile;

            // Selecting the profile already active does nothing, so its entered values are kept.
            if (selectedProfile != null && selectedProfile.ProfileID != searchDecorator.Profile.ProfileID)
            {
                foreach (var newAttribute in selectedProfile.Attributes)
                {
                    // Obscured attributes show their text as typed, since this is search input and
                    // not a secret entry.
                    if (newAttribute.Type == AldenoAttributeType.Obscured)
                        newAttribute.ShowHiddenText = true;
                }
                this.searchDecorator.Profile = selectedProfile;

                this.icProfileAttributes.ItemsSource = searchDecorator.AttributeDecorators;
            }
        }

        private void PerformSearch(string criteria)
        {
            if (!string.IsNullOrEmpty(searchDecorator.TextInAll.Trim()))
			{
				AddTextToAutoComplete();
			}

            AldenoCabinet cabinet = cmbCabinets.SelectedItem as AldenoCabinet;

            if (cabinet != null)
            {
                // IDs 0 and up are All Cabinets or a real cabinet; setting DocID to 0 drops the
                // folder scope so the cabinet choice applies.
                if (cabinet.CabinetID >= 0)
                {
                    if (searchDecorator.SelectedDoc != null)
                        searchDecorator.SelectedDoc = new AldenoDirectory() { DocID = 0 };
                    searchDecorator.SelectedCabinet = cmbCabinets.SelectedItem as AldenoCabinet;
                }
                else
                {
                    // Current Location is selected, so select the active item!
                    SelectSearchActiveItem();
                }
            }

            // A collapsed filter area means the profile attributes are left out of the search.
            searchDecorator.IgnoreAttributes = !expQuickSearch.IsExpanded;
            searchDecorator.PrepareSearchValues();
            searchDecorator.QuickSearchCriteria = criteria;

            // Closes an empty filter area so later searches, and the UI, match what was really
            // filtered.
            if (expQuickSearch.IsExpanded && !searchDecorator.HasAttributesToFilter())
                expQuickSearch.IsExpanded = false;

            if (!expQuickSearch.IsExpanded)
                searchDecorator.LoadAllProfileAttributes();

            aldenoCommands.PerformQuickSearch.Execute(searchDecorator, this);
        }

        private void SelectSearchActiveItem()
        {
            if (GetActiveItem != null)
            {
                // This comes from the parent form or wrapper, which only knows this data
                object activeItem = GetActiveItem();

                if (activeItem != null)
                {
                    // Cabinets scope by cabinet, files by their parent folder, and everything else
                    // by its own document. The last branch throws if the item is none of these
                    // model types.
                    if (activeItem is AldenoCabinetModel)
                        searchDecorator.SelectedCabinet = (activeItem as AldenoCabinetModel).Cabinet;
                    else if (activeItem is AldenoFileModel)
                        searchDecorator.SelectedDoc = new AldenoDirectory() { DocID = (activeItem as AldenoFileModel).Doc.ParentID };
                    else
                        searchDecorator.SelectedDoc = (activeItem as AldenoDocModel).Doc;
                }
            }
        }
        #endregion

        #region These events store the index of the user's last set search criteria
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            //Perform search when Enter key is selected
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                PerformSearch(quickSearchComboBox.Text);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            
            PerformSearch(quickSearchComboBox.Text);
        }

        private void btnCancelSearch_Click(object sender, RoutedEventArgs e)
        {
            aldenoCommands.CancelSearch.Execute(null, this);
        }

        private void quickSearchComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing the stored index again resets it from UserSettings; nothing here writes a
            // new index back to UserSettings.
            if (quickSearchComboBox.SelectedIndex != lastSelectedSearchComboxIndex)
            {
                lastSelectedSearchComboxIndex = quickSearchComboBox.SelectedIndex;
            }
            else
                quickSearchComboBox.SelectedIndex = Convert.ToInt32(UserSettings.Instance.LastSelectedQuickSearchCriteria);
        }
        #endregion
    }
}
