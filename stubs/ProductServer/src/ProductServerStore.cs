// Stand-in for the product's own server (not in the tree, can't be had): the data the server
// keeps in its database, held here in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using weldeRel.Classes;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace ProductServer
{
    /// <summary>
    /// One stored version of a file's contents.
    /// </summary>
    public class FileVersion
    {
        public int Number { get; set; }
        public byte[] Contents { get; set; }
        public DateTime DateStored { get; set; }
        public long StoredByUserID { get; set; }
    }

    /// <summary>
    /// A signed-in user of one application.
    /// </summary>
    public class UserSession
    {
        public long UserID { get; set; }
        public string ApplicationName { get; set; }
        public DateTime Started { get; set; }
    }

    /// <summary>
    /// Users, cabinets, drawers, folders, files with their versions, profiles and attributes.
    /// Every member is used under Lock.
    /// </summary>
    public class ProductServerStore
    {
        public readonly object Lock = new object();

        public Dictionary<long, AldenoUser> Users { get; private set; }
        public Dictionary<long, AldenoCabinet> Cabinets { get; private set; }
        /// <summary>
        /// Drawers, folders and files by DocID; each keeps its profile values in Profile.
        /// </summary>
        public Dictionary<long, AldenoDoc> Docs { get; private set; }
        public Dictionary<long, List<FileVersion>> FileVersions { get; private set; }
        /// <summary>
        /// Profile definitions by ProfileID, their attributes without values.
        /// </summary>
        public Dictionary<long, AldenoProfile> Profiles { get; private set; }
        /// <summary>
        /// The users' and groups' rights on each cabinet, by CabinetID.
        /// </summary>
        public Dictionary<long, List<AldenoCabinetPermissions>> CabinetPermissions { get; private set; }
        public List<UserSession> Sessions { get; private set; }
        /// <summary>
        /// The drawers, folders and files waiting for the online backup (docID), in the order they
        /// were queued, and the result of the last full backup started; no backup service uploads them.
        /// </summary>
        public List<weldeRel.Classes.Data.BackupQueueItem> BackupQueue { get; private set; }
        public weldeRel.Classes.Data.Backup.InitBackupResult InitialBackupResult { get; set; }
        public const string BackupQueueKind = "BackupQueue";
        /// <summary>
        /// Comments on drawers, folders and files, by CommentID.
        /// </summary>
        public Dictionary<long, AldenoComment> Comments { get; private set; }

        /// <summary>
        /// Search group: the users' saved searches and the audit log, in the order they were added.
        /// </summary>
        public List<SavedSearch> SavedSearches { get; } = new List<SavedSearch>();
        public List<AldenoAuditLog> AuditLogs { get; } = new List<AldenoAuditLog>();
        public const string SearchKind = "Search";
        public const string AuditLogKind = "AuditLog";

        /// <summary>
        /// Each user's own settings, by UserID.
        /// </summary>
        public Dictionary<long, Dictionary<weldeRel.Settings.SettingsUser, string>> UserSettings { get; } = new Dictionary<long, Dictionary<weldeRel.Settings.SettingsUser, string>>();

        /// <summary>
        /// Sessions group: the files users hold (got through DocGetFile), in the order they were got.
        /// </summary>
        public List<FileSession> FileSessions { get; } = new List<FileSession>();

        /// <summary>
        /// Profiles group: the attributes saved on their own (DocSaveAttribute), by AttributeID,
        /// without values; the profile definitions keep copies of those they use.
        /// </summary>
        public Dictionary<long, AldenoAttribute> Attributes { get; } = new Dictionary<long, AldenoAttribute>();

        /// <summary>
        /// Settings group: the server settings as the administrator saved them (no licence-derived
        /// value), the backup settings, the users' system messages by MessageID, and the files
        /// waiting for OCR and for the full-text index, in the order they were queued.
        /// </summary>
        public Dictionary<weldeRel.Settings.SettingsServer, string> ServerSettingValues { get; } = new Dictionary<weldeRel.Settings.SettingsServer, string>();
        public BackupSettings BackupSettings { get; set; } = new BackupSettings();
        public Dictionary<long, AldenoSystemMessage> SystemMessages { get; } = new Dictionary<long, AldenoSystemMessage>();
        public List<AldenoOcrQueueItem> OcrQueue { get; } = new List<AldenoOcrQueueItem>();
        public List<AldenoFtsQueueItem> FtsQueue { get; } = new List<AldenoFtsQueueItem>();
        public const string SystemMessageKind = "SystemMessage";

        /// <summary>
        /// Workflow group: the alerts on docs (AldenoAlert.DocID), in the order they were set.
        /// </summary>
        public List<AldenoAlert> Alerts { get; } = new List<AldenoAlert>();

        /// <summary>
        /// Startup group: the libraries of folder templates, in the order they were added.
        /// </summary>
        public List<weldeRel.Data.FolderTemplates.TemplateLibrary> TemplateLibraries { get; } = new List<weldeRel.Data.FolderTemplates.TemplateLibrary>();

        /// <summary>
        /// Recognition group: the watched imports by Id, and the status of the last import from a
        /// Windows folder run on the server.
        /// </summary>
        public Dictionary<long, AldenoWatchedImport> WatchedImports { get; } = new Dictionary<long, AldenoWatchedImport>();
        public weldeRel.Classes.Util.ServerImportStatus ImportStatus { get; set; } = new weldeRel.Classes.Util.ServerImportStatus();
        public const string WatchedImportKind = "WatchedImport";

        /// <summary>
        /// Templates group: the templates each cabinet offers (TIDs by CabinetID), the codes of
        /// the mass apply jobs given, and the ID kinds of libraries and templates.
        /// </summary>
        public Dictionary<long, List<long>> CabinetTemplates { get; } = new Dictionary<long, List<long>>();
        public HashSet<string> MassApplyJobs { get; } = new HashSet<string>();
        public const string TemplateLibraryKind = "TemplateLibrary";
        public const string TemplateKind = "Template";

        /// <summary>
        /// The next free ID of each kind of record (users, cabinets, docs, profiles, attributes),
        /// as each has its own table on the real server.
        /// </summary>
        private readonly Dictionary<string, long> _nextIDs = new Dictionary<string, long>();

        public ProductServerStore()
        {
            Users = new Dictionary<long, AldenoUser>();
            Cabinets = new Dictionary<long, AldenoCabinet>();
            Docs = new Dictionary<long, AldenoDoc>();
            FileVersions = new Dictionary<long, List<FileVersion>>();
            Profiles = new Dictionary<long, AldenoProfile>();
            CabinetPermissions = new Dictionary<long, List<AldenoCabinetPermissions>>();
            Sessions = new List<UserSession>();
            BackupQueue = new List<weldeRel.Classes.Data.BackupQueueItem>();
            Comments = new Dictionary<long, AldenoComment>();
        }

        /// <summary>
        /// A new server's data: the root user (UserID 1) with the given password, a member of
        /// the Administrators group, and the default profile "No profile" (ProfileID 2).
        /// </summary>
        public static ProductServerStore CreateWithRootUser(string rootPassword)
        {
            var store = new ProductServerStore();
            var root = AldenoUser.GetRootUser();
            root.PasswordHash = PasswordHasher.ComputePasswordHash(rootPassword ?? string.Empty);
            store.Users[root.UserID] = root;
            store._nextIDs[UserKind] = root.UserID + 1;
            var administrators = new AldenoUser { UserID = store.NextID(UserKind), Name = "Administrators", IsGroup = true };
            store.Users[administrators.UserID] = administrators;
            root.Groups.Add(administrators);
            store._nextIDs[ProfileKind] = 2;
            store.SaveProfile(new AldenoProfile { DisplayName = "No profile" });
            return store;
        }

        public const string UserKind = "User";
        public const string CabinetKind = "Cabinet";
        public const string DocKind = "Doc";
        public const string ProfileKind = "Profile";
        public const string AttributeKind = "Attribute";
        public const string CommentKind = "Comment";

        public long NextID(string kind)
        {
            lock (Lock)
            {
                long id;
                if (!_nextIDs.TryGetValue(kind, out id))
                {
                    id = 1;
                }
                _nextIDs[kind] = id + 1;
                return id;
            }
        }

        public AldenoCabinet AddCabinet(string name)
        {
            var cabinet = new AldenoCabinet(NextID(CabinetKind), name);
            lock (Lock)
            {
                Cabinets[cabinet.CabinetID] = cabinet;
            }
            return Copy(cabinet);
        }

        /// <summary>
        /// Adds or replaces a profile definition; new profiles and attributes (ID of 0 or less) get
        /// IDs. Values are not kept in a definition.
        /// </summary>
        public AldenoProfile SaveProfile(AldenoProfile profile)
        {
            var saved = Copy(profile);
            if (saved.ProfileID <= 0)
            {
                saved.ProfileID = NextID(ProfileKind);
            }
            saved.DocID = 0;
            var order = 0;
            foreach (var attribute in saved.Attributes)
            {
                if (attribute.AttributeID <= 0)
                {
                    attribute.AttributeID = NextID(AttributeKind);
                }
                attribute.Value = string.Empty;
                attribute.OrderValue = order++;
            }
            lock (Lock)
            {
                Profiles[saved.ProfileID] = saved;
            }
            return Copy(saved);
        }

        /// <summary>
        /// A deep copy of a data contract, as the client would receive it.
        /// </summary>
        public static T Copy<T>(T value)
        {
            if (value == null)
            {
                return value;
            }
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
