using System;
using weldeRel.Commands;
using weldeRel.Ext;

namespace weldeRel.GUI
{
    /// <summary>
    /// The retention values as the retention views show them (IDocumentRetention's strings).
    /// </summary>
    internal static class RetentionText
    {
        /// <summary>
        /// Empty when no date is set.
        /// </summary>
        public static string Date(DateTime date)
        {
            return date > DateTime.MinValue ? date.ToShortDateString() : string.Empty;
        }

        public static string Action(SuggestedRetentionAction action)
        {
            return ("SuggestedRetentionAction" + action).GetStringFromResource();
        }

        public static string Flag(bool value)
        {
            return (value ? "Yes" : "No").GetStringFromResource();
        }
    }
}
