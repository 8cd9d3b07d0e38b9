/*
 * Problems found with a form; None means there is no problem.
 */
namespace ZonalOCR.Constants
{
    public enum FormError
    {
        None,
        ProfileRemoved,
        FieldsRemoved,
        RequiredFieldsNotSet
    }
}
