/*
 * Numbers the server's setting keys for exchange under the ServerTasks data contract namespace.
 * Each member has an explicit value, so moving members around in source leaves their numbers
 * unchanged. Values start at 1 and have no gaps, and Count comes after the last key. Data contract
 * serialization sends the member name, so renaming a member, even to change its spelling, breaks
 * agreement with any side that still uses the old name. Any code that stores the numbers depends
 * on each value staying fixed.
 */
using System.Runtime.Serialization;

namespace weldeRel.Settings
{
	[DataContract(Namespace = "ServerTasks", Name = "SettingsServer")]
	public enum SettingsServer
	{
		/// <summary>
		/// Numbering begins at 1, so default(SettingsServer), which is 0, names no key and prints
		/// as 0. C# accepts two members with the same explicit value without complaint, so give
		/// each new key a number that no other member holds.
		/// </summary>
		[EnumMember] LicenseKey = 1,
		[EnumMember] ClientLicenses = 2,
		[EnumMember] ServerVersion = 3,
		[EnumMember] ClientVersion = 4,
		[EnumMember] LastUpdated = 5,
		[EnumMember] LastUpdateAttempt = 6,
		[EnumMember] ServerName = 7,
		[EnumMember] TCPListeningPort = 8,
		[EnumMember] StandAlone = 9,
		[EnumMember] ServerValid = 10,
		[EnumMember] TrialExpireDate = 11,
		[EnumMember] OCRInstalled = 12,
		[EnumMember] OCRSettings = 13,
		[EnumMember] EncryptionEnabled = 14,
		[EnumMember] FeatureKeys = 15,
		[EnumMember] UserProvidedCryptKey = 16,
		[EnumMember] DefaultUserPermissions = 17,
		[EnumMember] KeyEnabledOCR120K = 18,
		[EnumMember] KeyEnabledLogging = 19,
		[EnumMember] KeyEnabledEncryptionFiles = 20,
		[EnumMember] KeyEnabledEvrinix = 21,
		[EnumMember] TemplatesImported = 22,
		[EnumMember] OCRPages = 23,
		[EnumMember] OCRRuntimeLicense = 24,
		[EnumMember] KeyEnabledOCR300K = 25,
		[EnumMember] WorkFlowPath = 26,
		[EnumMember] XLinkFolderPath = 27,
		[EnumMember] XLinkSleepTime = 28,
		[EnumMember] KeyEnabledXLink = 29,
		[EnumMember] AllowAutoClientLogin = 30,
		[EnumMember] ServerDataPath = 31,
		[EnumMember] MinimumPasswordLegnth = 32,
		[EnumMember] NumberOfDaysPasswordIsValid = 33,
		[EnumMember] ForcePasswordChange = 34,
		[EnumMember] RequireNumbersInPassword = 35,
		[EnumMember] RequireNoneAlphaNumericInPassword = 36,
		[EnumMember] BackupStartTime = 37,
		[EnumMember] BackupNextTime = 38,
		[EnumMember] BackupPeriod = 39,
		[EnumMember] BackupOn = 40,
		[EnumMember] BackupPath = 41,
		[EnumMember] FtsDocumentAgeMinutes = 42,
		[EnumMember] FtsEnabled = 43,
		[EnumMember] FtsJobSize = 44,
		[EnumMember] FtsStartHour = 45,
		[EnumMember] FtsEndHour = 46,
		[EnumMember] FtsAlwaysOn = 47,
		[EnumMember] FtsCompressionInterval = 48,
		[EnumMember] ItemsReturnedLimit = 49,
		[EnumMember] AllowEvrinixDefaultCounties = 50,
		[EnumMember] TrackUserActionsInAuditLogs = 51,
		[EnumMember] KeyEnabledRetention = 52,
		[EnumMember] KeyEnabledWorkflow = 53,
		[EnumMember] OcrEnabled = 54,
		[EnumMember] OcrStartHour = 55,
		[EnumMember] OcrEndHour = 56,
		[EnumMember] OcrAlwaysOn = 57,
		[EnumMember] OcrDocumentAgeMinutes = 58,
		[EnumMember] OCrJobSize = 59,
		[EnumMember] BackupHours = 60,
		[EnumMember] KeyEnabledHIPAACompliance = 61,
		[EnumMember] LastUsedImportDomain = 62,
		[EnumMember] AuthenticationMode = 63,
		[EnumMember] CreateNewActiveDirectoryUsers = 64,
		[EnumMember] KeyEnabledActiveDirectory = 65,
		[EnumMember] NewCabinetDefaultDir = 66,
		[EnumMember] InheritOnlyParentDirectoryPermissions = 67,
		[EnumMember] WatchedImportSeconds = 68,
		[EnumMember] KeyEnabledZonalOCR = 69,
		[EnumMember] OcrUseMultiCoreSupport = 70,
		[EnumMember] OcrOutputEngineLog = 71,
		[EnumMember] LegacyDrawerProfileId = 72,
		[EnumMember] LegacyDrawerAttributeMappings = 73,
		[EnumMember] AccpacApProfileId = 74,
		[EnumMember] KeyEnabledQuickBooks = 75,
		[EnumMember] AutoCreateSDFolderUnderNewDrawer = 76,
		[EnumMember] QuickBooksLicenses = 77,
		[EnumMember] QuickBooksUserIds = 78,
		[EnumMember] SelectedDatabaseProvider = 79,
		[EnumMember] MsSqlServerAddress = 80,
		[EnumMember] MsSqlServerDatabaseName = 81,
		[EnumMember] MsSqlIntegratedAuthentication = 82,
		[EnumMember] MsSqlUserName = 83,
		[EnumMember] MsSqlUserPassword = 84,
		[EnumMember] MsSqlUseCustomConnectionString = 85,
		[EnumMember] MsSqlCustomConnectionString = 86,
		[EnumMember] KeyEnabledFishbowl = 87,
		[EnumMember] KeyEnabledAWorkflow = 88,
		[EnumMember] KeyEnabledRBSecurity = 89,
		[EnumMember] KeyEnabledVersioning = 90,

		/// <summary>
		/// Gaps in the listing are only blank lines; the numbers stay contiguous from 1 to 133.
		/// </summary>
		[EnumMember] ServerId = 91,
		[EnumMember] KeyEnabledAlerts = 92,
		[EnumMember] KeyEnabledSQLServer = 93,
		[EnumMember] ALDENO2014Updated = 94,

		/// <summary>
		/// The OCR tier keys are spread out: 120K is at 18, 300K at 25, and 600K through 24M at 95
		/// to 98. Their values therefore do not put the tiers in order.
		/// </summary>
		[EnumMember] KeyEnabledOCR600K = 95,
		[EnumMember] KeyEnabledOCR12M = 96,
		[EnumMember] KeyEnabledOCR18M = 97,
		[EnumMember] KeyEnabledOCR24M = 98,

		/// <summary>
		/// These two keys sit at 99 and 100, far from the other Active Directory keys at 64 and 65.
		/// A key's value does not show which feature it belongs to.
		/// </summary>
		[EnumMember] ActiveDirectorySyncIntervalMinutes = 99,
		[EnumMember] SyncActiveDirectory = 100,
		[EnumMember] SubscriptionKey = 101,

		[EnumMember] ALDENO2015Updated = 102,
		[EnumMember] CloudViewAuthentication = 103,
		[EnumMember] DatabaseBackupTime = 104,
		[EnumMember] DatabaseBackupUserName = 105,
		[EnumMember] CloudViewUploadFiles = 106,

		[EnumMember] UserSpecifiedUploadNow = 107,

		[EnumMember] SampleTemplatesImported = 108,
		[EnumMember] UpdatedProfileAttributes = 109,

		[EnumMember] ALDENO2016Updated = 110,

		[EnumMember] InstanceDatabasePath = 111,
		[EnumMember] MulitInstance = 112,
		[EnumMember] ZonalLicenses = 113,
		[EnumMember] ActiveTCPPort = 114,
		[EnumMember] ZonalUserIds = 115,
		[EnumMember] InstanceStatus = 116,
		[EnumMember] InstanceNumber = 117,

		/// <summary>
		/// Keys of the settings that ServerSettings carries and no key above stored.
		/// </summary>
		[EnumMember] KeyEnabledAutomatedWorkflow = 118,
		[EnumMember] AutomatedWorkflowLicenses = 119,
		[EnumMember] AutomatedWorkflowUserIds = 120,
		[EnumMember] SelectedPreviewProvider = 121,
		[EnumMember] TeldarixMigrationCompleted = 122,
		[EnumMember] TeldarixMigrationInProgress = 123,
		[EnumMember] WorkflowServerPort = 124,
		/// <summary>
		/// The workflow connection keys from 125 to 131 run parallel to the MsSql keys from 80 to
		/// 86, each 45 higher. Only their order links the two groups; nothing in the enum ties them
		/// together.
		/// </summary>
		[EnumMember] WorkflowMsSqlServerAddress = 125,
		[EnumMember] WorkflowMsSqlServerDatabaseName = 126,
		[EnumMember] WorkflowMsSqlIntegratedAuthentication = 127,
		[EnumMember] WorkflowMsSqlUserName = 128,
		[EnumMember] WorkflowMsSqlUserPassword = 129,
		[EnumMember] WorkflowMsSqlUseCustomConnectionString = 130,
		[EnumMember] WorkflowMsSqlCustomConnectionString = 131,
		[EnumMember] ShareFileAccount = 132,
		/// <summary>
		/// A new key goes after this one with the value 134, which moves Count to 135 and keeps the
		/// numbers contiguous.
		/// </summary>
		[EnumMember] AccpacFolderPath = 133,

		/// <summary>
		/// Count is not a stored key. It takes the next value after the last member (134 here) and
		/// moves whenever a key is appended, so never persist it.
		/// </summary>
		[EnumMember] Count
	}
}
