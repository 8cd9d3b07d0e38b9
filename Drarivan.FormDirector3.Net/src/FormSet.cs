using System;

namespace Drarivan.FormDirectorSdk
{
	/// <summary>
	/// The FormSet class contains a collection of form definitions. It is optional to group FormDefinition 
	/// objects in a FormSet, However, doing so makes it possible to include Operations that will be applied
	/// to all of the form definitions in a FormSet.
	/// FormSet is an <B>abstract</B> class. FormSet objects
	/// must not be created directly creating an instance of FormSet. Instead, they must be created
	/// by a valid FormSet implementation. For example, FormSetFile.
	/// </summary>
	public abstract class FormSet : IDisposable
	{
		private string name = "";
		private object tag;
		private bool hasChanged;
		private FormDefinitionCollection forms = new FormDefinitionCollection();
		private DataItem identification = new DataItem();
		private DataItemCollection operations = new DataItemCollection();
		private DataItemCollection otherDataItems = new DataItemCollection();

		/// <summary>
		/// Reads (or populates) a FormSet and all of its related data from the <B>derived</B> instance's
		/// data store.
		/// </summary>
		public abstract void Read();

		/// <summary>
		/// Writes a FormSet and all of its related data to the <B>derived</B> instance's data store.
		/// </summary>
		public abstract void Write();

		/// <summary>
		/// Creates a new FormDefinition in the <B>derived</B> instance's data store and automatically
		/// populates its external file location.
		/// </summary>
		/// <returns>An initialized FormDefinition object.</returns>
		public abstract FormDefinition CreateNewForm();

		/// <summary>
		/// Indicates whether the <B>derived</B> FormSet instance's data store is locked and cannot be changed.
		/// </summary>
		public abstract bool IsLocked { get; }

		/// <summary>
		/// Locks the <B>derived</B> FormSet instance's data store if possible.
		/// </summary>
		public abstract void Lock();

		/// <summary>
		/// Unlocks the <B>derived</B> FormSet instance's data store.
		/// </summary>
		public abstract void Unlock();

		/// <summary>
		/// Frees resources used by the <B>derived</B> and/or base classes.
		/// </summary>
		protected abstract void Dispose(bool disposing);

		/// <summary>
		/// FormSet constructor.
		/// </summary>
		protected FormSet()
		{
		}

		/// <summary>
		/// Indicates whether the FormSet instance or its nested objects have been changed since
		/// it was last written out or populated.
		/// </summary>
		public bool HasChanged
		{
			get
			{
				// A true result means either this set's own flag or one of its four nested parts
				// is set. The first set flag found ends the check.
				if (hasChanged == true)
				{
					return true;
				}
				if (forms.HasChanged == true)
				{
					return true;
				}
				if (identification.HasChanged == true)
				{
					return true;
				}
				if (operations.HasChanged == true)
				{
					return true;
				}
				if (otherDataItems.HasChanged == true)
				{
					return true;
				}
				return false;
			}
			set
			{
				// This is done to allow direct setting of this FormSet's changed flag to false. This
				// is done because there is no way to distinguish between when a form definition has
				// changed and when its contained objects have changed.
				hasChanged = value;
				// Setting true marks only this set's own flag, because the getter already reports
				// changes in nested parts.
				if (hasChanged == false)
				{
					forms.HasChanged = false;
					identification.HasChanged = false;
					operations.HasChanged = false;
					otherDataItems.HasChanged = false;
				}
			}
		}

		/// <summary>
		/// The name of the FormSet.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name != value)
				{
					// Only a real change marks the set, so assigning the same name again leaves
					// HasChanged as it was.
					hasChanged = true;
					name = value;
				}
			}
		}

		/// <summary>
		/// An generic object reference that is used to associate user data with the object.
		/// </summary>
		[System.Obsolete("Replaced by new UserTag property.")]
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				// Tag and UserTag share one field, and setting either one never marks the set as
				// changed.
				tag = value;
			}
		}

		/// <summary>
		/// A generic object reference that is used to associate user data with the object.
		/// </summary>
		public object UserTag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Collection of FormDefinition objects.
		/// </summary>
		public FormDefinitionCollection FormDefinitions
		{
			get
			{
				return forms;
			}
		}

		/// <summary>
		/// FormSet Identification object. Used to identify and correlate a FormSet to a particular
		/// project or task.
		/// </summary>
		public DataItem Identification
		{
			get
			{
				return identification;
			}
		}

		/// <summary>
		/// Collection of FormSet Operation objects. These objects are lightweight check boxes for various operations that 
		/// you plan to preform (i.e read for Captiva IndexRetrieval). 
		/// </summary>
		public DataItemCollection Operations
		{
			get
			{
				return operations;
			}
		}
		/// <summary>
		/// Collection of FormSet OtherDataItem objects. These objects represent Options passed from Forms Designer
		/// to your software (i.e. Output logging).
		/// </summary>
		public DataItemCollection OtherDataItems
		{
			get
			{
				return otherDataItems;
			}
		}

		/// <summary>
		/// The FormSet instance has a <B>derived</B> class that could potentially contain unmanaged memory and 
		/// has an implemented Finalize method because that <B>derived</B> class has a Finalize method.
		/// </summary>
		~FormSet()
		{
			// Only Dispose(false) runs from the finalizer; the form definitions are not touched
			// here, because they may already have been finalized.
			Dispose(false);
		}

		/// <summary>
		/// Release any resources obtained by this objects and any of its <B>derived</B> classes.
		/// </summary>
		public void Dispose()
		{
			// Disposed definitions remain in FormDefinitions; the collection is not cleared.
			foreach (FormDefinition formDefinition in FormDefinitions)
			{
				formDefinition.Dispose();
			}
			Dispose(true);
			// Called after cleanup so the finalizer does not run Dispose(false) a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// This method combines the hash codes of all of the objects maintained in this FormSet into one
		/// hash code value. The hash code can be used to determine if any contained objects have
		/// changed or if the entire form definition is identical to another.
		/// </summary>
		/// <returns>Hash code of this FormSet.</returns>
		public override int GetHashCode()
		{
			// Start with a sum made up of prime numbers and add to it as more data items are accumulated.
			int sum = GetPartialHashCode();
			CrcAccumulator accumulator = new CrcAccumulator();

			// Accumulate more data from name
			if (name != null)
			{
				// The sums below use unchecked int arithmetic, so overflow wraps instead of
				// throwing. The full hash is the partial hash plus name×13 plus otherDataItems×29.
				sum += (int)accumulator.Accumulate(name) * 13;
			}

			// Accumulate more data from other data items
			sum += otherDataItems.GetHashCode() * 29;

			// All done.
			return sum;
		}


		/// <summary>
		/// This method combines the hash codes of all of the objects maintained in this FormSet into one
		/// hash code value. The hash code can be used to determine if any contained objects have
		/// changed or if the entire form definition is identical to another.
		/// This is a partial hash code in that it does not include the hash code for
		/// meta data that does not impact the actual contents of the this FormSet object. That
		/// means the hash code will be affected by changes made to identification, operations,
		/// and forms, but WILL NOT be affected by changes made to the name or forms meta data.
		/// </summary>
		/// <returns>Partial hash code of this FormSet.</returns>
		public int GetPartialHashCode()
		{
			// Algorithm to combine the hash codes for each object maintained in the
			// form definition.
			// Sum = sum + (sum + 1) + (member_index) * (member_hash_code)
			int sum = 11;

			// Accumulate more data from F`orms hash code
			if (forms != null)
			{
				// The result is 11 + 17F + 19I + 23O. For example, with F=1, I=2 and O=3 the sum
				// is 11+17+38+69 = 135.
				sum += forms.GetPartialHashCode() * 17;
			}

			// Accumulate more data from Identification
			if (identification != null)
			{
				sum += identification.GetHashCode() * 19;
			}

			// Accumulate more data from Operations
			if (operations != null)
			{
				sum += operations.GetHashCode() * 23;
			}

			// All done.
			return sum;
		}

		/// <summary>
		/// This method combines the hash codes of all of the objects maintained in this FormSet into one
		/// hash code value. The hash code can be used to determine if any contained objects have
		/// changed or if the entire form definition is identical to another.
		/// This is a partial hash code that only includes the meta data portion
		/// of the FormSet object. That means the hash code will be affected by
		/// changes made to the name of the FormSet, but WILL NOT be affected by changes to
		/// to identification or operations data items.
		/// This hash code may be used to determine when a set of FormDefinition objects
		/// in a FormSet all represent forms that share the same layout and OCR characteristics.
		/// </summary>
		/// <returns>Template hash code of this FormSet.</returns>
		public int GetTemplateHashCode()
		{
			// When forms is null the result is 0. Otherwise it is 11 + 17T, so a template hash of
			// T=0 still gives 11.
			if (forms == null)
			{
				return 0;
			}

			// Algorithm to combine the hash codes for each object maintained in the
			// form definition.
			// Sum = sum + (sum + 1) + (member_index) * (member_hash_code)
			int sum = 11;

			// Accumulate more data from F`orms hash code
			if (forms != null)
			{
				sum += forms.GetTemplateHashCode() * 17;
			}

			// All done.
			return sum;
		}
	}
}
