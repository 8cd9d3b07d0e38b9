using System;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// This class checks <B>DataItem</B> objects for their type. It has two purposes: to verify
	/// that a type string is valid, and to determine if a type string is an
	/// event hook.
	/// </summary>
	class DataItemType
	{
		/// <summary>
		/// Exact matches only, compared ordinally and case-sensitive.
		/// </summary>
		static private readonly string[] validTypeStrings = new string[]{
			"FormFix/Identification",
			"FormFix/DropOut",
			"FormFix/OMR",
			"ScanFix/Enhancement",
			"SmartZone/Recognition",
			"Barcode/Recognition",
			"SmartZoneOCR/Recognition",
			"SmartZoneICR/Recognition",
			"MICR/Recognition",
			"FormFix/FieldTypeClassificationProcessor"};

		/// <summary>
		/// The trailing slash means "FormAssist" alone does not match, while "FormAssist/Anything"
		/// does.
		/// </summary>
		static private readonly string[] validPartialMatchTypeStrings = new string[]{
			"FormAssist/",
			"FormFix-Internal/",
			"Pegasus/"};

		/// <summary>
		/// !!!This class is not meant for public instantiation or use.!!!
		/// Constructor made private to indicate that this class should
		/// only be used as a static utility class.
		/// </summary>
		private DataItemType()
		{
		}

		/// <summary>
		/// Determines if a given string is a valid type string. Event hook types are strings that
		/// start with an underscore. For example "_RowAllocated". A type string is valid if it
		/// is empty, begins with an underscore, matches a predefined type, or begins with a
		/// predefined type prefix.
		/// </summary>
		/// <param name="type">Type to evaluate.</param>
		/// <returns>TRUE if and only if it is a valid type string.</returns>
		static internal bool IsValidTypeString(string type)
		{
			// An empty type is allowed.
			if (string.IsNullOrEmpty(type))
			{
				// Both null and "" count as valid.
				return true;
			}

			// Any type starting with an underscore is an event hook and is always valid.
			if(type.StartsWith("_", StringComparison.Ordinal)) 
			{
				return true;
			}
			
			foreach (string str in validTypeStrings)
			{
				if (System.String.Compare(type, str, StringComparison.Ordinal) == 0)
				{
					return true;
				}
			}
			foreach (string str in validPartialMatchTypeStrings)
			{
				if (type.StartsWith(str, StringComparison.Ordinal))
				{
					return true;
				}
			}

			return false;
		}
	}
}
