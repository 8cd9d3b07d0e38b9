/*
 * The comparison a field value is checked with; Equals is the only member.
 */
namespace ZonalOCR.Constants
{
    public enum FieldOperation
    {
        Equals
    }
}
