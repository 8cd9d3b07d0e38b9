using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Drarivan.FormDirectorSdk;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// A field of a form definition: a named region of the form together with its construction,
	/// operations and other data items.
	/// </summary>
	public class Field
	{
		private object tag = null;
		private bool hasChanged = false;
		/// <summary>
		/// Snapshot of location taken at the last reset of HasChanged. The field counts as changed
		/// while location differs from it.
		/// </summary>
		private Rectangle unchangedLocation = new Rectangle(0, 0, 0, 0);
		private string name = String.Empty;
		private Rectangle location = new Rectangle(0, 0, 0, 0);
		private DataItem construction = new DataItem();
		private DataItemCollection operations = new DataItemCollection();
		private DataItemCollection otherDataItems = new DataItemCollection();

		public Field() {}

		#region Accessors

		/// <summary>
		/// Specifies whether this field or any contained subcomponent has changed.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				if(hasChanged)
					return true;
				if(construction.HasChanged)
					return true;
				if(operations.HasChanged)
					return true;
				if(otherDataItems.HasChanged)
					return true;
				// Moving a field and moving it back counts as unchanged, because only the current
				// location is compared to the snapshot.
				if(!unchangedLocation.Equals(location))
					return true;
				return false;
			}
			set
			{
				// Setting false takes a new location snapshot and clears the construction,
				// operations and other data items. Setting true marks only this field.
				hasChanged = value;
				if(hasChanged==false)
				{
					unchangedLocation = location;
					construction.HasChanged = false;
					operations.HasChanged = false;
					otherDataItems.HasChanged = false;
				}
			}
		}

		/// <summary>
		/// The name of this field.
		/// </summary>
		public string Name
		{
			get {return this.name;}
			set
			{
				// Assigning the current name does not mark the field changed.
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
		/// <para>Note: The Tag property is replaced by the new UserTag property.</para>
		/// 
		/// <para><see cref="UserTag"/></para>
		/// </summary>
		[Obsolete("Replaced by new UserTag property.")]
		public object Tag
		{
			get {return this.tag;}
			set {this.tag = value;}
		}

		/// <summary>
		/// This field's User Tag. This object may contain anything useful and is not used by the SDK.
		/// </summary>
		public object UserTag
		{
			// Shares its backing field with Tag.
			get {return this.tag;}
			set {this.tag = value;}
		}

		/// <summary>
		/// The region of the form covered by this field. No coordinate or dimension may be negative.
		/// </summary>
		public Rectangle Location
		{
			get {return location;}
			set
			{
				// Zero width or height is accepted here, but the clip methods reject it. The
				// setter does not touch hasChanged; a move shows up through the location snapshot.
				if(value.X < 0)
					throw new ArgumentOutOfRangeException("value.X");
				if(value.Y < 0)
					throw new ArgumentOutOfRangeException("value.Y");
				if(value.Width < 0)
					throw new ArgumentOutOfRangeException("value.Width");
				if(value.Height < 0)
					throw new ArgumentOutOfRangeException("value.Height");
				location = value;
			}
		}

		/// <summary>
		/// The data item describing how this field is constructed.
		/// </summary>
		public DataItem Construction
		{
			get {return construction;}
		}

		/// <summary>
		/// A collection of operations defined for this field.
		/// </summary>
		public DataItemCollection Operations
		{
			get {return operations;}
		}

		/// <summary>
		/// A collection of DataItems that are specific to this field.
		/// </summary>
		public DataItemCollection OtherDataItems
		{
			get {return otherDataItems;}
		}

		#endregion Accessors

		#region Methods - Internal

		internal void WriteToXml(WorkerHandle worker)
		{
			// Write order mirrors the file nesting: the field header with its rectangle,
			// construction, operations, other data items, then the end marker.
			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormField(worker, Name, Location.X, Location.Y, Location.Width, Location.Height));
			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormFieldConstruction(worker, Construction.Type, Construction.RawContent));

			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormFieldOperationCollection(worker));
			foreach (DataItem item in Operations)
			{
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormFieldOperation(worker, item.Type, item.RawContent));
			}
			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormFieldOperationCollection(worker));

			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormFieldOtherDataItemCollection(worker));
			foreach (DataItem item in OtherDataItems)
			{
				ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerWriteFormFieldOtherDataItem(worker, item.Type, item.RawContent));
			}
			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormFieldOtherDataItemCollection(worker));

			ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormField(worker));
			// Reached only when every write call returned. Clears this field's flags and takes a
			// new location snapshot.
			HasChanged = false;
		}

		internal void ReadFromXml(string fName, int fX, int fY, int fWidth, int fHeight)
		{
			// Values from the file go into location directly, without the Location setter's
			// checks. Negative or empty regions are first rejected by CheckClipRectangle when
			// clipping.
			Name = fName;
			location.X = fX;
			location.Y = fY;
			location.Width = fWidth;
			location.Height = fHeight;
			// Clears the change caused by setting Name and makes the read location the snapshot.
			HasChanged = false;
		}

		#endregion Methods - Internal

		#region Clipping

		private void CheckClipRectangle()
		{
			// X and Y must be at least 0, and Width and Height at least 1. For example, (10, 20,
			// 0, 50) is rejected. The far edges are not checked against the image here.
			if (Location.X < 0 || Location.Y < 0 || Location.Width <= 0 || Location.Height <= 0)
				throw new FormDirectorException("The clip rectangle is invalid. Use the Location property of this object to specify a clipping region.");
		}

		/// <summary>
		/// Crops the region of this field out of the given image.
		/// </summary>
		public Image ClipImage(FormDirector workspace, Image fullImage)
		{
			// fullImage must be a Bitmap; any other Image type fails the cast with
			// InvalidCastException.
			return ClipBitmap(workspace, (Bitmap)fullImage);
		}

		/// <summary>
		/// Crops the region of this field out of the given bitmap.
		/// </summary>
		public Bitmap ClipBitmap(FormDirector workspace, Bitmap fullImage)
		{
			if (workspace == null)
				throw new ArgumentNullException("workspace", "The FormDirector object must be initialized");

			CheckClipRectangle();

			BitmapInfo bitmapInfo = FormDirector.GetBitmapInfo(fullImage);
			// The palette is passed along so indexed images keep their colours in the crop.
			RGBQUAD[] colorTable = FormDirector.TranslateToGDIColorTable(fullImage.Palette);
			IntPtr hbitmap = IntPtr.Zero;

			int error = WorkerImports.WorkerGetCropRectangleFromImage(workspace.Worker, ref bitmapInfo, colorTable, ref hbitmap, Location.X, Location.Y, Location.Width, Location.Height);
			Marshal.FreeHGlobal(bitmapInfo.buf);
			if (error != 0)
				ErrorHandler.HandleFormDirectorError(error);

			Bitmap clipped = null;
			if (hbitmap != IntPtr.Zero)
			{
				// Image.FromHbitmap makes a managed copy, so the GDI bitmap is deleted right
				// after. The copy does not carry the source resolution, which is set again here.
				clipped = Image.FromHbitmap(hbitmap);
				clipped.SetResolution(fullImage.HorizontalResolution, fullImage.VerticalResolution);
				FormDirector.DeleteObject(hbitmap);
			}
			// Null when the native call produced no bitmap and reported no error.
			return clipped;
		}

		/// <summary>
		/// Crops the region of this field out of the given HBITMAP and returns a new HBITMAP.
		/// </summary>
		public IntPtr ClipHbitmap(FormDirector workspace, IntPtr fullImageHbitmap)
		{
			if (workspace == null)
				throw new ArgumentNullException("workspace", "The FormDirector object must be initialized");

			CheckClipRectangle();

			IntPtr clipped = IntPtr.Zero;
			// The cropped HBITMAP is handed to the caller without being freed here. ClipBitmap
			// frees its equivalent handle with DeleteObject.
			int error = WorkerImports.WorkerGetCropRectangleFromHbitmap(workspace.Worker, fullImageHbitmap, ref clipped, Location.X, Location.Y, Location.Width, Location.Height);
			if (error != 0)
				ErrorHandler.HandleFormDirectorError(error);

			return clipped;
		}

		/// <summary>
		/// Crops the region of this field out of the given HDIB and returns a new HDIB.
		/// </summary>
		public IntPtr ClipHdib(FormDirector workspace, IntPtr fullImageHdib)
		{
			if (workspace == null)
				throw new ArgumentNullException("workspace", "The FormDirector object must be initialized");

			CheckClipRectangle();

			IntPtr clipped = IntPtr.Zero;
			// The cropped HDIB is handed to the caller without being freed here.
			int error = WorkerImports.WorkerGetCropRectangleFromHdib(workspace.Worker, fullImageHdib, ref clipped, Location.X, Location.Y, Location.Width, Location.Height);
			if (error != 0)
				ErrorHandler.HandleFormDirectorError(error);

			return clipped;
		}

		#endregion Clipping

		#region Hash

		public override int GetHashCode()
		{
			// The full hash adds the name and other data items to the partial hash, which covers
			// only location, construction and operations.
			int hash = GetPartialHashCode();
			if(name!=null)
				hash += (int)new CrcAccumulator().Accumulate(name)*13;
			hash += otherDataItems.GetHashCode()*29;
			return hash;
		}

		public int GetPartialHashCode()
		{
			int hash = 11;
			// Uses Rectangle's value hash, so moving the field changes both hashes.
			hash += location.GetHashCode()*17;
			if(construction!=null)
				hash += construction.GetHashCode()*19;
			if(operations!=null)
				hash += operations.GetHashCode()*23;
			return hash;
		}

		#endregion
	}

	/// <summary>
	/// A strongly typed collection that contains an ArrayList of Field objects.
	/// </summary>
	public class FieldCollection: System.Collections.CollectionBase
	{
	//
    // Constructors
    //
    public FieldCollection() {}

    //
    // Methods - Public
    //
    #region Methods - Public

    #region Accessors

    private bool hasChanged = false;

    /// <summary>
    /// Specifies whether the underlying list of this collection has changed.
    /// </summary>
    public bool HasChanged
    {
        get 
        {
            if(hasChanged)
                return true;

            // True if the list was edited or any field reports a change, including a moved field.
            foreach (Field field in this)
            {
                if (field.HasChanged)
                    return true;
            }

            return false;
        }
        set
        {
            // Only false is passed down to the fields; true marks just this list.
            hasChanged = value;
            if(hasChanged==false)
            {
                foreach (Field field in this)
                {
                    field.HasChanged = false;
                }
            }
        }
    }

    /// <summary>
    /// Gets/Sets an element of this collection.
    /// </summary>
    public Field this[int index]
    {
        get
        {
            return (Field) List[index];
        }
        set
        {
            // Assigning the element already in that slot does not mark the collection changed.
            if(List[index]!=value)
            {
                List[index] = value;
                hasChanged = true;
            }
        }
    }

    /// <summary>
    /// Gets/Sets an element of this collection.
    /// </summary>
    public Field this[string name]
    {
        get
        {
            // Exact, case-sensitive match. With several fields of the same name, the first is
            // returned.
            int index = GetIndexOfName(name);
            if (index < 0)
                throw (new FormDirectorException("There is no field with the given name in this list."));
            
            return (Field) List[index];
        }
        set
        {
            int index = GetIndexOfName(name);
            if (index < 0)
                throw (new FormDirectorException("There is no field with the given name in this list."));

            if(List[index] != value)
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
    public int Add(Field value)
    {
        // The flag is set before the add, so it stays set even if List.Add throws, as it does for
        // null.
        hasChanged = true;
        
        return List.Add(value);
    }

    /// <summary>
        /// Determines the index of a specific element in the collection
    /// </summary>
        /// <param name="value">The element to find.</param>
    /// <returns>The index of the element inside the collection.</returns>
    public int IndexOf(Field value)
    {
        return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts a new element into the collection at the specified position.
    /// </summary>
    /// <param name="index">The zero-based index at which to insert the new item.</param>
    /// <param name="value">The new element.</param>
    public void Insert(int index, Field value)
    {
        hasChanged = true;

        List.Insert(index, value);
    }

    /// <summary>
    /// Removes an element from the collection. This method modifies the existing array created by ToArray.
    /// </summary>
    /// <param name="value">The element to remove from the collection.</param>
    public void Remove(Field value)
    {
        // Marks the collection changed before the remove, so the flag is set even if value was not
        // found.
        hasChanged = true;
        
        List.Remove(value);
    }

    /// <summary>
    /// Determines whether an element is in the collection. This method performs a linear search; therefore, the average execution time is proportional to the size of the array. This method determines equality by using Object.Equals.
    /// </summary>
    /// <param name="value">The element to search for.</param>
    /// <returns>true if the element is found in the collection; otherwise, false.</returns>
    public bool Contains(Field value)
    {
        // If value is not in CollectionBase, Contains will return false.
        return List.Contains(value);
    }

    /// <summary>
    /// Searches for an item with the given name. 
    /// </summary>
    /// <param name="name">The name of the item to search for.</param>
    /// <returns>The zero-based index at which the item was found, if found. -1 if the item could not be found.</returns>
    public int GetIndexOfName(string name)
    {
        for (int i = 0; i < List.Count; i++)
        {
            if (((Field)List[i]).Name == name)
                return i;
        }

        return -1;
    }

        #endregion List Mutators

    // Copies the entire collection into an existing array at a specified location within the array.
    // array = The destination array to copy this collection into.
    // index = The zero-based index in array at which to begin copying.
    //
    /// <summary>
    /// Copies the entire collection into an existing array at a specified location within the array.
    /// </summary>
    /// <param name="array">The destination array to copy this collection into.</param>
    /// <param name="index">The zero-based index in array at which to begin copying.</param>
    public void CopyTo(Field[] array, int index)
    {
        // Stops when the array is full without an exception. For example, 3 fields into an array
        // of length 2 at index 1 copies only field 0.
        for(int i = 0; (i < this.Count) && (index + i < array.Length); ++i)
        {
            array[i + index] = this[i];
        }
    }

    #endregion Methods - Public

    #region Methods - Internal

    internal void WriteToXml(WorkerHandle intworker)
    {
        // Each field's WriteToXml clears that field's flags. The collection's own flag is left for
        // the caller to clear.
        ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerBeginFormFieldCollection(intworker));
          foreach (Field field in this)
        {
              field.WriteToXml(intworker);
        }
          ErrorHandler.HandleFormDirectorError(WorkerImports.WorkerEndFormFieldCollection(intworker));
       }

    internal int ReadFromXml(WorkerHandle intworker, string fName, int fX, int fY, int fWidth, int fHeight)
    {
        Field field = new Field();
        field.ReadFromXml(fName, fX, fY, fWidth, fHeight);
        // The index from Add is the field id the worker uses in that field's later callbacks. It
        // matches only if the collection was empty when reading began.
        int fieldId = this.Add(field);
        return fieldId;
    }

    #endregion Methods - Internal

    #region Hash

    public override int GetHashCode()
    {
       // Weighted by position like the form collection: with field hashes 5 and 7, the result is 2
       // + 1*5 + 3*7 = 28.
       int hash = Count;

       for (int i = Count-1; i >=0; i--)
       {
          if(this[i]!=null)
          hash += ((i*2)+1)*this[i].GetHashCode();
       }

       return hash;
    }

        public int GetPartialHashCode()
        {
            // Same weighting over each field's partial hash, which leaves out the name and other
            // data items.
            int hash = Count;

            for (int i = Count-1; i >=0; i--)
            {
                if(this[i]!=null)
                    hash += (i*2+1)*this[i].GetPartialHashCode();
            }
            return hash;
        }

        #endregion
    }
}
