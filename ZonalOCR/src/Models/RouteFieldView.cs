/*
 * Presents one field as a checkable item for a route. The initial IsChecked comes from whether the
 * route already has a RouteField for this field's Id. After that, IsChecked is held only in this
 * view, and changing it does not touch route.RouteFields.
 */
namespace ZonalOCR.Models
{
    using System.ComponentModel;
    using System.Linq;

    public class RouteFieldView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RouteFieldView(global::DataAccess.EntityModel.Route route, global::DataAccess.EntityModel.Field field)
        {
            this.route = route;
            this.field = field;
            isChecked = route.RouteFields.Any(rf => rf.FieldId == field.Id);
        }

        public int RouteId { get { return route.Id; } }
        public int FieldId { get { return field.Id; } }
        /// <summary>
        /// Looked up again on every read, and null when the route has no entry for this field.
        /// </summary>
        public global::DataAccess.EntityModel.RouteField RouteField { get { return route.RouteFields.FirstOrDefault(f => f.FieldId == field.Id); } }
        public string Name { get { return field.Name; } }

        bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        global::DataAccess.EntityModel.Route route;
        global::DataAccess.EntityModel.Field field;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
