namespace weldeRel.Ext
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Collections.Generic;

    
    public static class ObservableCollectionsExt
    {
        /// <summary>
        /// Add this object T to this ObservableCollection if the Func returns false for all items that are in the observable
        /// collection
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tList"></param>
        /// <param name="toInsert"></param>
        /// <param name="func"></param>
        public static void AddIfUnique<T>(this ObservableCollection<T> tList, T toInsert, Func<T, T, bool> func)
        {
            foreach(T t in tList)
            {
                // The first argument is the existing item and the second is the candidate. Any
                // match stops the insert, so the check is linear in the collection size.
                if(func(t, toInsert))
                {
                    return;
                }
            }

            tList.Add(toInsert);
        }

        /// <summary>
        /// Add toInsert to the list if no item in it Equals it
        /// </summary>
        public static void AddIfUnique<T>(this IList<T> tList, T toInsert)
        {
            if (!tList.Contains(toInsert))
            {
                tList.Add(toInsert);
            }
        }


        /// <summary>
        /// Using Linq to sort the collection
        /// 
        /// <code>
        /// GridDragDropOrder.Sort();
        /// </code>
        /// 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection"></param>
        public static void Sort<T>(this ObservableCollection<T> collection) where T : IComparable
        {
            // Items are moved in place rather than replaced, so bound views see Move notifications
            // instead of a reset. With duplicate values, the search starts at position i so items
            // already placed are not moved again.
            List<T> sorted = collection.OrderBy(x => x).ToList();
            for (int i = 0; i < sorted.Count(); i++)
                collection.Move(collection.Skip(i).ToList().IndexOf(sorted[i]) + i, i);
        }
    }
}
