using System.Collections;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Represents a collection of OmrSegmentModel objects.
    /// </summary>
	public class OmrSegmentModelCollection : CollectionBase
	{
        /// <summary>
        /// Creates a new instance of OmrSegmentModelCollection.
        /// </summary>
        public OmrSegmentModelCollection()
            : base()
        {
        }

        /// <summary>
        /// Represents an item at a specified index in the collection.
        /// </summary>
		public OmrSegmentModel this[int index]
		{
			// The cast assumes every stored item is an OmrSegmentModel, which the typed Add and
			// Insert keep true.
			get  { return( (OmrSegmentModel) List[index] ); }
			set { List[index] = value; }
		}

        /// <summary>
        /// Adds a new OmrSegmentModel object to the collection.
        /// </summary>
        /// <param name="value">An OmrSegmentModel object.</param>
        public int Add( OmrSegmentModel value )
        {
            // Returns the zero-based position the item was placed at, which equals the Count
            // before the call.
            return( List.Add( value ) );
        }

        /// <summary>
        /// Returns the numeric index of an OmrSegmentModel.
        /// </summary>
        /// <param name="value">The OmrSegmentModel being searched for.</param>
        public int IndexOf( OmrSegmentModel value )
        {
            return( List.IndexOf( value ) );
        }

        /// <summary>
        /// Inserts an OmrSegmentModel into the collection of OmrSegmentModel objects.
        /// </summary>
        /// <param name="index">The index in the collection to insert at.</param>
        /// <param name="value">The OmrSegmentModel being inserted.</param>
        public void Insert( int index, OmrSegmentModel value )
        {
            // Inserting at Count appends, which GetWorkerSegmentBubbleData relies on when it
            // refills segments in index order.
            List.Insert( index, value );
        }

        /// <summary>
        /// Removes an OmrSegmentModel from the collection.
        /// </summary>
        /// <param name="value">The OmrSegmentModel being removed.</param>
        public void Remove( OmrSegmentModel value )
        {
            List.Remove( value );
        }

        /// <summary>
        /// Checks if the given OmrSegmentModel exists within the collection.
        /// </summary>
        /// <param name="value">The OmrSegmentModel being searched for.</param>
        public bool Contains( OmrSegmentModel value )
        {
            return( List.Contains( value ) );
        }

        /// <summary>
		/// Copies all the elements of the current collection to the specified instance of the OmrSegmentModel array.
        /// </summary>
        /// <param name="array">An array of type OmrSegmentModel.</param>
        /// <param name="index">The index of the collection to be copied.</param>
		public void CopyTo( OmrSegmentModel[] array, int index )
		{
			// index is the start position in the destination array. Copying stops quietly once the
			// array is full, so 3 items copied into a 3-slot array at index 1 fill slots 1 and 2
			// with items 0 and 1, and nothing is thrown.
			for( int i = 0 ; i < this.Count && index + i < array.Length; i++ )
				array[i + index] = this[i];
		}
	}
}
