using System;
using System.Collections;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// Collections of TemplateImage objects. It is required that each type of TemplateImage
	/// is represented only once in the collection.
	/// </summary>
	public class TemplateImageCollection : CollectionBase
	{
		private bool hasChanged = false;

		/// <summary>
		/// Indicates whether any member of this collection or any of their contained objects
		/// have been changed since they were last populated or written.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				// If this set itself has changed, flag it and report it.
				if (hasChanged)
				{
					return true;
				}

				// check all members of the set and flag it if any of them has changed.
				foreach (TemplateImage image in this)
				{
					if (image.HasChanged)
					{
						return true;
					}
				}
				return false;
			}
			set
			{
				// Setting true marks only the collection itself.
				hasChanged = value;

				// Clear the changed flag on all of the images in the collection if
				// this call is being used to clear the changed flag in the entire collection.
				if (value == false)
				{
					foreach (TemplateImage image in this)
					{
						image.HasChanged = false;
					}
				}
			}
		}

		/// <summary>
		/// Obtain or set a TemplateImage in the collection at a given integer index.
		/// </summary>
		public TemplateImage this[int index]
		{
			get
			{
				return (TemplateImage)List[index];
			}
			set
			{
				// Objects are compared by reference, so only a different instance marks the
				// collection; an equal but separate image still replaces the entry.
				if (List[index] != value)
				{
					List[index] = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// Obtain or set a TemplateImage in the collection that matches a given type.
		/// </summary>
		public TemplateImage this[string type]
		{
			get
			{
				int index = GetIndexOfType(type);

				if (index < 0)
				{
					throw new FormDirectorException("There is no TemplateImage with the given type in this list.");
				}

				return (TemplateImage)List[index];
			}
			set
			{
				// The string indexer can only replace an existing type, never add one. A missing
				// type throws.
				int index = GetIndexOfType(type);

				if (index < 0)
				{
					throw new FormDirectorException("There is no TemplateImage with the given type in this list.");
				}

				if (List[index] != value)
				{
					List[index] = value;
					hasChanged = true;
				}
			}
		}

		/// <summary>
		/// Add a TemplateImage to the end of the collection.
		/// </summary>
		public int Add(TemplateImage value)
		{
			// Add does not look for an image of the same type already in the collection.
			hasChanged = true;
			return List.Add(value);
		}

		/// <summary>
		/// Find a specific TemplateImage object in this collection.
		/// </summary>
		/// <param name="value">The TemplateImage object to look for.</param>
		/// <returns>The position in the list if found, otherwise -1.</returns>
		public int IndexOf(TemplateImage value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Insert a TemplateImage at the given location in the list.
		/// </summary>
		/// <param name="index">Index at which to insert image.</param>
		/// <param name="value">TemplateImage to insert.</param>
		public void Insert(int index, TemplateImage value)
		{
			hasChanged = true;
			List.Insert(index, value);
		}

		/// <summary>
		/// Remove a specific object reference from the collection.
		/// </summary>
		/// <param name="value">TemplateImage object to remove.</param>
		public void Remove(TemplateImage value)
		{
			hasChanged = true;
			List.Remove(value);
		}

		/// <summary>
		/// Tests to see if a specific TemplateImage object is in this collection.
		/// </summary>
		/// <param name="value">The TemplateImage to look for.</param>
		/// <returns>True if and only if the image is found in the list. Otherwise, false.</returns>
		public bool Contains(TemplateImage value)
		{
			return List.Contains(value);
		}

		internal void WriteToXml(WorkerHandle intworker)
		{
			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormTemplateImageCollection(intworker));
			foreach (TemplateImage image in this)
			{
				image.WriteToXml(intworker);
			}
			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormTemplateImageCollection(intworker));

			// Only the collection's own flag is cleared here; the images keep theirs, so
			// HasChanged can still return true.
			hasChanged = false;
		}

		internal void ReadFromXml(WorkerHandle intworker, string type, byte[] compressedImage, int length, int imgWidth, int imgHeight, float resX, float resY)
		{
			TemplateImage image = new TemplateImage(intworker);
			// Add sets the collection's flag, so it is cleared at the end so that reading does not
			// count as a change. The image's own flag is left as set by its setters.
			Add(image);
			image.ReadFromXml(type, compressedImage, length, imgWidth, imgHeight, resX, resY);

			hasChanged = false;
		}

		/// <summary>
		/// Obtain the index of the TemplateImage of a given type. Each specific type may only be
		/// represented once in this collection.
		/// </summary>
		/// <param name="type">The type of the template to look for.</param>
		/// <returns>-1 if no element in the array matches the given type. Otherwise, the
		/// collection index.</returns>
		public int GetIndexOfType(string type)
		{
			for (int index = 0; index < List.Count; index++)
			{
				// The match is ordinal and case-sensitive, and the first match wins, so with
				// duplicate types only the first is reachable by type.
				if (((TemplateImage)List[index]).Type == type)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Copies the elements of the TemplateImageCollection to an Array, starting
		/// at a particular Array index.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements
		/// copied from the TemplateImageCollection. The Array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(TemplateImage[] array, int index)
		{
			// Copying stops at the end of the array instead of throwing. With Count 3, array
			// length 4 and index 2, two elements are copied.
			for (int i = 0; i < this.Count && index + i < array.Length; i++)
			{
				array[i + index] = this[i];
			}
		}

		/// <summary>
		/// Returns a hash code computed from all members of this
		/// TemplateImageCollection.
		/// </summary>
		/// <returns>Hash code of this TemplateImageCollection computed from all members
		/// in this TemplateImageCollection.</returns>
		public override int GetHashCode()
		{
			// The result is Count + Σ(2i+1)×hash(i), so it depends on order. Two images with
			// hashes 10 and 20 give 2 + 1×10 + 3×20 = 72.
			int sum = Count;

			// Go through the collection backwards, summing the weighted
			// integer hashcode of each element in the collection.
			for (int i = Count - 1; i >= 0; i--)
			{
				if (this[i] != null)
				{
					// indices are indexed from 0 to Count-1. Instead of using exponents
					// to make the weight of each hashcode in each position unique,
					// the position is doubled and then the static value 1 is added.
					// This creates a set of integers being added in a unique
					// sequence result.
					sum += ((i * 2) + 1) * this[i].GetHashCode();
				}
			}

			return sum;
		}
	}
}
