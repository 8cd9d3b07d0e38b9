/*
 * Pairs one profile attribute with the route field chosen to fill it, offering the route form's
 * text fields plus an N/A entry as choices.
 */
namespace ZonalOCR.Models
{
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Collections.Generic;

    using global::DataAccess.EntityModel;

    using weldeRel.Data.Profiling;

    public class RouteProfileFieldView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RouteProfileFieldView(Route route, AldenoAttribute attribute)
        {
            this.route = route;
            this.attribute = attribute;
            // The first RouteField linked to this attribute, if there is one, gives the starting
            // selection.
            var routeField = route.RouteFields.Where(rf => rf.AttributeId == attribute.AttributeID).FirstOrDefault();
            if (routeField != null)
            {
                // Match by Id against the choice list so that the selected item is an element of
                // Fields. If nothing is linked, or the stored field is not among the form's text
                // fields, the N/A entry at index 0 is chosen.
                var field = Fields.Where(f => f.Id == routeField.Field.Id).FirstOrDefault();
                Field = (field == null) ? Fields.First() : field;
            }
            else
            {
                Field = Fields.First();
            }
        }

        public string AttributeName { get { return attribute.DisplayName; } }
        public long AttributeId { get { return attribute.AttributeID; } }
        /// <summary>
        /// A value of -1 means the N/A placeholder is selected.
        /// </summary>
        public int FieldId { get { return Field.Id; } }

        Field field;
        public Field Field
        {
            get { return field; }
            set
            {
                field = value;
                NotifyPropertyChanged("Field");
            }
        }

        ObservableCollection<Field> fields;
        public ObservableCollection<Field> Fields
        {
            get
            {
                if (fields == null)
                {
                    // Built once on first read, which the constructor triggers, so
                    // route.Form.TextFields must be available then. The N/A placeholder with Id -1
                    // comes first, so Fields.First() returns it. Union also drops duplicate
                    // entries.
                    IEnumerable<Field> query = new List<Field> { new Field { Name = "N/A", Id = -1 } }.Union(route.Form.TextFields);

                    fields = new ObservableCollection<Field>();

                    query.ToList().ForEach(item => fields.Add(item));
                }
                return fields;
            }
        }

        Route route;
        AldenoAttribute attribute;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
