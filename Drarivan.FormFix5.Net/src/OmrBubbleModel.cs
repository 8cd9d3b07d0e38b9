/*
 * A bubble model holds a single string value, and OmrBubbleModelCollection is a typed list of them
 * built on CollectionBase.
 */
using System;
using System.Collections.Generic;

namespace Drarivan.FormFixSdk
{
    public class OmrBubbleModel
    {
        public OmrBubbleModel(string value)
        {
            m_strValue = value;
        }

        private string m_strValue;
        public string Value
        {
            get { return m_strValue; }
            set { m_strValue = value; }
        }
    }
    public class OmrBubbleModelCollection : System.Collections.CollectionBase
    {
        public OmrBubbleModelCollection()
            : base()
        {
        }

        public OmrBubbleModel this[int index]
        {
            get
            {
                return (OmrBubbleModel)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(OmrBubbleModel value)
        {
            return List.Add(value);
        }

        public int IndexOf(OmrBubbleModel value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, OmrBubbleModel value)
        {
            List.Insert(index, value);
        }

        public void Remove(OmrBubbleModel value)
        {
            List.Remove(value);
        }

        public bool Contains(OmrBubbleModel value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Like IntegerCollection.CopyTo, it stops when either the collection or the array runs
        /// out, so a short array gets a truncated copy without any error. Only references are
        /// copied, so the copied array and the collection share the same bubble objects.
        /// </summary>
        public void CopyTo(OmrBubbleModel[] array, int index)
        {
            for (int i = 0; i < Count && index + i < array.Length; i++)
                array[i + index] = this[i];
        }

    }
}
