/*
 * Holds two internal string constants that name the common OCR library files.
 */
namespace ErrorHandling
{
	internal class OcrLibraryNames
	{
		internal const string CommonLibraryName = "Drarivan.SmartZoneOCR5.Common.5.0.0.38.ssm";
		internal const string CommonLibrary64Name = "Drarivan.SmartZoneOCR5.Common64.5.0.0.38.ssm";
	}
}
