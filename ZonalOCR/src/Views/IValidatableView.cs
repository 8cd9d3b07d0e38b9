/*
 * Declares a view contract exposing one parameterless boolean IsValid check.
 */
namespace ZonalOCR.Views
{
    public interface IValidatableView
    {
        bool IsValid();
    }
}
