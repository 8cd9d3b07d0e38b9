/*
 * Shows one profile with a RouteProfileFieldView for each of its attributes, all built against the
 * same route. The constructor subscribes to each child view's PropertyChanged and re-raises the
 * same property name from this object. As a result, a binding on the profile hears when any
 * attribute's Field selection changes.
 */
namespace ZonalOCR.Models
{
    using System.Linq;
    using System.ComponentModel;
    using System.Collections.Generic;

    using global::DataAccess.EntityModel;

    using weldeRel.Data.Profiling;

    public class RouteProfileView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RouteProfileView(Route route, AldenoProfile profile)
        {
            this.profile = profile;
            this.route = route;
            // ToList materializes the views, so the objects subscribed to below are the same ones
            // bindings later enumerate. A re-evaluated Select would create new, unsubscribed
            // views.
            ProfileFields = profile.Attributes.Select(a => new RouteProfileFieldView(route, a)).ToList();
            foreach (var field in ProfileFields)
            {
                field.PropertyChanged += new PropertyChangedEventHandler(profileField_PropertyChanged);
            }
        }

        void profileField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender becomes this profile view, so listeners cannot tell from the event alone
            // which attribute changed.
            NotifyPropertyChanged(e.PropertyName);
        }

        public long Id { get { return profile.ProfileID; } }
        public string Name { get { return profile.DisplayName; } }
        public IEnumerable<RouteProfileFieldView> ProfileFields { get; set; }

        AldenoProfile profile;
        Route route;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
