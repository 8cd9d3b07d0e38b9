using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System;

namespace ZonalOCR.Common
{
    /// <summary>
    /// Collection that supports range method for adding, removing and replacing items in collection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        #region Public Methods
        /// <summary>
        /// Adds range to current collection
        /// </summary>
        /// <param name="collection">Range of items</param>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // The loop writes to the inner list directly, so no per-item notifications fire; one
            // Reset afterwards tells bindings to re-read everything.
            foreach (var i in collection)
            {
                Items.Add(i);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            // Reset rather than Add with a list of items, since many WPF list controls throw on
            // multi-item Add notifications.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes range from the current collection
        /// </summary>
        /// <param name="collection">Range of items</param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            foreach (var i in collection)
            {
                // Items that are absent are skipped silently, and a duplicate value removes only
                // its first match each time it appears.
                Items.Remove(i);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Replaces item
        /// </summary>
        /// <param name="item">item to replace</param>
        public void Replace(T item)
        {
            // This is not an in-place swap: the whole collection is cleared and left holding just
            // this one item.
            ReplaceRange(new T[] { item });
        }

        /// <summary>
        /// Replaces current collection by new one
        /// </summary>
        /// <param name="collection">Range of items</param>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // Clearing and refilling under one Reset means observers never see the emptied state
            // in between.
            Items.Clear();
            foreach (var i in collection)
            {
                Items.Add(i);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion

        #region Ctor

        public ObservableRangeCollection() : base()
        {
        }

        /// <summary>
        /// The initial items are copied in without raising a change notification.
        /// </summary>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        #endregion
    }
}
