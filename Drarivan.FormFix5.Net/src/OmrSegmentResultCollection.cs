using System.Collections;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// This class represents a collection of OmrSegmentResult objects.
    /// </summary>
	public class OmrSegmentResultCollection : CollectionBase
	{
        /// <summary>
        /// Constructor for the class.
        /// </summary>
        public OmrSegmentResultCollection() 
            : base() 
        { 
        }

        /// <summary>
        /// Represents an item at a specified index in the collection.
        /// </summary>
		public OmrSegmentResult this[int index]
		{
			// The cast assumes every stored item is an OmrSegmentResult, which the typed Add and
			// Insert keep true.
			get  { return( (OmrSegmentResult) List[index] ); }
			set { List[index] = value; }
		}

        /// <summary>
        /// Adds a new OmrSegmentResult object to the collection.
        /// </summary>
        /// <param name="value">An OmrSegmentResult object.</param>
        public int Add( OmrSegmentResult value )
        {
            // Returns the zero-based position of the new item. FillResult adds segments in read
            // order, so that position follows the read direction, not the worker index.
            return( List.Add( value ) );
        }

        /// <summary>
        /// Returns the numeric index of an OmrSegmentResult.
        /// </summary>
        /// <param name="value">The OmrSegmentResult being searched for.</param>
        public int IndexOf( OmrSegmentResult value )
        {
            return( List.IndexOf( value ) );
        }

        /// <summary>
        /// Inserts an OmrSegmentResult into the collection of OmrSegmentResult objects.
        /// </summary>
        /// <param name="index">The index in the collection to insert at.</param>
        /// <param name="value">The OmrSegmentResult being inserted.</param>
        public void Insert( int index, OmrSegmentResult value )
        {
            List.Insert( index, value );
        }

        /// <summary>
        /// Removes an OmrSegmentResult from the collection.
        /// </summary>
        /// <param name="value">The OmrSegmentResult being removed.</param>
        public void Remove( OmrSegmentResult value )
        {
            List.Remove( value );
        }

        /// <summary>
        /// Checks if the given OmrSegmentResult exists within the collection.
        /// </summary>
        /// <param name="value">The OmrSegmentResult being searched for.</param>
        public bool Contains( OmrSegmentResult value )
        {
            return( List.Contains( value ) );
        }

        /// <summary>
		/// Copies all the elements of the current collection to the specified instance of the OmrSegmentResult array.
        /// </summary>
        /// <param name="array">An array of type OmrSegmentResult.</param>
        /// <param name="index">The index of the collection to be copied.</param>
		public void CopyTo( OmrSegmentResult[] array, int index )
		{
			// index is the start position in the destination array, not in this collection.
			// Copying stops quietly once the array is full, so a short array receives only the
			// leading segments and nothing is thrown.
			for( int i = 0 ; i < this.Count && index + i < array.Length; i++ )
				array[i + index] = this[i];
		}
	}
}
