/*
 * Account states are numbered 0 to 6, with Alpha and Beta set apart at 101 and 102.
 */
namespace weldeRel.Classes.Util.Online {
    public enum AccountStatusType {
        Unchanged = 0,
        Trial = 1,
        Active = 2,
        ActivePastDue = 3,
        Inactive = 4,
        Purged = 5,
        TrialExpired = 6,
        Alpha = 101,
        Beta = 102
    }
}
