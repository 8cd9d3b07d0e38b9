/*
 * Holds constant file names for the common library, a plain variant and a 64 variant.
 */
namespace App.Recognition
{
	internal class LibraryFileNames
	{
		internal const string CommonLibraryFile = "Drarivan.SmartZoneICR5.Common.5.0.0.38.ssm";
		internal const string CommonLibrary64File = "Drarivan.SmartZoneICR5.Common64.5.0.0.38.ssm";
	}
}
