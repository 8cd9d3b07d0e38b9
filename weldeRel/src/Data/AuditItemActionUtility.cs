/*
 * Builds fixed lookup tables that turn audit item and action codes into localized display text,
 * and a list of which actions belong to which item. The static constructor fills all three
 * collections once, before any member is used: item names first, then action names, then the
 * item-action pairs. ItemDisplayName and ActionDisplayName split one combined Int64 code with base
 * 1000. The thousands part picks the item and the remainder picks the action, and each part is
 * looked up in its own dictionary. ItemActionHookups exposes the pair list that
 * HookUpActionsToItems builds.
 */
using System;
using System.Collections.Generic;

namespace weldeRel.Data
{
    /// <summary>
    /// All state is static and is built exactly once by the runtime's type initializer. If any
    /// resource lookup or dictionary insert in the loaders throws, the type fails to initialize,
    /// and every later use of any member throws as well.
    /// </summary>
    public static class AuditItemActionUtility
    {
        /// <summary>
        /// Item-action pairs kept in the order they are added in HookUpActionsToItems. A List
        /// allows duplicates, so adding the same pair twice gives two entries.
        /// </summary>
        private static List<AuditItemActionHookup> itemActionHookups;
        /// <summary>
        /// Keyed by the integer value of each item enum member, widened to Int64. ItemDisplayName
        /// can only reach a key that is a multiple of 1000, because it rounds its input down to
        /// such a multiple before the lookup.
        /// </summary>
        private static Dictionary<Int64, string> itemDisplayNames;
        /// <summary>
        /// Keyed by the integer value of each action enum member. ActionDisplayName only looks up
        /// values from 0 to 999 for non-negative input, so a key outside that range cannot be found
        /// through it.
        /// </summary>
        private static Dictionary<Int64, string> actionDisplayNames;

        /// <summary>
        /// The collections are created before the loaders run because each loader writes into them.
        /// The order of the three calls decides which resource lookup runs first if one of them
        /// fails.
        /// </summary>
        static AuditItemActionUtility()
        {
            itemActionHookups = new List<AuditItemActionHookup>();
            itemDisplayNames = new Dictionary<Int64, string>();
            actionDisplayNames = new Dictionary<Int64, string>();
            
            // Item and action names are filled before the pairs, but HookUpActionsToItems reads
            // neither dictionary, so all it needs is that itemActionHookups already exists.
            LoadItemDisplayNames();
            LoadActionDisplayNames();
            HookUpActionsToItems();
        }

        /// <summary>
        /// Returns the same list instance the constructor filled, not a copy. Any Add or Remove
        /// made through this property is seen by every later caller for the life of the process.
        /// </summary>
        public static List<AuditItemActionHookup> ItemActionHookups
        {
            get { return itemActionHookups; }
        }
        
        /// <summary>
        /// Expects a combined code whose value above the last three decimal digits names the item.
        /// It strips the remainder and looks up what is left, so the action part never affects
        /// which item name comes back.
        /// </summary>
        public static string ItemDisplayName(Int64 itemActionValue)
        {
            // The value is rounded toward zero to a multiple of 1000. For example, 17042 - (17042
            // % 1000) = 17042 - 42 = 17000. For a negative code, C# % keeps the sign, so -17042 -
            // (-42) = -17000.
            Int64 itemValue = itemActionValue - (itemActionValue % 1000);
            // This starting value does not survive the lookup. TryGetValue always assigns its out
            // argument.
            string itemDisplayName = string.Empty;
            try
            {
                // On a miss, TryGetValue sets itemDisplayName to default(string), which is null.
                // An unknown item code therefore returns null, not string.Empty. Callers comparing
                // against an empty string will not match that case.
                itemDisplayNames.TryGetValue(itemValue, out itemDisplayName);
            }
            catch {}
            // Returns the resource text stored at load time, or null when the rounded code is not
            // a key.
            return itemDisplayName;
        }

        /// <summary>
        /// Reads only the last three decimal digits of the combined code, so the item part has no
        /// effect on which action name is returned.
        /// </summary>
        public static string ActionDisplayName(Int64 itemActionValue)
        {
            // For example, 17042 % 1000 = 42, so action key 42 is looked up. A negative code gives
            // a negative remainder: -17042 % 1000 = -42.
            Int64 actionValue = itemActionValue % 1000;
            // Overwritten by TryGetValue below, exactly as in ItemDisplayName.
            string actionDisplayName = string.Empty;
            try
            {
                // A missing action key leaves actionDisplayName as null, not string.Empty, because
                // TryGetValue assigns default(string) when the key is absent.
                actionDisplayNames.TryGetValue(actionValue, out actionDisplayName);
            }
            catch {}
            // Returns the stored resource text, or null when there is no entry for the remainder.
            return actionDisplayName;
        }

        /// <summary>
        /// Each item enum member is cast to int and then implicitly widened to the Int64 key type.
        /// Dictionary.Add throws on a duplicate key, so two item members sharing one integer value
        /// would make the static constructor fail.
        /// </summary>
        private static void LoadItemDisplayNames()
        {
            // Each value here is resolved once, when the type initializes. Resource text is read
            // from whatever state Ext.ResourceUtility is in at that moment, and it is not read
            // again later.
            itemDisplayNames.Add((int)AldenoAuditLogItem.Cabinets, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCabinetsCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Drawers, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityDrawersCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Folders, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityFoldersCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Files, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityFilesCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.UsersAndGroups, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityUsersAndGroupsCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Searches, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilitySearchesCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Auditing, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityAuditingCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Templates, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityTemplatesCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.TemplateLibraries, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityTemplateLibrariesCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Profiles, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityProfilesCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.ProfileFields, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityProfileFieldsCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.ServerSettings, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityServerSettingsCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.FullTextIndexing, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityFullTextIndexingCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.Backup, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityBackupCategoryDisplayName"));
            itemDisplayNames.Add((int)AldenoAuditLogItem.OCRSettings, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityOCRSettingsCategoryDisplayName"));
            // These two entries use the resource keys ESignature and Workflow instead of the
            // AuditItemActionUtility...CategoryDisplayName pattern used above. Renaming the
            // resource entries means updating these literals too.
            itemDisplayNames.Add((int)AldenoAuditLogItem.RightSignature, Ext.ResourceUtility.RetrieveResource("ESignature"));
            // This is the last item added. Seventeen item names are registered, and each of them
            // is paired with at least one action in HookUpActionsToItems.
            itemDisplayNames.Add((int)AldenoAuditLogItem.Workflow, Ext.ResourceUtility.RetrieveResource("Workflow"));
        }

        /// <summary>
        /// Follows the same pattern as LoadItemDisplayNames: cast each action member to int, use it
        /// as the key, and add its resource text. A repeated integer value among the action members
        /// would make Add throw and stop type initialization.
        /// </summary>
        private static void LoadActionDisplayNames()
        {
            // Most keys here follow the AuditItemActionUtility<Member>ActionDisplayName pattern,
            // but several below do not. Each literal has to match the resource entry exactly as
            // written.
            actionDisplayNames.Add((int)AldenoAuditLogAction.Create, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCreateActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Edit, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityEditActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Open, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityOpenActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Copy, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCopyActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Move, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityMoveActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Store, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityStoreActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CheckIn, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCheckInActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CheckInAsNewVersion, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCheckInAsNewVersionActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CheckOut, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCheckOutActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Delete, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityDeleteActionDisplayName"));
            // Its resource key is AuditItemActionUtilityDeleteWorkflowDisplayName. That key drops
            // both "File" and "Action" compared with the enum member name.
            actionDisplayNames.Add((int)AldenoAuditLogAction.DeleteWorkflowFile, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityDeleteWorkflowDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Restore, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityRestoreActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Purge, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityPurgeActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Email, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityEmailActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Print, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityPrintActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Import, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityImportActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ImportFromCSV, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityImportFromCSVActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Export, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityExportActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.SaveAs, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilitySaveAsActionDisplayName"));
            // The key adds "File" (SaveToCSVFileActionDisplayName), so it does not follow the
            // member name SaveToCSV.
            actionDisplayNames.Add((int)AldenoAuditLogAction.SaveToCSV, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilitySaveToCSVFileActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Bookmark, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityBookmarkActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.LogIn, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityLogInActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.LogOut, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityLogOutActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewViewTab, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewViewTabActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewProfileTab, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewProfileTabActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewSecurityTab, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewSecurityTabActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewLog, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewLogActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewDeletedItems, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewDeletedItemsActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.EditProfile, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityEditProfileActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.EditSecurity, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityEditSecurityActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ApplyTemplate, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityApplyTemplateActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.DrawerSearch, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityDrawerSearchActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.QuickSearch, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityQuickSearchActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ReleaseSession, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityReleaseSessionActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.AdvancedSearch, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityAdvancedSearchActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.AssignWorkflow, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityAssignWorkflowActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.FinishWorkflow, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityFinishWorkflowActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewCommentsTab, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewCommentsTabActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewRetentionTab, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewRetentionTabActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CreateComment, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCreateCommentActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.EditComment, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityEditCommentActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.DeleteComment, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityDeleteCommentActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.ViewOCRTextTab, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityViewOCRTextTabActionDisplayName"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.SendToMelreRa, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilitySendToMelreRaActionDisplayName"));
            // This entry and the next use keys without the ActionDisplayName suffix.
            actionDisplayNames.Add((int)AldenoAuditLogAction.CreateMelreRaFolder, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityCreateMelreRaFolder"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.DeleteMelreRaFolder, Ext.ResourceUtility.RetrieveResource("AuditItemActionUtilityDeleteMelreRaFolder"));
            // SendForSigning reads the ESignatureSendForSigning key, which shares its prefix with
            // the ESignature key used for the RightSignature item name.
            actionDisplayNames.Add((int)AldenoAuditLogAction.SendForSigning, Ext.ResourceUtility.RetrieveResource("ESignatureSendForSigning"));
            // This is the only entry, in either loader, whose text comes through
            // Ext.StringExt.GetStringFromResource instead of Ext.ResourceUtility.RetrieveResource.
            actionDisplayNames.Add((int)AldenoAuditLogAction.ImportFromMelreRa, Ext.StringExt.GetStringFromResource("MelreRaAuditLogImportFromMelreRa"));
            // The next five workflow actions use keys with the Workflow prefix. In
            // HookUpActionsToItems they are paired only with the Workflow item.
            actionDisplayNames.Add((int)AldenoAuditLogAction.Assign, Ext.ResourceUtility.RetrieveResource("WorkflowAssign"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.SetPermissions, Ext.ResourceUtility.RetrieveResource("WorkflowSetPermission"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.SendMessage, Ext.ResourceUtility.RetrieveResource("WorkflowSendMessage"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.SetAlerts, Ext.ResourceUtility.RetrieveResource("WorkflowSetAlerts"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.Retention, Ext.ResourceUtility.RetrieveResource("WorkflowRetention"));
            // The backup actions use short keys. BackupOnlineLogin reads the BackupOnlineConnect
            // entry, so the key and the member name differ here.
            actionDisplayNames.Add((int)AldenoAuditLogAction.BackupDate, Ext.ResourceUtility.RetrieveResource("BackupDate"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.BackupOnlineLogin, Ext.ResourceUtility.RetrieveResource("BackupOnlineConnect"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.BackupOnlineDisconnect, Ext.ResourceUtility.RetrieveResource("BackupOnlineDisconnect"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.PerformBackupNow, Ext.ResourceUtility.RetrieveResource("BackupNow"));
            // The eight CloudView actions from here on use their own member names as resource
            // keys. In HookUpActionsToItems they are all paired with the Backup item.
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewCreate, Ext.ResourceUtility.RetrieveResource("CloudViewCreate"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewUpdate, Ext.ResourceUtility.RetrieveResource("CloudViewUpdate"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewDelete, Ext.ResourceUtility.RetrieveResource("CloudViewDelete"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewRestore, Ext.ResourceUtility.RetrieveResource("CloudViewRestore"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewUpload, Ext.ResourceUtility.RetrieveResource("CloudViewUpload"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewDownload, Ext.ResourceUtility.RetrieveResource("CloudViewDownload"));
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewPurge, Ext.ResourceUtility.RetrieveResource("CloudViewPurge"));
            // This is the last action added. After this line, actionDisplayNames holds every
            // action that ActionDisplayName can name.
            actionDisplayNames.Add((int)AldenoAuditLogAction.CloudViewRemoveFromQueue, Ext.ResourceUtility.RetrieveResource("CloudViewRemoveFromQueue"));
        }

        /// <summary>
        /// Pairs are grouped by item, and the groups appear in the same order as the calls, because
        /// List keeps insertion order. The display-name dictionaries are not checked here, so
        /// adding a pair does not make its item or action resolvable by name.
        /// </summary>
        private static void HookUpActionsToItems()
        {
            // Cabinets
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.Create));
            // The Cabinets group has Create, Delete, Edit, EditSecurity, ViewDeletedItems, ViewLog
            // and Purge. It has none of the profile, tab, comment or move actions given to Drawers
            // and Folders.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.Delete));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.Edit));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.EditSecurity));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.ViewDeletedItems));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.ViewLog));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Cabinets, AldenoAuditLogAction.Purge));

            // Drawers
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Create));
            // The Drawers group includes the melrera folder actions. No other item is paired
            // with them.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Delete));
            // Drawers use EditProfile rather than Edit, as Folders, Files and Workflow do.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.EditProfile));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.EditSecurity));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ViewProfileTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ViewSecurityTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ViewCommentsTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Move));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Copy));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Restore));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Purge));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ViewDeletedItems));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ViewLog));
            // ImportFromCSV in this run appears only in the Drawers group.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Export));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Import));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ImportFromCSV));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.Bookmark));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ApplyTemplate));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.CreateComment));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.EditComment));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.DeleteComment));
            // These two actions take their display text from keys without the ActionDisplayName
            // suffix, and no other group lists them.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.CreateMelreRaFolder));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Drawers, AldenoAuditLogAction.DeleteMelreRaFolder));

            // Folders
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Create));
            // Folders mirror Drawers except for ImportFromCSV and the melrera folder
            // actions, which appear only for Drawers.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Delete));
            // Folders use EditProfile and EditSecurity, matching Drawers, and do not use the plain
            // Edit action.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.EditProfile));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.EditSecurity));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.ViewProfileTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.ViewSecurityTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.ViewCommentsTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Move));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Copy));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Restore));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Purge));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.ViewDeletedItems));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.ViewLog));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Export));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Import));
            // Bookmark and ApplyTemplate appear only for Drawers and Folders.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.Bookmark));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.ApplyTemplate));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.CreateComment));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.EditComment));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Folders, AldenoAuditLogAction.DeleteComment));

            // Files
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Delete));
            // The Files group starts with Delete and has no Create. New files are recorded with
            // Store instead, which is listed further down.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.EditProfile));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.EditSecurity));
            // ViewViewTab, ViewRetentionTab and ViewOCRTextTab appear only in the Files group.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewViewTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewProfileTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewSecurityTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewCommentsTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewRetentionTab));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewOCRTextTab));
            // Open appears only in the Files group.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Open));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Move));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Copy));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Restore));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Purge));
            // Store, CheckIn, CheckInAsNewVersion and CheckOut together cover file versioning.
            // Store is also paired with the Workflow item below.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Store));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.CheckIn));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.CheckInAsNewVersion));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.CheckOut));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Export));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Import));
            // Email, Print and SaveAs appear only in the Files group.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Email));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.Print));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.SaveAs));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ViewLog));
            // ReleaseSession is paired only with Files.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ReleaseSession));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.CreateComment));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.EditComment));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.DeleteComment));
            // AssignWorkflow and FinishWorkflow belong to the Files item, not the Workflow item.
            // The Workflow group uses its own Assign action instead.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.AssignWorkflow));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.FinishWorkflow));
            // SendToMelreRa and ImportFromMelreRa appear only in the Files group. The MelreRa
            // folder actions appear only for Drawers.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.SendToMelreRa));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Files, AldenoAuditLogAction.ImportFromMelreRa));

            // Users And Groups
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.UsersAndGroups, AldenoAuditLogAction.Create));
            // The Users and Groups group pairs Create, Delete and Edit with LogIn and LogOut. No
            // other item is paired with LogIn or LogOut.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.UsersAndGroups, AldenoAuditLogAction.Delete));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.UsersAndGroups, AldenoAuditLogAction.Edit));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.UsersAndGroups, AldenoAuditLogAction.LogIn));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.UsersAndGroups, AldenoAuditLogAction.LogOut));

            // Search
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Searches, AldenoAuditLogAction.AdvancedSearch));
            // All three search actions belong only to the Searches item.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Searches, AldenoAuditLogAction.DrawerSearch));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Searches, AldenoAuditLogAction.QuickSearch));

            // Auditing
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Auditing, AldenoAuditLogAction.ViewLog));
            // SaveToCSV appears only here. The Auditing item also shares ViewLog with Cabinets,
            // Drawers, Folders and Files.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Auditing, AldenoAuditLogAction.SaveToCSV));

            // Templates
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Templates, AldenoAuditLogAction.Create));
            // Templates have only Create and Edit. Template Libraries below add Export and Import.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Templates, AldenoAuditLogAction.Edit));

            // Template Libraries
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.TemplateLibraries, AldenoAuditLogAction.Create));
            // The Template Libraries group uses the same Create and Edit actions as Templates, so
            // the item part of a code is what tells the two apart.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.TemplateLibraries, AldenoAuditLogAction.Edit));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.TemplateLibraries, AldenoAuditLogAction.Export));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.TemplateLibraries, AldenoAuditLogAction.Import));

            // Server Settings
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.ServerSettings, AldenoAuditLogAction.Edit));

            // Full Text Indexing
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.FullTextIndexing, AldenoAuditLogAction.Edit));

            // OCR Settings
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.OCRSettings, AldenoAuditLogAction.Edit));

            // Profiles
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Profiles, AldenoAuditLogAction.Create));
            // Profiles and Profile Fields use the same three actions: Create, Delete and Edit.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Profiles, AldenoAuditLogAction.Delete));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Profiles, AldenoAuditLogAction.Edit));

            // Profile Fields
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.ProfileFields, AldenoAuditLogAction.Create));
            // The Profile Fields group is identical in actions to the Profiles group above.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.ProfileFields, AldenoAuditLogAction.Delete));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.ProfileFields, AldenoAuditLogAction.Edit));

            // Backup
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.BackupOnlineLogin));
            // Backup is the largest non-document group. It pairs the online connect and disconnect
            // actions, Edit, PerformBackupNow, and all eight CloudView actions.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.BackupOnlineDisconnect));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.Edit));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.PerformBackupNow));
            // Each of the CloudView actions from here to the end of the group is paired only with
            // Backup.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewCreate));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewUpdate));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewDelete));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewRestore));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewUpload));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewDownload));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewPurge));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Backup, AldenoAuditLogAction.CloudViewRemoveFromQueue));

            // Right Signature
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.RightSignature, AldenoAuditLogAction.SendForSigning));

            // Workflow
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Create));
            // The Workflow group mixes shared actions (Create, Edit, Delete, Store, Move, Copy,
            // EditProfile, CreateComment) with actions used by no other item.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Edit));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Delete));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Store));
            // Assign, SetPermissions, SendMessage and SetAlerts take their text from the
            // Workflow-prefixed resource keys.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Assign));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.SetPermissions));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.SendMessage));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.SetAlerts));
            // DeleteWorkflowFile is listed only under the Workflow item, even though Delete is
            // also listed above it for the same item.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.DeleteWorkflowFile));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Move));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Copy));
            // Retention also reads a Workflow-prefixed key and appears nowhere else.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.Retention));
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.EditProfile));
            // CreateComment is the last pair added. The Workflow group has no EditComment or
            // DeleteComment, unlike Drawers, Folders and Files.
            itemActionHookups.Add(new AuditItemActionHookup(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.CreateComment));
        }
    }
}
