/*
 * Wraps a Route entity for binding. Almost every property reads or writes a column of that entity
 * directly, then raises PropertyChanged for itself and for the derived Title, Caption or
 * validation flags it affects. Title and Caption build display text from RouteType, ActionType and
 * SearchMethod. The constructor wraps each text field of the route's form, and each given profile,
 * in child views and listens to them, so a change in any child re-raises Caption. Changing
 * ActionType or AldenoRouteId also sends an AldenoRouteChanged message through the MVVM Light
 * default messenger. With the parameterless constructor the route is null, and Title returns an
 * empty string.
 */
using ZonalOCR.Constants;
using ZonalOCR.Converters;
using ZonalOCR.Validation;
using System.Collections.Generic;
using System.Linq;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using ZonalOCR.Common;
using BusinessLogic.Enums;
using weldeRel.Data.Profiling;
using DataAccess.EntityModel;
using ZonalOCR.Messaging;
using GalaSoft.MvvmLight.Messaging;

namespace ZonalOCR.Models
{
    public class RouteView : INotifyPropertyChanged
    {
        Route route;
        public event PropertyChangedEventHandler PropertyChanged;

        public RouteView()
        {
        }
         

        public RouteView(Route route, IEnumerable<AldenoProfile> profiles)
        {
            this.route = route;
            // One RouteFieldView per text field of the route's form; ToList fixes the set, so the
            // subscriptions below cover each item created here.
            FormFields = route.Form.TextFields.Select(f => new RouteFieldView(route, f)).ToList();
            foreach(RouteFieldView field in FormFields)
            {
                field.PropertyChanged += field_PropertyChanged;
            }
            // Profiles follow the same pattern: each wrapper gets the route and one profile, and
            // its changes feed Caption.
            Profiles = profiles.Select(p => new RouteProfileView(route, p)).ToList();
            foreach (RouteProfileView profile in Profiles)
            {
                profile.PropertyChanged += profile_PropertyChanged;
            }
            // Starts empty; the list of start locations is filled from outside and is read only to
            // turn AldenoRouteId into a name.
            AldenoRoutes = new ObservableRangeCollection<AldenoRoute>();
        }
        void profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a profile wrapper re-raises Caption, because the
            // ByProfileFields caption lists fields of the selected profile.
            NotifyPropertyChanged("Caption");
        }
        void field_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Checked form fields appear in the ByFormFields caption, so any field change
            // re-raises Caption.
            NotifyPropertyChanged("Caption");
        }

        public Route Route { get { return route; } }
        /// <summary>
        /// Casts the raw RouteTypeId; an id with no matching member still casts, and then falls to
        /// the default branches in Title and Caption.
        /// </summary>
        public RouteType RouteType { get { return (RouteType)route.RouteTypeId; } }
        public Form Form { get { return route.Form; } }

        #region Visual Properties

        public string Title
        {
            get
            {
                // A route built by the parameterless constructor has no entity, so Title yields an
                // empty string for it.
                if (route == null)
                {
                    return "";
                }
                switch (RouteType)
                {
                    case RouteType.Cabinet:  return "Start";
                    case RouteType.Drawer:
                    case RouteType.Folder:
                        // The type name is lower-cased; for example, a Drawer with ActionType
                        // Create gives "Create drawer".
                        string entity = RouteType.ToString().ToLower();
                        string actionDescription = "";
                        switch (ActionType)
                        {
                            case ActionType.Create: actionDescription = string.Format("Create {0}", entity); break;
                            case ActionType.ExactLocation: actionDescription = string.Format("Select {0} by exact location", entity); break;
                            case ActionType.Find:
                                string describeSearchMethod = "";
                                // A SearchMethod with no case here leaves the description empty,
                                // giving for example "Find folder " with a trailing space.
                                switch (SearchMethod)
                                {
                                    case SearchMethod.ByName: describeSearchMethod = "by name"; break;
                                    case SearchMethod.ByFormFields: describeSearchMethod = "by name with fields"; break;
                                    case SearchMethod.ByProfileFields: describeSearchMethod = "by profile fields"; break;
                                }
                                actionDescription = string.Format("Find {0} {1}", entity, describeSearchMethod); break;
                        }
                        // An ActionType with no case here returns an empty string.
                        return actionDescription;
                    case RouteType.Store: return "Store";
                    case RouteType.Default: return "Default";
                    default: return "";
                }
            }
        }

        public string Caption
        {
            get
            {
                switch (RouteType)
                {
                    case RouteType.Cabinet:
                        // If no loaded start location matches AldenoRouteId, FirstOrDefault gives
                        // null and the quotes are left empty.
                        return string.Format("Start in \"{0}\""
                            , AldenoRoutes.Where(x => x.Id == AldenoRouteId).Select(x => x.Name).FirstOrDefault());
                    case RouteType.Drawer:
                    case RouteType.Folder:
                        // Unlike Title, this keeps the type name's capitals; for example, a drawer
                        // named Invoices with Create gives Create Drawer "Invoices".
                        string entity = RouteType.ToString();
                        string actionDescription = "";
                        switch (ActionType)
                        {
                            case ActionType.Create:
                                actionDescription = string.Format("Create {0} \"{1}\"", entity, Name);
                                break;
                            case ActionType.ExactLocation:
                                // A drawer shows the name of the loaded start location that
                                // matches AldenoRouteId, while a folder shows its Path.
                                actionDescription = string.Format("Select {0} by exact location \"{1}\"", entity,
                                    RouteType == RouteType.Drawer
                                    ? AldenoRoutes.Where(x => x.Id == AldenoRouteId).Select(x => x.Name).FirstOrDefault()
                                    : Path);
                                break;
                            case ActionType.Find:
                                string describeSearchMethod = "";
                                switch (SearchMethod)
                                {
                                    case SearchMethod.ByName:
                                        describeSearchMethod = string.Format("named \"{0}\"", Name); break;
                                    case SearchMethod.ByFormFields:
                                        // With fields A and B checked this gives "by name with
                                        // fields [A, B]"; with none checked, the "[]" is removed
                                        // and Trim drops the trailing space, leaving "by name with
                                        // fields".
                                        describeSearchMethod = string.Format("by name with fields [{0}]",
                                            string.Join(", ", FormFields.Where(f => f.IsChecked).Select(f => f.Name)))
                                            .Replace("[]", "").Trim(); 
                                        break;
                                    case SearchMethod.ByProfileFields:
                                        // Lists attribute names of the selected profile's fields
                                        // whose FieldId is above zero; the same "[]" removal
                                        // applies when there are none.
                                        describeSearchMethod = string.Format("by profile fields [{0}]",
                                            string.Join(", ", ProfileFields.Where(f => f.FieldId > 0).Select(f => f.AttributeName)))
                                            .Replace("[]", "").Trim(); ;
                                        break;
                                }
                                actionDescription = string.Format("Find {0} {1}", entity, describeSearchMethod); break;
                        }
                        return actionDescription;
                    case RouteType.Store: return "Store";
                    // The doubled quotes in the verbatim string print as ordinary quotes around
                    // Path.
                    case RouteType.Default: return string.Format(@"Default: If the specified location is not found, store in ""{0}""", Path);
                    default: return "";
                }
            }
        }


        public string Name
        {
            get { return route.Name; }
            // Caption quotes the name for Create and ByName, so Caption is raised too.
            set { route.Name = value; NotifyPropertyChanged("Name"); NotifyPropertyChanged("Caption"); }
        }


        #endregion

        #region Action Properties
        public ActionType ActionType { 
            get { return (ActionType) route.ActionTypeId; }
            set {
                // Read before overwriting so the message can carry both the old and the new
                // action.
                ActionType _actionTypeOld = (ActionType)route.ActionTypeId;
                route.ActionTypeId = (int)value;
                NotifyPropertyChanged("ActionType");
                NotifyPropertyChanged("Caption");
                // Title describes the action as well, so it is raised alongside Caption.
                NotifyPropertyChanged("Title");

                // The same AldenoRouteId is passed as both old and new, which marks this message as
                // an action change, not a location change.
                Messenger.Default.Send(new AldenoRouteChanged(AldenoRouteId, AldenoRouteId, RouteType, _actionTypeOld, value));
            }
        }

        public SearchMethod SearchMethod
        {
            // A null SearchMethodId becomes 0 before the cast.
            get { return (SearchMethod)route.SearchMethodId.GetValueOrDefault(); }
            set
            {
                route.SearchMethodId = (int)value;
                NotifyPropertyChanged("SearchMethod");
                NotifyPropertyChanged("Caption");
                NotifyPropertyChanged("Title");
            }
        }

        public string Path
        {
            get { return route.Path; }
            set
            {
                route.Path = value;
                NotifyPropertyChanged("Path");
                // Caption shows Path for folders selected by exact location and for Default
                // routes.
                NotifyPropertyChanged("Caption");
            }
        }

        #region Start
        /// <summary>
        /// Get-only, so callers fill or refresh this same instance rather than replacing it.
        /// </summary>
        public ObservableRangeCollection<AldenoRoute> AldenoRoutes { get; }
        public long AldenoRouteId
        {
            // A null id reads as 0, which matches no start location unless one has Id 0.
            get { return route.AldenoRouteId.GetValueOrDefault(); }
            set
            {
                // Kept as nullable so the message reports null when no location was set before.
                long? aldenoRouteIdOld = route.AldenoRouteId;
                route.AldenoRouteId = value;
                NotifyPropertyChanged("AldenoRouteId");
                NotifyPropertyChanged("Caption");

                // Uses the three-argument form, with the previous and new ids and no action types.
                Messenger.Default.Send(new AldenoRouteChanged(aldenoRouteIdOld, value, RouteType));
            }
        }
        #endregion

        #region Drawer/Folder
        public IEnumerable<RouteFieldView> FormFields { get; set; }
        public long ProfileId
        {
            get { return route.ProfileId.GetValueOrDefault(); }
            set
            {
                // ProfileId also selects which profile's fields ProfileFields returns.
                route.ProfileId = value;
                NotifyPropertyChanged("ProfileId");
                NotifyPropertyChanged("Caption");
            }
        }
        public IEnumerable<RouteProfileView> Profiles { get; set; }
        public IEnumerable<RouteProfileFieldView> ProfileFields
        {
            get {
                // Flattens the fields of profiles whose Id equals ProfileId into a new list on
                // each read; with no match, for example ProfileId 0 from a null column, the list
                // is empty.
                return Profiles.Where(p => p.Id == ProfileId)
                    .SelectMany(p => p.ProfileFields).ToList();
            }
        }
        #endregion

        #region Drawer (Find)

        public bool RecursiveSearch
        {
            get { return route.RecursiveSearch.GetValueOrDefault(); }
            set { route.RecursiveSearch = value; NotifyPropertyChanged("RecursiveSearch"); }
        }

        public bool CreateNonExistent
        {
            get { return route.CreateNonExistent.GetValueOrDefault(); }
            set { route.CreateNonExistent = value; NotifyPropertyChanged("CreateNonExistent"); }
        }

        public bool SaveProfileFieldsInDrawer
        {
            get { return route.SaveProfileFieldsInDrawer.GetValueOrDefault(); }
            set { route.SaveProfileFieldsInDrawer = value; NotifyPropertyChanged("SaveProfileFieldsInDrawer"); }
        }

        public string DefaultName
        {
            get { return route.DefaultName; }
            // IsDrawerNameCorrect is derived from DefaultName, so bindings on it are told to
            // re-read.
            set { route.DefaultName = value; NotifyPropertyChanged("DefaultName"); NotifyPropertyChanged("IsDrawerNameCorrect"); }
        }
        #endregion

        #region Store

        public string RenameTemplate
        {
            get { return route.RenameTemplate; }
            set { route.RenameTemplate = value; NotifyPropertyChanged("RenameTemplate"); NotifyPropertyChanged("IsRenameTemplateCorrect"); }
        }

        public bool IsRenameTemplateCorrect
        {
            get {
                // True when isStrCorrect returns false for the template, that is, when a % remains
                // after every known %FieldName% key is removed.
                return !isStrCorrect(route.RenameTemplate);
            }
        }

        public bool IsRenameFileRequired
        {
            get { return route.IsRenameFileRequired.GetValueOrDefault(); }
            set {
                route.IsRenameFileRequired = value;
                NotifyPropertyChanged("IsRenameFileRequired");
            }
        }

        public bool StoreAsNewVersion
        {
            get { return route.StoreAsNewVersion; }
            set {
                route.StoreAsNewVersion = value;
                NotifyPropertyChanged("StoreAsNewVersion");
            }
        }

        public bool UpdateProfile
        {
            get { return route.UpdateProfile; }
            set
            {
                route.UpdateProfile = value;
                NotifyPropertyChanged("UpdateProfile");
            }
        }

        private bool isStrCorrect(string inputStr)
        {
            // With no form, no text fields or an empty input, the check returns true without
            // scanning.
            if (Form == null || Form.Fields == null || Form.TextFields.Count() == 0 || string.IsNullOrEmpty(inputStr)) return true;
        
            string str = string.Copy(inputStr);
            //replace all correct keys with empty string
            foreach (global::DataAccess.EntityModel.Field field in Form.TextFields)
            {
                // For example, with text fields Name and Date, "%Name%_%Date%" reduces to "_" and
                // returns true, while "%Nmae%" keeps its percent signs and returns false; matching
                // is case-sensitive.
                str = str.Replace("%" + field.Name + "%", "");
            }
            //if user input contains "%", because all keys was replaced to empty string, that key not exist in list.
            if (str.Contains("%"))
            {
                return false;
            }
            return true;
        }

        public bool IsDrawerNameCorrect
        {
            get
            {
                // Applies the same negated check to DefaultName instead of the rename template.
                return !isStrCorrect(route.DefaultName);
            }
        }

        #endregion

        #endregion

        #region Save Properties
        public int Index
        {
            // A null Index reads as 0.
            get { return route.Index.GetValueOrDefault(); }
            set
            {
                route.Index = value;
                NotifyPropertyChanged("Index");
            }
        }

        public bool IsEnabled
        {
            get { return route.IsEnabled; }
            set
            {
                route.IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region extensions
        public bool IsCabinet
        {
            // Compares the raw id, so these flags work even when RouteTypeId holds no named
            // RouteType.
            get { return route.RouteTypeId == (int)RouteType.Cabinet; }
        }

        public bool IsDrawer
        {
            get { return route.RouteTypeId == (int)RouteType.Drawer; }
        }

        public bool IsFolder
        {
            get { return route.RouteTypeId == (int)RouteType.Folder; }
        }

        public bool IsStore
        {
            get { return route.RouteTypeId == (int)RouteType.Store; }
        }

        public bool IsDefault
        {
            get { return route.RouteTypeId == (int)RouteType.Default; }
        }

        public bool IsDrawerOrFolder
        {
            get { return IsDrawer || IsFolder; }
        }
        #endregion

        private void NotifyPropertyChanged(String propertyName)
        {
            // The null check lets setters run when nothing has subscribed yet.
            if (PropertyChanged != null){
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            } 
        }
    }
}
