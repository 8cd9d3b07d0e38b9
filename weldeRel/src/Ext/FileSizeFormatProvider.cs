using System;

namespace weldeRel.Ext
{
    /// <summary>
    /// Formats a byte count with the custom "fs" specifier as bytes, KB, MB, GB or TB; any other
    /// format falls back to the default formatting.
    /// </summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private const string FileSizeFormat = "fs";
        private static readonly string[] Units = { "bytes", "KB", "MB", "GB", "TB" };

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format == null || !format.StartsWith(FileSizeFormat) || arg is string)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            decimal size;
            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (Exception)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            // "fs2" gives two decimals; plain "fs" gives one, and bytes never show decimals.
            string precision = format.Substring(FileSizeFormat.Length);
            if (String.IsNullOrEmpty(precision))
            {
                precision = "1";
            }
            string number = unit == 0 ? size.ToString("0") : size.ToString("0." + new string('#', int.Parse(precision)));
            return number + " " + Units[unit];
        }

        private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(format, formatProvider);
            }
            return arg == null ? String.Empty : arg.ToString();
        }
    }
}
