/*
 * Wraps two log4net loggers held in static fields: a system logger that every level method writes
 * to, and a usage logger that records product use. Callers may pass a logger name to any call. The
 * name is joined under a fixed root and replaces the static logger, so it stays in effect for
 * later calls that pass none. Each level method asks the current system logger whether that level
 * is enabled before writing. It then picks the log4net overload with or without an exception.
 */
using System;
using log4net.Core;
using log4net.Config;
using log4net;

namespace Log4NetSingleton
{
    public static class Log
    {
        /// <summary>
        /// Builds a dotted log4net name. For example, Join("System", "Web") gives "System.Web", a
        /// child of the "System" logger that inherits its configured level and appenders unless it
        /// is configured itself.
        /// </summary>
        private static String Join(String first, String second)
        {
            return String.Format("{0}.{1}", first, second);
        }

        /// <summary>
        /// Read by every level method and Is...Enabled property. Only the setter below replaces it.
        /// </summary>
        private static ILog SystemLog = LogManager.GetLogger(LoggerName + "unkown");
        /// <summary>
        /// Null or empty names are ignored and the current logger is kept. Otherwise the logger
        /// comes from LogManager, which returns the same instance when a name is repeated.
        /// </summary>
        public static void SetSystemLoggerName(String loggerName)
        {
            if (!String.IsNullOrEmpty(loggerName))
            {
                SystemLog = LogManager.GetLogger(Join(LoggerName, loggerName));
            }
        }

        /// <summary>
        /// Returns the full dotted name, such as "System.Web", not the suffix that was passed to
        /// the setter.
        /// </summary>
        public static String GetSystemLoggerName()
        {
            return SystemLog.Logger.Name;
        }
        private static ILog UsageLog = LogManager.GetLogger(LoggerName + "unkown");
        private static readonly String LoggerName = "System";
        private static readonly String UsageLoggerName = "Usage";
        /// <summary>
        /// Skipped for null or empty names, and also when the argument equals the current full
        /// usage logger name.
        /// </summary>
        public static void SetUsageLoggerName(String loggerName)
        {
            if (!String.IsNullOrEmpty(loggerName) && GetUsageLoggerName() != loggerName)
            {
                UsageLog = LogManager.GetLogger(Join(UsageLoggerName, loggerName));
            }
        }

        public static String GetUsageLoggerName()
        {
            return UsageLog.Logger.Name;
        }

        /// <summary>
        /// Applies one suffix to both loggers, giving for example "System.Api" and "Usage.Api".
        /// </summary>
        public static void SetLoggersName(String loggerName)
        {
            SetSystemLoggerName(loggerName);
            SetUsageLoggerName(loggerName);
        }

        /// <summary>
        /// These properties report only the level state of the current system logger; the usage
        /// logger is never consulted.
        /// </summary>
        public static Boolean IsDebugEnabled
        {
            get
            {
                return SystemLog.IsDebugEnabled;
            }
        }

        public static Boolean IsInfoEnabled
        {
            get
            {
                return SystemLog.IsInfoEnabled;
            }
        }

        public static Boolean IsWarnEnabled
        {
            get
            {
                return SystemLog.IsWarnEnabled;
            }
        }

        public static Boolean IsErrorEnabled
        {
            get
            {
                return SystemLog.IsErrorEnabled;
            }
        }

        public static Boolean IsFatalEnabled
        {
            get
            {
                return SystemLog.IsFatalEnabled;
            }
        }

        /// <summary>
        /// The name is switched before the level check, so both the check and the write use the
        /// logger for loggerName. When e is null the message-only overload is used; otherwise the
        /// exception is attached.
        /// </summary>
        public static void Debug(String message, Exception e = null, String loggerName = null)
        {
            if (!String.IsNullOrEmpty(loggerName))
            {
                SetSystemLoggerName(loggerName);
            }

            if (IsDebugEnabled == true)
            {
                if (e == null)
                {
                    SystemLog.Debug(message);
                }
                else
                {
                    SystemLog.Debug(message, e);
                }
            }
        }

        /// <summary>
        /// Here the enabled check runs on the logger already in place, and the switch happens only
        /// when that level is enabled. The exception object itself is passed as the message.
        /// </summary>
        public static void Debug(Exception e, String loggerName = null)
        {
            if (IsDebugEnabled == true)
            {
                SetSystemLoggerName(loggerName);

                SystemLog.Debug(e);
            }
        }

        public static void Info(String message, Exception e = null, String loggerName = null)
        {
            if (!String.IsNullOrEmpty(loggerName))
            {
                SetSystemLoggerName(loggerName);
            }

            if (IsInfoEnabled == true)
            {
                if (e == null)
                {
                    SystemLog.Info(message);
                }
                else
                {
                    SystemLog.Info(message, e);
                }
            }
        }

        public static void Info(Exception e, String loggerName = null)
        {
            if (IsInfoEnabled == true)
            {
                SetSystemLoggerName(loggerName);

                SystemLog.Info(e);
            }
        }

        /// <summary>
        /// Unlike Debug, Info and Error, the name is passed to the setter unconditionally; the
        /// setter's own null check gives the same result.
        /// </summary>
        public static void Warn(String message, Exception e = null, String loggerName = null)
        {
            SetSystemLoggerName(loggerName);

            if (IsWarnEnabled == true)
            {
                if (e == null)
                {
                    SystemLog.Warn(message);
                }
                else
                {
                    SystemLog.Warn(message, e);
                }
            }
        }

        public static void Warn(Exception e, String loggerName = null)
        {
            if (IsWarnEnabled == true)
            {
                SetSystemLoggerName(loggerName);

                SystemLog.Warn(e);
            }
        }

        public static void Error(String message, Exception e = null, String loggerName = null)
        {
            if (!String.IsNullOrEmpty(loggerName))
            {
                SetSystemLoggerName(loggerName);
            }

            if (IsErrorEnabled == true)
            {
                if (e == null)
                {
                    SystemLog.Error(message);
                }
                else
                {
                    SystemLog.Error(message, e);
                }
            }
        }

        public static void Error(Exception e, String loggerName = null)
        {
            if (IsErrorEnabled == true)
            {
                SetSystemLoggerName(loggerName);

                SystemLog.Error(e);
            }
        }

        /// <summary>
        /// The switch happens inside the enabled check, so the level is tested on the previous
        /// logger and a disabled level leaves the name unchanged.
        /// </summary>
        public static void Fatal(String message, Exception e = null, String loggerName = null)
        {
            if (IsFatalEnabled == true)
            {
                SetSystemLoggerName(loggerName);

                if (e == null)
                {
                    SystemLog.Fatal(message);
                }
                else
                {
                    SystemLog.Fatal(message, e);
                }
            }
        }

        public static void Fatal(Exception e, String loggerName = null)
        {
            if (IsFatalEnabled == true)
            {
                SetSystemLoggerName(loggerName);

                SystemLog.Fatal(e);
            }
        }

        /// <summary>
        /// A null or empty Software keeps the previous usage logger.
        /// </summary>
        public static void Usage(String CompanyAndOrUser, String Product, String Software = null)
        {
            SetUsageLoggerName(Software);

            // Pushes CompanyAndOrUser onto log4net's nested diagnostic context for this entry
            // only; disposing the using block pops it again, so layouts that print the context
            // show it just here.
            using (log4net.NDC.Push(CompanyAndOrUser))
            {
                // Written without any IsInfoEnabled check, since that property reflects only the
                // system logger; log4net still filters on the usage logger's own level.
                UsageLog.Info(Product);
            }
        }
    }
}
