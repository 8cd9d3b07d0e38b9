using System.ComponentModel;
using weldeRel.Data.Profiling;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// An index attribute of a profile as a grid row or an editor's field. The row shows, and the
    /// editor changes, the wrapped attribute.
    /// </summary>
    public class AldenoAttributeModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public AldenoAttributeModel()
            : this(new AldenoAttribute())
        {
        }

        public AldenoAttributeModel(AldenoAttribute attribute)
        {
            Attribute = attribute;
        }

        public AldenoAttribute Attribute { get; private set; }

        public long AttributeID => Attribute.AttributeID;

        public string DisplayName
        {
            get { return Attribute.DisplayName; }
            set
            {
                if (Attribute.DisplayName != value)
                {
                    Attribute.DisplayName = value;
                    Changed("DisplayName");
                }
            }
        }

        public string Value
        {
            get { return Attribute.Value; }
            set
            {
                if (Attribute.Value != value)
                {
                    Attribute.Value = value;
                    Changed("Value");
                }
            }
        }

        public AldenoAttributeType Type
        {
            get { return Attribute.Type; }
            set
            {
                if (Attribute.Type != value)
                {
                    Attribute.Type = value;
                    Changed("Type");
                }
            }
        }

        public bool Required
        {
            get { return Attribute.Required; }
            set
            {
                if (Attribute.Required != value)
                {
                    Attribute.Required = value;
                    Changed("Required");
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
