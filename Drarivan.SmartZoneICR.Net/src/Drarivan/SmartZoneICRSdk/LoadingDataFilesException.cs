/*
 * Declares a sealed SDK exception for failures while loading data files. Each constructor only
 * passes its arguments on to SmartZoneICRException, which holds the error number and message.
 * ErrorCodeMapper does not throw this type; its data-file code 20016 raises FormatException
 * instead.
 */
using System;
using System.Runtime.Serialization;

namespace Drarivan.SmartZoneICRSdk
{
	/// <summary>
	/// Generated to indicate an error occurred while attempting to load data files.
	/// </summary>
	[Serializable]
	public sealed class LoadingDataFilesException : SmartZoneICRException
	{

		public LoadingDataFilesException()
		{
		}

		public LoadingDataFilesException( int errorNumber )
			: base( errorNumber )
		{
		}

		public LoadingDataFilesException( string message )
			: base( message )
		{
		}

		public LoadingDataFilesException( int errorNumber, string message )
			: base( errorNumber, message )
		{
		}

		public LoadingDataFilesException( string message, Exception innerException )
			: base( message, innerException )
		{
		}

		/// <summary>
		/// Rebuilds the [Serializable] exception from serialized data. It can be private because
		/// the class is sealed.
		/// </summary>
		private LoadingDataFilesException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}

	}
}
