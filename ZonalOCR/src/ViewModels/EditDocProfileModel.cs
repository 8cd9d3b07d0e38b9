using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using weldeRel.Data.Profiling;
using weldeRel.GUI.Client;
using ZonalOCR.DataAccess;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// The profile part of the manual store dialog: the profile the document is stored with and the
    /// values of its attributes.
    /// </summary>
    public class EditDocProfileModel : ViewModelBase
    {
        private readonly IDataService dataService;
        private AldenoProfile profile;

        public EditDocProfileModel(IDataService dataService)
        {
            this.dataService = dataService;
            Profiles = new ObservableCollection<AldenoProfile>();
        }

        public ObservableCollection<AldenoProfile> Profiles { get; private set; }

        /// <summary>
        /// The chosen profile. A profile given from outside (the template's, with the recognised
        /// values) takes the place of the loaded entry with the same id, so its values are kept.
        /// </summary>
        public AldenoProfile Profile
        {
            get { return profile; }
            set
            {
                if (value != null)
                {
                    var loaded = Profiles.FirstOrDefault(p => p.ProfileID == value.ProfileID);
                    if (loaded != null && !ReferenceEquals(loaded, value))
                    {
                        Profiles[Profiles.IndexOf(loaded)] = value;
                    }
                }

                profile = value;
                RaisePropertyChanged(() => Profile);
                RaisePropertyChanged(() => Attributes);
            }
        }

        /// <summary>
        /// The profile's attributes as the editor shows them; edits go to the profile's attributes.
        /// </summary>
        public IEnumerable<AldenoAttributeModel> Attributes
        {
            get { return profile != null && profile.Attributes != null ? profile.Attributes.Select(a => new AldenoAttributeModel(a)).ToList() : null; }
        }

        /// <summary>
        /// Loads the store's profiles; runs on a worker thread, the list is filled on the UI thread.
        /// </summary>
        public void InitViewModel()
        {
            var profiles = dataService.GetProfiles().ToList();
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Profiles.Clear();
                foreach (var item in profiles)
                {
                    Profiles.Add(item);
                }
            });
        }
    }
}
