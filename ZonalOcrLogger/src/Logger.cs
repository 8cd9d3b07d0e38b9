using System;
using log4net;

namespace ZonalOcrLogger
{
    /// <summary>
    /// The ZonalOCR programs' log: entries go to the shared log4net system logger of Log4NetSingleton.
    /// </summary>
    public static class Logger
    {
        public static void Info(String message)
        {
            Log4NetSingleton.Log.Info(message);
        }

        public static void Info(String message, Exception e)
        {
            Log4NetSingleton.Log.Info(message, e);
        }

        public static void Error(Exception e)
        {
            Log4NetSingleton.Log.Error(e);
        }

        public static void Error(String message, Exception e)
        {
            Log4NetSingleton.Log.Error(message, e);
        }

        /// <summary>
        /// Flushes and closes every appender; called when the program exits.
        /// </summary>
        public static void Close()
        {
            LogManager.Shutdown();
        }
    }
}
