using System;
using System.Collections.Generic;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Represents a collection of <see cref="DataItem"/> objects.
	/// </summary>
	public class DataItemCollection : System.Collections.CollectionBase
	{
		private bool hasChanged = false;

		/// <summary>
		/// Gets a value indicating whether this <see cref="DataItemCollection"/> has changed from the
		/// previous load or save.
		/// </summary>
		public bool HasChanged
		{
			// Reports a change if the collection itself changed or any contained item did.
			get
			{
				if (hasChanged)
					return true;
				foreach (DataItem item in this)
				{
					if (item.HasChanged)
						return true;
				}
				return false;
			}
			set
			{
				// Setting false also clears every item's flag. Setting true leaves the items'
				// flags untouched.
				hasChanged = value;
				if (!hasChanged)
				{
					foreach (DataItem item in this)
					{
						item.HasChanged = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="DataItem"/> at the specified type.
		/// </summary>
		public DataItem this[string type]
		{
			get
			{
				// Matches the first item whose Type equals the key, using ordinal string equality.
				// Later items with the same type cannot be reached through this indexer.
				int it = GetIndexOfType(type);
				if (it < 0)
					throw new FormDirectorException("There is no DataItem with the given type in this list.");
				return (DataItem)List[it];
			}
			set
			{
				int it = GetIndexOfType(type);
				if (it < 0)
					throw new FormDirectorException("There is no DataItem with the given type in this list.");
				else if (List[it] != value)
				{
					List[it] = value;
					hasChanged = true;
				}
			}
		}


		/// <summary>
		/// Gets or sets the <see cref="DataItem"/> at the specified index.
		/// </summary>
		public DataItem this[int index]
		{
			get
			{
				return (DataItem)List[index];
			}
			set
			{
				if (List[index] != value)
				{
					List[index] = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// Appends the specified value to the list.
		/// </summary>
		/// <param name="value">The value to add to the list.</param>
		/// <returns>The index of the object at the end of the list.</returns>
		public int Add(DataItem value)
		{
			hasChanged = true;
			return List.Add(value);
		}

		/// <summary>
		/// Equivalent to IndexOf within the list.
		/// </summary>
		/// <param name="value">The value for which to find the associated index.</param>
		/// <returns>The index of the specified value.</returns>
		public int IndexOf(DataItem value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts the value before another specified value.
		/// </summary>
		/// <param name="index">The position to add the intervening value.</param>
		/// <param name="value">The value to insert before the others.</param>
		public void Insert(int index, DataItem value)
		{
			hasChanged = true;
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a specified value from the list.
		/// </summary>
		/// <param name="value">The value to remove from the list.</param>
		public void Remove(DataItem value)
		{
			// Marks the collection as changed even when the value was not in the list.
			hasChanged = true;
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether this list contains the specified value.
		/// </summary>
		/// <param name="value">The value to attempt to find within the list.</param>
		/// <returns>Whether this list contains the specified value.</returns>
		public bool Contains(DataItem value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Reads a new <see cref="DataItem"/> from XML data and appends it to the list.
		/// </summary>
		internal void ReadFromXml(string elementType, string elementContent, double version)
		{
			// The item is fully read before Add, so a validation exception leaves the list
			// unchanged. Add then marks the collection as changed even though the item itself is
			// not.
			DataItem di = new DataItem();
			di.ReadFromXml(elementType, elementContent, version);
			Add(di);
		}

		/// <summary>
		/// Gets the index of the dataitem with a given type.
		/// </summary>
		/// <param name="type">The type of dataitem to look for.</param>
		/// <returns>The <see cref="System.Int32"/> of the index of the found item, -1 if the first match was not found</returns>
		/// <remarks>This methods finds an index of the first item with a given value in a collection.
		/// The search is done with a linear search through the collection.</remarks>
		public int GetIndexOfType(string type)
		{
			for (int ii = 0; ii < this.List.Count; ii++)
				if (((DataItem)List[ii]).Type == type)
					return ii;
			return -1;
		}

		/// <summary>
		/// Copies the <see cref="DataItemCollection"/> to an array.
		/// </summary>
		/// <param name="array">The one-dimensional array that is the destination of the
		/// elements copied from the collection. The array must have
		/// zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		/// <remarks>Copying stops when the end of the destination array is reached.</remarks>
		public void CopyTo(DataItem[] array, int index)
		{
			// Copying stops silently at the end of the array instead of throwing.
			for (int i = 0; (i < this.Count) && (index + i < array.Length); ++i)
				array[i + index] = this[i];
		}

		/// <summary>
		/// Computes the hash code for this <see cref="Drarivan.FormDirectorSdk.DataItemCollection"/>.
		/// </summary>
		/// <returns>The CRC hash code of this instance.</returns>
		/// <remarks>This method uses the same surjection as <see cref="StreamItem.GetHashCode"/> and
		/// <see cref="DataItem.GetHashCode"/>.</remarks>
		public override int GetHashCode()
		{
			// Each hash is weighted by its odd multiplier (2i + 1), so the result depends on item
			// order. Null entries add nothing but still count toward Count.
			int result = Count;
			for (int i = Count - 1; i >= 0; --i)
			{
				if (this[i] != null)
					result += (i * 2 + 1) * this[i].GetHashCode();
			}
			return result;
		}
    }
}
