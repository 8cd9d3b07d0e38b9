/*
 * Holds one drawer's contact record as strings and tells callers about edits: each property setter
 * raises its own change event, and the constructor routes all of those events into a single
 * ObjectChanged notification. The record converts to and from an XML element with fixed child
 * names, and it can be cloned, compared field by field, merged with another record, and read or
 * written through a DrawerField indexer. Only the property setters raise events; Clone, Merge, the
 * indexer and the serializer write the backing fields directly and raise none. DrawerName is an
 * auto-property and has no event of its own.
 */
using System;
using System.Xml.Linq;
using System.Runtime.Serialization;

using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Data
{
	[DataContract(Name = "OpenDrawerCommand", Namespace = "ServerTasks")]
	public class DrawerInfo : ICloneable
	{
		#region event handlers
		/// <summary>
		/// Each of these is raised by the matching property setter every time it is assigned, even
		/// when the new value equals the old one.
		/// </summary>
		public event EventHandler AddressChanged;
		public event EventHandler CellPhoneChanged;
		public event EventHandler CityChanged;
		public event EventHandler CustomerIDChanged;
		public event EventHandler EmailAddressChanged;
		public event EventHandler F17Changed;
		public event EventHandler F18Changed;
		public event EventHandler F19Changed;
		public event EventHandler F20Changed;
		public event EventHandler FaxNumberChanged;
		public event EventHandler FederalIDChanged;
		public event EventHandler FirstNameChanged;
		public event EventHandler HomePhoneChanged;
		public event EventHandler LastNameChanged;
		public event EventHandler MiddleNameChanged;
		public event EventHandler NotesChanged;
		public event EventHandler StateChanged;
		public event EventHandler SummaryChanged;
		public event EventHandler WorkPhoneChanged;
		public event EventHandler ZipChanged;
		#endregion

		#region data
		// Creating member variables for serialization instead of using
		// auto-properties so we can own when the change event fires.
		[DataMember]
		private string _firstName;
		[DataMember]
		private string _lastName;
		[DataMember]
		private string _middleName;
		[DataMember]
		private string _customerID;
		[DataMember]
		private string _federalID;
		[DataMember]
		private string _address1;
		[DataMember]
		private string _city;
		[DataMember]
		private string _state;
		[DataMember]
		private string _zip;
		[DataMember]
		private string _homePhone;
		[DataMember]
		private string _workPhone;
		[DataMember]
		private string _faxNumber;
		[DataMember]
		private string _cellPhone;
		[DataMember]
		private string _emailAddress;
		[DataMember]
		private string _notes;
		[DataMember]
		private string _f17;
		[DataMember]
		private string _f18;
		[DataMember]
		private string _f19;
		[DataMember]
		private string _f20;
		[DataMember]
		private string _summary;

		/// <summary>
		/// Has no backing field of its own and no change event, so assigning it never raises
		/// ObjectChanged.
		/// </summary>
		[DataMember]
		public string DrawerName { get; set; }
		
		public string FirstName
		{
			get { return _firstName; }
			set
			{
				// The field is stored before the event fires, so handlers that read FirstName see
				// the new value; every setter below follows the same order.
				_firstName = value;
				if(FirstNameChanged != null)
					FirstNameChanged(this, new EventArgs());
			}
		}
		public string LastName
		{
			get { return _lastName; }
			set
			{
				_lastName = value;
				if(LastNameChanged != null)
					LastNameChanged(this, new EventArgs());
			}
		}
		public string MiddleName
		{
			get { return _middleName; }
			set
			{
				_middleName = value;
				if(MiddleNameChanged != null)
					MiddleNameChanged(this, new EventArgs());
			}
		}
		public string CustomerID
		{
			get { return _customerID; }
			set
			{
				_customerID = value;
				if (CustomerIDChanged != null)
					CustomerIDChanged(this, new EventArgs());
			}
		}
		public string FederalID
		{
			get { return _federalID; }
			set
			{
				_federalID = value;
				if (FederalIDChanged != null)
					FederalIDChanged(this, new EventArgs());
			}
		}
		public string Address
		{
			get { return _address1; }
			set
			{
				_address1 = value;
				if (AddressChanged != null)
					AddressChanged(this, new EventArgs());
			}
		}
		public string City
		{
			get { return _city; }
			set
			{
				_city = value;
				if (CityChanged != null)
					CityChanged(this, new EventArgs());
			}
		}
		public string State
		{
			get { return _state; }
			set
			{
				_state = value;
				if (StateChanged != null)
					StateChanged(this, new EventArgs());
			}
		}
		public string Zip
		{
			get { return _zip; }
			set
			{
				_zip = value;
				if (ZipChanged != null)
					ZipChanged(this, new EventArgs());
			}
		}
		public string HomePhone
		{
			get { return _homePhone; }
			set
			{
				_homePhone = value;
				if (HomePhoneChanged != null)
					HomePhoneChanged(this, new EventArgs());
			}
		}
		public string WorkPhone
		{
			get { return _workPhone; }
			set
			{
				_workPhone = value;
				if (WorkPhoneChanged != null)
					WorkPhoneChanged(this, new EventArgs());
			}
		}
		public string FaxNumber
		{
			get { return _faxNumber; }
			set
			{
				_faxNumber = value;
				if (FaxNumberChanged != null)
					FaxNumberChanged(this, new EventArgs());
			}
		}
		public string CellPhone
		{
			get { return _cellPhone; }
			set
			{
				_cellPhone = value;
				if (CellPhoneChanged != null)
					CellPhoneChanged(this, new EventArgs());
			}
		}
		public string EmailAddress
		{
			get { return _emailAddress; }
			set
			{
				_emailAddress = value;
				if (EmailAddressChanged != null)
					EmailAddressChanged(this, new EventArgs());
			}
		}
		public string Notes
		{
			get { return _notes; }
			set
			{
				_notes = value;
				if (NotesChanged != null)
					NotesChanged(this, new EventArgs());
			}
		}
		public string F17
		{
			get { return _f17; }
			set
			{
				_f17 = value;
				if (F17Changed != null)
					F17Changed(this, new EventArgs());
			}
		}
		public string F18
		{
			get { return _f18; }
			set
			{
				_f18 = value;
				if (F18Changed != null)
					F18Changed(this, new EventArgs());
			}
		}
		public string F19
		{
			get { return _f19; }
			set
			{
				_f19 = value;
				if (F19Changed != null)
					F19Changed(this, new EventArgs());
			}
		}
		public string F20
		{
			get { return _f20; }
			set
			{
				_f20 = value;
				if (F20Changed != null)
					F20Changed(this, new EventArgs());
			}
		}
		public string Summary
		{
			get { return _summary; }
			set
			{
				_summary = value;
				if (SummaryChanged != null)
					SummaryChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Raised with this instance as sender whenever any per-field change event fires; it
		/// carries no hint of which field changed.
		/// </summary>
		public event EventHandler ObjectChanged;
		#endregion

		#region constructors
		public DrawerInfo()
		{
			// Every field starts as an empty string rather than null, so a new record reads as
			// blank and Merge treats each field as empty.
			_firstName = string.Empty;
			_lastName = string.Empty;
			_middleName = string.Empty;
			_customerID = string.Empty;
			_federalID = string.Empty;
			_address1 = string.Empty;
			_city = string.Empty;
			_state = string.Empty;
			_zip = string.Empty;
			_homePhone = string.Empty;
			_workPhone = string.Empty;
			_faxNumber = string.Empty;
			_cellPhone = string.Empty;
			_emailAddress = string.Empty;
			_notes = string.Empty;
			_f17 = string.Empty;
			_f18 = string.Empty;
			_f19 = string.Empty;
			_f20 = string.Empty;
			_summary = string.Empty;
			DrawerName = string.Empty;

			// connect events so we know when the drawer changes
			AddressChanged += DrawerInfo_Changed;
			CellPhoneChanged += DrawerInfo_Changed;
			CityChanged += DrawerInfo_Changed;
			CustomerIDChanged += DrawerInfo_Changed;
			EmailAddressChanged += DrawerInfo_Changed;
			F17Changed += DrawerInfo_Changed;
			F18Changed += DrawerInfo_Changed;
			F19Changed += DrawerInfo_Changed;
			F20Changed += DrawerInfo_Changed;
			FaxNumberChanged += DrawerInfo_Changed;
			FederalIDChanged += DrawerInfo_Changed;
			FirstNameChanged += DrawerInfo_Changed;
			HomePhoneChanged += DrawerInfo_Changed;
			LastNameChanged += DrawerInfo_Changed;
			MiddleNameChanged += DrawerInfo_Changed;
			NotesChanged += DrawerInfo_Changed;
			StateChanged += DrawerInfo_Changed;
			SummaryChanged += DrawerInfo_Changed;
			WorkPhoneChanged += DrawerInfo_Changed;
			ZipChanged += DrawerInfo_Changed;
		}
		/// <summary>
		/// Forwards any per-field event to ObjectChanged; the sender and arguments of the original
		/// event are dropped.
		/// </summary>
		private void DrawerInfo_Changed(object sender, EventArgs e)
		{
			if (ObjectChanged != null)
				ObjectChanged(this, new EventArgs());
		}
		/// <summary>
		/// XElement.Parse throws XmlException when the text is not well-formed XML.
		/// </summary>
		public DrawerInfo(string xml) : this(XElement.Parse(xml)) { }
		/// <summary>
		/// Chaining to this() first sets every field to empty and wires the internal handlers
		/// before the properties below are assigned. Each assignment goes through a setter and so
		/// raises its change event, but no outside handler can be attached while the constructor
		/// runs. The child names, such as NameFirst for FirstName, differ from the property names
		/// and must stay identical to those written by ToXMLE for a round trip to restore each
		/// value.
		/// </summary>
		public DrawerInfo(XElement xElement) : this()
		{
			FirstName = xElement.ElementOrDummy("NameFirst", true).Value;
			LastName = xElement.ElementOrDummy("NameLast", true).Value;
			MiddleName = xElement.ElementOrDummy("NameMiddle", true).Value;
			CustomerID = xElement.ElementOrDummy("CustomerID", true).Value;
			FederalID = xElement.ElementOrDummy("FederalID", true).Value;
			Address = xElement.ElementOrDummy("Address", true).Value;
			City = xElement.ElementOrDummy("City", true).Value;
			State = xElement.ElementOrDummy("State", true).Value;
			Zip = xElement.ElementOrDummy("Zip", true).Value;
			HomePhone = xElement.ElementOrDummy("PhoneHome", true).Value;
			WorkPhone = xElement.ElementOrDummy("PhoneWork", true).Value;
			FaxNumber = xElement.ElementOrDummy("PhoneFax", true).Value;
			CellPhone = xElement.ElementOrDummy("PhoneCell", true).Value;
			EmailAddress = xElement.ElementOrDummy("Email", true).Value;
			Notes = xElement.ElementOrDummy("Notes", true).Value;
			F17 = xElement.ElementOrDummy("F17", true).Value;
			F18 = xElement.ElementOrDummy("F18", true).Value;
			F19 = xElement.ElementOrDummy("F19", true).Value;
			F20 = xElement.ElementOrDummy("F20", true).Value;
			Summary = xElement.ElementOrDummy("Summary", true).Value;
			DrawerName = xElement.ElementOrDummy("DrawerName", true).Value;
		}
		#endregion

		#region functions
		/// <summary>
		/// Writes all twenty string fields plus DrawerName as children of a DrawerInfo element,
		/// using the names the XElement constructor reads. A null field becomes an empty element,
		/// since LINQ to XML ignores null content.
		/// </summary>
		public XElement ToXMLE()
		{
			XElement retValue = new XElement(
				"DrawerInfo",
				new XElement("NameFirst", FirstName),
				new XElement("NameLast", LastName),
				new XElement("NameMiddle", MiddleName),
				new XElement("CustomerID", CustomerID),
				new XElement("FederalID", FederalID),
				new XElement("Address", Address),
				new XElement("City", City),
				new XElement("State", State),
				new XElement("Zip", Zip),
				new XElement("PhoneHome", HomePhone),
				new XElement("PhoneWork", WorkPhone),
				new XElement("PhoneFax", FaxNumber),
				new XElement("PhoneCell", CellPhone),
				new XElement("Email", EmailAddress),
				new XElement("Notes", Notes),
				new XElement("F17", F17),
				new XElement("F18", F18),
				new XElement("F19", F19),
				new XElement("F20", F20),
				new XElement("Summary", Summary),
				new XElement("DrawerName", DrawerName));
			return retValue;
		}
		/// <summary>
		/// Returns the ToXMLE element as indented text, which the DrawerInfo(string) constructor
		/// parses back.
		/// </summary>
		public string ToXML()
		{
			return ToXMLE().ToString();
		}

		/// <summary>
		/// Going through the parameterless constructor gives the copy its own internal event
		/// wiring, but handlers attached to this instance's events are not carried over. Backing
		/// fields are copied directly, so building the clone raises no change events; sharing the
		/// string references is harmless because strings are immutable.
		/// </summary>
		public object Clone()
		{
			DrawerInfo retValue = new DrawerInfo();
			retValue._address1 = _address1;
			retValue._cellPhone = _cellPhone;
			retValue._city = _city;
			retValue._customerID = _customerID;
			retValue._emailAddress = _emailAddress;
			retValue._f17 = _f17;
			retValue._f18 = _f18;
			retValue._f19 = _f19;
			retValue._f20 = _f20;
			retValue._faxNumber = _faxNumber;
			retValue._federalID = _federalID;
			retValue._firstName = _firstName;
			retValue._homePhone = _homePhone;
			retValue._lastName = _lastName;
			retValue._middleName = _middleName;
			retValue._notes = _notes;
			retValue._state = _state;
			retValue._summary = _summary;
			retValue._workPhone = _workPhone;
			retValue._zip = _zip;

			retValue.DrawerName = DrawerName;
			
			return retValue;
		}

		/// <summary>
		/// Compares every backing field and DrawerName with ordinal string equality, so a null
		/// field and an empty one count as different, as do values differing only in case.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			DrawerInfo other = obj as DrawerInfo;
			if (other == null)
				return false;

			if (_address1 != other._address1)
				return false;
			if (_cellPhone != other._cellPhone)
				return false;
			if (_city != other._city)
				return false;
			if (_customerID != other._customerID)
				return false;
			if (_emailAddress != other._emailAddress)
				return false;
			if (_f17 != other._f17)
				return false;
			if (_f18 != other._f18)
				return false;
			if (_f19 != other._f19)
				return false;
			if (_f20 != other._f20)
				return false;
			if (_faxNumber != other._faxNumber)
				return false;
			if (_federalID != other._federalID)
				return false;
			if (_firstName != other._firstName)
				return false;
			if (_homePhone != other._homePhone)
				return false;
			if (_lastName != other._lastName)
				return false;
			if (_middleName != other._middleName)
				return false;
			if (_notes != other._notes)
				return false;
			if (_state != other._state)
				return false;
			if (_summary != other._summary)
				return false;
			if (_workPhone != other._workPhone)
				return false;
			if (_zip != other._zip)
				return false;

			// DrawerName is compared through its property because it has no separate backing
			// field.
			if (DrawerName != other.DrawerName)
				return false;
			
			return true;
		}

		/// <summary>
		/// Fills only the fields that are null or empty here and leaves existing values alone.
		/// </summary>
		public void Merge(DrawerInfo mergeDrawer)
		{
			Merge(mergeDrawer, false);
		}
		/// <summary>
		/// For each field, takes the other record's value when this field is null or empty or when
		/// overwriteExistingFields is true. With overwrite on, an empty value in mergDrawer
		/// replaces a filled one, e.g. City "A" merged with City "" becomes "". The
		/// non-short-circuit | evaluates both operands but yields the same result as ||. Fields are
		/// written directly, so no change event or ObjectChanged fires. A null mergDrawer throws
		/// NullReferenceException as soon as any field is copied, and goes unnoticed when none is.
		/// </summary>
		public void Merge(DrawerInfo mergDrawer, bool overwriteExistingFields)
		{
			if (string.IsNullOrEmpty(this._address1) | overwriteExistingFields)
				_address1 = mergDrawer._address1;
			if (string.IsNullOrEmpty(this._cellPhone) | overwriteExistingFields)
				_cellPhone = mergDrawer._cellPhone;
			if (string.IsNullOrEmpty(this._city) | overwriteExistingFields)
				_city = mergDrawer._city;
			if (string.IsNullOrEmpty(this._customerID) | overwriteExistingFields)
				_customerID = mergDrawer._customerID;
			if (string.IsNullOrEmpty(this._emailAddress) | overwriteExistingFields)
				_emailAddress = mergDrawer._emailAddress;
			if (string.IsNullOrEmpty(this._f17) | overwriteExistingFields)
				_f17 = mergDrawer._f17;
			if (string.IsNullOrEmpty(this._f18) | overwriteExistingFields)
				_f18 = mergDrawer._f18;
			if (string.IsNullOrEmpty(this._f19) | overwriteExistingFields)
				_f19 = mergDrawer._f19;
			if (string.IsNullOrEmpty(this._f20) | overwriteExistingFields)
				_f20 = mergDrawer._f20;
			if (string.IsNullOrEmpty(this._faxNumber) | overwriteExistingFields)
				_faxNumber = mergDrawer._faxNumber;
			if (string.IsNullOrEmpty(this._federalID) | overwriteExistingFields)
				_federalID = mergDrawer._federalID;
			if (string.IsNullOrEmpty(this._firstName) | overwriteExistingFields)
				_firstName = mergDrawer._firstName;
			if (string.IsNullOrEmpty(this._homePhone) | overwriteExistingFields)
				_homePhone = mergDrawer._homePhone;
			if (string.IsNullOrEmpty(this._lastName) | overwriteExistingFields)
				_lastName = mergDrawer._lastName;
			if (string.IsNullOrEmpty(this._middleName) | overwriteExistingFields)
				_middleName = mergDrawer._middleName;
			if (string.IsNullOrEmpty(this._notes) | overwriteExistingFields)
				_notes = mergDrawer._notes;
			if (string.IsNullOrEmpty(this._state) | overwriteExistingFields)
				_state = mergDrawer._state;
			if (string.IsNullOrEmpty(this._summary) | overwriteExistingFields)
				_summary = mergDrawer._summary;
			if (string.IsNullOrEmpty(this._workPhone) | overwriteExistingFields)
				_workPhone = mergDrawer._workPhone;
			if (string.IsNullOrEmpty(this._zip) | overwriteExistingFields)
				_zip = mergDrawer._zip;
			if (string.IsNullOrEmpty(this.DrawerName) | overwriteExistingFields)
				DrawerName = mergDrawer.DrawerName;
		}

		/// <summary>
		/// Maps each DrawerField to its storage; F17 to F20 and Summary have no case here and can
		/// only be reached through their properties.
		/// </summary>
		public string this[DrawerField field] {
			get {
				switch (field) {
					case DrawerField.NameLast:
						return _lastName;
					case DrawerField.NameFirst:
						return _firstName;
					case DrawerField.NameMiddle:
						return _middleName;
					case DrawerField.DrawerName:
						return DrawerName;
					case DrawerField.Address:
						return _address1;
					case DrawerField.City:
						return _city;
					case DrawerField.State:
						return _state;
					case DrawerField.Zip:
						return _zip;
					case DrawerField.PhoneHome:
						return _homePhone;
					case DrawerField.PhoneWork:
						return _workPhone;
					case DrawerField.PhoneFax:
						return _faxNumber;
					case DrawerField.PhoneCell:
						return _cellPhone;
					case DrawerField.Notes:
						return _notes;
					case DrawerField.CustomerID:
						return _customerID;
					case DrawerField.FederalID:
						return _federalID;
					case DrawerField.Email:
						return _emailAddress;
					// Any value without a case, including an integer cast to DrawerField that
					// names no member, throws a plain Exception.
					default:
						throw new Exception("No drawer field value matches given drawer field enumeration.");
				}
			}
			// Writes the backing field directly, so unlike the named property setters this raises
			// no change event and no ObjectChanged.
			set {
				switch (field) {
					case DrawerField.NameLast:
						_lastName = value;
						break;
					case DrawerField.NameFirst:
						_firstName = value;
						break;
					case DrawerField.NameMiddle:
						_middleName = value;
						break;
					case DrawerField.DrawerName:
						DrawerName = value;
						break;
					case DrawerField.Address:
						_address1 = value;
						break;
					case DrawerField.City:
						_city = value;
						break;
					case DrawerField.State:
						_state = value;
						break;
					case DrawerField.Zip:
						_zip = value;
						break;
					case DrawerField.PhoneHome:
						_homePhone = value;
						break;
					case DrawerField.PhoneWork:
						_workPhone = value;
						break;
					case DrawerField.PhoneFax:
						_faxNumber = value;
						break;
					case DrawerField.PhoneCell:
						_cellPhone = value;
						break;
					case DrawerField.Notes:
						_notes = value;
						break;
					case DrawerField.CustomerID:
						_customerID = value;
						break;
					case DrawerField.FederalID:
						_federalID = value;
						break;
					case DrawerField.Email:
						_emailAddress = value;
						break;
					default:
						throw new Exception("No drawer field value matches given drawer field enumeration.");
				}
			}
		}

		/// <summary>
		/// Mixes only CustomerID, FirstName, LastName and DrawerName, a subset of the fields Equals
		/// compares, so records that are equal always hash alike. Each step multiplies by 31 and
		/// adds the field's hash, with null counting as 0; with all four null the result is
		/// 17*31*31*31*31 = 15699857. The unchecked block lets larger sums wrap around instead of
		/// throwing OverflowException.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hash = 17;
				hash = hash * 31 + (_customerID == null ? 0 : _customerID.GetHashCode());
				hash = hash * 31 + (_firstName == null ? 0 : _firstName.GetHashCode());
				hash = hash * 31 + (_lastName == null ? 0 : _lastName.GetHashCode());
				hash = hash * 31 + (DrawerName == null ? 0 : DrawerName.GetHashCode());
				return hash;
			}
		}
		#endregion
	}
}
