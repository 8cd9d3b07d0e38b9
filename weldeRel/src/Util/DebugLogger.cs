/*
 * Appends timestamped entries to one text log file shared by the whole process. The first write
 * resolves the file path through checkFile: a "Debug Logs" folder under the server data directory,
 * then a subfolder named after the current process, then "debug_log.txt". A path assigned earlier
 * through LogFilePath is kept as it is. Each write method opens the file for appending and writes
 * two blank lines and a dated header, then its content, and closes the file under a shared lock so
 * concurrent entries do not interleave.
 */
using System;
using System.Linq;
using System.IO;

namespace weldeRel.Util
{
    public static class DebugLogger
    {
        /// <summary>
        /// Guards the file writes, while _lockPath guards only the lazy path setup, so resolving
        /// the path never waits on a write in progress.
        /// </summary>
        private static object _lockFile = new Object();
        private static object _lockPath = new Object();

        public static String LogFilePath { get; set; }

        /// <summary>
        /// check that the log file path has been set - if not, build it from the name of current process
        /// </summary>
        private static void checkFile()
        {
            lock (_lockPath)
            {
                // An empty string counts as unset, so it is rebuilt here too.
                if (String.IsNullOrEmpty(LogFilePath))
                {
                    String processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                    LogFilePath = Path.Combine(SQLiteSharedDAO.GetDataDirectoryServer(), "Debug Logs");
                    LogFilePath = Path.Combine(LogFilePath, processName);
                    if (!Directory.Exists(LogFilePath))
                    {
                        // The directory must exist before the file name is appended, since
                        // File.AppendText creates the file but not its folders.
                        Directory.CreateDirectory(LogFilePath);
                    }
                    LogFilePath = Path.Combine(LogFilePath, "debug_log.txt");
                }                
            }       
        }

        /// <summary>
        /// write debug line to log
        /// </summary>
        /// <param name="codeFile">name of the class  e.g. "ClassA"</param>
        public static void WriteLine(String codeFile, String textToLog)
        {
            checkFile();
            lock (_lockFile)
            {
                StreamWriter log = File.AppendText(LogFilePath);
                log.WriteLine();
                log.WriteLine();
                log.WriteLine(String.Format("--------------- {0} | {1} ---------------", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()));
                log.WriteLine("Source: " + codeFile);
                // Write adds no trailing newline, so the next entry's two leading blank lines
                // provide the separation.
                log.Write(textToLog);
                log.Flush();
                log.Close();
            }
        }

        /// <summary>
        /// Write an execption that was captured in a try, catch.
        /// </summary>
        /// <param name="exc"></param>
        public static void WriteException(Exception exc)
        {
            checkFile();
            lock (_lockFile)
            {
                StreamWriter log = File.AppendText(LogFilePath);
                log.WriteLine();
                log.WriteLine();
                log.WriteLine(String.Format("--------------- {0} | {1} ---------------", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()));
                // With an inner exception, its full ToString is logged, including the stack trace;
                // otherwise only the outer message is logged, without a trace.
                log.Write(exc.InnerException != null ? exc.InnerException.ToString() : exc.Message);
                log.Flush();
                log.Close();
            }
        }

        /// <summary>
        /// Write an execption along with comments
        /// </summary>
        /// <param name="exc"></param>
        public static void WriteExceptionWithComments(Exception exc, String comments)
        {
            checkFile();
            lock (_lockFile)
            {
                StreamWriter log = File.AppendText(LogFilePath);
                log.WriteLine();
                log.WriteLine();
                log.WriteLine(String.Format("--------------- {0} | {1} ---------------", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()));
                // The conditional binds first, so the stack trace is added only when there is no
                // inner exception, and it follows the message with no separator.
                log.Write(exc.InnerException != null ? exc.InnerException.ToString() : exc.Message + "StackTrace: \n" + exc.StackTrace.ToString());
                log.WriteLine();
                log.WriteLine();
                log.WriteLine(comments);
                log.Flush();
                log.Close();
            }
        }
    }
}
