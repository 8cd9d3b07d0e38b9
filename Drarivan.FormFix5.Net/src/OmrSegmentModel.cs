namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Represents a segment of an OMR field and the bubbles it holds.
    /// </summary>
    public class OmrSegmentModel
    {
        /// <summary>
        /// Each segment owns its bubble list. SetWorkerSegmentBubbleData sends every segment with
        /// the bubble count of the first one.
        /// </summary>
        private readonly OmrBubbleModelCollection m_Bubbles = new OmrBubbleModelCollection();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OmrSegmentModel()
        {
        }

        /// <summary>
        /// The bubbles associated with this OmrSegmentModel segment.
        /// </summary>
        public OmrBubbleModelCollection Bubbles
        {
            get { return m_Bubbles; }
        }
    }
}
