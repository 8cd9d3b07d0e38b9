/*
 * Declares settable Previous and Next links typed by the type argument T.
 */
namespace ZonalOCR.ViewModels
{
    public interface IRelatedItem<T>
    {
        T Previous { get; set; }

        T Next { get; set; }
    }
}
