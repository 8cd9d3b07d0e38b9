using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// A collection whose items know their neighbours: after every change each item's Previous and
    /// Next point to the items before and after it, and the ends point to nothing.
    /// </summary>
    public class RelatedCollection<T> : ObservableCollection<T> where T : class, IRelatedItem<T>
    {
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Previous = i > 0 ? this[i - 1] : null;
                this[i].Next = i < Count - 1 ? this[i + 1] : null;
            }

            base.OnCollectionChanged(e);
        }
    }
}
