/*
 * Reads and writes forms, fields, routes, route fields, template images, logins and name/value
 * configurations through one long-lived ZonalOcrDb context. All methods share that context and its
 * change tracker. Some methods only stage changes without calling SaveChanges (InsertField,
 * DeleteField, SaveRoute, DeleteRoute, DeleteRouteFields, SaveRouteFields), so their work is
 * written by the next method that saves, such as DeleteRoutes, AddFields or UpdateForm.
 * IsFormChanged inspects the tracker for pending edits on a form and its children, and ReloadForm
 * reverts them by reloading, restoring or detaching entries. Dispose releases the context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DataAccess.EntityModel;
using System;

namespace DataAccess.AccessClasses {

    public class FormAccess : IDisposable {
        /// <summary>
        /// Lives as long as this object, so entities loaded, added or edited through one method
        /// stay tracked for the others; IsFormChanged and ReloadForm depend on that.
        /// </summary>
        private readonly ZonalOcrDb db = new ZonalOcrDb();

        /// <summary>
        /// Attaches the form and marks the form row Modified, so all its mapped columns are
        /// written; SaveChanges also writes every other change pending in the shared context.
        /// IsNewlyCreated is cleared only if SaveChanges returns, because an exception skips the
        /// last line.
        /// </summary>
        public void UpdateForm(Form form) {
            db.Forms.Attach(form);
            db.Entry(form).State = EntityState.Modified;
            db.SaveChanges();
            form.IsNewlyCreated = false;
        }

        /// <summary>
        /// Returns the first form whose name matches exactly, or null when none does; names are not
        /// checked for uniqueness here.
        /// </summary>
        public Form GetForm(string name) {
            return db.Forms.Where(f => f.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when no form has this id.
        /// </summary>
        public Form GetForm(int id) {
            return db.Forms.Where(f => f.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Returns true at the first pending change it finds, checking in order the form row, its
        /// routes, their route fields, then its fields. Several checks match any Added Route,
        /// RouteField or Field anywhere in the context, not only this form's, so a new entity
        /// staged for another form also makes this return true.
        /// </summary>
        public bool IsFormChanged(Form form) {
            // check form
            if (db.ChangeTracker.Entries<Form>().Any(e => e.Entity.Id == form.Id && e.State == EntityState.Modified))
                return true;
            
            // check routes
            if (form.Routes.Any(r => db.Entry(r).State == EntityState.Deleted))
                return true;

            // The first clause matches this form's routes by FormId in the Modified, Deleted or
            // Added state; the second matches any Added route at all.
            if (db.ChangeTracker.Entries<Route>().Any(e => e.Entity.FormId == form.Id && (e.State == EntityState.Modified || e.State == EntityState.Deleted || e.State == EntityState.Added)) || db.ChangeTracker.Entries<Route>().Any(e => e.State == EntityState.Added))
                return true;
            
            // Route fields are checked under every route of the form.
            foreach (var route in form.Routes)
                if (route.RouteFields.Any(r => db.Entry(r).State == EntityState.Deleted || db.Entry(r).State == EntityState.Modified || db.Entry(r).State == EntityState.Added) || db.ChangeTracker.Entries<RouteField>().Any(e => e.State == EntityState.Added))
                    return true;

            // check fields
            if (form.Fields.Any(f => db.Entry(f).State == EntityState.Deleted || db.Entry(f).State == EntityState.Modified || db.Entry(f).State == EntityState.Added) || db.ChangeTracker.Entries<Field>().Any(e => e.State == EntityState.Added))
                return true;
            
            // Reached only when none of the form, route, route field or field checks found a
            // change.
            return false;
        }

        /// <summary>
        /// Loads every form row; no Include is used, so child collections are not loaded by this
        /// query.
        /// </summary>
        public List<Form> GetAllForms() {
            return db.Forms.ToList();
        }

        /// <summary>
        /// Reverts unsaved edits: reloads the form's own columns, detaches Added route fields and
        /// routes, sets Deleted routes and route fields back to Unchanged, reloads Modified routes
        /// and their Modified route fields, then treats fields the same way and finally reloads
        /// every stored field of the form. The Added and Deleted sweeps cover the whole context,
        /// not just this form.
        /// </summary>
        public void ReloadForm(Form form) {
            db.Entry(form).Reload();

            // routes
            foreach (var entry in db.ChangeTracker.Entries<RouteField>().Where(e => e.State == EntityState.Added).ToList())
                entry.State = EntityState.Detached;
            // ToList copies the matching entries first, because changing an entry's state while
            // enumerating the tracker would alter the sequence being iterated.
            foreach (var entry in db.ChangeTracker.Entries<Route>().Where(e => e.State == EntityState.Added).ToList())
                entry.State = EntityState.Detached;
            // Deleted routes return to Unchanged without a reload, so their in-memory values are
            // kept as they are.
            foreach (var entry in db.ChangeTracker.Entries<Route>().Where(e => e.State == EntityState.Deleted).ToList())
                entry.State = EntityState.Unchanged;
            foreach (var entry in db.ChangeTracker.Entries<RouteField>().Where(e => e.State == EntityState.Deleted).ToList())
                entry.State = EntityState.Unchanged;
            // Only Modified routes are reloaded from their stored rows; their Modified route
            // fields are reloaded inside the loop.
            foreach (var route in form.Routes.Where(r => db.Entry(r).State == EntityState.Modified)) {
                db.Entry(route).Reload();
                db.RouteFields.RemoveRange(route.RouteFields.Where(r => db.Entry(r).State == EntityState.Deleted));
                foreach (var routeField in route.RouteFields.Where(r => db.Entry(r).State == EntityState.Modified))
                    db.Entry(routeField).Reload();
            }

            // fields
            db.Fields.RemoveRange(form.Fields.Where(f => db.Entry(f).State == EntityState.Deleted));
            // Modified fields get their column values read back from the database.
            foreach (var field in form.Fields.Where(f => db.Entry(f).State == EntityState.Modified))
                db.Entry(field).Reload();

            // An Added field has no stored row to reload from, so it is detached.
            foreach (var field in db.ChangeTracker.Entries<Field>().Where(e => e.State == EntityState.Added).ToList())
                field.State = EntityState.Detached;

            // A last pass queries the store by FormId and reloads every saved field of the form,
            // including ones that were Unchanged.
            foreach (var field in db.Fields.Where(field => field.FormId == form.Id).ToList())
                db.Entry(field).Reload();
        
        }

        /// <summary>
        /// Queries the store by FormId, so it returns saved fields only, not ones merely staged as
        /// Added.
        /// </summary>
        public ICollection<Field> GetFormFields(Form form) => db.Fields.Where(field => field.FormId == form.Id).ToList();

        /// <summary>
        /// Once called, further use of this object fails because the context is disposed.
        /// </summary>
        public void Dispose() => db.Dispose();

        /// <summary>
        /// Add marks the form and the new children reachable from it as Added, so one SaveChanges
        /// inserts the whole graph.
        /// </summary>
        public void SaveForm(Form form) {
            db.Forms.Add(form);
            db.SaveChanges();
        }

        public void SaveTemplateImage(TemplateImage image) {
            db.TemplateImages.Add(image);
            db.SaveChanges();
        }

        /// <summary>
        /// Same pattern as UpdateForm: attach, mark the image row Modified, then save it together
        /// with any other pending change.
        /// </summary>
        public void UpdateTemplateImage(TemplateImage image) {
            db.TemplateImages.Attach(image);
            db.Entry(image).State = EntityState.Modified;
            db.SaveChanges();
        }

        /// <summary>
        /// Stages removal of each field with its route fields, each template image, and each route
        /// with its route fields, and only then the form, so dependants are staged before the row
        /// they refer to; one SaveChanges writes everything. Each pass reads Last() again, and the
        /// counter only fixes how many passes run.
        /// </summary>
        public void DeleteForm(Form form) {
            // delete fields
            for (int i = form.Fields.Count - 1; i >= 0; i--) {
                Field field = form.Fields.Last();
                for (int j = field.RouteFields.Count - 1; j >= 0; j--) {
                    db.RouteFields.Remove(field.RouteFields.Last());
                }
                db.Fields.Remove(form.Fields.Last());
            }

            // delete images
            for (int i = form.TemplateImages.Count - 1; i >= 0; i--) {
                db.TemplateImages.Remove(form.TemplateImages.Last());
            }

            // delete routes
            for (int i = form.Routes.Count - 1; i >= 0; i--) {
                Route route = form.Routes.Last();
                for (int j = route.RouteFields.Count - 1; j >= 0; j--) {
                    db.RouteFields.Remove(route.RouteFields.Last());
                }
                db.Routes.Remove(route);
            }

            db.Forms.Remove(form);
            db.SaveChanges();
        }

        /// <summary>
        /// Marks the field Modified, attaching it when not tracked, and saves it with any other
        /// pending change.
        /// </summary>
        public void UpdateField(Field field) {
            db.Entry(field).State = EntityState.Modified;
            db.SaveChanges();
        }

        public List<Field> GetFields(int formId) {
            return db.Fields.Where(f => f.FormId == formId).ToList();
        }

        public Field GetField(int fieldId) {
            return db.Fields.Where(f => f.Id == fieldId).FirstOrDefault();
        }

        /// <summary>
        /// Staged only; the insert happens at the next SaveChanges made by any method of this
        /// object.
        /// </summary>
        public void InsertField(Field field) {
            db.Fields.Add(field);
        }

        /// <summary>
        /// Stages removal of the route fields that point to the field together with the field;
        /// nothing is saved here.
        /// </summary>
        public void DeleteField(Field field) {
            db.RouteFields.RemoveRange(field.RouteFields);
            db.Fields.Remove(field);
        }

        /// <summary>
        /// One SaveChanges removes all given fields, together with anything else pending.
        /// </summary>
        public void DeleteFields(IEnumerable<Field> formFields) {
            db.Fields.RemoveRange(formFields);
            db.SaveChanges();
        }

        /// <summary>
        /// One SaveChanges inserts all given fields, together with anything else pending.
        /// </summary>
        public void AddFields(IEnumerable<Field> formFields) {
            db.Fields.AddRange(formFields);
            db.SaveChanges();
        }

        public void UpdateLogin(Login login) {
            db.Entry(login).State = EntityState.Modified;
            db.SaveChanges();
        }

        public void SaveLogin(Login login) {
            db.Logins.Add(login);
            db.SaveChanges();
        }

        /// <summary>
        /// First throws InvalidOperationException when the Logins table is empty, unlike the
        /// FirstOrDefault lookups elsewhere.
        /// </summary>
        public Login GetLogin() {
            return db.Logins.First();
        } 

        /// <summary>
        /// Staged only; saved by a later SaveChanges.
        /// </summary>
        public void SaveRoute(Route route) {
            db.Routes.Add(route);
        } 

        public void UpdateRoute(Route route) {
            db.Entry(route).State = EntityState.Modified;
            db.SaveChanges();
        } 

        /// <summary>
        /// Staged only; saved by a later SaveChanges.
        /// </summary>
        public void DeleteRoute(Route route) {
            db.Routes.Remove(route);
        } 

        public void DeleteRoutes(IEnumerable<Route> routes) {
            // Only routes that still have a stored row, or are staged as Added, are removed. A single save covers all of
            // them, and an empty input skips the save.
            if (routes.Any()) {
                foreach (Route route in routes) {
                    // Each route not staged as Added costs one query for its stored row; a route
                    // that is neither Added nor found in the store is skipped, not removed.
                    if (db.Entry(route).State == EntityState.Added || db.Routes.Where(r => r.Id == route.Id).FirstOrDefault() != null)
                       db.Routes.Remove(route);
                }
                db.SaveChanges();
            }
        } 

        /// <summary>
        /// Max over the nullable Index yields null when the form has no routes or every index is
        /// null, which becomes 0; indexes 1, 3 and null give 3.
        /// </summary>
        public int GetMaxFolderIndex(int formId) {
            return db.Routes.Where(r => r.FormId == formId).Max(r => r.Index) ?? 0;
        }

        /// <summary>
        /// Saves at once, unlike SaveRouteFields, which only stages.
        /// </summary>
        public void SaveRouteField(RouteField routeField) {
            db.RouteFields.Add(routeField);
            db.SaveChanges();
        } 

        /// <summary>
        /// Staged only; saved by a later SaveChanges.
        /// </summary>
        public void DeleteRouteFields(IEnumerable<RouteField> routeFields) {
            db.RouteFields.RemoveRange(routeFields);
        }

        /// <summary>
        /// Staged only; saved by a later SaveChanges.
        /// </summary>
        public void SaveRouteFields(IEnumerable<RouteField> routeFields) {
            db.RouteFields.AddRange(routeFields);
        }
        
        /// <summary>
        /// Builds a name-to-value map of every configuration row; Dictionary.Add throws
        /// ArgumentException if two rows share a name.
        /// </summary>
        public Dictionary<string, string> getAllConfigurations()
        {
            
            List<Configuration> configurations = db.Configurations.ToList();

            Dictionary<string, string> configs = new Dictionary<string, string>();

            foreach (var configuration in configurations)
            {
                configs.Add(configuration.name, configuration.value);
            }

            return configs;
        }
        /// <summary>
        /// Returns null when no row has the name, but a new empty Configuration when the query
        /// throws, so the two outcomes differ for callers.
        /// </summary>
        public Configuration getConfigurationByName(string name)
        {
            try
            {
                return db.Configurations.Where(c => c.name == name).FirstOrDefault();
            }
            catch (Exception)
            {
                return new Configuration();
            }

        }
        public void InsertConfiguration(Configuration configuration)
        {
            db.Configurations.Add(configuration);
            db.SaveChanges();
        }
        /// <summary>
        /// Marks the configuration Modified, attaching it when not tracked, and saves at once.
        /// </summary>
        public void UpdateConfiguration(Configuration configuration)
        {
            db.Entry(configuration).State = EntityState.Modified;
            db.SaveChanges();
        }
        /// <summary>
        /// Removes and saves at once; the entity must be tracked by this context for Remove to
        /// accept it.
        /// </summary>
        public void DeleteConfiguration(Configuration configuration)
        {
            db.Configurations.Remove(configuration);
            db.SaveChanges();
        }
    }
}
