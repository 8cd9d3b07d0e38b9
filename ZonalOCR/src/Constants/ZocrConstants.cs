/*
 * Holds one constant string, the logger name.
 */
namespace ZonalOCR.Constants
{
    public static class ZocrConstants
    {
        public const string LoggerName = "ZonalOCR.MainWindow";
    }
}
