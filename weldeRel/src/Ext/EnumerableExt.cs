/*
 * Sequence helpers: min and max that return null for an empty sequence, a ForEach over a snapshot,
 * and an in-place list reorder.
 */
using System.Collections.Generic;
using System.Linq;

namespace weldeRel.Ext
{
    public static class EnumerableExt
    {
        /// <summary>
        /// Checking Any first turns the empty case into null, where Max on an empty sequence of a
        /// value type would throw.
        /// </summary>
        public static T? MaxOrNullable<T>(this IEnumerable<T> that) where T : struct, System.IComparable
        {
            return that.Any() ? that.Max() : (T?)null;
        }

        public static T? MinOrNullable<T>(this IEnumerable<T> that) where T : struct, System.IComparable
        {
            return that.Any() ? that.Min() : (T?)null;
        }

        public static void ForEach<T>(this IEnumerable<T> that, System.Action<T> action)
        {
            // Copying to a list first lets the action change the source collection without
            // breaking the loop.
            foreach (T item in that.ToList())
            {
                action(item);
            }
        }

        /// <summary>
        /// Moves item from where it is in the list to index
        /// </summary>
        public static void MoveItemToIndex<T>(this List<T> that, T item, int index)
        {
            // Only the first equal item moves, and index counts after the removal: moving a in
            // [a,b,c] to 2 gives [b,c,a].
            if (that.Remove(item))
            {
                that.Insert(index, item);
            }
        }
    }
}
