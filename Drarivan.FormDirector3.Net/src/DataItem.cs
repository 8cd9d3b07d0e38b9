using System;
using System.Text;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Represents a transliterated piece of XML character data.
	/// </summary>
	public class DataItem
	{
		/// <summary>
		/// The defaults are empty strings, so the getters and GetHashCode never see null from a
		/// fresh instance.
		/// </summary>
		private string type = "";
		private string content = "";

		private bool hasChanged = false;


        /// <summary>
		/// Gets or sets the type of this DataItem.  See the property reference for a list of valid values.
		/// </summary>
		/// <value>The <see cref="String"/> representing a valid type of DataItem.</value>
		/// <exception cref="ArgumentNullException">The value is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The value is not a valid Type string.  This Exception
		/// Will not be thrown if the first character of the Type string is an underscore '_', since this
		/// indicates a custom Type.</exception>
		/// <remarks>The type determines the semantics of the content, but the type alone has no associated syntax.
        /// This is due to two main considerations for how the content should be used. The first is how the content
        /// should be displayed. For this particular case, the content can either describe how a particular element
        /// should be considered as far as the default rendering engine is considered (for example, the paragraph tag
        /// expects the
        /// content to be the text of the paragraph).
        /// Also, the model should define the type used for a particular element; in this sense, the model designer values
        /// the different elements used and how they interact based upon how the model intends the content to be used. For
        /// example, a form model designer expects an area to have a certain bounding box; as such, ocr-area is only used
        /// within the rectangle or polygon tag types for the bounding box and the text value.  However, there is no rule
        /// that the model author cannot come up with new elements that do
        /// not rely upon other predefined tags. It is merely a convention that the predefined model designer desires
        /// consistency.
        /// DataItem has a limited set of valid pre-defined types, but also allows the user to create
        /// any custom Type as desired.  To achieve this, the property will check that the provided type is valid;
        /// if the Type string is a valid pre-defined Type string, the type will be accepted.  If the Type string is not
        /// a valid pre-defined type string, but the first character is an underscore '_', the type will be accepted as
        /// a custom type.  Otherwise, an exception will be throw.  To avoid the exception being throw for the custom type,
        /// the reader and writer should recognizes these strings, but no other application need necessarily take action
        /// upon recognizing custom strings. Further, no other application should be expected recognized these custom Types.
		/// For a list of valid pre-defined Type strings, see <see cref="DataItemType.IsValidTypeString(String)"/>.</remarks>
		public string Type
		{
			get { return type; }
			set
			{
				// The Type setter validates and sets the change flag only when the value actually
				// differs. ReadFromXml bypasses this setter to avoid marking the item as changed.
				if (value == null)
					throw new ArgumentNullException("value", "The property cannot be set to a null value.");
				if (!DataItemType.IsValidTypeString(value))
					throw new ArgumentOutOfRangeException("value", value,
						"The provided value does not represent a valid Type string. See the DataItem.Type property " +
						"in the FormDirector help file for a list of valid strings, or begin the string with an underscore " +
						"'_' to indicate a custom Type.");
				if (type != value)
				{
					type = value;
					hasChanged = true;
				}
			}
		}


		/// <summary>
		/// The stored, escaped form. Changes are compared ordinally, so casing or culture never
		/// hides an edit. The setter is not null-checked; a null value is stored and later breaks
		/// the Content getter.
		/// </summary>
		internal string RawContent
		{
			get
			{
				return content;
			}
			set
			{
				if (String.Compare(content, value, StringComparison.Ordinal) != 0)
				{
					content = value;
					HasChanged = true;
				}
			}
		}


        /// <summary>
		/// Gets or sets the content String, transliterated with the appropriate Translit syntax.
		/// </summary>
		/// <remarks>For details on the structure and meaning of the content String,
		/// see the documentation of <see cref="DataItemType"/> for the Type of this DataItem.</remarks>
		/// <incompletedocumentation>
		/// This property is an unsanitized version of RawContent.  The difference being that all illegal characters
		/// will get sanitized.
		/// Getting:  Characters that are in the form "~#[0-9]{1,5};" will be unsanitized and returned as their proper
		/// unicode character.  Other illegal characters will pass through unmodified.  Any sanitized character
		/// that is not a valid equivalency will be returned unmodified.
		/// Setting:  Characters that are not in the set [A-Za-z0-9] will be sanitized and stored into the object.
		/// </incompletedocumentation>
		public string Content
		{
			get
			{
				StringBuilder converted = new StringBuilder();
				for (int i = 0; i < content.Length; ++i)
				{
					// Requires at least two more characters after the first digit, so "~#6" at the
					// very end is copied as-is.
					if (content[i] == '~' && i + 3 < content.Length
						&& content[i + 1] == '#' && Char.IsDigit(content, i + 2))
					{

						int val = 0;
						int j;
						// At most five digits are read, matching the 65535 maximum of a char.
						// "~#99999;" still decodes, and the cast wraps it modulo 65536.
						for (j = i + 2; j < i + 7 && j < content.Length; ++j)
						{
							if (!Char.IsDigit(content, j))
								break;
							val = val * 10 + (content[j] - '0');
						}
						// A sequence without a closing ';' is emitted literally, one character at
						// a time.
						if (j < content.Length && content[j] == ';')
						{
							converted.Append((char)val);
							i = j;
							continue;
						}
					}
					converted.Append(content[i]);
				}
				return converted.ToString();
			}
			// Everything outside ASCII letters and digits is escaped with its UTF-16 code as
			// invariant decimal. For example, "a b" becomes "a~#32;b". Surrogate pairs are escaped
			// as two separate codes.
			set
			{
				StringBuilder sanitized = new StringBuilder();
				for (int i = 0; i < value.Length; ++i)
				{
					char c = value[i];
					if ((c >= 'A' && c <= 'Z')
						|| (c >= 'a' && c <= 'z')
						|| (c >= '0' && c <= '9'))
					{
						sanitized.Append(c);
					}
					else
					{
						sanitized.Append("~#");
						sanitized.Append(((int)c).ToString(System.Globalization.CultureInfo.InvariantCulture));
						sanitized.Append(';');
					}
				}
				RawContent = sanitized.ToString();
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DataItem"/> has changed from the
		/// previous load or save.
		/// </summary>
		public bool HasChanged
		{
			get { return hasChanged; }
			set { hasChanged = value; }
		}

		/// <summary>
		/// Loads without marking the item changed. Versions 2.0 to 3.0 carry already-escaped text
		/// stored raw. Versions from 1.0 up to but not including 2.0 carry plain text, which is
		/// escaped through Content. Any other version throws.
		/// </summary>
		internal void ReadFromXml(string elementType, string elementContent, double version)
		{
			if (elementType == null)
				throw new System.ArgumentNullException("elementType", "The provided value passed in for elementType " +
					"is null. This value cannot be null.");
			if (elementContent == null)
				throw new System.ArgumentNullException("elementContent", "The provided value passed in for elementContent "
					+ "is null. This value cannot be null.");
			// An empty type is allowed only together with empty content, and only if DataItemType
			// accepts the empty string.
			if (String.IsNullOrEmpty(elementType) && !String.IsNullOrEmpty(elementContent))
				throw new System.ArgumentOutOfRangeException("elementType", elementType, "The provided value for elementType " +
					"is an empty string and the provided value for elementContent is also an empty string. The elementType " +
					"cannot be an empty string if the elementContent is not and empty string.");
			if (!DataItemType.IsValidTypeString(elementType))
				throw new ArgumentOutOfRangeException("elementType", elementType, "The provided value does not represent a valid Type string. " +
					"See the DataItem.Type property in the FormDirector help file for a list of valid strings, or begin the string with an underscore '_' " +
					"to indicate a custom Type.");
			if (version <= 3.0 && version >= 2.0)
			{
				RawContent = elementContent;
			}
            else if (1.0 <= version && 2.0 > version)
			{
				Content = elementContent;
			}
			else
			{
				throw new ArgumentOutOfRangeException("version", version, "The stream version " +
					"has an invalid value.");
			}
			type = elementType;
			// HasChanged is reset last, because setting RawContent or Content above may have set
			// it.
			HasChanged = false;
		}

		/// <summary>
		/// Computes the hash code for this <see cref="Drarivan.FormDirectorSdk.DataItem"/>.
		/// </summary>
		/// <returns>The CRC hash code of this instance.</returns>
		/// <remarks>This method was specifically implemented to use the same surjection that
		/// <see cref="StreamItem.GetHashCode"/> uses.</remarks>
		public override int GetHashCode()
		{
			CrcAccumulator accumulator = new CrcAccumulator();
			if (type != null)
				accumulator.Accumulate(type);
			if (content != null)
				accumulator.Accumulate(content);
			// Type and content are hashed in one running CRC, so moving characters between them
			// changes the result. The final + 11 wraps without error in the default unchecked
			// context.
			return (int)accumulator.Crc + 11;
		}
    }
}
