/*
 * Converts an error code from the native recognition interface into a thrown .NET exception.
 * HandleError never returns normally: each listed code throws a specific SDK or framework
 * exception with a fixed message, and any other code throws InternalException. Callers must
 * already know that the code is an error.
 */
using System;
using System.Globalization;

using Drarivan.SmartZoneICRSdk;

namespace App.Recognition
{
	internal static class ErrorCodeMapper
	{

		/// <summary>
		/// No code means success, so any value throws. For example, 20051 throws
		/// UnsupportedClassifierException and 12345 reaches the default case.
		/// </summary>
		public static void HandleError( int errorNumber )
		{
			switch( errorNumber )
			{
				case 20000:
					throw new Drarivan.SmartZoneICRSdk.OutOfMemoryException( errorNumber, "Unable to allocate enough memory to complete this operation. Decrease the size of the requested operation, close applications or add more memory to this computer." );
				// Codes 20001, 20002, 20004, 20006 and 20016 map to System exceptions, which carry
				// no error number. The SDK exception types keep the code.
				case 20001:
					throw new ArgumentNullException( "An argument that must be non-null was null." );
				case 20002:
					throw new ArgumentOutOfRangeException( "An argument was out of bounds." );
				case 20003:
					throw new BitDepthException( errorNumber, "The Image passed must be Bitonal." );
				case 20004:
					throw new FormatException( "The file given was recognized as being the wrong file type." );
				// Code 20006 throws the same exception as 20002. There is no case for 20005, so it
				// falls through to default.
				case 20006:
					throw new ArgumentOutOfRangeException( "An argument was out of bounds." );
				case 20007:
					throw new InvalidStateException( errorNumber, "This function can only be called in the Initialized state. The engine is not currently in the Initialized state. It could be shutting down or results have not been retrieved."  );
				case 20008:
					throw new InvalidFieldTypeException( errorNumber, "The requested field type is invalid."  );
				case 20009:
					throw new InvalidRegularExpressionException( errorNumber, "The regular expression provided is not valid." );
				case 20010:
					throw new EmptyDataValidationListException( errorNumber, "The Data Validation operation failed because an empty data list was passed. At least one entry is required in the list." );
				case 20011:
					throw new InvalidLicenseException( errorNumber, "There is a problem with the system's library activation." );
				case 20012:
					throw new TimeoutErrorException( errorNumber, "This operation has timed out." );
				case 20013:
					throw new ImageNotAvailableException( errorNumber, "Result is missing an image." );
				case 20014:
					throw new InternalException( errorNumber, "An internal consistency check has failed." );
				case 20015:
					throw new InvalidAreaException( errorNumber, "One or more parameters with an area (region, rectangle, etc.) is not valid." );
				case 20016:
					throw new FormatException( "Loading a data file failed. Please double check that the data and runtime files contain ALL of the files required by this application." );
				case 20051:
					throw new UnsupportedClassifierException( errorNumber, "The classifier specified is not supported by this SZ-DR version." );
				default:
					// CultureInfo("") is the invariant culture, so the digits do not depend on the
					// machine's culture. For example, 20099 gives "Unknown error in Native
					// interface: 20099".
					CultureInfo c = new CultureInfo( "" );
					string errorString = errorNumber.ToString( c );
					throw new InternalException( errorNumber, "Unknown error in Native interface: " + errorString );

			}

		}

	}
}
