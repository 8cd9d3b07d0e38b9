/*
 * Defines a static catalogue of string constants that name user actions, screens and tabs, grouped
 * under header comments such as Home Tab or Admin Tab. The class holds no state or logic. The
 * fields are public const, so their values are copied into any code that reads them when that code
 * is compiled, and changing a value means rebuilding those readers. Most values repeat their field
 * name exactly, but a few differ, and readers receive the value, not the field name.
 */
namespace weldeRel
{
    public static class AppUsageEvents
    {
        public const string userLogin = "userLogin";
        public const string userSettings = "userSettings";
        public const string myAccount = "myAccount";
        public const string newsEventsTips = "newsEventsTips";

        //Main Tabs
        public const string tabHome = "tabHome";
        /// <summary>
        /// Tab values keep the tab prefix, which keeps tabHelp apart from the bare help value
        /// further down and tabAdmin apart from adminUser.
        /// </summary>
        public const string tabView = "tabView";
        public const string tabAdmin = "tabAdmin";
        public const string tabRightSignature = "tabRightSignature";
        public const string tabMelreRa = "tabMelreRa";
        public const string tabHelp = "tabHelp";

        //Home Tab
        public const string store = "store";
        public const string scan = "scan";
        public const string searchBasic = "searchBasic";
        public const string searchAdvanced = "searchAdvanced";
        public const string searchItem = "searchItem";
        public const string checkOut = "checkOut";
        public const string checkIn = "checkIn";
        public const string checkedOutFiles = "checkedOutFiles";
        public const string newVersion = "newVersion";
        /// <summary>
        /// The value is versionHistor, one letter short of the field name, so anything that
        /// compares recorded text must use the value as written.
        /// </summary>
        public const string versionHistory = "versionHistor";
        public const string share = "share";
        public const string emailFile = "emailFile";
        public const string tagItem = "tagItem";
        /// <summary>
        /// Here too the value, untageItem, is spelled differently from the field name, so search
        /// for the value rather than the name when tracing this event.
        /// </summary>
        public const string untagItem = "untageItem";
        public const string viewTagged = "viewTagged";
        public const string applyTemplateDrawer = "applyTemplateDrawer";
        public const string applyTemplateFolder = "applyTemplateFolder";
        public const string massApplyTemplate = "massApplyTemplate";
        public const string massRemoveTemplate = "massRemoveTemplate";
        public const string unapplyTemplate = "unapplyTemplate";
        public const string editProfile = "editProfile";
        public const string retention = "retention";
        /// <summary>
        /// cut, copy and paste are bare words with no group prefix, and they are plain strings,
        /// separate from the Copy names in the MoveType and SuggestedRetentionAction enums.
        /// </summary>
        public const string cut = "cut";
        public const string copy = "copy";
        public const string paste = "paste";
        public const string rename = "rename";

        //View Tab
        public const string enterpriseAccess = "enterpriseAccess";
        public const string sfAccess = "sfAccess";
        /// <summary>
        /// The four chk values are the only ones in the class that begin with chk.
        /// </summary>
        public const string chkDefaultMinimized = "chkDefaultMinimized";
        public const string chkSmallThumbnail = "chkSmallThumbnail";
        public const string chkMediumThumbnail = "chkMediumThumbnail";
        public const string chkLargeThumbnail = "chkLargeThumbnail";

        //Admin Tab
        public const string incompleteUpload = "incompleteUpload";
        public const string fileSessions = "fileSessions";
        public const string manageRetention = "manageRetention";
        /// <summary>
        /// OCRQueue keeps its capitals in the value, and ordinary string equality is
        /// case-sensitive, so ocrQueue would not match it.
        /// </summary>
        public const string OCRQueue = "OCRQueue";
        public const string manageUsers = "manageUsers";
        public const string auditorAccess = "auditorAccess";
        public const string userFeatures = "userFeatures";
        public const string userSessions = "userSessions";
        public const string manageProfiles = "manageProfiles";
        public const string manageProfileItems = "manageProfileItems";
        public const string manageTemplates = "manageTemplates";
        public const string createWorkflow = "createWorkflow";
        public const string startWorkflow = "startWorkflow";
        public const string manageWorkflow = "manageWorkflow";
        public const string viewAllLogs = "viewAllLogs";

        /// <summary>
        /// These five follow the admin list without a header, and the four CSV and Windows values
        /// also start with a capital letter.
        /// </summary>
        public const string accountSettings = "accountSettings";
        public const string CSVImport = "CSVImport";
        public const string CSVExport = "CSVExport";
        public const string ExportToWindows = "ExportToWindows";
        public const string ImportToWindows = "ImportToWindows";

        //MelreRa Access
        public const string SDLogin = "SDLogin";
        /// <summary>
        /// Every value in this group starts with SD, and SDManageMelreRa is a different string from
        /// tabMelreRa above.
        /// </summary>
        public const string SDLogout = "SDLogout";
        public const string SDCreateAccount = "SDCreateAccount";
        public const string SDAddMapping = "SDAddMapping";
        public const string SDEditMapping = "SDEditMapping";
        public const string SDDeleteMapping = "SDDeleteMapping";
        public const string SDManageMelreRa = "SDManageMelreRa";

        /// <summary>
        /// download has no group header, and downloadAddOns at the end begins with the same text
        /// but is a separate value.
        /// </summary>
        public const string download = "download";

        //file actions
        public const string fileDelete = "fileDelete";

        //folder actions
        public const string folderAdd = "folderAdd";
        public const string folderEdit = "folderEdit";
        public const string folderDelete = "folderDelete";

        //general navigation
        public const string refresh = "refresh";

        //drawer actions
        public const string drawerAdd = "drawerAdd";
        public const string drawerEdit = "drawerEdit";
        public const string drawerDelete = "drawerDelete";

        //cabinet actions
        public const string cabinetAdd = "cabinetAdd";
        public const string cabinetEdit = "cabinetEdit";
        public const string cabinetDelete = "cabinetDelete";

        //security editor
        public const string activeDirectoryImport = "activeDirectoryImport";
        public const string permissionEdit = "permissionEdit";
        public const string standardUser = "standardUser";
        public const string adminUser = "adminUser";
        public const string userGroups = "userGroups";

        //folder templates
        public const string folderTemplate = "folderTemplate";

        //recycle bin
        public const string recycleBin = "recycleBin";

        //audit logs
        public const string auditLogs = "auditLogs";

        //sent docs
        public const string sendDocuments = "sendDocuments";
        public const string documentTemplates = "documentTemplates";
        /// <summary>
        /// The inport spelling appears in both the field name and the value, so the two agree here.
        /// </summary>
        public const string inportSignedDocument = "inportSignedDocument";
        public const string dashboard = "dashboard";
        public const string RSLearnMore = "RSLearnMore";

        public const string about = "about";

        /// <summary>
        /// help, chat, helpEmail and email each stand alone, and email differs from emailFile in
        /// the Home group.
        /// </summary>
        public const string help = "help";

        public const string chat = "chat";

        public const string helpEmail = "helpEmail";

        public const string email = "email";
        public const string downloadAddOns = "downloadAddOns";
   }
}
