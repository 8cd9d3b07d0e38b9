using DataAccess.EntityModel;
using weldeRel.Data;
using BusinessLogic.Account;
using BusinessLogic.Enums;
using BusinessLogic.File;
using System.Collections.Generic;
using weldeRel.Data.Profiling;

namespace ZonalOCR.DataAccess
{
    /// <summary>
    /// Persistence of forms, fields and routes, and access to the document store's profiles,
    /// cabinets and folders.
    /// </summary>
    public interface IDataService
    {
        #region Properties

        LoginMode LoginMode { get; }
        #endregion

        /// <summary>
        /// Turns caching of store lookups on or off.
        /// </summary>
        void SetShouldCache(bool shouldCache);

        Form AddForm(string formName);

        void DeleteForm(Form form);

        void ReloadForm(Form form);

        void UpdateForm(Form form);

        void SaveForm(Form form);

        IEnumerable<Form> GetForms();

        void UpdateTemplateFile(string file, TemplateImage image, string displayName);

        void SaveTemplateFile(int formId, string file, string displayName);

        IEnumerable<AldenoProfile> GetProfiles();

        AldenoProfile SyncFormProfile(Form form);

        void SaveProfile(AldenoProfile profile);

        void PopulateProfileValues(Form form, AldenoProfile profile);

        AldenoProfile GetProfileByName(string name);

        AldenoProfile GetProfileById(long id);

        /// <summary>
        /// Returns whether the file was stored, with no UI shown.
        /// </summary>
        bool StoreFileWithoutDialog(string file, AldenoProfile profile, AldenoDoc doc, StoreFileOptions options);

        /// <summary>
        /// Shows a dialog to choose where to store; an empty default path sets no starting
        /// location.
        /// </summary>
        void StoreFileWithDialog(string file, AldenoProfile profile, string defaultPath = "");

        /// <summary>
        /// Finds the store location for files that matched no form.
        /// </summary>
        AldenoDoc DefineNotIndetifiedFilesRoute(string path);

        /// <summary>
        /// Returns false when the form has no usable route; targetRoute is then not to be relied
        /// on.
        /// </summary>
        bool GetRoute(Form form, out AldenoDoc targetRoute);

        void InsertField(Field field);

        void DeleteField(Field field);

        void AddFields(IEnumerable<Field> fields);

        void DeleteFields(ICollection<Field> field);

        ICollection<Field> GetFormFields(Form form);

        void SaveRoute(Route route);

        void UpdateRoute(Route route);

        IEnumerable<AldenoCabinet> GetAvailableCabinets();

        IEnumerable<AldenoCabinet> GetAvailableCabinets(long accountId);

        IEnumerable<AldenoDrawer> GetDrawersByCabinetId(long cabinetId);

        void DeleteRoutes(List<Route> routes);

        void DeleteRoute(Route route);

        void DeleteRouteFields(ICollection<RouteField> routeFields);

        void SaveRouteFields(IEnumerable<RouteField> routeFields);

        /// <summary>
        /// Highest folder index used by the form's routes.
        /// </summary>
        int GetMaxFolderIndex(int formId);

        IEnumerable<AldenoDirectory> GetDirectoriesByParentId(long parentId);

        /// <summary>
        /// Returns folders and documents directly under the parent.
        /// </summary>
        IEnumerable<AldenoDoc> GetAllNodesByParentId(long parentId);

        IEnumerable<AldenoAttribute> GetAllAttributes();

        /// <summary>
        /// GetForm this information as stored in database
        /// </summary>
        /// <param name="formId">
        /// Form with this id will be loaded
        /// </param>
        /// <returns>
        /// Form with this id 
        /// </returns>
        Form GetForm(int formId);

        /// <summary>
        ///   Checks either this form is modified by another application.
        ///   In this case form needs to be reloaded. 
        ///   Two forms with same id are comparing by 4 values  
        ///     1) number of fields associated 
        ///     2) id of profile
        ///     3) number of  profile fields  
        ///     4) number of rotues
        /// </summary>
        bool IsFormChanged(Form form);

        IEnumerable<AldenoAccount> GetAvailableAccounts();

        bool IsAccountUsed();

        /// <summary>
        /// profileNameTemplate find if profiles with name {profileNameTemplate,},
        /// If no finds empty profiles and set "No Profiles" flag for form.
        /// Returns the first profile in the list of found profiles or
        /// null in another case
        /// </summary>
        AldenoProfile RestoreProfile(Form form, string profileNameTemplate);

        /// <summary>
        /// Fills the profile fields for the given form with the field values of
        /// the associated Profile. Does not modify the persisted data.
        /// </summary>
        void RestoreProfileFields(Form form);

        /// <summary>
        /// If "No Profile" is turned on for the given form then
        /// returns no profile for the given form otherwise null.
        /// </summary>
        AldenoProfile GetNoProfile();

        /// <summary>
        /// If "No Profile" is turned on for the given form then
        /// returns no profile for the given form (creates new one if doesnt exist).
        /// </summary>
        AldenoProfile GetOrCreateNoProfile();

        /// <summary>
        /// Marks the form as using no profile.
        /// </summary>
        void SetNoProfile(Form formToEdit);

        /// <summary>
        /// Removes form fields whose profile fields no longer exist.
        /// </summary>
        void DropRemovedProfileFields(Form form);


        /// <summary>
        /// Gets drawers by account id;
        /// </summary>
        IEnumerable<AldenoDrawer> GetDrawersByAccountId(long? accountId);
    }
}
