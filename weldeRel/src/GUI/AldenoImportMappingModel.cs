using System;
using System.Collections.Generic;
using System.ComponentModel;
using weldeRel.Data.Profiling;

namespace weldeRel.GUI
{
    /// <summary>
    /// Maps one profile attribute to a CSV column on a CSV import. Mappings lists the choices:
    /// [0] and [1] are the two special entries (for the drawer name and for "not mapped"), the
    /// rest the columns, as "[header]" or in column order. Samples shows values of the chosen
    /// column.
    /// </summary>
    public class AldenoImportMappingModel : INotifyPropertyChanged
    {
        private List<string> _mappings = new List<string>();
        private string _selectedMapping;
        private List<string> _samples = new List<string>();

        public AldenoImportMappingModel(AldenoAttribute attribute)
        {
            Attribute = attribute;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after SelectedMapping changes, with this model.
        /// </summary>
        public event Action<AldenoImportMappingModel> SelectedMappingChanged;

        public AldenoAttribute Attribute { get; private set; }

        public List<string> Mappings
        {
            get { return _mappings; }
            set
            {
                _mappings = value;
                Changed("Mappings");
            }
        }

        public string SelectedMapping
        {
            get { return _selectedMapping; }
            set
            {
                _selectedMapping = value;
                Changed("SelectedMapping");
                if (SelectedMappingChanged != null)
                {
                    SelectedMappingChanged(this);
                }
            }
        }

        public List<string> Samples
        {
            get { return _samples; }
            set
            {
                _samples = value;
                Changed("Samples");
            }
        }

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
