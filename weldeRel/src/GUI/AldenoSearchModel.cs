namespace weldeRel.GUI
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Data;

    using Data.Profiling;

    using GUI.Client;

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

        public List<AldenoCabinet> AllCabinets { get; set; } = new List<AldenoCabinet>();

        public List<AldenoCabinet> SelectedCabinets { get; set; } = new List<AldenoCabinet>();

        public List<AldenoUser> AllUsers { get; set; } = new List<AldenoUser>();

        public List<AldenoUser> SelectedUsers { get; set; } = new List<AldenoUser>();

        public List<AldenoSearchProfile> AllProfiles { get; set; } = new List<AldenoSearchProfile>();

        /// <summary>
        /// The cabinet a quick search is narrowed to; SelectedDoc narrows it further to a folder.
        /// </summary>
        public AldenoCabinet SelectedCabinet { get; set; }

        public AldenoDoc SelectedDoc { get; set; }

        private List<AldenoAttributeModel> _attributeDecorators = new List<AldenoAttributeModel>();

        /// <summary>
        /// The profile searched by; its attributes' values are the values searched for.
        /// </summary>
        public AldenoSearchProfile Profile
        {
            get { return _search.Profile ?? (_search.Profile = new AldenoSearchProfile()); }
            set
            {
                _search.Profile = value;
                _attributeDecorators = (value != null && value.Attributes != null ? value.Attributes : new List<AldenoAttribute>())
                    .ConvertAll(a => new AldenoAttributeModel(a));
                Changed("Profile");
                Changed("AttributeDecorators");
            }
        }

        public List<AldenoAttributeModel> AttributeDecorators => _attributeDecorators;

        /// <summary>
        /// Selects the cabinets of AllCabinets that the search names (all of them when it names
        /// none).
        /// </summary>
        public void SetSelectedCabinets()
        {
            List<long> ids = _search.CabinetIDs ?? new List<long>();
            SelectedCabinets = ids.Count == 0 ? new List<AldenoCabinet>(AllCabinets) : AllCabinets.FindAll(c => ids.Contains(c.CabinetID));
            Changed("SelectedCabinets");
        }

        public void SetSelectedUsers()
        {
            List<long> ids = _search.UserIDs ?? new List<long>();
            SelectedUsers = ids.Count == 0 ? new List<AldenoUser>(AllUsers) : AllUsers.FindAll(u => ids.Contains(u.UserID));
            Changed("SelectedUsers");
        }

        /// <summary>
        /// Selects the cabinet of AllCabinets that the quick search is narrowed to.
        /// </summary>
        public void SetSelectedItem()
        {
            SelectedCabinet = AllCabinets.FirstOrDefault(c => c.CabinetID == _search.CabinetID);
        }

        /// <summary>
        /// True when some attribute of the profile has a value to search for.
        /// </summary>
        public bool HasAttributesToFilter()
        {
            return _attributeDecorators.Any(a => !string.IsNullOrWhiteSpace(a.Value));
        }

        /// <summary>
        /// Searches every attribute of every profile.
        /// </summary>
        public void LoadAllProfileAttributes()
        {
            AldenoSearchProfile all = GuiServer.Call("AldenoSearchModel", c => c.SearchGetAllAttributesInProfile(), null);
            if (all != null)
                Profile = all;
        }

        /// <summary>
        /// Puts the choices of the form into the search: the selected cabinets and users (none
        /// when all are selected), the location, and the attribute values.
        /// </summary>
        public void PrepareSearchValues()
        {
            _search.CabinetIDs = SelectedCabinets.Count == AllCabinets.Count ? new List<long>() : SelectedCabinets.ConvertAll(c => c.CabinetID);
            _search.UserIDs = SelectedUsers.Count == AllUsers.Count ? new List<long>() : SelectedUsers.ConvertAll(u => u.UserID);
            _search.CabinetID = SelectedCabinet != null ? SelectedCabinet.CabinetID : 0;
            _search.DocID = SelectedDoc != null ? SelectedDoc.DocID : 0;
            if (_search.Profile != null)
                _search.Profile.Attributes = _attributeDecorators.ConvertAll(a => a.Attribute);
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
            GuiServer.CallIn("AldenoSearchModel", "SaveSearch", client =>
            {
                AldenoSearch saved = client.UserSaveSearch(_search);
                if (saved != null)
                    Search = saved;
                SetBackupSearchToCurrentSearch();
            });
        }

        public void DeleteSearch()
        {
            if (IsNewSearch)
                return;
            GuiServer.CallIn("AldenoSearchModel", "DeleteSearch", client => client.UserDeleteSearch(_search.SearchID));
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
