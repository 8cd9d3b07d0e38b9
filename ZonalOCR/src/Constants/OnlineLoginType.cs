/*
 * Online sign-in targets, each with a Description label. The values count up from zero, so Custom
 * is 3 and None is 4.
 */
using ZonalOCR.Converters;
using System.ComponentModel;

namespace ZonalOCR.Constants
{
    [TypeConverter(typeof(EnumToStringConverter))]
    public enum OnlineLoginType
    {
        [Description("Teldarix")]
        Teldarix,
        [Description("GovCloud")]
        GovCloud,
        [Description("Teldarix UK")]
        TeldarixUK,
        [Description("Custom")]
        Custom,
        [Description("None")]
        None
    }
}
