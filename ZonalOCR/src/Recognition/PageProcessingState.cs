/*
 * Enumerates three page states, implicitly numbered 0 to 2 in declared order.
 */
namespace ZonalOCR.Recognition
{
    public enum PageProcessingState
    {
        NewFormStartedPreviousDataExists,
        NewFormStartedNoPreviousData,
        FormContinue
    }
}
