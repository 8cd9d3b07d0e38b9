using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Runtime.Serialization;
using weldeRel.Cryptography;
using weldeRel.Util;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Ext;
using weldeRel.Commands;

namespace weldeRel.Data
{
	/// <summary>
	/// AldenoUser is the entire model of an ALDENO user.
	/// </summary>
	[DataContract(Name = "AldenoUser", Namespace = "ServerTasks")]
    [Serializable()]
	public class AldenoUser : ICloneable
	{
		// the user ID
		[DataMember]
		private long _uid;

		// the user name
		[DataMember]
		private string _name;

		// the password hash
		[DataMember]
		private string _pwdHash;

		// the password
		[DataMember]
		private string _pwd;

		// indicates whether or not this AldenoUser is a group
		[DataMember]
		private bool _isGroup;

		// the group ranking
		[DataMember]
		private int _rank;

		// a list of the user's groups
		[DataMember]
		private List<AldenoUser> _groups;

        // the global user cache
        private static Dictionary<long, AldenoUser> _users;

        // the date the user was deleted
        [DataMember]
        public DateTime DateDeleted { get; set; }

        // the user ID of the person who deleted this user
        [DataMember]
        public long DeletedByUserID { get; set; }

        // the Active Directory GUID, if bound
        [DataMember]
        public string ActiveDirectoryGuid { get; set; }

        // the 'system permissions' XML of this user
        [DataMember]
        public string PropertiesXml { get; set; }

		/// <summary>
		/// Gets or sets the user ID.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public long UserID
		{
			get { return _uid; }
			set { _uid = value; }
		}

        /// <summary>
        /// The user ID of the built-in administrator (the root user).
        /// </summary>
        public const long UserID_Admin = 1;

        /// <summary>
        /// The DocuSign account this user signed in to in this session; null when signed out.
        /// Not sent.
        /// </summary>
        public AldenoDocusignUser DocusignUser { get; set; }

        public bool DocusignLoggedIn()
        {
            return DocusignUser != null && !string.IsNullOrEmpty(DocusignUser.DocusignOAuth);
        }

        /// <summary>
        /// A user is protected when its ID is 1, the ID GetRootUser uses, or when its name is
        /// exactly "x-Link". The comparison is case-sensitive.
        /// </summary>
        public bool IsProtectedUser
        {
            get
            {
                if (this.UserID == UserID_Admin)
                    return true;
                else if (this.Name == "x-Link")
                    return true;
                else
                    return false;
            }
        }

		/// <summary>
		/// Gets or sets the user name.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets or sets the raw password hash.
		/// </summary>
		public string PasswordHash
		{
			get { return _pwdHash; }
			set { _pwdHash = value; }
		}

		/// <summary>
		/// Gets or sets the raw password.
		/// </summary>
		public string Password
		{
			get { return _pwd; }
			set { _pwd = value; }
		}

		/// <summary>
		/// Gets or sets the bool value indicating whether or not this AldenoUser is a group.
		/// A group is, in this case, another AldenoUser instance.
		/// When set to true, we will assume this AldenoUser class represents a group.
		/// </summary>
		public bool IsGroup
		{
			get { return _isGroup; }
			set { _isGroup = value; }
		}

		/// <summary>
		/// Gets or sets the rank.
		/// The rank is an integer from 0 - x that determines the privilidges of this user
		/// in cases where this user is a group of other users.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public int Ranking
		{
			get { return _rank; }
			set { _rank = value; }
		}

		/// <summary>
		/// Gets or sets the group list.
		/// This is a list of AldenoUsers, where the AldenoUsers are of type group.
		/// </summary>
		public List<AldenoUser> Groups
		{
			get { return _groups; }
			set { _groups = value; }
		}

		/// <summary>
		/// Gets or sets the system permissions for the user.
		/// </summary>
		[DataMember]
		public AldenoSystemPermissions Permissions { get; set; }

        /// <summary>
        /// Gets or sets the effective system permissions of the user, including any permissions the
        /// user may have inherited through his group memberships.
        /// </summary>
        [DataMember]
        public AldenoSystemPermissions EffectivePermissions { get; set; }

        /// <summary>
        /// Gets or sets the account data for the user's melrera.
        /// </summary>
        [DataMember]
        public AldenoMelreRaAccountData MelreRaAccountData { get; set; }

		/// <summary>
		/// This function takes the _groups children of this AldenoUser
		/// and returns a formatted list of strings, separated by commas.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string GroupsText
		{
			get
			{
				// Groups have no group list to display, so they get an empty string and not "<
				// none >".
				if (this._isGroup)
					return string.Empty;
                if (this._groups.Count > 0)
                {
                    // This sorts the shared Groups list in place by ascending Ranking, so reading
                    // this property reorders Groups for every caller.
                    this.Groups.Sort((u1, u2) => { return u1.Ranking - u2.Ranking; });
                    string result = this._groups[0].Name;
                    for (int i = 1; i < this._groups.Count; i++)
                        result += ", " + this._groups[i].Name;
                    return result;
                }
				return "< none >";
			}
		}

        private static AldenoUser _current = new AldenoUser();

        /// <summary>
        /// Gets or sets the AldenoUser representing the current user logged into the application.
        /// </summary>
        public static AldenoUser Current
        {
            get { return _current; }
            set { _current = value; }
        }

        /// <summary>
        /// Gets the global user dictionary.
        /// </summary>
        public static Dictionary<long, AldenoUser> UserList
        {
            // An empty cache counts as not loaded, so every read while the server returns no users
            // calls the server again.
            get
            {
                if (_users == null)
                    _users = new Dictionary<long, AldenoUser>();

                if (_users.Count < 1)
                    AldenoUser.RefreshUserList();

                return _users;
            }
        }

        /// <summary>
        /// Retrieves the user list from the server.
        /// </summary>
        public static void RefreshUserList()
        {
            // If the call fails, the cache is left as it was. An endpoint failure is only logged,
            // and a server fault goes to the server error handler. Other exceptions reach the
            // caller.
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoUser[] users = client.UserGetList(GetUserOptions.Both, true);

                    if (_users == null)
                        _users = new Dictionary<long, AldenoUser>();

                    // Entries are added or overwritten by UserID, never removed, so users deleted
                    // on the server stay in the cache until the process ends.
                    foreach (AldenoUser user in users)
                        _users[user.UserID] = user;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> svrex)
                {
                    AldenoUtil.RunServerErrorHandler(svrex.Detail);
                }
                finally
                {
                    client.CloseOrAbort();
                }
            }
        }

        /// <summary>
        /// Retrieves the user or group with the specified user ID.
        /// </summary>
        /// <param name="userID">The requested user or group ID.</param>
        /// <returns>A data structure representing the user or group with the specified user ID.</returns>
        public static AldenoUser GetUserById(long userID)
        {
            // A single refresh is tried for an unknown ID. If the user is still missing, the
            // indexer throws KeyNotFoundException.
            if (!AldenoUser.UserList.ContainsKey(userID))
                AldenoUser.RefreshUserList();
            return AldenoUser.UserList[userID];
        }

        /// <summary>
		/// The constructor for the class.  Sets the password as blank by default.
		/// </summary>
		public AldenoUser()
		{
			_uid = -1;
			_name = string.Empty;
			// The default hash is the hash of an empty password, which matches the summary's
			// blank-password default.
			_pwdHash = PasswordHasher.ComputePasswordHash(string.Empty);
            _isGroup = false;
            _rank = 0;
            this.Permissions = new AldenoSystemPermissions();
            this.EffectivePermissions = new AldenoSystemPermissions();
            this.DeletedByUserID = -1;
            this.ActiveDirectoryGuid = string.Empty;
            this.MelreRaAccountData = new AldenoMelreRaAccountData();
            _groups = new List<AldenoUser>();
		}

        /// <summary>
        /// A deep copy clone of an AldenoUser, to be used to avoid overwriting important data within the aldeno.
        /// </summary>
        /// <returns>A copy of the 'this' user.</returns>
		public object Clone()
		{
            // All fields are copied; permissions and account data are copied through serialization.
            AldenoUser result = new AldenoUser();
            result.Permissions = DeepCopy(this.Permissions);
            result.EffectivePermissions = DeepCopy(this.EffectivePermissions);
            result.MelreRaAccountData = DeepCopy(this.MelreRaAccountData);
            result.ActiveDirectoryGuid = this.ActiveDirectoryGuid;
            result.PropertiesXml = this.PropertiesXml;
            result._name = this._name;
            result._isGroup = this._isGroup;
            result._pwd = this._pwd;
            result._pwdHash = this._pwdHash;
            result._rank = this._rank;
            result._uid = this._uid;
            result.DateDeleted = this.DateDeleted;
            result.DeletedByUserID = this.DeletedByUserID;

            foreach (var user in this._groups)
                result._groups.Add((AldenoUser)user.Clone());

            return result;
		}

        private static T DeepCopy<T>(T source) where T : class
        {
            if (source == null)
                return null;
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, source);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Compares the two AldenoUsers to adhere to the .NET equality spec.
        /// </summary>
        /// <param name="obj">The item to compare the first item to.</param>
        /// <returns>True on equality.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            AldenoUser comparand = obj as AldenoUser;
            if (comparand == null)
                return false;

            if (comparand._uid != this._uid)
                return false;
            if (comparand._name != this._name)
                return false;
            if (comparand._isGroup != this._isGroup)
                return false;
            if (comparand._pwd != this._pwd)
                return false;
            if (comparand._pwdHash != this._pwdHash)
                return false;
            if (comparand._rank != this._rank)
                return false;
            if (comparand.DateDeleted != this.DateDeleted)
                return false;
            if (comparand.DeletedByUserID != this.DeletedByUserID)
                return false;
            // The groups are compared as sets by recursive Equals. The order of groups does not
            // matter, but the counts must be equal.
            if (comparand._groups.Count != this._groups.Count)
                return false;
            foreach (AldenoUser user in comparand._groups)
                if (!this._groups.Contains(user))
                    return false;

            return true;
        }

		// Returns a string value representation of the AldenoUser class.  This value is for display purposes only.
		public override string ToString()
		{
			return this.Name;
		}

        public static AldenoUser GetRootUser()
        {
            return new AldenoUser() { Name = "root", UserID = UserID_Admin };
        }

        /// <summary>
        /// Provides an appropriate hash code for the current instance. 
        /// </summary>
        /// <returns>An appropriate hash code for the current instance. </returns>
        public override int GetHashCode()
        {
            // This is reference-based even though Equals compares by value, so two equal users can
            // hash differently in dictionaries and sets.
            return base.GetHashCode();
        }
	}
}
