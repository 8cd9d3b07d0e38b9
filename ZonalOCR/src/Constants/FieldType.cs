/*
 * Kinds of field to read. Each carries a Description label, and the type is tied to
 * EnumToStringConverter for conversion to and from strings.
 */
using System.ComponentModel;
using ZonalOCR.Converters;

namespace ZonalOCR.Constants
{
    [TypeConverter(typeof(EnumToStringConverter))]
    public enum FieldType
    {
        [Description("Text")]
        OCRText,
        [Description("Page Number")]
        PageNumber,
        [Description("Barcode")]
        Barcode,
        [Description("Handwriting Text (beta)")]
        ICRText
    }
}
