/*
 * Static forwarders to the shared Logger, so the rest of the code logs information, errors and
 * exceptions, and closes the log, through one class.
 */
using System;
using ZonalOcrLogger;

namespace ZonalOCR.Helpers
{
    public class LogHelper
    {
        public static void Info(string message, Exception ex)
        {
            Logger.Info(message, ex);
        }

        public static void Info(string message)
        {
            Logger.Info(message);
        }

        public static void Error(string message, Exception ex)
        {
            Logger.Error(message, ex);
        }

        public static void Error(Exception ex)
        {
            Logger.Error(ex);
        }

        public static void Close()
        {
            Logger.Close();
        }
    }
}
