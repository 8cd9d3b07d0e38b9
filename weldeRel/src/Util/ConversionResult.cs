/*
 * Outcome codes numbered implicitly 0 to 8 with OK first, so a default value reads as success.
 */
namespace weldeRel.Util
{
	public enum ConversionResult
	{
		OK,
		InvalidFilePath,
		InvalidFileExtension,
		UnexpectedError,
		ErrorUnableToInitializeOfficeApp,
		ErrorUnableToOpenOfficeFile,
		ErrorUnableToAccessOfficeInterop,
		ErrorUnableToExportToXps,
		PasswordProtected,
		// other names the callers use for the same outcomes
		Success = OK,
		UnknownError = UnexpectedError,
		OfficeAppMissing = ErrorUnableToInitializeOfficeApp,
		CouldNotOpenFile = ErrorUnableToOpenOfficeFile,
		OfficeAppSaveAsXpsMissing = ErrorUnableToAccessOfficeInterop,
		ExportToXpsError = ErrorUnableToExportToXps,
		FilePasswordProtected = PasswordProtected,
	}
}
