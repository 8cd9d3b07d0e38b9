/*
 * Check-in or check-out; CheckIn is 0, so it is the default.
 */
namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public enum CheckInOutOperationEnum
    {
        CheckIn,
        CheckOut
    }
}
