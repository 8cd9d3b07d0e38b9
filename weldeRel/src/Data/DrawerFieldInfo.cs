/*
 * Describes one configurable drawer field: which DrawerField it is, the label shown for it, and
 * whether it is displayed and searchable. Static name tables turn a field into its database column
 * and its localized default text by using the enum's integer value as an array index. Instances
 * can be cloned and compared by value.
 */
using System;
using System.Runtime.Serialization;

using weldeRel.Ext;

namespace weldeRel.Data
{
	[DataContract(Name = "OpenDrawerCommand", Namespace = "ServerTasks")]
	public class DrawerFieldInfo  : ICloneable
	{
		#region data
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public DrawerField Field { get; set; }
		[DataMember]
		public bool Show { get; set; }
		[DataMember]
		public bool Search { get; set; }
		/// <summary>
		/// Indexes DefaultNames by the numeric value of Field, so the entry at each position has to
		/// belong to the enum member with that number; a value past the end of the array throws
		/// IndexOutOfRangeException.
		/// </summary>
		public string DefaultText { get { return DefaultNames[(int)Field]; } }
		/// <summary>
		/// Same positional lookup into DatabaseNames, e.g. a Field whose integer value is 0 yields
		/// "LastName".
		/// </summary>
		public string DatabaseName { get { return DatabaseNames[(int)Field]; } }

	public static string[] DatabaseNames =
	{
		"LastName",
		"FirstName",
		"MiddleName",
		"FolderName",
		"Address",
		"City",
		"State",
		"Zip",
		"HomePhone",
		"WorkPhone",
		"FaxNumber",
		"CellPhone",
		"Notes",
		"CustomerID",
		"FederalID",
		"EmailAddress"
	};

	public static string[] LableNames =
	{
		"lblLastName",
		"lblFirstName",
		"lblMiddleName",
		"lblDrawerName",
		"lblAddress",
		"lblCity",
		"lblState",
		"lblZip",
		"lblHomePhone",
		"lblWorkPhone",
		"lblFaxPhone",
		"lblOtherPhone",
		"lblNotes",
		"lblCustomerNumber",
		"lblFederalID",
		"lblEmail"
	};

	public static string[] comboBoxNames =
	{
		"cbxLastName",
		"cbxFirstName",
		"cbxMiddleName",
		"cbxDrawerName",
		"cbxAddress",
		"cbxCity",
		"cbxState",
		"cbxZip",
		"cbxHomePhone",
		"cbxWorkPhone",
		"cbxFax",
		"cbxOtherPhone",
		"cbxNotes",
		"cbxCustomerNumber",
		"cbxFederalID",
		"cbxEmail"
	};

	/// <summary>
	/// These are resolved once, when the type's static fields are initialized, and the array is not
	/// rebuilt afterwards.
	/// </summary>
	public static string[] DefaultNames =
	{
		ResourceUtility.RetrieveResource("LastNameAttribute"),
		ResourceUtility.RetrieveResource("FirstNameAttribute"),
		ResourceUtility.RetrieveResource("MiddleNameAttribute"),
		ResourceUtility.RetrieveResource("CompanyNameAttribute"),
		ResourceUtility.RetrieveResource("DrawerNameAttribute"),
		ResourceUtility.RetrieveResource("AddressAttribute"),
		ResourceUtility.RetrieveResource("CityAttribute"),
		ResourceUtility.RetrieveResource("StateAttribute"),
		ResourceUtility.RetrieveResource("ZipAttribute"),
		ResourceUtility.RetrieveResource("HomePhoneAttribute"),
		ResourceUtility.RetrieveResource("WorkPhoneAttribute"),
		ResourceUtility.RetrieveResource("FaxPhoneAttribute"),
		ResourceUtility.RetrieveResource("OtherPhoneAttribute"),
		ResourceUtility.RetrieveResource("NotesAttribute"),
		ResourceUtility.RetrieveResource("CustomerNoAttribute"),
		ResourceUtility.RetrieveResource("FederalIDAttribute"),
		ResourceUtility.RetrieveResource("EmailAttribute")
	};
		#endregion

		#region constructors
		public DrawerFieldInfo()
		{
			// Field is assigned before Name because Name is taken from DefaultText, which reads
			// Field.
			Field = DrawerField.DrawerName;
			Name = DefaultText;
			Show = true;
			Search = true;
		}
		#endregion
		#region ICloneable Members
		public object Clone()
		{
			// The parameterless constructor sets its defaults first, and the initializer then
			// overwrites all four properties, so the copy matches this instance under Equals.
			return new DrawerFieldInfo()
			{
				Field = Field,
				Name = Name,
				Search = Search,
				Show = Show,
			};
		}
		#endregion

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			DrawerFieldInfo other = obj as DrawerFieldInfo;
			if (other == null)
				return false;

			if (other.Field != Field)
				return false;
			if (other.Name != Name)
				return false;
			if (other.Search != Search)
				return false;
			if (other.Show != Show)
				return false;
			return true;
		}
	}
}
