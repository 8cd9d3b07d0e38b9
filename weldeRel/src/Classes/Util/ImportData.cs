/*
 * Carries the settings for one import: a directory path, cabinet and user ids, two flags, and the
 * delegates that import drawers, directories and files, load profiles, write audit entries and
 * back up documents. Callers receive the work as delegates, so this type holds no import logic of
 * its own. Being a struct, a copy holds the same delegate references, and a default instance has
 * every delegate null and every flag false; only the constructor fills them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace weldeRel.Classes.Util
{
    public struct ImportData
    {
        public string WindowsDirectory;
        public long CabinetID;
        public bool ApplyProfileToAll;
        public bool SkipDuplicateNamedDrawers;
        public long CurrentUserID;
        public Func<AldenoDrawer, AldenoDrawer> ImportDrawer;
        public Func<AldenoDirectory, AldenoDirectory> ImportDirectory;
        public Func<AldenoFileStream, AldenoFileMessage> ImportFile;
        public Func<List<AldenoProfile>> GetAllProfiles;
        public Func<AldenoDoc, AldenoAuditLogItem, StringBuilder, long, bool> CreateImportDocAuditLog;
        public Action<long> SaveDocToBackup;

        public ImportData(string windowsDirectory, long cabinetID, bool ApplyProfileToAll,
            bool skipDuplicateNamedDrawers, long currentUserID,
            Func<AldenoDrawer, AldenoDrawer> importDrawer, 
            Func<AldenoDirectory, AldenoDirectory> importDirectory,
            Func<AldenoFileStream, AldenoFileMessage> importFile,
            Func<List<AldenoProfile>> getAllProfiles,
            Func<AldenoDoc, AldenoAuditLogItem, StringBuilder, long, bool> createImportDocAuditLog, 
            Action<long> saveDocToBackup)
        {
            this.WindowsDirectory = windowsDirectory;
            this.CabinetID = cabinetID;
            // The parameter has the same name as the field, so this. is what makes the assignment
            // reach the field instead of the parameter itself.
            this.ApplyProfileToAll = ApplyProfileToAll;
            this.SkipDuplicateNamedDrawers = skipDuplicateNamedDrawers;
            this.CurrentUserID = currentUserID;
            this.ImportDrawer = importDrawer;
            this.ImportDirectory = importDirectory;
            this.ImportFile = importFile;
            GetAllProfiles = getAllProfiles;
            CreateImportDocAuditLog = createImportDocAuditLog;
            SaveDocToBackup = saveDocToBackup;
        }
    }
}
