using System;
using System.Reflection;
using weldeRel.Classes;

namespace weldeRel.Data
{
	/// <summary>
	/// One activity log entry. The string fields default to empty, and the time defaults to the
	/// moment the entry is created.
	/// </summary>
	public class UserLog
	{
		private string _user;
		private DateTime _time;
		private string _actionType;
		private string _action;
		private string _details;

        public long DUID { get; set; }
        public long CUID { get; set; }

		/// <summary>
		/// Accessor / mutator for User.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string User
		{
			get { return _user; }
			set { _user = value; }
		}

		/// <summary>
		/// Accessor / mutator for TimeStamp.
		/// </summary>
		public DateTime TimeStamp
		{
			get { return _time; }
			set { _time = value; }
		}

		/// <summary>
		/// Accessor for TimeStampText.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string TimeStampText
		{
			// ToLocalTime treats an Unspecified time as UTC and a Local time as already local. The
			// value set by the constructor is Local, so it is shown unchanged, for example
			// "2024/03/05 - 2:07:09 PM".
			get { return _time.ToLocalTime().ToString("yyyy/MM/dd - h:mm:ss tt"); }
		}

		/// <summary>
		/// Accessor / mutator for ActionType.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string ActionType
		{
			get { return _actionType; }
			set { _actionType = value; }
		}

		/// <summary>
		/// Accessor / mutator for Action.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string Action
		{
			get { return _action; }
			set { _action = value; }
		}

		/// <summary>
		/// Accessor / mutator for ActionDetails.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
		public string ActionDetails
		{
			get { return _details; }
			set { _details = value; }
		}

		public UserLog()
		{
			this._action = String.Empty;
			this._actionType = String.Empty;
			this._details = String.Empty;
			// DateTime.Now has Kind Local, so TimeStampText does not shift this default value.
			this._time = DateTime.Now;
			this._user = String.Empty;
		}
	}
}
