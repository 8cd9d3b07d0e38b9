/*
 * Adds an AddRange extension to WPF's ItemCollection that appends each item of a sequence, in
 * order, through Add.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace weldeRel.Classes.Ext
{
    public static class ItemCollectionExt
    {
        public static void AddRange(this ItemCollection collection,
           IEnumerable<object> rangeOfItemsToAdd)
        {
            foreach (var singleItem in rangeOfItemsToAdd)
                collection.Add(singleItem);
        }
    }
}
