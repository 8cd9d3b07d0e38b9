/*
 * Converts a form entity to a serializable shape, swapping its profile id for the profile's
 * display name and wrapping its fields, template images and routes. Import rebuilds the entity in
 * order: resolve or create the profile by name, add fields, sync the profile, add images, then
 * convert routes, collecting route failures instead of stopping.
 */
using BusinessLogic.Profile;
using DataAccess.EntityModel;
using DataTransmission.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataTransmission.DTO
{
    public class Form : DataTransferObject<DataAccess.EntityModel.Form>
    {
        public Form()
        {
        }

        public Form(DataAccess.EntityModel.Form form) : base(form)
        {
            // With no profile id, or no profile found, the form's own name stands in as
            // ProfileName, so import will look up or create a profile with that name.
            var profile = form.ProfileId.HasValue ? ProfileAccessorManager.GetInstance().GetProfileById(form.ProfileId.Value) : null;
            this.ProfileName = profile != null ? profile.DisplayName : form.Name;
            this.Fields = form.Fields.Select(f => new Field(f)).ToList();
            this.TemplateImages = form.TemplateImages.Select(ti => new TemplateImage(ti)).ToList();
            this.Routes = form.Routes.Select(r => new Route(r)).ToList();

        }

        public string ProfileName { get; set; }

        public string Name { get; set; }

        public bool? CheckedAutomatedRouting { get; set; }

        public int OcrMode { get; set; }

        public virtual IEnumerable<Field> Fields { get; set; }
        public virtual IEnumerable<TemplateImage> TemplateImages { get; set; }
        public virtual IEnumerable<Route> Routes { get; set; }

        /// <summary>
        /// Puts the first account route first, then the rest sorted by type id and index; further
        /// account routes are left out. E.g. account, 3/1, 2/0, 3/0 (type/index) gives account,
        /// 2/0, 3/0, 3/1.
        /// </summary>
        private IEnumerable<Route> GetOrderedRoutes(IEnumerable<Route> routes)
        {
            List<Route> orderedRoutes = new List<Route>();

            //accounts go first because to search a cabinet, we need to know the parent account
            Route account = routes.Where(r => r.RouteTypeId == (int)BusinessLogic.Enums.RouteType.Account).FirstOrDefault();
            if (account != null)
            {
                orderedRoutes.Add(account);
            }

            var res = routes.Where(r => r.RouteTypeId != (int)BusinessLogic.Enums.RouteType.Account).OrderBy(r=>r.RouteTypeId).ThenBy(r=>r.Index);

            orderedRoutes.AddRange(res);

            return orderedRoutes;
        }

        public ImportFormResult ToEntityObject()
        {
            List<Exception> exceptions = new List<Exception>();
            // Creates the entity and copies properties that match by name and type; the
            // collections are filled below.
            DataAccess.EntityModel.Form entityObject = base.ToEntityObject();
            var profileManager = ProfileAccessorManager.GetInstance();
            // Profiles are matched by display name, first match wins; a missing one is created and
            // saved so its ProfileID can be stored on the form.
            var aldenoProfile = profileManager.GetAllProfiles(true).FirstOrDefault(p => p.DisplayName == this.ProfileName);
            if (aldenoProfile == null)
            {
                aldenoProfile = new weldeRel.Data.Profiling.AldenoProfile { DisplayName = this.ProfileName };
                profileManager.SaveProfile(aldenoProfile);
            }
            entityObject.ProfileId = (int)aldenoProfile.ProfileID;
            foreach (var field in Fields)
            {
                entityObject.Fields.Add(field.ToEntityObject());
            }

            //fields must be created first because Route object reference them
            aldenoProfile = profileManager.SyncFormProfile(entityObject);

            //template images
            foreach (var templateImage in TemplateImages)
            {
                entityObject.TemplateImages.Add(templateImage.ToEntityObject());
            }

            // Null for the first route, so only later routes receive the route converted before
            // them.
            DTO.Route previousRoute = null;
            //routes must be created last because they reference Fields
            foreach (var route in GetOrderedRoutes(this.Routes))
            {
                DataAccess.EntityModel.Route entityRoute = null;
                try
                {
                    entityRoute = route.ToEntityObject(entityObject.TextFields, previousRoute);
                }
                catch (RoutingImportException ex)
                {
                    // Only RoutingImportException is caught: the failure is kept for the result,
                    // automated routing is turned off, and a bare route with just the type id is
                    // added so the route still appears; other exceptions end this form's import.
                    exceptions.Add(ex);
                    entityObject.CheckedAutomatedRouting = false;
                    entityRoute = new DataAccess.EntityModel.Route { RouteTypeId = route.RouteTypeId };
                }
                entityObject.Routes.Add(entityRoute);
                // The previous DTO route, not the entity route, is passed on; a resolved account or
                // cabinet route has set its AldenoRouteId to this system's id.
                previousRoute = route;
            }
            return new ImportFormResult(entityObject, exceptions);
        }
    }
}
