/*
 * Runs the upgrade once with "1.0.0" as the previous version and a callback that logs each
 * statement, then reports the overall outcome on the console and through log4net and returns
 * Update's result.
 */
using log4net;
using System;
using System.Collections.Generic;

namespace UpdateDbTool
{
    public class UpdateDbUtil
    {
        private static readonly ILog log = LogManager.GetLogger("UpdateDbTool");
        
        public static bool UpdateDb()
        {
            Console.WriteLine("Database update started...");
            log.Debug("Database update started...");
            UpdateDbManager updateManager = new UpdateDbManager("1.0.0", PrintResult);
            List<CommandResult> commandResults;
            var result = updateManager.Update(out commandResults);
            if (result == true)
            {
                Console.WriteLine("Database update finished successfully.");
                log.Debug("Database update finished successfully.");
                return result;
            }
            Console.WriteLine(String.Format("Database update finished with errors. Please see logs."));
            log.Debug(String.Format("Database update finished with errors."));
            return result;
        }
        /// <summary>
        /// Logs the statement text at Debug, then "Success" at Debug or the exception at Error;
        /// this is the only per-statement record, which the console error message points to.
        /// </summary>
        private static void PrintResult(CommandResult result)
        {
            log.Debug(result.Command);
            if (result.Success)
                log.Debug("Success");
            else
                log.Error(result.Exception);
        }


    }
}
