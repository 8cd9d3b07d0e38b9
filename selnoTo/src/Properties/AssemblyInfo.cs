using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("selnoTo.Tests")]
