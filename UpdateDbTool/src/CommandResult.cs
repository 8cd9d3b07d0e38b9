/*
 * Pairs a SQL statement's text with the exception it threw, if any; Success means none was stored.
 */
using System;

namespace UpdateDbTool
{
    public class CommandResult
    {
        #region Properties

        public Exception Exception { get; set; }

        public string Command { get; set; }

        public bool Success
        {
            get
            {
                return Exception == null;
            }
        }
        #endregion
    }
}
