/*
 * Wraps a List<T> so that every operation, Count included, runs under one private lock, letting
 * several threads add, remove and clear without corrupting the list. Code that needs to enumerate
 * calls GetListCopy and works on the separate list it returns.
 */
using System.Collections.Generic;

namespace weldeRel
{
    public class ConcurrentList<T>
    {
        private List<T> internalList;
        private readonly object listLock = new object();

        public ConcurrentList()
        {
            this.internalList = new List<T>();
        }

        public void Add(T itemToAdd)
        {
            lock (this.listLock)
            {
                this.internalList.Add(itemToAdd);
            }
        }

        public void Remove(T itemToRemove)
        {
            lock (this.listLock)
            {
                this.internalList.Remove(itemToRemove);
            }
        }

        public void Clear()
        {
            lock (this.listLock)
            {
                this.internalList.Clear();
            }
        }

        public int Count
        {
            get
            {
                lock (this.listLock)
                {
                    return this.internalList.Count;
                }
            }
        }


        /// <summary>
        /// The copy is filled inside the lock, so it reflects one consistent state; reference-type
        /// items are shared with the original, not cloned.
        /// </summary>
        public List<T> GetListCopy()
        {
            lock (this.listLock)
            {
                List<T> copyList = new List<T>();
                foreach(T item in this.internalList)
                {
                    copyList.Add(item);
                }

                return copyList;
            }
        }
    }
}
