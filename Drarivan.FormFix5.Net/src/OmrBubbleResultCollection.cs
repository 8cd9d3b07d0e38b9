using System.Collections;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Represents a collection of OmrBubbleResult objects.
    /// </summary>
	public class OmrBubbleResultCollection : CollectionBase
	{
        /// <summary>
        /// Creates a new instance of OmrBubbleResultCollection.
        /// </summary>
        public OmrBubbleResultCollection()
            : base()
        {
        }

        /// <summary>
        /// Represents an item at a specified index in the collection.
        /// </summary>
		public OmrBubbleResult this[int index]
		{
			// The cast assumes every stored item is an OmrBubbleResult, which the typed Add and
			// Insert keep true.
			get  { return( (OmrBubbleResult) List[index] ); }
			set { List[index] = value; }
		}

        /// <summary>
        /// Adds a new OmrBubbleResult object to the collection.
        /// </summary>
        /// <param name="value">An OmrBubbleResult object.</param>
        public int Add( OmrBubbleResult value )
        {
            // Returns the zero-based position the item was placed at, which equals the Count
            // before the call.
            return( List.Add( value ) );
        }

        /// <summary>
        /// Returns the numeric index of an OmrBubbleResult.
        /// </summary>
        /// <param name="value">The OmrBubbleResult being searched for.</param>
        public int IndexOf( OmrBubbleResult value )
        {
            return( List.IndexOf( value ) );
        }

        /// <summary>
        /// Inserts an OmrBubbleResult into the collection of OmrBubbleResult objects.
        /// </summary>
        /// <param name="index">The index in the collection to insert at.</param>
        /// <param name="value">The OmrBubbleResult being inserted.</param>
        public void Insert( int index, OmrBubbleResult value )
        {
            List.Insert( index, value );
        }

        /// <summary>
        /// Removes an OmrBubbleResult from the collection.
        /// </summary>
        /// <param name="value">The OmrBubbleResult being removed.</param>
        public void Remove( OmrBubbleResult value )
        {
            List.Remove( value );
        }

        /// <summary>
        /// Checks if the given OmrBubbleResult exists within the collection.
        /// </summary>
        /// <param name="value">The OmrBubbleResult being searched for.</param>
        public bool Contains( OmrBubbleResult value )
        {
            return( List.Contains( value ) );
        }

        /// <summary>
		/// Copies all the elements of the current collection to the specified instance of the OmrBubbleResult array.
        /// </summary>
        /// <param name="array">An array of type OmrBubbleResult.</param>
        /// <param name="index">The index of the collection to be copied.</param>
		public void CopyTo( OmrBubbleResult[] array, int index )
		{
			// index is the start position in the destination array, not in this collection.
			// Copying stops quietly once the array is full, so a short array gets only the leading
			// items and nothing is thrown. For example, 5 items copied into a 4-slot array at
			// index 2 fill slots 2 and 3 with items 0 and 1.
			for( int i = 0 ; i < this.Count && index + i < array.Length; i++ )
				array[i + index] = this[i];
		}
	}
}
