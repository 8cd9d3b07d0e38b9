/*
 * Converts a filing route between its database entity and a portable form, and back. The export
 * constructor replaces local ids with names (the cabinet, an exact-location drawer and the
 * profile) and wraps each route field. ToEntityObject looks those names up again on the target
 * system and writes each id it finds into the new entity. For account and cabinet routes it also
 * writes the id into this DTO, so the next route can use it as its parent. A target that cannot be
 * found raises RoutingImportException, so callers must pass routes in order, each with the route
 * before it, along with the Field entities the route fields are mapped against.
 */
using BusinessLogic.Enums;
using DataAccess.EntityModel;
using DataTransmission.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataTransmission.DTO
{
    /// <summary>
    /// A filing step of a form, exported with target names and resolved again by name on import.
    /// </summary>
    public class Route : DataTransferObject<DataAccess.EntityModel.Route>
    {
        public Route() { }
        /// <summary>
        /// Cabinet and exact-location drawer targets get their names recorded; other route types keep only
        /// the copied AldenoRouteId.
        /// </summary>
        public Route(DataAccess.EntityModel.Route route) : base(route)
        {
            // The stored type id is cast straight to the enum; an id that matches no case falls to
            // default and records no name. Account routes are not given a name in this switch
            // either.
            switch ((RouteType)route.RouteTypeId)
            {
                case RouteType.Cabinet:
                    {
                        // A missing id looks up 0, which is expected to find nothing and leaves
                        // Name empty.
                        var cab =BusinessLogic.Cabinet.CabinetAccessorManager.GetInstance().GetById(route.AldenoRouteId ?? 0);
                        if (cab!=null)
                        {
                            Name = cab.Name;
                        }
                        break;
                    }
                case RouteType.Drawer:
                    {
                        // Drawer routes with any other action type keep Name unset, and
                        // ToEntityObject likewise skips the drawer lookup for them.
                        if (route.ActionTypeId == (int)ActionType.ExactLocation)
                        {
                            var drawer = BusinessLogic.Drawer.DrawerAccessorManager.GetInstance().GetDrawerById(route.AldenoRouteId ?? 0);
                           if (drawer!=null)
                            {
                                Name = drawer.DisplayName;
                            }                       
                        }
                        break;
                    }
                default:
                    break;
            }
            // ProfileName stays null when no profile is found, which later makes the Find branch
            // of ToEntityObject skip profile resolution.
            var profile = BusinessLogic.Profile.ProfileAccessorManager.GetInstance().GetProfileById(route.ProfileId ?? 0);
            if (profile!=null)
            {
                ProfileName = profile.DisplayName;
            }
            // Each stored route field is wrapped in its own DTO, keeping the source order.
            this.RouteFields = route.RouteFields.Select(rf => new RouteField(rf)).ToList();
        }

        public int RouteTypeId { get; set; }

        public int ActionTypeId { get; set; }

        public int? SearchMethodId { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
        public bool? RecursiveSearch { get; set; }
        public bool? CreateNonExistent { get; set; }

        public string DefaultName { get; set; }

        public int? Index { get; set; }

        public string ProfileName { get; set; }

        public long? AldenoRouteId { get; set; }
        public bool IsEnabled { get; set; }

        public bool? SaveProfileFieldsInDrawer { get; set; }
        public bool? IsRenameFileRequired { get; set; }
        public string RenameTemplate { get; set; }

        public bool StoreAsNewVersion { get; set; }

        public bool UpdateProfile { get; set; }

        public virtual IEnumerable<RouteField> RouteFields
        {
            get; set;
        }

        /// <summary>
        /// Resolves this route's target against the local system; "parent" is the route handled
        /// just before it.
        /// </summary>
        public DataAccess.EntityModel.Route ToEntityObject(IEnumerable<DataAccess.EntityModel.Field> fields, Route parent)
        {
            // The switch only fills AldenoRouteId. Every case that cannot resolve its target
            // throws RoutingImportException, which Form.ToEntityObject catches for each route in
            // turn.
            var entityObject = base.ToEntityObject();
            switch ((RouteType)RouteTypeId)
            {
                case RouteType.Account:
                    {
                        BusinessLogic.Account.AldenoAccount acc = null;
                        // Any lookup failure is reported as not found, so the original exception
                        // is lost.
                        try
                        {
                            acc = BusinessLogic.Account.AccountAccessorManager.GetInstance().GetByName(this.Name);
                        }
                        catch (Exception)
                        {
                            throw new RoutingImportException($"Account {this.Name} is not found");
                        }

                        // A null result gets the same message as a failed lookup, so the two cases
                        // cannot be told apart by the caller.
                        if (acc != null)
                        {
                            entityObject.AldenoRouteId = acc.Id;
                            // Storing the id on the DTO as well lets a cabinet route that follows
                            // find its parent account.
                            this.AldenoRouteId = acc.Id;
                        }
                        else
                        {
                            throw new RoutingImportException($"Account {this.Name} is not found");
                        }
                        break;
                    }
                case RouteType.Cabinet:
                    {
                        // The cabinet is searched inside an account only when the route just
                        // before it was an account route with an id.
                        int? parentAccountId = null;
                        if (parent != null)
                        {
                            if (parent.RouteTypeId == (int)RouteType.Account)
                            {
                                if (parent.AldenoRouteId.HasValue)
                                {
                                    // This id is the account resolved when the parent route was
                                    // imported.
                                    parentAccountId = (int)parent.AldenoRouteId;
                                }
                            }
                        }
                        // Example: routes Account "A" then Cabinet "C"; if A resolved to id 7, C
                        // is searched with parentAccountId 7. If the route before C was not an
                        // account route, null is passed.
                        var cabinet = BusinessLogic.Cabinet.CabinetAccessorManager.GetInstance().GetByName(this.Name, parentAccountId );
                        if (cabinet != null)
                        {
                            entityObject.AldenoRouteId = cabinet.CabinetID;
                            // A following exact-location drawer route reads this value as the id
                            // to search its drawer under.
                            this.AldenoRouteId = cabinet.CabinetID;
                        }
                        else
                        {
                            throw new RoutingImportException($"Cabinet {this.Name} is not found");
                        }
                        break;
                    }
                case RouteType.Drawer:
                    {
                        if (ActionTypeId == (int)ActionType.ExactLocation)
                        {
                            // parent must not be null here; a drawer route with no route before it
                            // fails.
                            var drawer = BusinessLogic.Drawer.DrawerAccessorManager.GetInstance().GetDrawerByName(this.Name, parent.AldenoRouteId ?? 0);
                            if (drawer!=null)
                            {
                                // The drawer's id is stored only on the entity; this DTO's
                                // AldenoRouteId is not updated, so a route after it sees whatever
                                // value the DTO already carried.
                                entityObject.AldenoRouteId = drawer.DocID;
                            }
                            else
                            {
                                throw new RoutingImportException($"Drawer {this.Name} is not found");
                            }
                        }
                        break;
                    }
                case RouteType.Default:
                    {
                        // A disabled default route is added without a target id and never fails
                        // the import.
                        if (IsEnabled)
                        {
                            // The path is tried as a drawer first and then as a folder.
                            weldeRel.Data.AldenoDoc linkedDoc = BusinessLogic.Drawer.DrawerAccessorManager.GetInstance().GetByPath(this.Path, false);
                            if (linkedDoc==null)
                            {
                                // Example: a path that exists only as a folder returns null from
                                // the drawer lookup, then the folder lookup finds it and its DocID
                                // is used.
                                linkedDoc = BusinessLogic.Folder.FolderAccessorManager.GetInstance().GetByPath(this.Path, false);
                            }
                            if (linkedDoc != null)
                            {
                                entityObject.AldenoRouteId = linkedDoc.DocID;
                            }
                            else
                            {
                                throw new RoutingImportException($"Default path '{this.Path}' is not found");
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
            weldeRel.Data.Profiling.AldenoProfile prof=null;
            IEnumerable<weldeRel.Data.Profiling.AldenoAttribute> attributes = new List<weldeRel.Data.Profiling.AldenoAttribute>();
            // The profile is resolved only for profile searches; otherwise the attribute list
            // stays empty and route fields get no attribute.
            if (ActionTypeId == (int)ActionType.Find)
            {
               // A profile name with no matching local profile leaves ProfileId untouched and the
               // attribute list empty, and raises no error.
               if (SearchMethodId==(int)SearchMethod.ByProfileFields && !string.IsNullOrEmpty(ProfileName))
                {
                     prof = BusinessLogic.Profile.ProfileAccessorManager.GetInstance().GetAllProfiles(true).FirstOrDefault(p => p.DisplayName == this.ProfileName);
                    if (prof!=null)
                    {
                        entityObject.ProfileId = prof.ProfileID;
                        attributes = prof.Attributes;
                    }
                }
            }

            foreach (var routeField in RouteFields)
            {
               // Every route field is resolved against the same form fields and the same attribute
               // list.
               entityObject.RouteFields.Add(routeField.ToEntityObject(fields, attributes));
            }

            // The returned entity is added to the form by the caller; it still needs its fields
            // and profile to be present for the routing to work.
            return entityObject;
        }
    }
}
