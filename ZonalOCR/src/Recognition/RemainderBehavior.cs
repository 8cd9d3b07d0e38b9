/*
 * Enumerates three remainder behaviors, implicitly numbered 0 to 2 in declared order.
 */
namespace ZonalOCR.Recognition
{
    public enum RemainderBehavior
    {
        ProcessingFinished,
        AttachUnrecognizedPages,
        NotAttachUnrecognizedPages
    }
}
