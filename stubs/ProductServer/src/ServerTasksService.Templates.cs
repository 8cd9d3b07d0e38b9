// Stand-in for the product's own server (not in the tree, can't be had): the folder templates the
// client's library manager stores and deletes, the templates a cabinet offers, and applying them
// to a drawer or folder (and taking them away again), on the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.FolderTemplates;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Templates

        private TemplateLibrary TemplatesLibraryOf(long tid)
        {
            return _store.TemplateLibraries.FirstOrDefault(l => l.Templates.Exists(t => t.TID == tid));
        }

        private Template TemplatesGet(long tid)
        {
            return _store.TemplateLibraries.SelectMany(l => l.Templates).FirstOrDefault(t => t.TID == tid);
        }

        /// <summary>
        /// The library with its templates; null for an ID of no library.
        /// </summary>
        public TemplateLibrary TemplateLibraryGetByID(long currentUserID, long Tid)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return ProductServerStore.Copy(_store.TemplateLibraries.FirstOrDefault(l => l.LID == Tid));
            }
        }

        /// <summary>
        /// Stores a library's name and active flag; a new one (LID of 0 or less) gets an ID and no
        /// templates (the client saves those with TemplateSave). Names are unique (case ignored).
        /// </summary>
        public TemplateLibrary TemplateLibrarySave(long currentUserID, TemplateLibrary nLib)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (_store.TemplateLibraries.Any(l => l.LID != nLib.LID && SameName(l.Name, nLib.Name)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                var existing = _store.TemplateLibraries.FirstOrDefault(l => l.LID == nLib.LID);
                var saved = new TemplateLibrary(existing != null ? existing.LID : _store.NextID(ProductServerStore.TemplateLibraryKind), nLib.Name, nLib.Active,
                    existing != null ? existing.Templates : new List<Template>());
                _store.TemplateLibraries.Remove(existing);
                _store.TemplateLibraries.Add(saved);
                return ProductServerStore.Copy(saved);
            }
        }

        /// <summary>
        /// Stores a template into its library (Library); a new one (TID of 0 or less) gets an ID.
        /// Names are unique within a library (case ignored).
        /// </summary>
        public Template TemplateSave(long currentUserID, Template nTemp, long CabID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var library = _store.TemplateLibraries.FirstOrDefault(l => l.LID == nTemp.Library);
                if (library == null)
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                if (library.Templates.Any(t => t.TID != nTemp.TID && SameName(t.Name, nTemp.Name)))
                {
                    throw Fault(AldenoServerError.ErrorCode.DuplicateName);
                }
                var saved = ProductServerStore.Copy(nTemp);
                var old = TemplatesLibraryOf(saved.TID);
                if (saved.TID <= 0 || old == null)
                {
                    saved.TID = _store.NextID(ProductServerStore.TemplateKind);
                }
                else
                {
                    old.Templates.RemoveAll(t => t.TID == saved.TID);
                }
                library.Templates.Add(saved);
                return ProductServerStore.Copy(saved);
            }
        }

        public void TemplateLibraryShred(long currentUserID, long LID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.TemplateLibraries.RemoveAll(l => l.LID == LID);
            }
        }

        public void TemplateShred(long currentUserID, long Tid)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                _store.TemplateLibraries.ForEach(l => l.Templates.RemoveAll(t => t.TID == Tid));
            }
        }

        /// <summary>
        /// The templates the cabinet offers (as TemplateSaveCabinetsActiveLibs last saved them),
        /// those since deleted left out.
        /// </summary>
        public List<Template> TemplateGetActive(long currentUserID, long CabID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                List<long> tids;
                if (!_store.CabinetTemplates.TryGetValue(CabID, out tids))
                {
                    return new List<Template>();
                }
                return tids.Select(TemplatesGet).Where(t => t != null).Select(ProductServerStore.Copy).ToList();
            }
        }

        /// <summary>
        /// The templates each of those cabinets offers, by CabinetID.
        /// </summary>
        public Dictionary<long, List<Template>> TemplateGetActiveTemplates(long currentUserID, List<long> cabinetIds)
        {
            return cabinetIds.Distinct().ToDictionary(id => id, id => TemplateGetActive(currentUserID, id));
        }

        public void TemplateSaveCabinetsActiveLibs(long currentUserID, long cabID, List<long> tids)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabID);
                _store.CabinetTemplates[cabID] = new List<long>(tids);
            }
        }

        /// <summary>
        /// The folder trees of the templates (Content: folders of folder elements by name; defined
        /// names, which need profile values, are not made).
        /// </summary>
        private List<XElement> TemplatesFolders(List<long> tids)
        {
            var templates = tids.Select(TemplatesGet).ToList();
            if (templates.Contains(null))
            {
                throw Fault(AldenoServerError.ErrorCode.GenericError);
            }
            return templates.SelectMany(t => XElement.Parse(t.Content).Elements("folder")).ToList();
        }

        private AldenoDoc TemplatesChild(long parentID, string name)
        {
            return _store.Docs.Values.FirstOrDefault(d => d.ParentID == parentID && d.DateDeleted == default(DateTime) &&
                d is AldenoDirectory && SameName(d.DisplayName, name));
        }

        private void TemplatesApply(long currentUserID, AldenoDirectory directory, List<long> tids)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                Action<AldenoDoc, IEnumerable<XElement>> make = null;
                make = (parent, folders) =>
                {
                    foreach (var folder in folders)
                    {
                        var name = (string)folder.Attribute("name");
                        var child = TemplatesChild(parent.DocID, name) ??
                            SaveDirectory(currentUserID, new AldenoDirectory { CabinetID = parent.CabinetID, ParentID = parent.DocID, DisplayName = name });
                        make(child, folder.Elements("folder"));
                    }
                };
                AldenoDoc doc;
                if (!_store.Docs.TryGetValue(directory.DocID, out doc) || doc.DateDeleted != default(DateTime))
                {
                    throw Fault(AldenoServerError.ErrorCode.FileDoesNotExist);
                }
                make(doc, TemplatesFolders(tids));
            }
        }

        /// <summary>
        /// Makes the templates' folders under the drawer or folder; a folder of that name already
        /// there is kept and filled in. The folders' own permissions are not set.
        /// </summary>
        public void DocApplyTemplatesDirectory(AldenoDirectory directory, List<long> tids, bool overwritePermissions, long currentUserID)
        {
            TemplatesApply(currentUserID, directory, tids);
        }

        public void DocApplyTemplatesDrawer(AldenoDrawer drawer, List<long> tids, bool overwritePermissions, long currentUserID)
        {
            TemplatesApply(currentUserID, drawer, tids);
        }

        /// <summary>
        /// Applies the templates to each drawer (as DocApplyTemplatesDrawer) before answering, so
        /// the job's code it gives is of a finished job.
        /// </summary>
        private string TemplatesMassApply(long currentUserID, List<long> templateIds, IEnumerable<long> drawerIDs)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                foreach (var drawerID in drawerIDs.ToList())
                {
                    TemplatesApply(currentUserID, new AldenoDrawer { DocID = drawerID }, templateIds);
                }
                var jobCode = Guid.NewGuid().ToString();
                _store.MassApplyJobs.Add(jobCode);
                return jobCode;
            }
        }

        public string DocMassApplyTemplates(long currentUserId, List<long> templateIds, long cabinetId, bool overwritePermissions, bool checkForExistingFolders)
        {
            RequireSession(currentUserId);
            lock (_store.Lock)
            {
                return TemplatesMassApply(currentUserId, templateIds, DrawersOf(cabinetId, null).Select(d => d.DocID));
            }
        }

        public string DocMassApplyTemplatesByDrawerID(long currentUserId, List<long> templateIds, List<long> drawerIDs, bool overwritePermissions, bool checkForExistingFolders)
        {
            return TemplatesMassApply(currentUserId, templateIds, drawerIDs);
        }

        /// <summary>
        /// The percentage done of a mass apply job: 100 for every job given, as each is done when
        /// given.
        /// </summary>
        public int DocGetMassApplyTemplatesProgress(long currentUserID, string jobCode)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                if (!_store.MassApplyJobs.Contains(jobCode))
                {
                    throw Fault(AldenoServerError.ErrorCode.GenericError);
                }
                return 100;
            }
        }

        public int DocGetMassApplyTemplateByDrawerIDsProgress(long currentUserID, string jobCode)
        {
            return DocGetMassApplyTemplatesProgress(currentUserID, jobCode);
        }

        /// <summary>
        /// Deletes the templates' folders under the drawer, innermost first: one still holding
        /// anything only when removeFiles.
        /// </summary>
        private void TemplatesRemove(long currentUserID, long drawerID, List<XElement> folders, bool removeFiles)
        {
            foreach (var folder in folders)
            {
                var child = TemplatesChild(drawerID, (string)folder.Attribute("name"));
                if (child == null)
                {
                    continue;
                }
                TemplatesRemove(currentUserID, child.DocID, folder.Elements("folder").ToList(), removeFiles);
                if (removeFiles || !_store.Docs.Values.Any(d => d.ParentID == child.DocID && d.DateDeleted == default(DateTime)))
                {
                    Delete(currentUserID, child.DocID);
                }
            }
        }

        public void DocRemoveTemplatesDrawer(AldenoDirectory drawer, List<long> tids, long currentUserID, bool removeFiles)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                TemplatesRemove(currentUserID, drawer.DocID, TemplatesFolders(tids), removeFiles);
            }
        }

        public void DocRemoveTemplatesMass(long cabinetId, List<long> tids, long currentUserID, bool removeFiles)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                var folders = TemplatesFolders(tids);
                foreach (var drawer in DrawersOf(cabinetId, null))
                {
                    TemplatesRemove(currentUserID, drawer.DocID, folders, removeFiles);
                }
            }
        }

        /// <summary>
        /// Deletes the cabinet's drawers that hold no folder or file.
        /// </summary>
        public void CabinetRemoveEmptyDrawers(long cabinetId, long currentUserID)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                GetCabinet(cabinetId);
                foreach (var drawer in DrawersOf(cabinetId, null).Where(d => !_store.Docs.Values.Any(c => c.ParentID == d.DocID && c.DateDeleted == default(DateTime))))
                {
                    Delete(currentUserID, drawer.DocID);
                }
            }
        }

        #endregion
    }
}
