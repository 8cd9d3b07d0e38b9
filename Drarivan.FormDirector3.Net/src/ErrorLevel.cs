using System.ComponentModel;

namespace Drarivan.FormDirectorSdk
{
    /// <summary>
    /// The granularity of error reporting
    /// </summary>
    [Browsable(true)]
    public enum ErrorLevel
    {
        /// <summary>
        /// Values are passed as integers, so numbering must stay fixed.
        /// </summary>
        Production = 0,
        Development = 1,
        Detailed = 2,
    }
}
