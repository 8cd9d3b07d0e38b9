using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace weldeRel.Util.EndianBinaryStream
{
	/// <summary>
	/// Defines the conversion target of the Endianness enumeration.
	/// </summary>
	public enum Endianness
	{
		/// <summary>
		/// Little-endian byte order, i.e. the least significant 
		/// byte is stored first.
		/// </summary>
		LittleEndian,

		/// <summary>
		/// Big-endian byte order, i.e. the most significant byte
		/// is stored first.
		/// </summary>
		BigEndian
	}
}
