/*
 * How many alerts to show, with explicit values 0 to 2 and a Description label on each for
 * display.
 */
using System.ComponentModel;
using ZonalOCR.Converters;

namespace ZonalOCR.Constants
{
    [TypeConverter(typeof(EnumToStringConverter))]
    public enum NotificationType
    {
        [Description("All Alerts")]
        All = 0,
        [Description("Errors Only")]
        ErrorsOnly = 1,
        [Description("None")]
        None = 2,
    }
}
