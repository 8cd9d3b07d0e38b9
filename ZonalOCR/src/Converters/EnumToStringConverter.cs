using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace ZonalOCR.Converters
{
    /// <summary>
    /// Shows an enum value as the text of its [Description] attribute (the name when it has none),
    /// so combo boxes and labels bound to these enums read naturally, and reads such a text back.
    /// </summary>
    public class EnumToStringConverter : EnumConverter
    {
        public EnumToStringConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                FieldInfo field = value.GetType().GetField(value.ToString());
                if (field != null)
                {
                    var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                    return description != null ? description.Description : value.ToString();
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                    if (description != null && description.Description == text)
                    {
                        return field.GetValue(null);
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
