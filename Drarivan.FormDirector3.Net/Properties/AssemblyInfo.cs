// The one WorkerLoader copy of the maker's wrappers lives in
// this assembly, and the FormFix and SmartZone wrappers use it.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Drarivan.FormFix5.Net")]
[assembly: InternalsVisibleTo("Drarivan.SmartZoneICR.Net")]
[assembly: InternalsVisibleTo("Drarivan.SmartZoneOCR.Net")]
