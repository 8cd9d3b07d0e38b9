/*
 * Works out which drawer or folder a form's file should be stored in by walking the form's routes
 * in a fixed order. GetOrderedRoutes builds that order. GetRoute then resolves the account, the
 * cabinet and each drawer or folder in turn, and each result becomes the parent of the next.
 * Lookups, searches and creation go through the account, cabinet, drawer and folder accessor
 * managers built in the constructor. When any step fails, the last ordered route is tried as an
 * enabled default path instead.
 */
using BusinessLogic.Account;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Enums;
using BusinessLogic.Folder;
using BusinessLogic.Helpers;
using DataAccess.EntityModel;
using weldeRel.Data;
using System.Collections.Generic;
using System.Linq;

namespace BusinessLogic
{
    public class RoutingManager
    {
        /// <summary>
        /// Route type IDs are compared against these values: 0 is a cabinet route, 1 a drawer
        /// route, and 2 (RouteIndexCabinet + 2) a folder route.
        /// </summary>
        private const int RouteIndexCabinet = 0;
        private const int RouteIndexDrawer = 1;
        /// <summary>
        /// GetRoute's loop stops this many entries before the end of the ordered list, so the last
        /// two routes are never resolved as drawers or folders. The very last one is the route
        /// DefineDefaultRoute receives.
        /// </summary>
        private const int CountRoutesAfterFolders = 2;

        /// <summary>
        /// Null unless the login mode is Utopia. Whether it is set decides whether an account route
        /// is expected at the head of the ordered routes.
        /// </summary>
        private AccountAccessorManager accountManager;
        private CabinetAccessorManager cabinetManager;
        private DrawerAccessorManager drawerManager;
        private FolderAccessorManager foldersManager;

        /// <summary>
        /// Only the folder and drawer managers take the caching flag, so cabinet and account
        /// lookups are unaffected.
        /// </summary>
        public void SetShouldCache(bool shouldCache)
        {
            foldersManager.SetShouldCache(shouldCache);
            drawerManager.SetShouldCache(shouldCache);
        }

        public RoutingManager(LoginMode loginMode)
        {
            if (loginMode == LoginMode.Utopia)
            {
                accountManager = new AccountAccessorManager(loginMode);
            }

            cabinetManager = new CabinetAccessorManager(loginMode);
            drawerManager = new DrawerAccessorManager(loginMode);
            foldersManager = new FolderAccessorManager(loginMode);
        }

        /// <summary>
        /// Builds the list that GetRoute walks by position. Only the first account route is kept,
        /// and only when account lookups exist; otherwise account routes are dropped. The rest are
        /// sorted by RouteTypeId, then by Index, so cabinet routes (type 0) come before drawers (1)
        /// and folders (2).
        /// </summary>
        private ICollection<Route> GetOrderedRoutes(Form form)
        {
            var list = new List<Route>();
            var account = form.Routes.FirstOrDefault(r => r.RouteTypeId == (int)RouteType.Account);

            if (account != null && accountManager != null)
            {
                list.Add(account);
            }

            var other = form.Routes.Where(r => r.RouteTypeId != (int)RouteType.Account).OrderBy(r => r.RouteTypeId).ThenBy(r => r.Index);

            list.AddRange(other);

            return list;
        }

        /// <summary>
        /// Get route to ALDENO file
        /// </summary>
        /// <param name="form">Form that has routes</param>
        /// <param name="targetRoute">Folder/drawer the file should be stored in</param>
        /// <returns>True if a route was defined</returns>
        public bool GetRoute(Form form, out AldenoDoc targetRoute)
        {
            targetRoute = null;
            var routes = GetOrderedRoutes(form);

            AldenoAccount account = null;
            bool success = true;
            int index = 0;
            // With account lookups, the first ordered route must resolve to an account. If it does
            // not, or it is not an account route, the cabinet, drawer and folder steps are skipped
            // and only the default route is tried. Index 1 then points past the account.
            if (accountManager != null)
            {
                success = DefineAccountRoute(routes.FirstOrDefault(), out account);
                index = 1;
            }

            if (success)
            {
                AldenoCabinet cabinet;
                // A missing route at this position makes ElementAtOrDefault yield null, and the
                // cabinet step then fails.
                if (routes.ElementAtOrDefault(index)?.Name != "(No cabinet)")
                {
                    // The account ID matters only when the cabinet route creates a cabinet by
                    // name; exact-location lookups ignore it.
                    if (account == null)
                    {
                        success = DefineCabinetRoute(routes.ElementAtOrDefault(index), out cabinet);
                    }
                    else
                    {
                        success = DefineCabinetRoute(routes.ElementAtOrDefault(index), out cabinet, (int)account.Id);
                    }
                }
                else
                {
                    // "(No cabinet)" skips cabinet resolution. With ID 0, DefineRoute creates no
                    // drawer and looks up exact drawers through the account instead.
                    cabinet = new AldenoCabinet() { CabinetID = 0 };
                }

                index++;
                AldenoDoc parent = null;
                // Resolves each drawer and folder route in order, and targetRoute ends as the last
                // one resolved. If the cabinet step failed, success is already false here, so the
                // null cabinet is never read. Example with no account and ordered routes cabinet,
                // drawer, folder plus two more: index starts at 1 and runs while below 5 - 2 = 3,
                // resolving the drawer at 1 and the folder at 2.
                while (success && index < routes.Count - CountRoutesAfterFolders)
                {
                    // non-required
                    if (routes.ElementAtOrDefault(index).Name == "(No drawer)")
                    {
                        // Skipping keeps parent as it was. When nothing was resolved before, a
                        // following folder gets a null parent and can then only be found by exact
                        // ID through the account.
                        index++;
                        continue;
                    }
                    success = DefineRoute(form, routes.ElementAtOrDefault(index), cabinet.CabinetID, parent, out targetRoute, account);

                    index++;
                    parent = targetRoute;
                }

                if (success)
                {
                    return success;
                }
            }

            // Every failed step ends here and discards the partial result; DefineDefaultRoute
            // overwrites targetRoute.
            return DefineDefaultRoute(routes.LastOrDefault(), out targetRoute);
        }

        /// <summary>
        /// Define account route
        /// </summary>
        private bool DefineAccountRoute(Route route, out AldenoAccount account)
        {
            // Succeeds only for an account-type route with a set AldenoRouteId whose lookup
            // returns an account.
            account = null;
            if (route != null && route.RouteTypeId == (int)RouteType.Account)
            {
                if (route.AldenoRouteId.HasValue)
                {
                    account = accountManager.GetById(route.AldenoRouteId.Value);
                }
            }

            return account != null;
        }

        /// <summary>
        /// Define cabinet route
        /// </summary>
        private bool DefineCabinetRoute(Route route, out AldenoCabinet cabinet, int? accountId = null)
        {
            cabinet = null;
            // Only type 0 routes qualify. Action types other than exact location and create leave
            // the cabinet null, so the method returns false.
            if (route == null || route.RouteTypeId != RouteIndexCabinet)
            {
                return false;
            }

            var actionType = (ActionType)route.ActionTypeId;
            switch (actionType)
            {
                case ActionType.ExactLocation:
                    if (route.AldenoRouteId.HasValue)
                    {
                        cabinet = cabinetManager.GetById(route.AldenoRouteId.Value);
                    }
                    break;
                case ActionType.Create: { cabinet = cabinetManager.CreateByName(route.Name, accountId); break; }
            }

            return cabinet != null;
        }

        /// <summary>
        /// Resolves one drawer (type 1) or folder (type 2) route; any other type, or a null route,
        /// returns false. Drawers depend on cabinetId and ignore parent, while folders depend on
        /// parent and ignore cabinetId. For exact locations the cabinet or parent is tried before
        /// the account, and the account is used only when its Id is positive.
        /// </summary>
        private bool DefineRoute(Form form, Route route, long cabinetId, AldenoDoc parent, out AldenoDoc doc, AldenoAccount account)
        {
            doc = null;
            if (route != null)
            {
                if (route.RouteTypeId == RouteIndexDrawer)
                {
                    var actionType = (ActionType)route.ActionTypeId;
                    switch (actionType)
                    {
                        case ActionType.Create: { if (cabinetId != 0) { doc = drawerManager.CreateByName(cabinetId, route.Name, false, null, null); } break; }
                        case ActionType.ExactLocation:
                            if (route.AldenoRouteId.HasValue)
                            {
                                if (cabinetId != 0)
                                {
                                    doc = drawerManager.GetById(cabinetId, route.AldenoRouteId.Value);
                                }
                                else if (account != null && account.Id > 0)
                                {
                                    doc = drawerManager.GetByAccountId(account.Id, route.AldenoRouteId.Value);
                                }
                            }
                            break;
                        // doc is still null here, so FindDrawer returns null when the route's
                        // search method matches none of its cases.
                        case ActionType.Find: { doc = FindDrawer(form, route, cabinetId, doc); break; }
                    }
                }
                else if (route.RouteTypeId == RouteIndexCabinet + 2)
                {
                    var actionType = (ActionType)route.ActionTypeId;
                    switch (actionType)
                    {
                        case ActionType.Create: { if (parent != null) { doc = foldersManager.CreateByName(parent.DocID, route.Name); } break; }
                        case ActionType.ExactLocation:
                            if (route.AldenoRouteId.HasValue && route.AldenoRouteId.Value > 0)
                            {
                                if (parent != null)
                                {
                                    doc = foldersManager.GetById(parent.DocID, route.AldenoRouteId.Value);
                                }
                                else if (account != null && account.Id > 0)
                                {
                                    doc = foldersManager.GetByAccountId(account.Id, route.AldenoRouteId.Value); ;
                                }
                            }
                            else if (parent != null)
                            {
                                // With no usable ID the folder is found by path under the parent,
                                // when there is one.
                                doc = foldersManager.GetByPath(parent.DocID, route.Path);
                            }
                            break;
                        case ActionType.Find: { if (parent != null) { doc = FindFolder(form, route, parent, doc); } break; }
                    }
                }
            }

            return doc != null;
        }

        /// <summary>
        /// Searches for a folder under parent. The creation name starts from DefaultName, and
        /// %FieldName% placeholders are replaced by each form field's OCR text only when
        /// CreateNonExistent is set: "Invoice %Number%" with Number read as "123" gives "Invoice
        /// 123". Invalid characters are then replaced. A by-name search matches route.Name, not
        /// this derived name.
        /// </summary>
        private AldenoDoc FindFolder(Form form, Route route, AldenoDoc parent, AldenoDoc doc)
        {
            var searchMethod = (SearchMethod)route.SearchMethodId.GetValueOrDefault();
            var name = route.DefaultName;
            bool shouldCreateNonExistent = route.CreateNonExistent.GetValueOrDefault();
            bool isRecursive = route.RecursiveSearch.GetValueOrDefault();
            if (shouldCreateNonExistent)
            {
                foreach (var field in form.TextFields)
                {
                    name = name.Replace($"%{field.Name}%", field.OcrText);
                }
            }

            name = AldenoNameHelper.ReplaceInvalidAldenoNameChars(name);

            // ProfileId must have a value, because Nullable.Value throws when it is empty.
            var profileId = form.ProfileId.Value;
            var includeProfileFields = route.SaveProfileFieldsInDrawer.GetValueOrDefault();
            switch (searchMethod)
            {
                case SearchMethod.ByName: { doc = foldersManager.GetByName(parent.DocID, route.Name, isRecursive, shouldCreateNonExistent, name, includeProfileFields, profileId, form); break; }
                case SearchMethod.ByFormFields:
                    {
                        // Takes the OCR texts of the form fields the route references, in the
                        // form's field order.
                        var formFields = form.TextFields.Where(f => route.RouteFields.Any(rf => rf.FieldId == f.Id)).Select(f => f.OcrText).ToList();
                        doc = foldersManager.GetByFields(parent.DocID, formFields, isRecursive, shouldCreateNonExistent, name, includeProfileFields, profileId, form);
                        break;
                    }
                case SearchMethod.ByProfileFields:
                    {
                        // Maps each route field's attribute ID to the OCR text of its form field,
                        // or to null when no form field matches. Two route fields with the same
                        // attribute ID make ToDictionary throw.
                        var profileFields = route.RouteFields.Where(rf => rf.AttributeId.HasValue).ToDictionary(k => k.AttributeId.Value, v => form.TextFields.Where(f => f.Id == v.FieldId).Select(f => f.OcrText).FirstOrDefault());
                        doc = foldersManager.GetByProfile(parent.DocID, profileFields, isRecursive, shouldCreateNonExistent, name, includeProfileFields, profileId, form);
                        break;
                    }
            }

            return doc;
        }

        /// <summary>
        /// Follows the same naming and search rules as FindFolder, but searches drawers within
        /// cabinetId and passes no recursive flag.
        /// </summary>
        private AldenoDoc FindDrawer(Form form, Route route, long cabinetId, AldenoDoc doc)
        {
            var searchMethod = (SearchMethod)route.SearchMethodId.GetValueOrDefault();
            var name = route.DefaultName;
            if (route.CreateNonExistent.GetValueOrDefault())
            {
                foreach (var field in form.TextFields)
                {
                    name = name.Replace($"%{field.Name}%", field.OcrText);
                }
            }

            var profileId = form.ProfileId.Value;
            var includeProfileFields = route.SaveProfileFieldsInDrawer.GetValueOrDefault();
            var shouldCreateNonExistent = route.CreateNonExistent.GetValueOrDefault();
            name = AldenoNameHelper.ReplaceInvalidAldenoNameChars(name);
            switch (searchMethod)
            {
                case SearchMethod.ByName: { doc = drawerManager.GetByName(cabinetId, route.Name, shouldCreateNonExistent, name, includeProfileFields, profileId, form); break; }
                case SearchMethod.ByFormFields:
                    {
                        var formFields = form.TextFields.Where(f => route.RouteFields.Any(rf => rf.FieldId == f.Id)).Select(f => f.OcrText).ToList();
                        doc = drawerManager.GetByFields(cabinetId, formFields, shouldCreateNonExistent, name, includeProfileFields, profileId, form);
                        break;
                    }
                case SearchMethod.ByProfileFields:
                    {
                        var profileFields = route.RouteFields.Where(rf => rf.AttributeId.HasValue).ToDictionary(k => k.AttributeId.Value, v => form.TextFields.Where(f => f.Id == v.FieldId).Select(f => f.OcrText).FirstOrDefault());
                        doc = drawerManager.GetByProfile(cabinetId, profileFields, shouldCreateNonExistent, name, includeProfileFields, profileId, form);
                        break;
                    }
            }

            return doc;
        }

        /// <summary>
        /// Define default route, it is our aldeNo's directory
        /// </summary>
        private bool DefineDefaultRoute(Route route, out AldenoDoc doc)
        {
            doc = null;
            // Only an enabled route of the Default type is used. Its path is tried as a drawer
            // first and then as a folder, with CreateNonExistent passed to both lookups.
            if (route != null && route.RouteTypeId == (int)RouteType.Default && route.IsEnabled)
            {
                doc = drawerManager.GetByPath(route.Path, route.CreateNonExistent.GetValueOrDefault());
                if (doc == null)
                {
                    doc = foldersManager.GetByPath(route.Path, route.CreateNonExistent.GetValueOrDefault());
                }
            }

            return doc != null;
        }

        /// <summary>
        /// Define route for not identified files
        /// </summary>
        /// <param name="path">Path of the drawer or folder</param>
        public AldenoDoc DefineNotIndetifiedFilesRoute(string path)
        {
            // Uses the same drawer-then-folder lookup as the default route but passes false for
            // creation, so it returns null when both lookups do.
            AldenoDoc doc = drawerManager.GetByPath(path, false);
            if (doc == null)
            {
                doc = foldersManager.GetByPath(path, false);
            }

            return doc;
        }

    }
}
