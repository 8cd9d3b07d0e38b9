/*
 * Keeps every per-user setting as text in one dictionary keyed by the SettingsUser enum, guarded
 * by one lock, with typed properties that parse on each read and format on each write. The
 * constructor seeds every enum key with empty text plus a few defaults, makes sure the local
 * SQLite database and table exist, then either writes those defaults or loads stored values over
 * them. Only the keys named in SetLocalSettings live in that local database; the rest arrive from
 * the server through UpdateSettings or PopulateFromXML and go back through SaveSettingsToServer or
 * ToXML. Getters that parse with Parse throw SettingMissingException for an absent key, while the
 * TryParse helpers fall back to a supplied default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Text;
using System.Data.SQLite;
using System.ServiceModel;

using pelvaLia;

using System.Xml.Linq;
using System.Runtime.Serialization;

using weldeRel.Ext;

using weldeRel.Util;

using weldeRel.Data;
using weldeRel.Commands;

namespace weldeRel.Settings
{
	/// <summary>
	/// Provides acces to the application settings values
	/// </summary>
	// http://msdn.microsoft.com/en-us/library/ms733832.aspx
	[DataContract(Name = "UserSettings", Namespace = "ServerTasks")]
	public class UserSettings : ICloneable
	{
		#region Local Fields

		/// <summary>
		/// Built by the static initializer, so the constructor and its database work run when the
		/// type is first used; Instance only builds another when this field is null.
		/// </summary>
		private static UserSettings _instance = new UserSettings();

		/// <summary>
		/// Keys that belong to this machine: they are persisted in the local SQLite file and
		/// skipped whenever server or XML data is merged in. Each constructor call refills the list
		/// through SetLocalSettings, and UpdateSettings, PopulateFromXML, writeCacheToDB and
		/// updateCacheFromDB all filter by it.
		/// </summary>
		private static List<SettingsUser> localSettings;

		/// <summary>
		/// Each setting's current value as text; nothing else holds decoded copies, so a typed
		/// property always reflects the latest write. After construction every enum value below
		/// SettingsUser.Count has an entry, though a database load can put null where empty text
		/// was seeded.
		/// </summary>
		[DataMember]
		private Dictionary<SettingsUser, string> _cache = new Dictionary<SettingsUser, string>();

		/// <summary>
		/// Monitor for _cache; most typed accessors, the merges and the database loops take it
		/// around their dictionary work.
		/// </summary>
		[DataMember]
		private object _cacheLock = new object();

        /// <summary>
        /// Set to the local time at the end of each load in updateCacheFromDB that actually ran.
        /// </summary>
        DateTime LastUpdateFromCache;

        #endregion

        #region Public Properties

        /// <summary>
        /// The constructor sets an empty user here, PopulateFromXML replaces it from the UID and
        /// Name elements, and ToXML writes those two fields back out; Equals does not look at it.
        /// </summary>
        [DataMember]
        public AldenoUser SpecifiedUser { get; set; }

        /// <summary>
        /// Tree View Levels to Display on Startup
        /// </summary>
        public Int32 LevelDrawerTree
        {
            // Int32.Parse throws FormatException on text that is not an integer, empty text
            // included; the constructor seeds "1", so a fresh instance reads 1. An absent key
            // raises SettingMissingException after the lock is released.
            get
            {
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.LevelDrawerTree))
                    {
                        return Int32.Parse(_cache[SettingsUser.LevelDrawerTree]);
                    }
                }
                throw new SettingMissingException();
            }
           // Stored as decimal text, e.g. 3 becomes "3", the form the getter parses back.
           set
            {
                lock(_cacheLock)
                {
                    _cache[SettingsUser.LevelDrawerTree] = value.ToString();
                }
            }
        }

        /// <summary>
        /// Default Cabinet
        /// </summary>
        public AldenoCabinet DefaultCabinet
		{
			// Rebuilds the cabinet from its stored XML on every read, so each call returns a new
			// object. When the stored cabinet's CabinetID is negative, a cabinet with ID 0 named
			// from the localized "CapitalAllCabinets" resource is returned in its place.
			get
			{
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.DefaultCabient))
                    {
                        AldenoCabinet result = new AldenoCabinet(_cache[SettingsUser.DefaultCabient]);
                        if (result.CabinetID < 0)
                        {
                            return new AldenoCabinet(0, ResourceUtility.RetrieveResource("CapitalAllCabinets"));
                        }
                        return result;
                    }
                }
                throw new SettingMissingException();
			}
			set
			{
                lock (_cacheLock)
                {
                    // Stores the cabinet's toXml text, the same form the constructor seeds from a
                    // new AldenoCabinet and the getter reads back.
                    _cache[SettingsUser.DefaultCabient] = value.toXml();
                }
			}
		}

        /// <summary>
        /// Default Cabinet Id
        /// </summary>
        public Int64 DefaultCabinetId
        {
            // Held under its own key, apart from the XML in DefaultCabinet; -1 comes back when
            // nothing parsable is stored, such as the empty text a fresh cache holds.
            get { return UserSettingsLongValueRetrieve(SettingsUser.DefaultCabinetId, -1); }
            set { UserSettingsLongValueSet(SettingsUser.DefaultCabinetId, value); }
        }

		// Prefer to prefix properties with a verb that includes setting or getting in a user settings context  
		// e.g. UserSettingsShowTemplatePreviewOnAppy  
		public Boolean ShowTemplatePreviewOnApply
		{
            // The constructor seeds "True" and the fallback is also true, so a fresh instance
            // reads true either way.
            get { return boolGet(SettingsUser.ShowTemplatePreviewOnApply, true); }
			set { boolSet(SettingsUser.ShowTemplatePreviewOnApply, value); }
		}

        /// <summary>
        /// Evrinix Credentials
        /// </summary>

        public string EvrinixBillingOrgDefault
        {
            get
            {
                // Plain text with no parsing; a fresh key reads as empty text.
                return UserSettingStringValueRetrieve(SettingsUser.EvriNixDefaultBillingOrg);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.EvriNixDefaultBillingOrg, value);
            }
        }

		/// <summary>
		/// Encrypt PDF
		/// </summary>
		public Boolean EncryptPDFOnEmail
		{
            // Seeded "False" by the constructor, matching the fallback, so it reads false until
            // set.
            get { return boolGet(SettingsUser.EncryptPDFOnEmail, false); }
			set { boolSet(SettingsUser.EncryptPDFOnEmail, value); }
		}

        /// <summary>
        /// Enable auto wild card searching
        /// </summary>
        public Boolean AutomaticWildcardSearching
        {
            get
            {
                // Empty text yields the true fallback, so wildcard searching reads as on until a
                // value is stored.
                return boolGet(SettingsUser.AutomaticWildcardSearching, true);
            }
            set
            {
                boolSet(SettingsUser.AutomaticWildcardSearching, value);
            }
        }

        /// <summary>
        /// Lock Default Cabinet
        /// </summary>
        public Boolean LockDefaultCabinet
        {
            get
            {
                // Like the other bool flags, this goes through boolGet: empty text gives the
                // fallback written here, and stored text such as "True" or "false" is parsed
                // without regard to case.
                return boolGet(SettingsUser.LockDefaultCabinet, false);
            }
            set
            {
                boolSet(SettingsUser.LockDefaultCabinet, value);
            }
        }

        /// <summary>
        /// Lock Drawer tree to show levels
        /// </summary>
        public Boolean LockLevelsToDisplay
        {
            get
            {
                // Fallback false when nothing is stored; stored under its own key, independent of
                // LockDefaultCabinet.
                return boolGet(SettingsUser.LockLevelsToDisplay, false);
            }
            set
            {
                boolSet(SettingsUser.LockLevelsToDisplay, value);
            }
        }

        /// <summary>
        /// Auto expand drawer search results
        /// </summary>
        public Boolean AutoExpandDrawerSearchResult
        {
            get
            {
                // Fallback false when the key holds empty text.
                return boolGet(SettingsUser.AutoExpandDrawerSearchResult, false);
            }
            set
            {
                boolSet(SettingsUser.AutoExpandDrawerSearchResult, value);
            }
        }
        
        /// <summary>
        /// Auto apply profile from above drawer
        /// </summary>
        public Boolean AutoApplyParentProfile
        {
            get
            {
                // Fallback false when the key holds empty text.
                return boolGet(SettingsUser.AutoApplyParentProfile, false);
            }
            set
            {
                boolSet(SettingsUser.AutoApplyParentProfile, value);
            }
        }


		/// <summary>
		/// Action to take when left clicking on a document from the drawer tree
		/// </summary>
		public UserFileLeftClickAction LeftClickAction
		{
			get
			{
				// Empty text maps to Default; other text is parsed as an integer and cast, and a
				// number that names no enum member still casts without error. Non-numeric text
				// makes Int32.Parse throw FormatException.
				lock (_cacheLock)
				{
					if (_cache.ContainsKey(SettingsUser.FileLeftClickAction))
					{
						return string.IsNullOrEmpty(_cache[SettingsUser.FileLeftClickAction]) ? 
                            UserFileLeftClickAction.Default : (UserFileLeftClickAction)Int32.Parse(_cache[SettingsUser.FileLeftClickAction]);
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				lock (_cacheLock)
				{
					// Stored as the enum's underlying integer, e.g. a member with value 2 becomes
					// "2", which is what the getter parses.
					_cache[SettingsUser.FileLeftClickAction] = ((Int32)value).ToString();
				}
			}
		}

		/// <summary>
		/// Advanced Workflow Sort Method
		/// </summary>
		public AdvancedWorkflowSortMethod WorkflowSortMethod
		{
			get
			{
				// Same integer-text scheme as LeftClickAction, with DateAssigned returned for
				// empty text.
				lock (_cacheLock)
				{
					if (_cache.ContainsKey(SettingsUser.AdvancedWorkflowSortMethod))
					{
						return string.IsNullOrEmpty(_cache[SettingsUser.AdvancedWorkflowSortMethod]) ?
							AdvancedWorkflowSortMethod.DateAssigned : (AdvancedWorkflowSortMethod)Int32.Parse(_cache[SettingsUser.AdvancedWorkflowSortMethod]);
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				lock (_cacheLock)
				{
					_cache[SettingsUser.AdvancedWorkflowSortMethod] = ((Int32)value).ToString();
				}
			}
		}

		/// <summary>
		/// Advanced Workflow Sort Attribute Id
		/// </summary>
		/// <remarks>
		/// Only applies to Profile sorting.
		/// </remarks>
		public Int64 WorkflowSortAttributeId
		{
            // -1 when empty or unparsable; the long helper never throws for bad text.
            get { return UserSettingsLongValueRetrieve(SettingsUser.AdvancedWorkflowSortAttributeId, -1); }
			set { UserSettingsLongValueSet(SettingsUser.AdvancedWorkflowSortAttributeId, value); }
		}

		/// <summary>
		/// Advanced Workflow Sort Ascending
		/// </summary>
		public Boolean WorkflowSortAscending
		{
            // Fallback true, so sorting reads as ascending until a value is stored.
            get { return boolGet(SettingsUser.AdvancedWorkflowSortAscending, true); }
			set { boolSet(SettingsUser.AdvancedWorkflowSortAscending, value); }
		}

		/// <summary>
		/// Show Edit Profile Prompt
		/// </summary>
		public Boolean ShowEditProfilePrompt
		{
            // Fallback false when the key holds empty text.
            get { return boolGet(SettingsUser.ShowEditProfilePrompt, false); }
			set { boolSet(SettingsUser.ShowEditProfilePrompt, value); }
		}

		/// <summary>
		/// Workflow Last Assigned To User ID
		/// </summary>
		public Int64 WorkflowLastAssignedToUserID
		{
            // -1 when empty or unparsable, the same fallback as the other ID settings here.
            get { return UserSettingsLongValueRetrieve(SettingsUser.WorkflowLastAssignedToUserID, -1); }
			set { UserSettingsLongValueSet(SettingsUser.WorkflowLastAssignedToUserID, value); }
		}

		/// <summary>
		/// Notify Or warn if file is already checked out
		/// </summary>
		public Boolean ShowCheckOutReminder
		{
            // Fallback true when the key holds empty text.
            get { return boolGet(SettingsUser.ShowCheckOutReminder, true); }
            set { boolSet(SettingsUser.ShowCheckOutReminder, value); }
		}

        /// <summary>
        /// Apply a profile when creating new drawer
        /// </summary>
        public Boolean ApplyTemplateOnNewDrawer
        {
            get { return boolGet(SettingsUser.ApplyTemplateOnNewDrawer, false); }
            set { boolSet(SettingsUser.ApplyTemplateOnNewDrawer, value); }
        }

        /// <summary>
        /// Ask before applying a profile when creating new drawer
        /// </summary>
        public Boolean AskApplyTemplateOnNewDrawer
        {
            // The two new-drawer flags have different fallbacks: ApplyTemplateOnNewDrawer reads
            // false when empty, this one reads true.
            get { return boolGet(SettingsUser.AskApplyTemplateOnNewDrawer, true); }
            set { boolSet(SettingsUser.AskApplyTemplateOnNewDrawer, value); }
        }

		/// <summary>
		/// Ask to move OCR file
		/// </summary>
		public Boolean AskToMoveOCRFile
		{
            get { return boolGet(SettingsUser.AskToMoveOCRFile, true); }
            set { boolSet(SettingsUser.AskToMoveOCRFile, value); }
		}

		/// <summary>
		/// Move OCR file
		/// </summary>
		public Boolean MoveOCRFileDefault
		{
            // Stored separately from AskToMoveOCRFile; this one falls back to false while that one
            // falls back to true.
            get { return boolGet(SettingsUser.MoveOCRFileDefault, false); }
            set { boolSet(SettingsUser.MoveOCRFileDefault, value); }
		}
        /// <summary>
        /// Allow BlankSearch
        /// </summary>
        public Boolean AllowBlankSearch
        {
            // Fallback true when the key holds empty text.
            get { return boolGet(SettingsUser.AllowBlankSearch, true); }
            set { boolSet(SettingsUser.AllowBlankSearch, value); }
        }

        /// <summary>
        /// Most recently visited server
        /// </summary>
        public ServerInfo MostRecentServer
        {
            get
            {
                // Stored as address, port and name joined by colons; Split(':') gives the parts
                // and only the first three are used. For example "srv:9000:Main" gives address
                // "srv", port 9000 and name "Main". Empty text returns null; a non-integer port
                // throws FormatException and fewer than three parts throw
                // IndexOutOfRangeException.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.MostRecentServer))
                    {
                        string value = _cache[SettingsUser.MostRecentServer];
                        if (string.IsNullOrEmpty(value))
                        {
                            return null;
                        }
                        else
                        {
                            string[] values = value.Split(':');
                            return new ServerInfo(values[0], Int32.Parse(values[1]), values[2]);                            
                        }
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                // The text is built before taking the lock; the address goes in through its
                // ToString form, which is what the getter later receives as the first part.
                string s = value.Address.ToString() + ":" + value.Port.ToString() + ":" + value.Name;
                
                lock (_cacheLock)
                {
                    _cache[SettingsUser.MostRecentServer] = s; 
                }
            }
        }

        /// <summary>
        /// Previous Logged In User
        /// </summary>
        public string DefaultUserName
        {
            get
            {
                // Local-only key, so it is loaded from and saved to the SQLite file and never
                // replaced by server or XML data.
                return UserSettingStringValueRetrieve(SettingsUser.DefaultUserName);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.DefaultUserName, value);
            }
        }

        public string DefaultUserGuid
        {
            get
            {
                // Local-only like DefaultUserName; the text is returned as stored.
                return UserSettingStringValueRetrieve(SettingsUser.DefaultUserGuid);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.DefaultUserGuid, value);
            }
        }

        /// <summary>
        /// Previous Logged In User ID
        /// </summary>
        public Int64 DefaultUserID
		{
			get
			{
				lock (_cacheLock)
				{
					// No default is seeded for this key, so until a value is loaded or set
					// Int64.Parse receives empty text and throws FormatException; a null left by a
					// missing database row throws ArgumentNullException instead.
					if(_cache.ContainsKey(SettingsUser.DefaultUserID))
					{
						return Int64.Parse(_cache[SettingsUser.DefaultUserID]);
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				lock (_cacheLock)
				{
					_cache[SettingsUser.DefaultUserID] = value.ToString();
				}
			}
		}

		/// <summary>
		/// Previous Logged in User Password
		/// </summary>
		public string DefaultUserPassword
		{
            get
            {
                // Local-only key; the text is stored and returned exactly as given, with no
                // conversion.
                return UserSettingStringValueRetrieve(SettingsUser.DefaultUserPassword);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.DefaultUserPassword, value);
            }
		}

		/// <summary>
		/// Attempt automatic login
		/// </summary>
		public Boolean AttemptAutoLogin
		{
            // Local-only key with fallback false, so the choice is kept in the local database
            // rather than taken from the server.
            get { return boolGet(SettingsUser.AttemptAutoLogin, false, true); }
			set { boolSet(SettingsUser.AttemptAutoLogin, value); }
		}


        /// <summary>
        /// Client is authenticated
        /// </summary>
        public Boolean ClientIsAuthenticated
        {
            // Backed by the IsClientRunning key, which the constructor seeds "False"; the property
            // and key names differ, so trace it by the key.
            get { return boolGet(SettingsUser.IsClientRunning, false, true); }
            set { boolSet(SettingsUser.IsClientRunning, value); }
        }

        /// <summary>
        /// Hash of the current password used for authentication
        /// Initial password is an empty string
        /// </summary>
        public string AuthenticatedPasswordHash
        {
            get
            {
                // Backed by the local-only CurrentPassword key; the text passes through unchanged
                // in both directions.
                return UserSettingStringValueRetrieve(SettingsUser.CurrentPassword);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.CurrentPassword, value);
            }
        }


		#region Main Form Position

		/// <summary>
		/// Main Window Width
		/// </summary>
		public Double MainWindowWidth
		{
			// The double helper never throws: an absent, empty or unparsable value gives the
			// fallback, here 1099.0. For example stored "1280" reads 1280.0 and stored "" reads
			// 1099.0. All four main window coordinates are local-only keys.
			get { return UserSettingsDoubleValueRetrieve(SettingsUser.MainWindowWidth, 1099.0); }
			set { UserSettingsDoubleValueSet(SettingsUser.MainWindowWidth, value); }
		}

		/// <summary>
		/// Main Window Height
		/// </summary>
		public Double MainWindowHeight
		{
			// Fallback 666.0 for empty or unparsable text.
			get { return UserSettingsDoubleValueRetrieve(SettingsUser.MainWindowHeight, 666.0); }
			set { UserSettingsDoubleValueSet(SettingsUser.MainWindowHeight, value); }
		}

        /// <summary>
        /// Main Window Top
        /// </summary>
        public Double MainWindowTop
        {
            // Fallback 161.0, the same as MainWindowLeft.
            get { return UserSettingsDoubleValueRetrieve(SettingsUser.MainWindowTop, 161.0); }
            set { UserSettingsDoubleValueSet(SettingsUser.MainWindowTop, value); }
        }

        /// <summary>
        /// Main Window Left
        /// </summary>
        public Double MainWindowLeft
        {
            get { return UserSettingsDoubleValueRetrieve(SettingsUser.MainWindowLeft, 161.0); }
            set { UserSettingsDoubleValueSet(SettingsUser.MainWindowLeft, value); }
        }


		/// <summary>
		/// Main Window Size
		/// </summary>
		public Size MainWindowSize
		{
			get
			{
				// Text is width and height joined by 'x' and split at the first 'x': "1099x666"
				// gives 1099 by 666. Empty text returns Size.Empty. Text with no 'x' makes IndexOf
				// return -1 and Substring throw; non-numeric halves make Double.Parse throw.
				lock (_cacheLock)
				{
					if (_cache.ContainsKey(SettingsUser.WindowSize))
					{
						string value = _cache[SettingsUser.WindowSize];
						if (string.IsNullOrEmpty(value))
						{
							return Size.Empty;
						}
						else
						{
							int i = value.IndexOf('x');
							string x = value.Substring(0, i);
							string y = value.Substring(i + 1);
							return new Size(Double.Parse(x), Double.Parse(y));
						}
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				// Built with current-culture ToString, the culture Double.Parse also uses in the
				// getter; kept under the local-only WindowSize key, separate from the
				// MainWindowWidth and MainWindowHeight doubles.
				string s = value.Width.ToString() + "x" + value.Height.ToString();
				lock (_cacheLock)
				{
					_cache[SettingsUser.WindowSize] = s;
				}
			}
		}

		/// <summary>
		/// Main Window Location
		/// </summary>
		public Point MainWindowLocation
		{
			get
			{
				lock (_cacheLock)
				{
					// Same 'x' format as MainWindowSize, e.g. "161x200" gives the point (161,
					// 200); empty text returns (-1, -1) rather than an empty value.
					if (_cache.ContainsKey(SettingsUser.WindowPosition))
					{
						string value = _cache[SettingsUser.WindowPosition];
						if (string.IsNullOrEmpty(value))
						{
							return new Point(-1.0, -1.0);
						}
						else
						{
							int i = value.IndexOf('x');
							string x = value.Substring(0, i);
							string y = value.Substring(i + 1);
							return new Point(Double.Parse(x), Double.Parse(y));
						}
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				// Joins X and Y with 'x', the separator the getter splits on.
				string s = value.X.ToString() + "x" + value.Y.ToString();
				lock (_cacheLock)
				{
					_cache[SettingsUser.WindowPosition] = s;
				}
			}
		}

		/// <summary>
		/// Main Window State
		/// </summary>
		public WindowState MainWindowState
		{
			get
			{
				lock (_cacheLock)
				{
					// Stored as the WindowState integer; empty text gives Normal, and an integer
					// that names no member still casts.
					if (_cache.ContainsKey(SettingsUser.WindowState))
					{
						string value = _cache[SettingsUser.WindowState];
						return string.IsNullOrEmpty(value) ? WindowState.Normal : (WindowState)Int32.Parse(value);
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				lock (_cacheLock)
				{
					_cache[SettingsUser.WindowState] = ((Int32)value).ToString();
				}
			}
		}

		#endregion

		#region Store Dialog Position

		/// <summary>
		/// Store Dialog Width
		/// </summary>
		public Double StoreWindowWidth
		{
			// Store dialog sizes fall back to 800 by 600 at 161, 161. Unlike the main window's
			// coordinates, these keys are not in the local-only list, so server merges can replace
			// them.
			get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreWindowWidth, 800.0); }
			set { UserSettingsDoubleValueSet(SettingsUser.StoreWindowWidth, value); }
		}

		/// <summary>
		/// Store Dialog Height
		/// </summary>
		public Double StoreWindowHeight
		{
			get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreWindowHeight, 600.0); }
			set { UserSettingsDoubleValueSet(SettingsUser.StoreWindowHeight, value); }
		}

		/// <summary>
		/// Store Dialog Top
		/// </summary>
		public Double StoreWindowTop
		{
			// Fallback 161.0, the same as StoreWindowLeft.
			get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreWindowTop, 161.0); }
			set { UserSettingsDoubleValueSet(SettingsUser.StoreWindowTop, value); }
		}

		/// <summary>
		/// Store Dialog Left
		/// </summary>
		public Double StoreWindowLeft
		{
			get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreWindowLeft, 161.0); }
			set { UserSettingsDoubleValueSet(SettingsUser.StoreWindowLeft, value); }
		}

		/// <summary>
		/// Store Dialog State
		/// </summary>
		public WindowState StoreWindowState
		{
			get
			{
				lock (_cacheLock)
				{
					// Read from the StoreDialogWindowState key; empty text gives Normal, like
					// MainWindowState.
					if (_cache.ContainsKey(SettingsUser.StoreDialogWindowState))
					{
						string value = _cache[SettingsUser.StoreDialogWindowState];
						return string.IsNullOrEmpty(value) ? WindowState.Normal : (WindowState)Int32.Parse(value);
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				lock (_cacheLock)
				{
					_cache[SettingsUser.StoreDialogWindowState] = ((Int32)value).ToString();
				}
			}
		}

		#endregion

		/// <summary>
		/// Last Displayed Treeview Node Path
		/// </summary>
		public string LastDisplayedTreeViewNodePath
		{
            get
            {
                // Path text returned as stored; no format is checked here.
                return UserSettingStringValueRetrieve(SettingsUser.LastDisplayedTreeViewNodePath);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.LastDisplayedTreeViewNodePath, value);
            }
		}

        /// <summary>
        /// Last Path in Store Dialog
        /// </summary>
        public string LastTreeViewNodePathStoredTo
        {
            get
            {
                // Path text returned as stored, empty on a fresh cache.
                return UserSettingStringValueRetrieve(SettingsUser.LastTreeViewNodePathStoredTo);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.LastTreeViewNodePathStoredTo, value);
            }
        }

        /// <summary>
        /// Automatically bring the last stored to drawer to the forefront
        /// </summary>
        public Boolean RememberLastStoredArea
        {
            get
            {
                // Fallback false when the key holds empty text.
                return boolGet(SettingsUser.RememberLastStoredArea, false);
            }
            set
            {
                boolSet(SettingsUser.RememberLastStoredArea, value);
            }

        }

        /// <summary>
        /// Last drawer stored in
        /// </summary>
        public string LastStoredInDrawer
        {
            get
            {
                // Text returned as stored, empty on a fresh cache.
                return UserSettingStringValueRetrieve(SettingsUser.LastStoredInDrawer);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.LastStoredInDrawer, value);
            }
        }

        public int DefaultProfileAreaTab
        {
            get
            {
                // Empty text gives tab 1; other text goes through int.Parse, which throws on
                // anything that is not an integer.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.DefaultProfileAreaTab))
                    {
                        return string.IsNullOrEmpty(_cache[SettingsUser.DefaultProfileAreaTab]) ? 1 : int.Parse(_cache[SettingsUser.DefaultProfileAreaTab]);
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.DefaultProfileAreaTab] = value.ToString();
                }
            }
        }

        /// <summary>
        /// Show gray folders that are protected from unauthorized users
        /// </summary>
		public Boolean ShowGrayFolders
		{
            get { return boolGet(SettingsUser.ShowGrayFolders, true); }
			set { boolSet(SettingsUser.ShowGrayFolders, value); }
		}

        /// <summary>
        /// User Specified Cabinet IDs
        /// </summary>
		public string MyCabinetIDs
		{
			get
			{
				// Returns the raw text with no splitting or default, so an unset key reads as
				// empty text and callers parse the list themselves.
				lock (_cacheLock)
				{
					if (_cache.ContainsKey(SettingsUser.MyCabinetIDs))
					{
						return _cache[SettingsUser.MyCabinetIDs];
					}
				}
				throw new SettingMissingException();
			}
			set
			{
				lock (_cacheLock)
				{
					_cache[SettingsUser.MyCabinetIDs] = value;
				}
			}
		}

        /// <summary>
        /// Last Used Profile Id
        /// </summary>
        public Int64 LastUsedProfileId
        {
            get { return UserSettingsLongValueRetrieve(SettingsUser.LastUsedProfileId, -1); }
            set { UserSettingsLongValueSet(SettingsUser.LastUsedProfileId, value); }
        }

        /// <summary>
        /// Subscribed System Messages
        /// </summary>
        public List<SystemMessageType> SubscribedSystemMessages
        {
            get
            {
                lock (_cacheLock)
                {
                    // Comma-separated integers, each cast to SystemMessageType: "2,5" gives two
                    // entries with values 2 and 5. Empty text gives an empty list; an empty item,
                    // as in "2,,5", or a non-number makes int.Parse throw.
                    if (_cache.ContainsKey(SettingsUser.SubscribedSystemMessages))
                    {
                        return string.IsNullOrEmpty(_cache[SettingsUser.SubscribedSystemMessages]) ?
                            new List<SystemMessageType>() : new List<string>(_cache[SettingsUser.SubscribedSystemMessages].Split(','))
                                .ConvertAll<int>(s => int.Parse(s)).ConvertAll<SystemMessageType>(i => (SystemMessageType)i);
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                // Conversion happens outside the lock; an empty list joins to empty text, which
                // the getter turns back into an empty list, so the round trip holds.
                List<string> lstr = value.ConvertAll<int>(e => ((int)e)).ConvertAll<string>(i => i.ToString());
                
                lock (_cacheLock)
                {
                    _cache[SettingsUser.SubscribedSystemMessages] = string.Join(",", lstr.ToArray());
                }
            }
        }
    

        /// <summary>
        /// The location of the database file.
        /// </summary>
        public string DatabasePath { get { return DirectoryExt.GetSybeLixUserLocation(); } }

        /// <summary>
        /// Have the client reload all it's settings from the db
        /// </summary>
        public void RefreshCache()
        {
            // Reloads only the local-only keys from the SQLite file; server-held keys keep their
            // current values. Nothing happens while CacheDisabled is true.
            updateCacheFromDB(true);
        }

        /// <summary>
        /// persist the settings to disk
        /// Locally implemented by the DB
        /// </summary>
        public void SaveSettingsToDisk()
        {
            // Writes only the local-only keys; other keys reach storage through
            // SaveSettingsToServer.
            writeCacheToDB();
        }

        /// <summary>
        /// When true, writeCacheToDB and updateCacheFromDB return without touching the database, so
        /// values live only in memory. It starts false, so the constructor's initial write or load
        /// runs before anyone can set it.
        /// </summary>
        public bool CacheDisabled { get; set; }

        /// <summary>
        /// Auto-login for enabling one click access to the MelreRa 
        /// without the user being prompted for their MelreRa User's Login information
        /// </summary>
        public Boolean MelreRaAutoLogin
        {
            // Fallback true when the key holds empty text.
            get { return boolGet(SettingsUser.MelreRaAutoLogin, true); }
            set { boolSet(SettingsUser.MelreRaAutoLogin, value); }
        }

        /// <summary>
        /// Whether the MelreRa remap warning has been displayed
        /// </summary>
        public Boolean MelreRaDisplayedRemapWarning
        {
            // Fallback false, so the warning reads as not yet shown on a fresh cache.
            get { return boolGet(SettingsUser.MelreRaDisplayedRemapWarning, false); }
            set { boolSet(SettingsUser.MelreRaDisplayedRemapWarning, value); }
        }

        /// <summary>
        /// Username used for accessing the MelreRa
        /// </summary>
        public string MelreRaUsername
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.MelreRaUsername);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.MelreRaUsername, value);
            }
        }

        /// <summary>
        /// Password used for accessing the MelreRa
        /// </summary>
        public string MelreRaPassword
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.MelreRaPassword);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.MelreRaPassword, value);
            }
        }

        /// <summary>
        /// Last time the MelreRa Account has been accessed
        /// </summary>
        public Int64 MelreRaLastLoginTime
        {
            // 64-bit integer with fallback 0 for empty or unparsable text.
            get { return UserSettingsLongValueRetrieve(SettingsUser.MelreRaLastLoginTime, 0); }
            set { UserSettingsLongValueSet(SettingsUser.MelreRaLastLoginTime, value); }
        }

        /// <summary>
        /// Upload files to the MelreRa silently
        /// </summary>
        public Boolean MelreRaSilentFileUpload
        {
            // Fallback false when the key holds empty text.
            get { return boolGet(SettingsUser.MelreRaSilentFileUpload, false); }
            set { boolSet(SettingsUser.MelreRaSilentFileUpload, value); }
        }

        /// <summary>
        /// Do we remember the username and password for logging in to
        /// access the MelreRa until a user resets the password
        /// for accessing the MelreRa?
        /// </summary>
        public Int64 MelreRaRetainLoginStyle
        {
            // 64-bit integer with fallback 0 for empty or unparsable text.
            get { return UserSettingsLongValueRetrieve(SettingsUser.MelreRaRetainLoginStyle, 0); }
            set { UserSettingsLongValueSet(SettingsUser.MelreRaRetainLoginStyle, value); }
        }

        /// <summary>
        /// The number of hours to retain the melrera secret answer
        /// before having to prompt the user for this information in order
        /// to login to the melrera account.
        /// </summary>
        public Int64 MelreRaRetainLoginHours
        {
            // 24 when empty or unparsable; any stored integer is returned without a range check.
            get { return UserSettingsLongValueRetrieve(SettingsUser.MelreRaRetainLoginHours, 24); }
            set { UserSettingsLongValueSet(SettingsUser.MelreRaRetainLoginHours, value); }
        }

        /// <summary>
        /// The unique ID owner of the melrera account
        /// </summary>
        public string MelreRaAdminAccountUid
        {
            get
            {
                // Text returned as stored, empty on a fresh cache.
                return UserSettingStringValueRetrieve(SettingsUser.MelreRaAdminAccountUid);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.MelreRaAdminAccountUid, value);
            }
        }

        /// <summary>
        /// Fishbowl Credentials
        /// </summary>
        public string FishbowlServer
        {
            get
            {
                // Text returned as stored, empty on a fresh cache.
                return UserSettingStringValueRetrieve(SettingsUser.FishbowlServer);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FishbowlServer, value);
            }
        }

        public string FishbowlServerPort
        {
            get
            {
                // The port is kept as text, not a number, so no parsing or range check happens
                // here; "abc" would be stored as given.
                return UserSettingStringValueRetrieve(SettingsUser.FishbowlServerPort);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FishbowlServerPort, value);
            }
        }

        /// <summary>
        /// The tokens of the user's ShareFile sign-in, kept as JSON; null before a sign-in.
        /// </summary>
        public aldenoShareFileApi.Classes.AccessTokensModel ShareFileAccessToken
        {
            get
            {
                // Deserializes the stored JSON on every read, so each call returns a new model;
                // null or empty text yields null, which is how a missing sign-in shows.
                string json = UserSettingStringValueRetrieve(SettingsUser.ShareFileAccessToken);
                return string.IsNullOrEmpty(json) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<aldenoShareFileApi.Classes.AccessTokensModel>(json);
            }
            set
            {
                // Null is stored as empty text rather than null, and the getter maps empty text
                // back to null.
                UserSettingStringValueSet(SettingsUser.ShareFileAccessToken, value == null ? string.Empty : Newtonsoft.Json.JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Trades the kept refresh token for new tokens and keeps them.
        /// </summary>
        public void RefreshShareFileAccessToken()
        {
            // Reads the stored tokens, passes them to RefreshAccessToken and stores whatever comes
            // back through the setter; a null result clears the sign-in. If the call throws, the
            // assignment never runs and the old tokens stay.
            ShareFileAccessToken = new aldenoShareFileApi.Api.ShareFileApi().RefreshAccessToken(ShareFileAccessToken);
        }

        /// <summary>
        /// True while a ShareFile sign-in is kept.
        /// </summary>
        public bool ShareFileLoggedIn()
        {
            // Answers by deserializing the stored JSON, so each call costs a full parse; it checks
            // only that tokens are present.
            return ShareFileAccessToken != null;
        }

        /// <summary>
        /// Forgets the ShareFile sign-in.
        /// </summary>
        public void ClearShareFileToken()
        {
            // Goes through the setter, which stores empty text for null.
            ShareFileAccessToken = null;
        }

        /// <summary>
        /// The access token of the user's MelreRa (Utopia) web sign-in; empty when signed out.
        /// </summary>
        public string UtopiaAccessToken
        {
            // Plain text with no encoding; empty on a fresh cache.
            get { return UserSettingStringValueRetrieve(SettingsUser.UtopiaAccessToken); }
            set { UserSettingStringValueSet(SettingsUser.UtopiaAccessToken, value); }
        }

        public string DocusignUsername
        {
            // Text returned as stored, empty on a fresh cache.
            get { return UserSettingStringValueRetrieve(SettingsUser.DocusignUsername); }
            set { UserSettingStringValueSet(SettingsUser.DocusignUsername, value); }
        }

        public string DocusignPassword
        {
            get { return UserSettingStringValueRetrieve(SettingsUser.DocusignPassword); }
            set { UserSettingStringValueSet(SettingsUser.DocusignPassword, value); }
        }

        public bool RightSignatureLoggedIn
        {
            // A stored flag with fallback false, independent of any token property.
            get { return boolGet(SettingsUser.RightSignatureLoggedIn, false); }
            set { boolSet(SettingsUser.RightSignatureLoggedIn, value); }
        }

        /// <summary>
        /// Searches include the profile data (metadata) unless the user turned it off.
        /// </summary>
        public bool SearchMetaDataDefault
        {
            // Fallback true, so a fresh cache reads as including metadata.
            get { return boolGet(SettingsUser.SearchMetaDataDefault, true); }
            set { boolSet(SettingsUser.SearchMetaDataDefault, value); }
        }

        public UserSearchPreference SearchPreference
        {
            // Kept as a 64-bit integer through the long helpers; empty or unparsable text gives
            // the enum's Default member, and the cast back accepts numbers that name no member.
            get { return (UserSearchPreference)UserSettingsLongValueRetrieve(SettingsUser.SearchPreference, (long)UserSearchPreference.Default); }
            set { UserSettingsLongValueSet(SettingsUser.SearchPreference, (long)value); }
        }

        /// <summary>
        /// The multi-factor token the server gave for the MelreRa (Utopia) sign-in, reused on the
        /// next sign-in.
        /// </summary>
        public string UtopiaMfaToken
        {
            get { return UserSettingStringValueRetrieve(SettingsUser.UtopiaMfaToken); }
            set { UserSettingStringValueSet(SettingsUser.UtopiaMfaToken, value); }
        }

        public string FishbowlUsername
        {
            get
            {
                // Text returned as stored, empty on a fresh cache.
                return UserSettingStringValueRetrieve(SettingsUser.FishbowlUsername);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FishbowlUsername, value);
            }
        }

        public string FishbowlPassword
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.FishbowlPassword);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FishbowlPassword, value);
            }
        }

		/// <summary>
		/// Check File In Version Options
		/// </summary>
		public Boolean CheckInFileAsNewVersion
		{
			// Fallback false when the key holds empty text.
			get { return boolGet(SettingsUser.CheckInFileAsNewVersion, false); }
			set { boolSet(SettingsUser.CheckInFileAsNewVersion, value); }
		}

		public Boolean ShowCheckInFilePrompt
		{
			get { return boolGet(SettingsUser.ShowCheckInFilePrompt, false); }
			set { boolSet(SettingsUser.ShowCheckInFilePrompt, value); }
		}

		/// <summary>
		/// Fallback true, unlike the other three check-in flags here, which read false when empty.
		/// </summary>
		public Boolean ShowCheckInReleasedFilesPrompt
		{
			get { return boolGet(SettingsUser.ShowCheckInReleasedFilesPrompt, true); }
			set { boolSet(SettingsUser.ShowCheckInReleasedFilesPrompt, value); }
		}

		public Boolean CheckInReleasedFiles
		{
			get { return boolGet(SettingsUser.CheckInReleasedFiles, false); }
			set { boolSet(SettingsUser.CheckInReleasedFiles, value); }
		}

        /// <summary>
        /// Initial Subscription Warning Hidden
        /// </summary>
        public Boolean HideInitialSubscriptionWarning
        {
            // Fallback false, so the warning reads as not hidden on a fresh cache.
            get { return boolGet(SettingsUser.HideInitialSubscriptionWarning, false); }
            set { boolSet(SettingsUser.HideInitialSubscriptionWarning, value); }
        }

        /// <summary>
        /// Subscription Expiration Date
        /// </summary>
        public DateTime SubscriptionExpirationDate
        {
            get
            {
                // Empty or unparsable text gives DateTime.MaxValue, so an unset date compares as
                // later than any real date.
                return UserSettingsDateValueRetrieve(SettingsUser.SubscriptionExpirationDate, DateTime.MaxValue);
            }
            set
            {
                UserSettingsDateValueSet(SettingsUser.SubscriptionExpirationDate, value);
            }
        }

        /// <summary>
        /// Accepted Subscription EULA
        /// </summary>
        public Boolean AcceptedSubscriptionEULA
        {
            // Fallback false when the key holds empty text.
            get { return boolGet(SettingsUser.AcceptedSubscriptionEULA, false); }
            set { boolSet(SettingsUser.AcceptedSubscriptionEULA, value); }
        }

        public string TopLevelFolderSort
        {
            get
            {
                // Sort text is returned as stored; its format is not checked here.
                return UserSettingStringValueRetrieve(SettingsUser.TopLevelFolderSort);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.TopLevelFolderSort, value);
            }
        }

        public string SubFolderSort
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.SubFolderSort);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.SubFolderSort, value);
            }
        }

        public string FileSort
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.FileSort);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FileSort, value);
            }
        }

        public string FilePossionSort
        {
            get
            {
                // Read from the FilePossionSort key exactly as named; text returned as stored.
                return UserSettingStringValueRetrieve(SettingsUser.FilePossionSort);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FilePossionSort, value);
            }
        }

        public string EvriNixUser
        {
            get
            {
                // Text returned as stored, empty on a fresh cache.
                return UserSettingStringValueRetrieve(SettingsUser.EvriNixUser);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.EvriNixUser, value);
            }
        }

        public string EvrinixCountyDefault
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.EvriNixDefaultCounty);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.EvriNixDefaultCounty, value);
            }
        }

        public string EvrinixStateDefault
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.EvriNixDefaultState);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.EvriNixDefaultState, value);
            }
        }

        public string EvriNixPassword
        {
            get
            {
                // Text returned as stored, with no conversion in either direction.
                return UserSettingStringValueRetrieve(SettingsUser.EvriNixPassword);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.EvriNixPassword, value);
            }
        }

        public string EvriNixCountyXML
        {
            get
            {
                // Backed by the EvriNixInfoStore key, whose name differs from the property's; the
                // XML text is stored and returned without parsing.
                return UserSettingStringValueRetrieve(SettingsUser.EvriNixInfoStore);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.EvriNixInfoStore, value);
            }
        }

        /// <summary>
        /// This property is used for tracking the date that the password was changed.
        /// Its also combined against the ServerSetting.NumberOfDaysPasswordIsValid
        /// to determine if the password needs to be updated again.
        /// </summary>
        /// <param name="now"></param>
        /// <param name="instance"></param>
        /// <returns></returns>
        public DateTime GetLastPasswordChangeDate(DateTime now, ServerSettings instance)
        {
            // The fallback is now minus NumberOfDaysPasswordIsValid whole days: with 90 days and
            // now at noon, the result is noon 90 days earlier, so a missing date reads as exactly
            // at the validity limit.
            DateTime result = now - new TimeSpan(instance.NumberOfDaysPasswordIsValid, 0, 0, 0);

            SettingsUser setting = SettingsUser.LastPasswordChangeDate;
            lock (_cacheLock)
            {
                // Absent, null or empty text returns the fallback without any parsing.
                if (!_cache.ContainsKey(setting) || string.IsNullOrEmpty(_cache[setting])) return result;
                try
                {
                    // DateTime.Parse reads the current-culture text the setter wrote; text it
                    // cannot read raises FormatException, caught below, leaving the fallback in
                    // place.
                    result = DateTime.Parse(_cache[setting]);
                }
                catch (ArgumentNullException) { }
                catch (FormatException) { }

            }
            return result;
        }

        public DateTime LastPasswordChangeDate 
        {
            set
            {
                lock (_cacheLock) 
                {
                    // Only a setter exists; reads go through GetLastPasswordChangeDate, which
                    // needs the server settings to build its fallback. The date is stored with
                    // current-culture ToString.
                    _cache[SettingsUser.LastPasswordChangeDate] = value.ToString();
                }
            }
        }

        /// <summary>
        /// This property is internally used for automatic password updates post
        /// password change.
        /// </summary>
        public Boolean PasswordDoesNotNeedToBeUpdated
        {
            get 
            { 
                // Fallback false when the key holds empty text.
                return boolGet(SettingsUser.PasswordDoesNotNeedToBeUpdated, false);
            }
            set 
            {
                boolSet(SettingsUser.PasswordDoesNotNeedToBeUpdated, value);
            }
        }

        #endregion

        /// <summary>
        /// Returns the text as stored: empty for a key still holding the constructor's seed, null
        /// for a local-only key with no database row, and SettingMissingException only when the key
        /// is not in the dictionary.
        /// </summary>
        private string UserSettingStringValueRetrieve(SettingsUser uSetting)
        {
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(uSetting))
                {
                    return _cache[uSetting];
                }
            }
            throw new SettingMissingException();
        }

        private void UserSettingStringValueSet(SettingsUser uSetting, string value)
        {
            lock (_cacheLock)
            {
                // Stores the value as given, null included; nothing is converted, unlike the typed
                // helpers.
                _cache[uSetting] = value;
            }
        }

        private double UserSettingsDoubleValueRetrieve(SettingsUser uSetting, double sysDefualt)
        {
            // TryParse writes 0 into result when it fails, so the fallback is restored afterwards;
            // an absent key skips parsing and keeps the fallback. This helper never throws for
            // absent or bad text.
            double result = sysDefualt;
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(uSetting) && !Double.TryParse(_cache[uSetting], out result))
                {
                    result = sysDefualt;
                }
            }
            return result;
        }

        private void UserSettingsDoubleValueSet(SettingsUser uSetting, Double value)
        {
            lock (_cacheLock)
            {
                // Uses current-culture ToString, the same culture TryParse uses when reading.
                _cache[uSetting] = value.ToString();
            }
        }

        private Int64 UserSettingsLongValueRetrieve(SettingsUser uSetting, Int64 sysDefualt)
        {
            // Same fallback pattern with Int64.TryParse: "42" gives 42, while "4.2" or "" give the
            // fallback.
            Int64 result = sysDefualt;
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(uSetting) && !Int64.TryParse(_cache[uSetting], out result))
                {
                    result = sysDefualt;
                }
            }
            return result;
        }

        private void UserSettingsLongValueSet(SettingsUser uSetting, Int64 value)
        {
            lock (_cacheLock)
            {
                // Stored as decimal text, the form Int64.TryParse reads back.
                _cache[uSetting] = value.ToString();
            }
        }

        private int UserSettingsintValueRetrieve(SettingsUser uSetting, int sysDefualt)
        {
            // Same fallback pattern with Int32.TryParse; text beyond the Int32 range, such as
            // "3000000000", fails and yields the fallback.
            int result = sysDefualt;
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(uSetting) && !Int32.TryParse(_cache[uSetting], out result))
                {
                    result = sysDefualt;
                }
            }
            return result;
        }

        private void UserSettingsIntValueSet(SettingsUser uSetting, Int64 value)
        {
            lock (_cacheLock)
            {
                // Takes an Int64 and writes its full text, so a value above Int32.MaxValue is
                // stored but reads back as the fallback through UserSettingsintValueRetrieve.
                _cache[uSetting] = value.ToString();
            }
        }

        private DateTime UserSettingsDateValueRetrieve(SettingsUser uSetting, DateTime sysDefualt)
        {
            // Same fallback pattern with DateTime.TryParse; text written by
            // UserSettingsDateValueSet under the current culture reads back under the same rules.
            DateTime result = sysDefualt;
            lock (_cacheLock)
            {
                if (_cache.ContainsKey(uSetting) && !DateTime.TryParse(_cache[uSetting], out result))
                {
                    result = sysDefualt;
                }
            }
            return result;
        }

        private void UserSettingsDateValueSet(SettingsUser uSetting, DateTime value)
        {
            lock (_cacheLock)
            {
                // Stores current-culture ToString text, the form TryParse expects.
                _cache[uSetting] = value.ToString();
            }
        }

        #region Autocomplete clients

        /// <summary>
        /// Maximum number of drawer search entries stored for autocomplete
        /// </summary>
        public int MaxAutoCompleteEntries
        {
            get
            {
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.AutoCompleteMaxEntries))
                    {
                        // Empty text gives 30; InsertPhraseIntoAutoCompleteList reads this value
                        // each time it trims a list.
                        return string.IsNullOrEmpty(_cache[SettingsUser.AutoCompleteMaxEntries]) ? 30 :
                            Int32.Parse(_cache[SettingsUser.AutoCompleteMaxEntries]);
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.AutoCompleteMaxEntries] = value.ToString();
                }
            }
        }

        private XDocument DrawerSearchAutoCompleteXML
        {
            // Parses the stored XML anew on each read, so edits to the returned document do not
            // reach the cache until the setter stores its text. Empty text gives a document with
            // no root; malformed text makes XDocument.Parse throw.
            get
            {
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.AutoCompleteDrawerSearch))
                    {
                        string value = _cache[SettingsUser.AutoCompleteDrawerSearch];
                        return string.IsNullOrEmpty(value) ? new XDocument() : XDocument.Parse(value);
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                lock (_cacheLock)
                {
                    // Stores the document's ToString text, which the getter parses back.
                    _cache[SettingsUser.AutoCompleteDrawerSearch] = value.ToString();
                }
            }
        }

        private XDocument SearchAutoCompleteXML
        {
            get
            {
                // Same scheme as the drawer search list, under the AutoCompleteSearch key.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.AutoCompleteSearch))
                    {
                        string value = _cache[SettingsUser.AutoCompleteSearch];
                        return string.IsNullOrEmpty(value) ? new XDocument() : XDocument.Parse(value);
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.AutoCompleteSearch] = value.ToString();
                }
            }
        }

        private XDocument FileNameAutoCompleteXML
        {
            get
            {
                // Same scheme as the drawer search list, under the AutoCompleteFileName key.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.AutoCompleteFileName))
                    {
                        string value = _cache[SettingsUser.AutoCompleteFileName];
                        return string.IsNullOrEmpty(value) ? new XDocument() : XDocument.Parse(value);
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.AutoCompleteFileName] = value.ToString();
                }
            }
        }

        public List<string> GetAutoCompleteDrawerSearch()
        {
            // Each call reads a fresh parse of the stored list; phrases come back in document
            // order, which the insert routine writes by rank, newest first.
            return GetAutoCompleteEntries(DrawerSearchAutoCompleteXML);
        }

        public List<string> GetAutoCompleteSearch()
        {
            return GetAutoCompleteEntries(SearchAutoCompleteXML);
        }

        public List<string> GetAutoCompleteFileNames()
        {
            return GetAutoCompleteEntries(FileNameAutoCompleteXML);
        }

        public void AddAutoCompleteDrawerSearch(string phrase)
        {
            // A get, insert and set in sequence: the getter parses the stored text, the phrase is
            // merged in, and the setter stores the rebuilt document as text.
            DrawerSearchAutoCompleteXML = InsertPhraseIntoAutoCompleteList(DrawerSearchAutoCompleteXML, phrase);
        }

        public void AddAutoCompleteSearch(string phrase)
        {
            SearchAutoCompleteXML = InsertPhraseIntoAutoCompleteList(SearchAutoCompleteXML, phrase);
        }

        public void AddAutoCompleteFileNames(string phrase)
        {
            FileNameAutoCompleteXML = InsertPhraseIntoAutoCompleteList(FileNameAutoCompleteXML, phrase);
        }

        /// <summary>
        /// Collects the text of every Phrase element at any depth; a document with no root yields
        /// an empty list.
        /// </summary>
        private List<string> GetAutoCompleteEntries(XDocument list)
        {
            List<string> suggestions = new List<string>();

            list.Descendants("Phrase").ForEach(n =>
            {
                suggestions.Add(n.Value);
            });

            return suggestions;
        }

        /// <summary>
        /// Keeps a most-recent-first list capped at MaxAutoCompleteEntries: the phrase is
        /// normalized, moved or inserted at the front, the list is trimmed, and the document is
        /// rebuilt with ranks matching positions.
        /// </summary>
        private XDocument InsertPhraseIntoAutoCompleteList(XDocument list, string phrase)
        {
            // Replace multi whitespace with single
            phrase = phrase.Trim().ReplaceMultipleWhiteSpace();

            // Works on the caller's document in place and returns the same object.
            XDocument xdoc = list;


            // Positions come from the Rank attribute, not document order; an element without Rank
            // makes the Value access throw NullReferenceException and a non-integer Rank makes
            // int.Parse throw.
            List<XElement> nodes = xdoc.Descendants("Phrase").OrderBy(n => int.Parse(n.Attribute("Rank").Value)).ToList();

            // The match ignores case, so adding "Report" when "report" is listed moves the
            // existing element and keeps its original spelling.
            XElement newNode = nodes.Find(n => String.Compare(n.Value, phrase, true) == 0);
            if (newNode != null)
            {
                // Move the node to the beginning of the list
                nodes.MoveItemToIndex(newNode, 0);
            }
            else
            {
                // This node needs to be added to the list,
                // add to the beginning of the list
                nodes.Insert(0, new XElement("Phrase",
                                                new XAttribute("Rank", 0),
                                                phrase));
            }

            // Truncate the list if it is over the maximum entries
            if (nodes.Count > MaxAutoCompleteEntries)
                nodes.RemoveRange(MaxAutoCompleteEntries, nodes.Count - MaxAutoCompleteEntries);

            // Rebuild the list
            xdoc.RemoveNodes();
            // Example with a maximum of 3 and list a, b, c: adding "d" gives d, a, b, c, then
            // trimming leaves d, a, b with ranks 0, 1, 2. A maximum of 0 removes everything,
            // leaving an empty Phrases root.
            XElement root = new XElement("Phrases");
            // Rank is set before each Add because the elements still belong to the removed old
            // root, and adding an element that already has a parent puts a copy into the new root;
            // a rank set after the Add would land on the old element.
            nodes.ForEach(n => { n.SetAttributeValue("Rank", nodes.IndexOf(n)); root.Add(n); });
            xdoc.Add(root);
            return xdoc;

        }

        #endregion

        #region Ribbon Configuration
        public bool RibbonMinimized
        {
            // Fallback false when the key holds empty text.
            get { return boolGet(SettingsUser.RibbonMinimized, false, true); }
            set { boolSet(SettingsUser.RibbonMinimized, value); }
        }
        public string RibbonQuickAccessIds
        {
            get
            {
                lock (_cacheLock)
                {
                    // Raw comma-separated button identifiers returned without splitting; the
                    // constructor seeds a list of eight.
                    if (_cache.ContainsKey(SettingsUser.RibbonQuickAccessIds))
                    {
                        return _cache[SettingsUser.RibbonQuickAccessIds];
                    }
                }
                throw new SettingMissingException();
            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.RibbonQuickAccessIds] = value;
                }
            }
        }
        public bool RibbonQuickAccessBelow
        {
            // Fallback false when the key holds empty text.
            get { return boolGet(SettingsUser.RibbonQuickAccessBelow, false, true); }
            set { boolSet(SettingsUser.RibbonQuickAccessBelow, value); }
        }
        #endregion

        #region UI Configuration

        /// <summary>
        /// Pane and column flags; every one reads true when empty except ShowColumnRetentionDate,
        /// which reads false.
        /// </summary>
        public bool ShowOutlookPane
        { get { return boolGet(SettingsUser.ShowOutlookPane, true, true); } set { boolSet(SettingsUser.ShowOutlookPane, value); } }
        public bool ShowContentView
        { get { return boolGet(SettingsUser.ShowContentView, true, true); } set { boolSet(SettingsUser.ShowContentView, value); } }
        public bool ShowDetailView
        { get { return boolGet(SettingsUser.ShowDetailView, true, true); } set { boolSet(SettingsUser.ShowDetailView, value); } }
        public bool ShowProfileView
        { get { return boolGet(SettingsUser.ShowProfileView, true, true); } set { boolSet(SettingsUser.ShowProfileView, value); } }
        public bool ShowDownloadStatus
        { get { return boolGet(SettingsUser.ShowDownloadStatus, true, true); } set { boolSet(SettingsUser.ShowDownloadStatus, value); } }
        public bool ShowStatusBar
        { get { return boolGet(SettingsUser.ShowStatusBar, true, true); } set { boolSet(SettingsUser.ShowStatusBar, value); } }
        public bool ShowQuickSearch
        { get { return boolGet(SettingsUser.ShowQuickSearch, true, true); } set { boolSet(SettingsUser.ShowQuickSearch, value); } }

        public bool ShowColumnCheckOutStatus
        { get { return boolGet(SettingsUser.ShowColumnCheckOutStatus, true, true); } set { boolSet(SettingsUser.ShowColumnCheckOutStatus, value); } }
        public bool ShowColumnTagStatus
        { get { return boolGet(SettingsUser.ShowColumnTagStatus, true, true); } set { boolSet(SettingsUser.ShowColumnTagStatus, value); } }
        public bool ShowColumnCommentStatus
        { get { return boolGet(SettingsUser.ShowColumnCommentStatus, true, true); } set { boolSet(SettingsUser.ShowColumnCommentStatus, value); } }
        public bool ShowColumnWorkflowStatus
        { get { return boolGet(SettingsUser.ShowColumnWorkflowStatus, true, true); } set { boolSet(SettingsUser.ShowColumnWorkflowStatus, value); } }
        public bool ShowColumnDateCreated
        { get { return boolGet(SettingsUser.ShowColumnDateCreated, true, true); } set { boolSet(SettingsUser.ShowColumnDateCreated, value); } }
        public bool ShowColumnDateModified
        { get { return boolGet(SettingsUser.ShowColumnDateModified, true, true); } set { boolSet(SettingsUser.ShowColumnDateModified, value); } }
        public bool ShowColumnSize
        { get { return boolGet(SettingsUser.ShowColumnSize, true, true); } set { boolSet(SettingsUser.ShowColumnSize, value); } }
        public bool ShowColumnRetentionDate
        { get { return boolGet(SettingsUser.ShowColumnRetentionDate, false, true); } set { boolSet(SettingsUser.ShowColumnRetentionDate, value); } }
        /// <summary>
        /// Pane sizes read -1 when empty or unparsable, the same fallback for each layout double
        /// below.
        /// </summary>
        public double OutlookPaneWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.OutlookPaneWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.OutlookPaneWidth, value); } }
        /// <summary>
        /// Group name text returned as stored, empty on a fresh cache.
        /// </summary>
        public string OutlookBarSelectedGroup
        { get { return UserSettingStringValueRetrieve(SettingsUser.OutlookBarSelectedGroup); } set { UserSettingStringValueSet(SettingsUser.OutlookBarSelectedGroup, value); } }
        public double FolderContentWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.FolderContentWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.FolderContentWidth, value); } }
        public double DetailViewWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.DetailViewWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.DetailViewWidth, value); } }
        public double FolderContentHeight
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.FolderContentHeight, -1); } set { UserSettingsDoubleValueSet(SettingsUser.FolderContentHeight, value); } }
        public double ProfileViewHeight
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.ProfileViewHeight, -1); } set { UserSettingsDoubleValueSet(SettingsUser.ProfileViewHeight, value); } }

        public string FolderContentGridCustomizations
        {
            // Grid customization text is stored and returned unchanged; its format is up to the
            // grid code that writes it.
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.FolderContentGridCustomizations);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.FolderContentGridCustomizations, value);
            }
        }

        public string StoreDialogGridCustomizations
        {
            get
            {
                return UserSettingStringValueRetrieve(SettingsUser.StoreDialogGridCustomizations);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.StoreDialogGridCustomizations, value);
            }
        }

        /// <summary>
        /// Store dialog layout sizes also read -1 when empty or unparsable.
        /// </summary>
        public double StoreDialogDestinationHeight
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreDialogDestinationHeight, -1); } set { UserSettingsDoubleValueSet(SettingsUser.StoreDialogDestinationHeight, value); } }

        public double StoreDialogFileInfoHeight
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreDialogFileInfoHeight, -1); } set { UserSettingsDoubleValueSet(SettingsUser.StoreDialogFileInfoHeight, value); } }

        public double StoreDialogCabinetTreeWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreDialogCabinetTreeWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.StoreDialogCabinetTreeWidth, value); } }

        public double StoreDialogFolderContentWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreDialogFolderContentWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.StoreDialogFolderContentWidth, value); } }

        public double StoreDialogFileNameWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreDialogFileNameWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.StoreDialogFileNameWidth, value); } }

        public double StoreDialogProfileWidth
        { get { return UserSettingsDoubleValueRetrieve(SettingsUser.StoreDialogProfileWidth, -1); } set { UserSettingsDoubleValueSet(SettingsUser.StoreDialogProfileWidth, value); } }

        #endregion

        #region Theming

        public AldenoTheme UserAldenoTheme
        { 
            get
            {
                // Empty text gives the default theme member; other text is parsed and cast. This
                // key is shared with the server, while ClientAldenoTheme is local-only.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.UserAldenoTheme))
                    {
                        return string.IsNullOrEmpty(_cache[SettingsUser.UserAldenoTheme]) ?
                            AldenoTheme.DefaultOffice2013 : (AldenoTheme)Int32.Parse(_cache[SettingsUser.UserAldenoTheme]);
                    }
                }
                throw new SettingMissingException();

            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.UserAldenoTheme] = ((int)value).ToString();
                }
            }
        }

        public AldenoTheme ClientAldenoTheme
        {
            get
            {
                // Local-only key, so this value is kept in the SQLite file and skipped by server
                // and XML merges; empty text gives the same default theme member.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(SettingsUser.ClientAldenoTheme))
                    {
                        return string.IsNullOrEmpty(_cache[SettingsUser.ClientAldenoTheme]) ?
                            AldenoTheme.DefaultOffice2013 : (AldenoTheme)Int32.Parse(_cache[SettingsUser.ClientAldenoTheme]);
                    }
                }
                throw new SettingMissingException();

            }
            set
            {
                lock (_cacheLock)
                {
                    _cache[SettingsUser.ClientAldenoTheme] = ((int)value).ToString();
                }
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Update the settings cache from a downloaded dictionary of them from the server
        /// </summary>
        /// <param name="settings"></param>
        public void UpdateSettings(Dictionary<SettingsUser, string> settings)
        {
            // The whole merge runs under one lock, so readers that take the lock see none or all
            // of it. Local-only keys in the incoming dictionary are skipped; others replace
            // existing values or are added, and keys absent from the incoming dictionary keep
            // their values. It needs localSettings filled, which the constructor does.
            lock (_cacheLock)
            {
                foreach (KeyValuePair<SettingsUser, string> setting in settings)
                {
                    // Don't allow overriding local settings from the server
                    if (localSettings.Contains(setting.Key)) { continue; }
                    if (_cache.ContainsKey(setting.Key))
                    {
                        _cache[setting.Key] = setting.Value;
                    }
                    else
                    {
                        _cache.Add(setting.Key, setting.Value);
                    }
                }
            }
        }

        public Dictionary<SettingsUser, string> GetAllSettings()
        {
            // Returns the live dictionary, not a copy, so changes a caller makes go straight into
            // the cache.
            return _cache;
        }


        private bool boolGet(SettingsUser setting, bool returnIfMissing)
        {
            // The two-argument form passes false as the third argument.
            return boolGet(setting, returnIfMissing, false);
        }

        private bool boolGet(SettingsUser setting, bool returnIfMissing, bool forceUpdateCache)
        {
                // An absent key throws SettingMissingException; a present key with null or empty
                // text returns returnIfMissing. Otherwise Boolean.TryParse decides, with the
                // fallback parameter reused as its out target, and it ignores case, so "True" and
                // "true" both yield true.
                lock (_cacheLock)
                {
                    if (_cache.ContainsKey(setting))
                        {
                            if (!string.IsNullOrEmpty(_cache[setting]))
                            {
                                // In case parsing fails, we won't want to return the result from Bool.Parse
                                // it would override the value of the supplied default "returnIfMissing"
                                Boolean.TryParse(_cache[setting], out returnIfMissing);
                            }
                            return returnIfMissing;
                        }
                    }
                throw new SettingMissingException();
        }

        private void boolSet(SettingsUser setting, Boolean value)
        {
            lock (_cacheLock)
            {
                // Writes "True" or "False", the forms TryParse reads back.
                _cache[setting] = value.ToString();
            }
        }
        
        #endregion 

        public void UpdateSettingsFromDB()
        {
            // Same load as RefreshCache: only the local-only keys are read from the SQLite file.
            updateCacheFromDB();
        }

        public void SaveSettingsToServer()
        {
            using (ServerTasksClient sc = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Sends the whole dictionary, local-only keys included. A missing endpoint is
                    // logged and swallowed, a server fault goes to the shared error handler, and
                    // any other exception propagates after the finally block closes the client.
                    sc.UserSaveSettings(_cache);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserSettings", "Failed to talk to server in SaveSettingsToServer");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (sc != null)
                    {
                        // Close runs in finally, and the using block then disposes the client as
                        // well.
                        sc.Close();
                    }
                }
            }
        }

        #region Private Members

        /// <summary>
        /// Reads one row by the setting's enum number; ExecuteScalar returns null when no row
        /// matches, and the cast passes that null through.
        /// </summary>
        private string getSettingValueFromDB(SettingsUser setting)
        {
            using (SQLiteConnection con = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString("UserSettings", false, Instance.DatabasePath)))
            {
                con.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = @"SELECT Value FROM UserSettings
                                            WHERE Setting = @Setting";
                    cmd.Parameters.Add(new SQLiteParameter("@Setting", setting));
                    return (string)cmd.ExecuteScalar();
                }
            }
        }

        private void writeCacheToDB()
        {
            // Two threads can issue a save at the same time,
            // so the cache is read in a synchronized block

            if (!CacheDisabled)
            {
                // The delete and the inserts run in one transaction, so until Commit the table
                // keeps its old rows; if an insert throws, disposing the uncommitted transaction
                // rolls the delete back.
                using (SQLiteConnection con = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString("UserSettings", false, Instance.DatabasePath)))
                {
                    con.Open();

                    using (SQLiteTransaction tran = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(con))
                        {
                            cmd.CommandText = @"DELETE FROM UserSettings";
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = @"INSERT INTO UserSettings (Setting, Value)
                                                VALUES (@Setting, @Value);";

                            // One command and two parameters serve every row; only the parameter
                            // values change per insert.
                            SQLiteParameter setting = new SQLiteParameter("@Setting");
                            cmd.Parameters.Add(setting);
                            SQLiteParameter value = new SQLiteParameter("@Value");
                            cmd.Parameters.Add(value);

                            lock (_cacheLock)
                            {
                                foreach (KeyValuePair<SettingsUser, string> kvp in _cache)
                                {
                                    // Only local settings persist in the local db
                                    if (!localSettings.Contains(kvp.Key)) { continue; }

                                    // The key is stored as the enum's integer, matching the
                                    // INTEGER column, and updateCacheFromDB queries by the same
                                    // integer.
                                    setting.Value = (int)kvp.Key;
                                    value.Value = kvp.Value;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        tran.Commit();
                    }
                }
            }
        }

        private void updateCacheFromDB() { updateCacheFromDB(false); }

        /// <summary>
        /// Visits every enum value below SettingsUser.Count and queries only the local-only ones,
        /// one SELECT per key. A key with no row gets null, replacing whatever the constructor
        /// seeded, and a non-text value also becomes null through the as cast.
        /// </summary>
        private void updateCacheFromDB(bool forceRefresh)
        {
            if (!CacheDisabled)
            {
                using (SQLiteConnection con = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString("UserSettings", false,
                                                                                                DirectoryExt.GetSybeLixUserLocation())))
                {
                    con.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(con))
                    {
                        cmd.CommandText = @"SELECT Value FROM UserSettings
                                            WHERE Setting = @Setting";

                        SQLiteParameter setting = new SQLiteParameter("@Setting");
                        cmd.Parameters.Add(setting);

                        // The lock spans the whole loop, so other threads wait until every query
                        // has finished.
                        lock (_cacheLock)
                        {
                            for (int i = 0; i < (int)SettingsUser.Count; i++)
                            {
                                // Only pull local settings from db
                                if (!localSettings.Contains((SettingsUser)i)) { continue; }
                                setting.Value = i;
                                _cache[(SettingsUser)i] = cmd.ExecuteScalar() as string;
                            }
                        }
                    }
                }
                LastUpdateFromCache = DateTime.Now;
            }
        }

        /// <summary>
        /// Asks the shared DAO to create the database and a UserSettings table with an integer
        /// Setting column and a text Value column, makes sure a system state table exists, and
        /// stamps a fixed version string when the stored one differs. Returns the DAO's result for
        /// the table step, which the constructor uses to choose between writing and loading.
        /// </summary>
        private bool CreateDBAndTables()
        {
           string tableName = "UserSettings";
           bool createUserSettings = SQLiteSharedDAO.CreateDBAndTables(false,
                                                                       false,
                                                                       DirectoryExt.GetSybeLixUserLocation(),
                                                                       tableName,
                                                                       new string[] { tableName, "Setting INTEGER, Value TEXT" });
           // don't care about result, since we'll always want to create if the db doesn't exit
           SQLiteSharedDAO.CreateSystemStateTable(tableName, DirectoryExt.GetSybeLixUserLocation(),false);

            // if DB version is different then set it -- this update class knows nothing about server version at this point
            if (SQLiteSharedDAO.GetDatabaseVersion(DirectoryExt.GetSybeLixUserLocation(), tableName, false) != "16.3.215")
            {
                SQLiteSharedDAO.SetDatabaseVersion(DirectoryExt.GetSybeLixUserLocation(), tableName, "16.3.215", false);
            }

           return createUserSettings;
        }


        #endregion

        /// <summary>
        /// Order matters: localSettings must exist before the database write or load filters by it,
        /// and the cache must be fully seeded before either runs, so a new database receives the
        /// defaults and a load replaces only local-only keys.
        /// </summary>
        public UserSettings()
        {

            SetLocalSettings();
            bool createUserSetting = CreateDBAndTables();
            
            #region Precache system defaults

            // every settings must be added to cache with a default to avoid not having
            // a cache match on retrieval

            lock (_cacheLock)
            {
                // Keys from 0 up to but not including the numeric value of SettingsUser.Count are
                // seeded; an enum member numbered at or above Count gets no entry and its getters
                // throw SettingMissingException.
                for (int i = 0; i < (int)SettingsUser.Count; i++)
                {
                    _cache.Add((SettingsUser)i, string.Empty);
                }

                // A few keys get non-empty defaults; the rest keep empty text, which each typed
                // getter maps to its own fallback.
                _cache[SettingsUser.LevelDrawerTree] = "1";
                _cache[SettingsUser.DefaultCabient] = new weldeRel.Data.AldenoCabinet().toXml();

                _cache[SettingsUser.ShowTemplatePreviewOnApply] = "True";

                _cache[SettingsUser.EncryptPDFOnEmail] = "False";

                _cache[SettingsUser.IsClientRunning] = false.ToString();
                _cache[SettingsUser.CurrentPassword] = string.Empty;

                _cache[SettingsUser.RibbonQuickAccessIds] = "btnCheckOut,btnCheckIn,btnEmail,btnPrint,btnMelreRa,btnToolNewDrawer,btnNewFolder,btnToolRefresh";

            }

            // Gives ToXML a user to read before PopulateFromXML replaces it.
            SpecifiedUser = new AldenoUser();
            // A true result from CreateDBAndTables writes the seeded local-only defaults to the
            // new table; otherwise the stored local values are loaded over them.
            if (createUserSetting) { writeCacheToDB(); }
            else { updateCacheFromDB();}
            #endregion

        }

        public static UserSettings Instance
        {
            get
            {
                // Returns the instance from the static initializer; a new one is built only if the
                // field is null.
                if (_instance == null)
                {
                    _instance = new UserSettings();
                    _instance.GetAllSettings();
                }
                return _instance;
            }
        }

		/// <summary>
		/// Expects the layout ToXML writes: a SpecifiedUser element with UID and Name, and a
		/// Settings element whose children carry the enum number in attribute "e" and the value as
		/// Base64 of UTF-8 text. A missing element throws NullReferenceException and a non-numeric
		/// UID throws from Int64.Parse.
		/// </summary>
		public void PopulateFromXML(string xml)
		{
			XDocument profile = XDocument.Parse(xml);
			this.SpecifiedUser = new AldenoUser 
			{ 
				UserID = Int64.Parse(profile.Root.Element("SpecifiedUser").Element("UID").Value), 
				Name = profile.Root.Element("SpecifiedUser").Element("Name").Value 
			};
			XElement settings = profile.Root.Element("Settings");
			lock (_cacheLock)
			{
				// Local-only keys are skipped, so this machine's values stay; every other listed
				// key overwrites the cache, and keys not listed keep their current values.
				foreach (XElement setting in settings.Elements())
				{
					SettingsUser settingsUser = (SettingsUser)Int32.Parse(setting.Attribute("e").Value);
                    if (localSettings.Contains(settingsUser))
                    {
                        continue;
                    }
                    // Decode Setting Value
                    try
                    {
                        // Text that is not valid Base64 makes FromBase64String throw
                        // FormatException, and the raw text is stored instead, so plain values of
                        // that kind load unchanged.
                        Byte[] b = Convert.FromBase64String(setting.Value);
                        _cache[settingsUser] = System.Text.Encoding.UTF8.GetString(b);
                    }
                    catch (Exception)
                    {
                        _cache[settingsUser] = setting.Value;
                    }
				}
			}

			// Need to persist these settings to disk also
			// since we now retrive and persist these on login
            writeCacheToDB();
        }

        /// <summary>
        /// Writes every cache entry, local-only keys included, each value as Base64 of its UTF-8
        /// bytes so any text survives inside XML; null and empty both become empty text. For
        /// example key 3 holding "True" becomes a Setting element with e="3" whose content is the
        /// Base64 of those four bytes.
        /// </summary>
        public string ToXML()
        {
            XDocument xdoc = new XDocument();
            xdoc.Add(new XElement("UserSettings"));
            xdoc.Root.Add(new XElement("SpecifiedUser",
                                        new XElement("UID", this.SpecifiedUser.UserID),
                                        new XElement("Name", this.SpecifiedUser.Name)));
            xdoc.Root.Add(new XElement("Settings"));
            lock (_cacheLock)
            {
                foreach (KeyValuePair<SettingsUser, string> setting in _cache)
                {
                    Byte[] b = System.Text.Encoding.UTF8.GetBytes(string.IsNullOrEmpty(setting.Value) ? string.Empty : setting.Value);

                    xdoc.Root.Element("Settings").Add(new XElement("Setting",
                        new XAttribute("e", ((int)setting.Key).ToString()),
                        System.Convert.ToBase64String(b) ));
                }

            }

            return xdoc.ToString();
        }

        /// <summary>
        /// defines the settings to always restore from the local settings cache
        /// </summary>
        static void SetLocalSettings()
        {
            // These keys stay with this machine: they are read from and written to the local
            // SQLite file and skipped by UpdateSettings and PopulateFromXML.
            localSettings = new List<SettingsUser>()
            {
                SettingsUser.MostRecentServer,
                SettingsUser.DefaultUserName,
                SettingsUser.DefaultUserGuid,
                SettingsUser.DefaultUserPassword,
                SettingsUser.DefaultUserID,
                SettingsUser.CurrentPassword,
                SettingsUser.WindowSize,
                SettingsUser.WindowPosition,
                SettingsUser.WindowState,
                SettingsUser.StoreWindowPosition,
                SettingsUser.AttemptAutoLogin,
                SettingsUser.MainWindowHeight,
                SettingsUser.MainWindowWidth,
                SettingsUser.MainWindowTop,
                SettingsUser.MainWindowLeft,
                SettingsUser.ClientAldenoTheme,
                SettingsUser.TemplateWizardReminderDate,
                SettingsUser.NewReleaseReminderDate,
                SettingsUser.LastSelectedQuickSearchCriteria
            };
        }

        public object Clone()
        {
            // The new instance runs the full constructor, which loads local-only keys from the
            // SQLite file; the ToXML and PopulateFromXML round trip then copies this instance's
            // user and server-held keys. Local-only keys in the clone therefore come from the
            // database, not from this instance.
            UserSettings us = new UserSettings();

            us.PopulateFromXML(this.ToXML());

           return us;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            UserSettings us = obj as UserSettings;
            if (us == null) { return false; }
            // Compares the dictionaries key by key with ordinal string equality after checking
            // their counts; SpecifiedUser is not compared.
            lock (_cacheLock)
            {
                if (_cache.Count != us._cache.Count) { return false; }
                foreach (KeyValuePair<SettingsUser, string> kvp in _cache)
                {
                    if (!us._cache.ContainsKey(kvp.Key)) { return false; }
                    if (us._cache[kvp.Key] != kvp.Value) { return false; }
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Returns the object's default hash rather than one computed from the cache.
            return base.GetHashCode();
        }

        #region Template Wizard

        /// <summary>
        /// Template Wizard Reminder Date
        /// </summary>
        public string TemplateWizardReminderDate
        {
            get
            {
                // Local-only key kept as text rather than a DateTime; parsing it is left to
                // callers.
                return UserSettingStringValueRetrieve(SettingsUser.TemplateWizardReminderDate);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.TemplateWizardReminderDate, value);
            }
        }

        #endregion

        #region End-User License Agreement

        /// <summary>
        /// User IDs Who Have Accepted EULA.
        /// </summary>
        public List<Int64> UsersAcceptedEULA
        {
            get
            {
                string idsStr = string.Empty;
                // Comma-separated user IDs: "12,40" gives 12 and 40. Empty text gives an empty
                // list, and any item that fails long.Parse makes the whole list come back empty
                // because the exception is swallowed.
                if (_cache.ContainsKey(SettingsUser.UserIdsWhoHaveAcceptedEULA))
                {
                    idsStr = _cache[SettingsUser.UserIdsWhoHaveAcceptedEULA];
                }
                if (!string.IsNullOrEmpty(idsStr))
                {
                    try
                    {
                        return new List<string>(idsStr.Split(',')).ConvertAll<long>(s => long.Parse(s));
                    }
                    catch (Exception)
                    {

                    }
                }
                return new List<long>();
            }
            set
            {
                // A null or empty list stores empty text; the value is placed in the cache before
                // SaveSettingsToDisk runs.
                string idsStr = string.Empty;
                if (value != null && value.Count > 0)
                {
                    idsStr = string.Join(",", value.ConvertAll<string>(id => id.ToString()).ToArray());
                }
                _cache[SettingsUser.UserIdsWhoHaveAcceptedEULA] = idsStr;
                SaveSettingsToDisk();
            }
        }

        #endregion

        public string NewReleaseReminderDate
        {
            get
            {
                // Local-only key kept as text; no date parsing happens here.
                return UserSettingStringValueRetrieve(SettingsUser.NewReleaseReminderDate);
            }
            set
            {
                UserSettingStringValueSet(SettingsUser.NewReleaseReminderDate, value);
            }
        }

        public long LastSelectedQuickSearchCriteria
        {
            get
            {
                // Exposed as long but read through the Int32 helper with fallback 0, so a stored
                // value outside the Int32 range reads as 0; the key is local-only.
                return UserSettingsintValueRetrieve(SettingsUser.LastSelectedQuickSearchCriteria, 0);
            }
            set
            {
                UserSettingsIntValueSet(SettingsUser.LastSelectedQuickSearchCriteria, value);
            }
        }
    }
}
