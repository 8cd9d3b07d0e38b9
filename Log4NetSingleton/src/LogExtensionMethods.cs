/*
 * Extension methods that let a string or an exception log itself at any level, as in
 * "started".Info() or ex.Error("save failed"). Each one forwards to the matching static Log
 * method, so the logger-name switching and level checks there apply unchanged.
 */
using System;

namespace Log4NetSingleton
{
    public static class LogExtensionMethods
    {
        /// <summary>
        /// The string forms pass no exception, so Log chooses the message-only overload and the
        /// string becomes the logged message.
        /// </summary>
        public static void Debug(this String str, String loggerName = null)
        {
            Log.Debug(str, null, loggerName);
        }

        public static void Info(this String str, String loggerName = null)
        {
            Log.Info(str, null, loggerName);
        }

        public static void Warn(this String str, String loggerName = null)
        {
            Log.Warn(str, null, loggerName);
        }

        public static void Error(this String str, String loggerName = null)
        {
            Log.Error(str, null, loggerName);
        }

        public static void Fatal(this String str, String loggerName = null)
        {
            Log.Fatal(str, null, loggerName);
        }

        /// <summary>
        /// The exception forms pass the optional text as the message. When the text is omitted, the
        /// message is null and the exception is still attached through the two-argument overload.
        /// </summary>
        public static void Debug(this Exception e, String str = null, String loggerName = null)
        {
            Log.Debug(str, e, loggerName);
        }

        public static void Info(this Exception e, String str = null, String loggerName = null)
        {
            Log.Info(str, e, loggerName);
        }

        public static void Warn(this Exception e, String str = null, String loggerName = null)
        {
            Log.Warn(str, e, loggerName);
        }

        public static void Error(this Exception e, String str = null, String loggerName = null)
        {
            Log.Error(str, e, loggerName);
        }

        public static void Fatal(this Exception e, String str = null, String loggerName = null)
        {
            Log.Fatal(str, e, loggerName);
        }
    }
}
