/*
 * Processing runs step by step with automated or manual routing, or fully automatically.
 */
namespace ZonalOCR.Constants
{
    public enum ProcessingBehavior
    {
        StepByStepAutomatedRouting,
        StepByStepManualRouting,
        FullyAutomatic
    }
}
