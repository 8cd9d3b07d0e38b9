namespace weldeRel.GUI
{
    using System.ComponentModel;
    using System.ServiceModel;

    using Commands;

    using Data;

    using Ext;

    using Util;

    /// <summary>
    /// View model of a search (advanced, quick or profile). It edits a working copy; a backup of
    /// the last saved state lets CancelSearchChanges undo the edits.
    /// </summary>
    public class AldenoSearchModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private AldenoSearch _search;

        private AldenoSearch _backupSearch;

        public AldenoSearchModel(SearchTypes searchType)
            : this(new AldenoSearch(), searchType)
        {
        }

        public AldenoSearchModel(AldenoSearch search, SearchTypes searchType)
        {
            _search = search ?? new AldenoSearch();
            SearchType = searchType;
            SetBackupSearchToCurrentSearch();
        }

        public AldenoSearch Search
        {
            get { return _search; }
            set
            {
                if (_search != value)
                {
                    _search = value;
                    Changed("Search");
                }
            }
        }

        public SearchTypes SearchType { get; set; }

        /// <summary>
        /// True until the search has been run once.
        /// </summary>
        public bool BrandNewSearch { get; set; }

        /// <summary>
        /// A search the server has not stored yet.
        /// </summary>
        public bool IsNewSearch => _search.SearchID <= 0;

        public bool IgnoreAttributes { get; set; }

        public string TextInName
        {
            get { return _search.TextInName; }
            set { _search.TextInName = value; Changed("TextInName"); }
        }

        public string TextInFiles
        {
            get { return _search.TextInFiles; }
            set { _search.TextInFiles = value; Changed("TextInFiles"); }
        }

        public string TextInAll
        {
            get { return _search.TextInAll; }
            set { _search.TextInAll = value; Changed("TextInAll"); }
        }

        public string QuickSearchCriteria
        {
            get { return _search.QuickSearchCriteria; }
            set { _search.QuickSearchCriteria = value; Changed("QuickSearchCriteria"); }
        }

        public bool IncludeDrawers
        {
            get { return _search.IncludeDrawers; }
            set { _search.IncludeDrawers = value; Changed("IncludeDrawers"); }
        }

        public bool IncludeFolders
        {
            get { return _search.IncludeFolders; }
            set { _search.IncludeFolders = value; Changed("IncludeFolders"); }
        }

        public bool IncludeFiles
        {
            get { return _search.IncludeFiles; }
            set { _search.IncludeFiles = value; Changed("IncludeFiles"); }
        }

        public bool AllDates
        {
            get { return _search.AllDates; }
            set { _search.AllDates = value; Changed("AllDates"); }
        }

        /// <summary>
        /// The current state becomes the one CancelSearchChanges returns to.
        /// </summary>
        public void SetBackupSearchToCurrentSearch()
        {
            _backupSearch = _search.Clone();
        }

        public void CancelSearchChanges()
        {
            if (_backupSearch != null)
                Search = _backupSearch.Clone();
        }

        /// <summary>
        /// Stores the search for the current user; the server's copy (with its SearchID) replaces
        /// the working copy.
        /// </summary>
        public void SaveSearch()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoSearch saved = client.UserSaveSearch(_search);
                    if (saved != null)
                        Search = saved;
                    SetBackupSearchToCurrentSearch();
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoSearchModel", "Failed to talk to server in SaveSearch");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        public void DeleteSearch()
        {
            if (IsNewSearch)
                return;
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    client.UserDeleteSearch(_search.SearchID);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoSearchModel", "Failed to talk to server in DeleteSearch");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
