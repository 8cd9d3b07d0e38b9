/*
 * Choices for an alert date: NA, Custom, or a fixed span ordered from one hour to one year.
 */
namespace melvaLia.GUI.Client.UserControls
{
    public enum AlertDateSelectionType
    {
        NA,
        Custom,
        OneHour,
        OneDay,
        TwoDays,
        OneWeek,
        TwoWeeks,
        OneMonth,
        TwoMonths,
        ThreeMonths,
        SixMonths,
        OneYear
    }
}
