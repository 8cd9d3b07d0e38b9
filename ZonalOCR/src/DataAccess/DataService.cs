/*
 * Gives the view models a single facade over two stores. A FormAccess instance persists forms,
 * fields, template images and routes. Manager objects handle profiles, files, folders, drawers,
 * cabinets and routing, and every one of them is fetched for a login mode that the constructor
 * fixes once from the mediator. The profile methods combine both stores: when a form's profile
 * disappears or loses attributes, they delete the affected form fields and route fields and strip
 * the matching %Name% placeholders from the route name templates. Disposing the service, or
 * finalizing it, releases only the FormAccess.
 */
using DataAccess.AccessClasses;
using DataAccess.EntityModel;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using System;
using System.Collections.Generic;
using System.Linq;
using BusinessLogic;
using BusinessLogic.Account;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Enums;
using BusinessLogic.File;
using BusinessLogic.Folder;
using BusinessLogic.Profile;
using ZonalOCR.Constants;
using ZonalOCR.Helpers;
using ZonalOCR.Properties;
using ZonalOCR.ViewModels;

namespace ZonalOCR.DataAccess
{
    public sealed class DataService : IDataService, IDisposable
    {
        private FormAccess formAccess;

        /// <summary>
        /// Only formAccess is released; the managers come from GetInstance and are not disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
            if (formAccess != null)
            {
                formAccess.Dispose();
            }
        }

        /// <summary>
        /// Both values are copied from the mediator in the constructor, and LoginMode is recomputed
        /// from them on every read.
        /// </summary>
        private bool isOnline = false;
        private OnlineLoginType onlineType = OnlineLoginType.None;

        public LoginMode LoginMode
        {
            get
            {
                return GetLoginMode(isOnline, onlineType);
            }
        }

        /// <summary>
        /// The result follows isOnline alone: true gives Utopia and false gives Desktop.
        /// </summary>
        private LoginMode GetLoginMode(bool isOnline, OnlineLoginType onlineMode)
        {
            if (isOnline)
            {
                return LoginMode.Utopia;
            }
            return LoginMode.Desktop;
        }

        /// <summary>
        /// This is true only in Utopia mode, which is the same case in which the constructor
        /// requests the account manager.
        /// </summary>
        public bool IsAccountUsed()
        {
            return LoginMode == LoginMode.Utopia;
        }

        /// <summary>
        /// The flag reaches the routing, profile and drawer managers; the file, folder and cabinet
        /// managers are not told.
        /// </summary>
        public void SetShouldCache(bool shouldCache)
        {
            RoutingManager.SetShouldCache(shouldCache);
            ProfileManager.SetShouldCache(shouldCache);
            DrawerManager.SetShouldCache(shouldCache);
        }

        #region Routing Manager
        private RoutingManager RoutingManager { get; }
        #endregion

        #region Profile Manager
        private ProfileAccessorManager ProfileManager { get; }
        #endregion

        #region File Manager
        private FileAccessorManager FileManager { get; }
        #endregion

        #region Folder Manager
        private FolderAccessorManager FolderManager { get; }
        #endregion

        #region Drawer Manager
        private DrawerAccessorManager DrawerManager { get; }
        #endregion

        #region Cabinet Manager
        private CabinetAccessorManager CabinetManager { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// The mode is derived once here, so every manager belongs to the same mode for the whole
        /// life of the service. The account manager is requested only in Utopia mode and its return
        /// value is not kept, while GetAvailableAccounts fetches it again on each call.
        /// </summary>
        public DataService(RegistrationMediator mediator)
        {
            formAccess = new FormAccess();
            isOnline = mediator.IsOnline;
            onlineType = mediator.OnlineLoginType;
            LoginMode mode = GetLoginMode(isOnline, onlineType);
            if (mode == LoginMode.Utopia)
            {
                AccountAccessorManager.GetInstance(mode);
            }
            CabinetManager = CabinetAccessorManager.GetInstance(mode);
            DrawerManager = DrawerAccessorManager.GetInstance(mode);
            FolderManager = FolderAccessorManager.GetInstance(mode);
            FileManager = FileAccessorManager.GetInstance(mode);
            ProfileManager = ProfileAccessorManager.GetInstance(mode);
            RoutingManager = new RoutingManager(GetLoginMode(isOnline, onlineType));

        }
        #endregion

        #region Forms
        /// <summary>
        /// The form is created with the true flag and saved before it is returned, so the caller
        /// receives a form that is already stored.
        /// </summary>
        public Form AddForm(string formName)
        {
            var form = new Form(true) { Name = formName };
            formAccess.SaveForm(form);

            return form;
        }

        public void DeleteForm(Form form)
        {
            formAccess.DeleteForm(form);
        }

        public void ReloadForm(Form form)
        {
            formAccess.ReloadForm(form);
        }

        public void UpdateForm(Form form)
        {
            formAccess.UpdateForm(form);
        }

        public void SaveForm(Form form)
        {
            formAccess.SaveForm(form);
        }

        public IEnumerable<Form> GetForms()
        {
            return formAccess.GetAllForms();
        }

        public Form GetForm(int formId)
        {
            return formAccess.GetForm(formId);
        }

        public bool IsFormChanged(Form form)
        {
            return formAccess.IsFormChanged(form);
        }
        #endregion

        #region Form Fields
        public void InsertField(Field field)
        {
            formAccess.InsertField(field);
        }

        public void DeleteField(Field field)
        {
            formAccess.DeleteField(field);
        }

        public void AddFields(IEnumerable<Field> fields)
        {
            formAccess.AddFields(fields);
        }

        public void DeleteFields(ICollection<Field> field)
        {
            formAccess.DeleteFields(field);
        }

        public ICollection<Field> GetFormFields(Form form)
        {
            return formAccess.GetFormFields(form);
        }
        #endregion

        #region Profiles
        /// <summary>
        /// If the form's ProfileId matches none of the profiles from GetProfiles, a replacement
        /// profile is built using the resource name template. Otherwise the form is synced with the
        /// existing profile.
        /// </summary>
        public void RestoreProfileFields(Form form)
        {
            if (GetProfiles().FirstOrDefault(profile => profile.ProfileID == form.ProfileId) == null)
            {
                var profile = RestoreProfile(form, Resources.TemplateList_RestoredProfileName);
                // This assignment has to come after RestoreProfile, because RestoreProfile
                // compares each route's ProfileId against the form's old ProfileId to decide which
                // routes to repoint.
                form.ProfileId = (int)profile.ProfileID;
                foreach (var field in form.TextFields)
                {
                    field.ProfileItemId = (int?)profile.ProfileID;
                }
            }
            else
            {
                SyncFormProfile(form);
            }
        }

        /// <summary>
        /// A missing profile moves the form onto No Profile. Otherwise only the fields that the
        /// profile no longer defines are dropped.
        /// </summary>
        public void DropRemovedProfileFields(Form form)
        {
            var profile = GetProfiles().FirstOrDefault(c => c.ProfileID == form.ProfileId);
            if (profile == null)
            {
                SetNoProfile(form);
            }
            else
            {
                RemoveDeletedFields(form, profile);
            }
        }
        /// <summary>
        /// A text field survives only if some attribute's DisplayName equals its Name exactly, as
        /// an ordinal, case-sensitive match. For example, with attributes {Invoice, Date} and
        /// fields {Invoice, Total}, only Total is removed.
        /// </summary>
        private void RemoveDeletedFields(Form formToEdit, AldenoProfile newProfile)
        {
            var fieldsToRemove = new List<Field>();
            foreach (var field in formToEdit.TextFields)
            {
                if (!newProfile.Attributes.Any(f => f.DisplayName == field.Name))
                {
                    fieldsToRemove.Add(field);
                }
            }
            if (formToEdit.Routes != null)
            {
                foreach (var field in fieldsToRemove)
                {
                    foreach (var route in formToEdit.Routes)
                    {
                        // Only routes holding route fields that point at the removed field are
                        // edited and saved; all other routes are left untouched.
                        var routeFieldsToRemove = route.RouteFields.Where(f => f.FieldId == field.Id).ToList();
                        if (routeFieldsToRemove != null && routeFieldsToRemove.Count != 0)
                        {
                            if (!string.IsNullOrEmpty(route.DefaultName))
                            {
                                // This strips the removed field's placeholder from the template,
                                // so "%Invoice%_%Total%" becomes "%Invoice%_".
                                routeFieldsToRemove.ForEach(f => {route.DefaultName = route.DefaultName.Replace("%" + f.Field.Name + "%", ""); });
                            }
                            if (!string.IsNullOrEmpty(route.RenameTemplate))
                            {
                                routeFieldsToRemove.ForEach(f => { route.RenameTemplate = route.RenameTemplate.Replace("%" + f.Field.Name + "%", ""); });
                            }
                            // Each affected route has its route fields deleted and is then saved
                            // through UpdateRoute.
                            DeleteRouteFields(routeFieldsToRemove);
                            UpdateRoute(route);
                        }
                    }
                }
            }
            // The fields themselves are deleted last, after the route fields that referenced them.
            // This step also runs when the form has no routes.
            DeleteFields(fieldsToRemove);

        }

        /// <summary>
        /// A null or empty path does nothing. Otherwise the image bytes and the extension come from
        /// file, while the stored name is the file-name part of displayName: for example, file
        /// scans\a.tif with displayName forms\Invoice.tif gives ".tif" and "Invoice.tif".
        /// </summary>
        public void UpdateTemplateFile(string file, TemplateImage image, string displayName)
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            image.Image = FileHelper.ReadAllBytes(file);
            image.ImageExtension = System.IO.Path.GetExtension(file);
            image.ImageName = System.IO.Path.GetFileName(displayName);
            formAccess.UpdateTemplateImage(image);
        }

        /// <summary>
        /// This follows the same rules as UpdateTemplateFile, but it builds a new TemplateImage
        /// tied to formId and saves it instead of updating an existing one.
        /// </summary>
        public void SaveTemplateFile(int formId, string file, string displayName)
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            var image = FileHelper.ReadAllBytes(file);
            var ext = System.IO.Path.GetExtension(file);
            var templateImage = new TemplateImage();
            templateImage.Image = image;
            templateImage.ImageExtension = ext;
            templateImage.FormId = formId;
            templateImage.ImageName = System.IO.Path.GetFileName(displayName);
            formAccess.SaveTemplateImage(templateImage);
        }

        #endregion
        public IEnumerable<AldenoProfile> GetProfiles()
        {
            return ProfileManager.GetAllProfiles(true);
        }

        public void SaveProfile(AldenoProfile profile)
        {
            ProfileManager.SaveProfile(profile);
        }
        public AldenoProfile SyncFormProfile(Form form)
        {
            return ProfileManager.SyncFormProfile(form);
        }
        public void PopulateProfileValues(Form form, AldenoProfile profile)
        {
            ProfileManager.PopulateProfileValues(form, profile);
        }
        public AldenoProfile GetProfileByName(string name)
        {
            return ProfileManager.GetProfileByName(name);
        }
        public AldenoProfile GetProfileById(long id)
        {
            return ProfileManager.GetProfileById(id);
        }

        public IEnumerable<AldenoAttribute> GetAllAttributes()
        {
            return ProfileManager.GetAllAttributes();
        }

        /// <summary>
        /// Only Drawer and Folder routes that Find ByProfileFields and pointed at the old
        /// profile are repointed to the new one.
        /// </summary>
        public AldenoProfile RestoreProfile(Form form, string profileNameTemplate)
        {
            // Every text field is pointed at the new profile's id. Routes are repointed only while
            // the form still carries the old ProfileId, so callers must not change form.ProfileId
            // before calling this method.
            var newProfile = ProfileManager.RestoreProfile(form, profileNameTemplate);
            foreach (var field in form.TextFields)
            {
                field.ProfileItemId = (int?)newProfile.ProfileID;
            }
            if (form.ProfileId.HasValue && form.Routes != null)
            {
                foreach (var route in form.Routes)
                {
                    if (route.RouteTypeId == (int)RouteType.Drawer || route.RouteTypeId == (int)RouteType.Folder)
                    {
                        if (route.ActionTypeId == (int)ActionType.Find)
                        {
                            if (route.SearchMethodId == (int)SearchMethod.ByProfileFields)
                            {
                                // A route is repointed only when it references the form's old
                                // profile id, and each repointed route is saved immediately
                                // through UpdateRoute.
                                if (route.ProfileId == form.ProfileId)
                                {
                                    route.ProfileId = newProfile.ProfileID;
                                    this.UpdateRoute(route);
                                }
                            }
                        }
                    }
                }
            }
            return newProfile;
        }

        public AldenoProfile GetNoProfile()
        {
            return ProfileManager.GetNoProfile();
        }
        /// <summary>
        /// When no No Profile exists yet, one is created and saved with the display name "No
        /// Profile", so this method does not return null the way GetNoProfile can.
        /// </summary>
        public AldenoProfile GetOrCreateNoProfile()
        {
            var noProfile = ProfileManager.GetNoProfile();
            if (noProfile == null)
            {
                noProfile = new AldenoProfile { DisplayName = "No Profile" };
                SaveProfile(noProfile);
            }
            return noProfile;
        }

        /// <summary>
        /// If the form had a profile and routes, every route field placeholder is stripped from
        /// each route's DefaultName and RenameTemplate, its route fields are deleted, and its
        /// ProfileId is set to -1; UpdateRoute is not called for these routes. All form fields are
        /// then replaced by one new Field for each No Profile attribute.
        /// </summary>
        public void SetNoProfile(Form formToEdit)
        {
            if (formToEdit.ProfileId != null && formToEdit.Routes != null)
            {
                foreach (var item in formToEdit.Routes)
                {
                    foreach (var field in item.RouteFields)
                    {
                        if (!string.IsNullOrEmpty(item.DefaultName))
                        {
                            item.DefaultName = item.DefaultName.Replace("%" + field.Field.Name + "%", "");
                        }

                        if (!string.IsNullOrEmpty(item.RenameTemplate))
                        {
                            item.RenameTemplate = item.RenameTemplate.Replace("%" + field.Field.Name + "%", "");
                        }
                    }

                    this.DeleteRouteFields(item.RouteFields);
                    item.ProfileId = -1;
                }
            }

            var noProfile = GetOrCreateNoProfile();
            formToEdit.ProfileId = (int?)noProfile.ProfileID;
            // The stored fields are deleted before the in-memory list is cleared, so that only the
            // No Profile fields added below remain. The new fields are not passed to InsertField
            // here.
            this.DeleteFields(formToEdit.Fields);
            formToEdit.Fields.Clear();
            foreach (var attr in noProfile.Attributes)
            {
                var newField = new Field();
                newField.Name = attr.DisplayName;
                newField.ProfileItemId = (int?)noProfile.ProfileID;
                formToEdit.Fields.Add(newField);
            }
        }

        public bool StoreFileWithoutDialog(string file, AldenoProfile profile, AldenoDoc doc, StoreFileOptions options)
        {
            return FileManager.StoreFileWithoutDialog(file, profile, doc, options);
        }

        public void StoreFileWithDialog(string file, AldenoProfile profile, string defaultPath = "")
        {
            FileManager.StoreFileWithDialog(file, profile, defaultPath);
        }

        public AldenoDoc DefineNotIndetifiedFilesRoute(string path)
        {
            return RoutingManager.DefineNotIndetifiedFilesRoute(path);
        }

        /// <summary>
        /// This returns whether routing succeeded, and it passes the target document back through
        /// the out parameter.
        /// </summary>
        public bool GetRoute(Form form, out AldenoDoc targetRoute)
        {
            return RoutingManager.GetRoute(form, out targetRoute);
        }
        public void SaveRoute(Route route)
        {
            formAccess.SaveRoute(route);
        }
        #region Accounts
        public IEnumerable<AldenoAccount> GetAvailableAccounts()
        {
            // The account manager is fetched again for the current mode on every call, because no
            // reference to it is kept in a field.
            return AccountAccessorManager.GetInstance(GetLoginMode(isOnline, onlineType)).GetAccounts();
        }
        #endregion

        #region Cabinets
        public IEnumerable<AldenoCabinet> GetAvailableCabinets()
        {
            return CabinetManager.GetAvailableCabinets();
        }

        public IEnumerable<AldenoCabinet> GetAvailableCabinets(long accountId)
        {   
            return CabinetManager.GetAvailableCabinets(accountId);
        }
        #endregion  

        #region Drawers
        public IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetId)
        {
            return DrawerManager.GetDrawersByCabinetId(cabinetId);
        }
        #endregion

        #region Routes
        public void DeleteRoutes(List<Route> routes)
        {
            formAccess.DeleteRoutes(routes);
        }

        public void DeleteRoute(Route route)
        {
            formAccess.DeleteRoute(route);
        }

        public void DeleteRouteFields(ICollection<RouteField> routeFields)
        {
            formAccess.DeleteRouteFields(routeFields);
        }

        public void SaveRouteFields(IEnumerable<RouteField> routeFields)
        {
            formAccess.SaveRouteFields(routeFields);
        }
        #endregion

        public int GetMaxFolderIndex(int formId)
        {
            return formAccess.GetMaxFolderIndex(formId);
        }

        #region Folders
        public IEnumerable<AldenoDirectory> GetDirectoriesByParentId(long parentId)
        {
            return FolderManager.GetDirectoriesByParentDocId(parentId);
        }

        public IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentId)
        {
            return FolderManager.GetAllNodesByParentId(parentId);
        }
        #endregion

        #region Updates and Destructor
        public void UpdateRoute(Route route)
        {
            formAccess.UpdateRoute(route);
        }

        /// <summary>
        /// The finalizer calls Dispose, so formAccess is still released when a caller never
        /// disposes the service.
        /// </summary>
        ~DataService()
        {
            Dispose();
        }

        #endregion

        public IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId)
        {
            return DrawerManager.GetDrawersByAccountId(accountId);
        }
    }
}
