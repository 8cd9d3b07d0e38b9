using System;
using System.Collections.Generic;

namespace weldeRel.Ext
{
    /// <summary>
    /// The list operations the client pages call on plain lists, as ObservableCollectionsExt gives
    /// them for observable collections.
    /// </summary>
    public static class ListExt
    {
        /// <summary>
        /// Removes every item that matches.
        /// </summary>
        public static int Remove<T>(this List<T> list, Predicate<T> match)
        {
            return list.RemoveAll(match);
        }

        /// <summary>
        /// Moves the item at oldIndex to newIndex, as ObservableCollection.Move does.
        /// </summary>
        public static void Move<T>(this List<T> list, int oldIndex, int newIndex)
        {
            T item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }

        /// <summary>
        /// Adds the item unless an item the same by the comparison is already there.
        /// </summary>
        public static void AddIfUnique<T>(this List<T> list, T toInsert, Func<T, T, bool> func)
        {
            if (!list.Exists(t => func(t, toInsert)))
                list.Add(toInsert);
        }
    }
}
