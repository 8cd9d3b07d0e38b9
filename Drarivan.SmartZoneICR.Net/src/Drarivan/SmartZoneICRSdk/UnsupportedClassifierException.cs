/*
 * Declares the sealed SDK exception that ErrorCodeMapper throws for code 20051, using the (int,
 * string) constructor. Every constructor simply hands its arguments to SmartZoneICRException, so
 * the error number and message are kept there.
 */
using System;
using System.Runtime.Serialization;

namespace Drarivan.SmartZoneICRSdk
{
	/// <summary>
	/// Generated to indicate an unsupported classifier.
	/// </summary>
	[Serializable]
	public sealed class UnsupportedClassifierException : SmartZoneICRException
	{

		public UnsupportedClassifierException()
		{
		}

		public UnsupportedClassifierException( int errorNumber )
			: base( errorNumber )
		{
		}

		public UnsupportedClassifierException( string message )
			: base( message )
		{
		}

		public UnsupportedClassifierException( int errorNumber, string message )
			: base( errorNumber, message )
		{
		}

		public UnsupportedClassifierException( string message, Exception innerException )
			: base( message, innerException )
		{
		}

		/// <summary>
		/// Lets the [Serializable] exception be rebuilt from serialized data. It can be private
		/// because the class is sealed.
		/// </summary>
		private UnsupportedClassifierException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}

	}
}
