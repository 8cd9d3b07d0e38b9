/*
 * Formats a byte count through FileSizeFormatProvider's "fs" format.
 */
namespace weldeRel.Ext
{
    public static class FileSizeExt
    {
        public static string ToFileSize(this long l)
        {
            return string.Format(new FileSizeFormatProvider(), "{0:fs}", l);
        }
    }
}
