/*
 * Describes retention settings: a date with year, month and day parts, a suggested action and
 * delete and modify protection flags, plus read-only strings for the date, action and both
 * protections.
 */
using System;
using weldeRel.Commands;
namespace weldeRel.Classes {
    public interface IDocumentRetention {
        DateTime RetentionDate { get; set; }
        int RetentionDateYears { get; set; }
        int RetentionDateMonths { get; set; }
        int RetentionDateDays { get; set; }
        SuggestedRetentionAction RetentionSuggestedAction { get; set; }
        bool RetentionProtectDelete { get; set; }
        bool RetentionProtectModify { get; set; }
        string RetentionDateString { get; }
        string SuggestedActionString { get; }
        string ProtectDeleteString { get; }
        string ProtectModifyString { get; }

    }
}
