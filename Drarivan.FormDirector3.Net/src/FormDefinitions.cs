using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Runtime.CompilerServices;

using System.Drawing.Imaging;

using Drarivan.FormDirectorSdk;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// A strongly typed collection of FormDefinition objects.
	/// </summary>
	public class FormDefinitionCollection: CollectionBase
	{
		#region Methods - Public

		#region Accessors

		/// <summary>
		/// Records edits to the list itself (add, insert, remove, replace). Changes inside an
		/// element are reported by that element's own HasChanged.
		/// </summary>
		private bool hasChanged = false;

		/// <summary>
		/// Specifies whether this collection has changed.
		/// </summary>
		public bool HasChanged
		{
			// True if the list was edited or any element reports a change. The first changed
			// element ends the scan.
			get
			{
                if (hasChanged)
                    return true;

				foreach (FormDefinition formDefinition in this)
				{
                    if(formDefinition.HasChanged)
                        return true;
				}

				return false;
			}
            // Only false is passed down, so clearing marks every element unchanged. Setting true
            // flags just this list and leaves the elements as they are.
            set
            {
                hasChanged = value;
                if (hasChanged==false)
                {
                    foreach (FormDefinition formDefinition in this)
				    {
                        formDefinition.HasChanged = value;
				    }
                }
            }
		}

		/// <summary>
		/// Gets/Sets an element of this collection.
		/// </summary>
		public FormDefinition this[string name]
		{
			get
			{
                // Lookup is by exact, case-sensitive name and returns the first match. With
                // duplicate names, the later ones cannot be reached through this indexer.
                int index = GetIndexOfName(name);
                if (index < 0)
                    throw (new FormDirectorException("There is no form with the given name in this list."));
				return (FormDefinition) List[index];
			}
			set
			{
                int index = GetIndexOfName(name);
                if (index < 0)
                    throw (new FormDirectorException("There is no form with the given name in this list."));
                // Assigning the element already in that slot does not mark the collection changed.
                if (List[index] != value)
                {
				    List[index] = value;
				    hasChanged = true;
                }
			}
		}

		/// <summary>
		/// Gets/Sets an element of this collection.
		/// </summary>
		public FormDefinition this[int index]
		{
			get
			{
				return (FormDefinition) List[index];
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

		#endregion Accessors


		#region List Mutators

		/// <summary>
		/// Adds a new element to the end of the collection.
		/// </summary>
		/// <param name="value">The new element.</param>
		/// <returns>The index of the element inside the collection.</returns>
		public int Add(FormDefinition value)
		{
			// The flag is set before the add, so it stays set even if List.Add throws.
			// CollectionBase rejects a null value with ArgumentNullException.
			hasChanged = true;
			return List.Add(value);
		}

		/// <summary>
		/// Determines the index of a specific element in the collection
		/// </summary>
		/// <param name="value">The element to find.</param>
		/// <returns>The index of the element inside the collection.</returns>
		public int IndexOf(FormDefinition value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts a new element into the collection at the specified position.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert the new item.</param>
		/// <param name="value">The new element.</param>
		public void Insert(int index, FormDefinition value)
		{
			hasChanged = true;
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes an element from the collection. This method modifies the array created by ToArray.
		/// </summary>
		/// <param name="value">The element to remove from the collection.</param>
		public void Remove(FormDefinition value)
		{
			// Marks the collection changed before the remove, so the flag is set even when value
			// was not in the list.
			hasChanged = true;
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether an element is in the collection. This method performs a linear search; therefore, the average execution time is proportional to the size of the array. This method determines equality by using Object.Equals.
		/// </summary>
		/// <param name="value">The element to search for.</param>
		/// <returns>true if the element is found in the collection; otherwise, false.</returns>
		public bool Contains(FormDefinition value)
		{
			return List.Contains(value);
		}

        /// <summary>
        /// Searches for an item with the given name. 
        /// </summary>
        /// <param name="name">The name of the item to search for.</param>
        /// <returns>The zero-based index at which the item was found, if found. -1 if the item could not be found.</returns>
        public int GetIndexOfName(string name)
        {
            // Linear scan from index 0. A null name matches an element whose Name is null.
            for (int index = 0; index < List.Count; index++)
            {
                if (((FormDefinition)List[index]).Name == name)
                    return index;
            }

            return -1;
        }

		#endregion List Mutators


		/// <summary>
		/// Copies the entire collection into an existing array at a specified location within the array.
		/// </summary>
		/// <param name="array">The destination array to copy this collection into.</param>
		/// <param name="index">The zero-based index in array at which to begin copying.</param>
		public void CopyTo(FormDefinition[] array, int index)
		{
			// Copies only as many elements as fit after index and drops the rest without an
			// exception. For example, 5 elements into an array of length 4 at index 2 copies
			// elements 0 and 1.
			for(int i = 0; (i < this.Count) && (index + i < array.Length); ++i)
			{
				array[i + index] = this[i];
			}
		}
		#endregion Methods - Public

        #region Hash

        /// <summary>
        /// Each element's hash is weighted by an odd factor from its position, so order matters.
        /// Hashes 5 and 7 give 2 + 1*5 + 3*7 = 28; swapped, they give 2 + 1*7 + 3*5 = 24. Null
        /// elements add nothing but still count in Count.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Count;

            for (int i = Count-1; i >=0; i--)
            {
                if(this[i]!=null)
                    hash += (i*2+1)*this[i].GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Same weighting as GetHashCode, but over each element's partial hash, which leaves out
        /// the form name and its other data items.
        /// </summary>
        public int GetPartialHashCode()
        {
            int hash = Count;

            for (int i = Count-1; i >=0; i--)
            {
                if(this[i]!=null)
                    hash += (i*2+1)*this[i].GetPartialHashCode();
            }
            return hash;
        }

        public int GetTemplateHashCode()
        {
            // An empty collection hashes to 0. A non-empty one starts from Count, like the other
            // hashes.
            const int addToEmpty = 0;
            if(Count==0)
                return addToEmpty;

            int hash = Count;

            for (int i = Count-1; i >=0; i--)
            {
                if(this[i]!=null)
                    hash += (i*2+1)*this[i].GetTemplateHashCode();
            }
            return hash;
        }
        #endregion
	}

    /// <summary>
    /// An abstract base class for form definitions. Derived classes handle various filetypes and streams.
    /// </summary>
    public abstract class FormDefinition: IDisposable
    {
        /// <summary>
        /// Backing store for both Tag and UserTag, so the two properties always read and write the
        /// same object.
        /// </summary>
        private object tag = null;
        private string name = String.Empty;
        private FieldCollection fields = new FieldCollection();
        private TemplateImageCollection templateImages = new TemplateImageCollection();
        private DataItemCollection operations = new DataItemCollection();
        private DataItemCollection otherDataItems = new DataItemCollection();
        /// <summary>
        /// Only a change of Name sets this flag. Edits in the four collections are found through
        /// their own HasChanged.
        /// </summary>
        private bool hasChanged = false;

        #region Constructors and Finalizers

        /// <summary>
        /// Initializes a new instance of a derived form definition class.
        /// </summary>
        protected FormDefinition()
        {}

        #endregion

        #region Methods - Public

        /// <summary>
        /// Specifies whether this form definition or any contained subcomponent has changed.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                // Checks its own flag, then fields, template images, operations and other data
                // items. Any one of them makes the form changed.
                if(hasChanged)
                    return true;
                if(fields.HasChanged)
                    return true;
                if(templateImages.HasChanged)
                    return true;
                if(operations.HasChanged)
                    return true;
                if(otherDataItems.HasChanged)
                    return true;
                return false;
            }
            set
            {
                // Setting false clears all four collections as well. Setting true marks only the
                // form itself.
                hasChanged = value;
                if(hasChanged==false)
                {
                    fields.HasChanged=false;
                    templateImages.HasChanged=false;
                    operations.HasChanged=false;
                    otherDataItems.HasChanged=false;
                }
            }
        }

        /// <summary>
        /// The form set name for this set of forms.
        /// </summary>
        public string Name
        {
            get {return this.name;}
            set 
            {
                // Assigning the current name does not mark the form changed.
                if(name!=value)
                {
                    hasChanged = true;
                    name = value;
                }
            }
        }

        /// <summary>
        /// Free for use by you, this member is not used by the Form Director SDK.
		/// 
		/// <para>Note: The Tag property is replaced by the new UserTag property, and will be removed in a future release.</para>
		/// 
		/// <para><see cref="UserTag"/></para>
        /// </summary>
		/// 
		[Obsolete("Replaced by new UserTag property.")]
        public object Tag
        {
            get {return this.tag;}
            set {this.tag = value;}
        }

		/// <summary>
		/// This form definition's User Tag.  This object may contain anything useful: a pointer, reference, 
		/// integer, value type, or other.  This property is independent of the SDK and may be set 
		/// to anything.
		/// </summary>
		public object UserTag
		{
			get {return this.tag;}
			set {this.tag = value;}
		}

        #endregion Methods - Public

        #region Destructor

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        ~FormDefinition()
        {
            Dispose(false);
        }

        /// <summary>
        /// Execute cleanup and release resources.
        /// </summary>
        public void Dispose()
        {
            // Template images are disposed here, before the derived cleanup. The finalizer path
            // calls only Dispose(false) and does not dispose them.
            foreach (TemplateImage image in TemplateImages)
            {
                image.Dispose();
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources held by the derived class.
        /// </summary>
        /// <param name="disposing">Passed on from Dispose function. Using true clears managed content; false does not.</param>
        protected abstract void Dispose(bool disposing);

        #endregion

        #region Operations

        /// <summary>
        /// Populates the Name, Fields, TemplateImages, Operations and OtherDataItems properties by reading a form definition out of the source.
        /// </summary>
        public abstract void Read();

        /// <summary>
        /// Writes the current Form Definition data to the specified destination. Destination 
        /// depends on the derivation of the object. Some types are read-only and will 
        /// throw an exception to indicate this. 
        /// </summary>
        public abstract void Write();

        #endregion

        #region Fields

        /// <summary>
        /// A collection of Field objects; each mapping to the fields defined in the current form definition. This
        /// member is populated by calling Read on the derived class.
        /// </summary>
        public FieldCollection Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// A collection of template images stored in the form definition.
        /// </summary>
        public TemplateImageCollection TemplateImages
        {
            get { return templateImages; }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Specifies whether the definition file is set to read-only.
        /// </summary>
        /// <remarks>A FormDefinition always starts out not locked at the beginning of its life-cycle.
        /// To obtain a lock, the IsLocked property should be checked. If it is true that means it is already locked 
        /// and any calls to Lock will fail. To try and obtain a lock use the Lock method. This will be 
        /// true for every form definition object that provided it was in the FormsSet that was Locked.
        /// </remarks>
        public abstract bool IsLocked { get;}

        /// <summary>
        /// Locks the name and definition file read-only.
        /// </summary>
        public abstract void Lock();

        /// <summary>
        /// Unlocks the name and definition file for read-write access.
        /// </summary>
        public abstract void Unlock();

        #endregion
 
        #region Data Item Collection

        /// <summary>
        /// A collection of FormOperations contained in the definition file
        /// </summary>
        public DataItemCollection Operations
        {
            get { return operations; }
        }

        /// <summary>
        /// A collection of DataItems that are specific to a particular form definition.
        /// </summary>
        public DataItemCollection OtherDataItems
        {
            get { return otherDataItems; }
        }

        #endregion

        #region Hash

        /// <summary>
        /// The value follows the current content, so it changes whenever the name or any collection
        /// changes. Each part is scaled by a different prime (13 to 29) and added to a base of 11.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 11;
            if(name!=null)
                hash += (int)(new CrcAccumulator().Accumulate(name)*13);
            if(fields!=null)
                hash += fields.GetHashCode()*17;
            if(templateImages!=null)
                hash += templateImages.GetHashCode()*19;
            if(operations!=null)
                hash += operations.GetHashCode()*23;
            hash += otherDataItems.GetHashCode()*29;
            return hash;
        }

        /// <summary>
        /// Leaves out the name and other data items, and uses the fields' partial hashes. Renaming
        /// the form or editing those items leaves this value unchanged.
        /// </summary>
        public int GetPartialHashCode()
        {
            int hash = 11;
            if(fields!=null)
                hash += fields.GetPartialHashCode()*17;
            if(templateImages!=null)
                hash += templateImages.GetHashCode()*19;
            if(operations!=null)
                hash += operations.GetHashCode()*23;
            return hash;
        }

        /// <summary>
        /// Depends only on the template images. Two forms with the same images give the same value
        /// whatever their name or fields.
        /// </summary>
        public int GetTemplateHashCode()
        {
            if(templateImages==null)
                return 0;
            int hash = 11;
            if(templateImages!=null)
                hash += templateImages.GetHashCode()*19;
            return hash;
        }
        #endregion

    }//end class FormDefinition
}
