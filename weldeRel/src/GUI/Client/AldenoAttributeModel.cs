using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using weldeRel.Data;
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

        /// <summary>
        /// Shows a masked value (such as a currency) as it is, while it is edited.
        /// </summary>
        public bool ShowHiddenText
        {
            get { return Attribute.ShowHiddenText; }
            set { Attribute.ShowHiddenText = value; }
        }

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

        public string Name => Attribute.DisplayName;

        public string Language
        {
            get { return Attribute.Language; }
            set { Attribute.Language = value; Changed("Language"); }
        }

        /// <summary>
        /// The choices of a list attribute, one per line of its Data.
        /// </summary>
        public List<string> ListData
        {
            get { return (Attribute.Data ?? string.Empty).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries).ToList(); }
            set { Attribute.Data = string.Join("\r\n", value ?? new List<string>()); Changed("ListData"); Changed("ListDataLinesSource"); }
        }

        /// <summary>
        /// ListData with an empty first choice, for a combo box that may be left blank.
        /// </summary>
        public List<string> ListDataLinesSource
        {
            get
            {
                var lines = new List<string> { string.Empty };
                lines.AddRange(ListData);
                return lines;
            }
        }

        /// <summary>
        /// The legacy drawer field an imported value maps onto.
        /// </summary>
        public DrawerField LegacyDrawerField { get; set; }

        /// <summary>
        /// Deletes the attribute on the server; false when it could not be deleted.
        /// </summary>
        public bool Delete()
        {
            return GuiServer.Call("AldenoAttributeModel", c => c.DocDeleteAttribute(AttributeID), false);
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
