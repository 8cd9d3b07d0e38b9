/*
 * A typed int list built on CollectionBase. Each value is boxed into the base list and unboxed
 * when read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Drarivan.FormFixSdk
{
    public class IntegerCollection : System.Collections.CollectionBase
    {
        public IntegerCollection()
            : base()
        {
        }

        public int this[int index]
        {
            get
            {
                return (int)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(int value)
        {
            return List.Add(value);
        }

        public int IndexOf(int value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, int value)
        {
            List.Insert(index, value);
        }

        public void Remove(int value)
        {
            List.Remove(value);
        }

        public bool Contains(int value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copies only while both the collection and the array have room, so a short array
        /// truncates quietly. Example: Count 5, array length 4, index 1 copies the first three
        /// values into slots 1 to 3.
        /// </summary>
        public void CopyTo(int[] array, int index)
        {
            for (int i = 0; i < Count && index + i < array.Length; i++)
                array[i + index] = this[i];
        }
    }
}
