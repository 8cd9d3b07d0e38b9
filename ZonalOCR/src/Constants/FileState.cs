/*
 * Outcomes a file can end in, from not yet processed through saved or one of the failure states.
 */
namespace ZonalOCR.Constants
{
    public enum FileState
    {
        NotProcessed,
        NotSaved,
        NotIdentified,
        NotRecognized,
        AutomatedRoutingFailed,
        AutomatedRoutingNotConfigured,
        Saved,
        FileCantBeProcessed,
        SybeLixClientIsNotInstalled,
        PartialMatch,
        FileHasNoPages
    }
}
