using System.Collections.Specialized;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Represents an segment within an OmrProcessor's analysis.
    /// </summary>
    public class OmrSegmentResult
    {
        #region Internal data members
        /// <summary>
        /// Text and confidence are fixed by the constructor, and no setter exists.
        /// </summary>
        private string m_strResult;
        private int m_iConfidence;
        private readonly OmrBubbleResultCollection m_collectionBubbles = new OmrBubbleResultCollection();
        private readonly StringCollection m_collectionMultiMarkValues = new StringCollection();
        #endregion

        /// <summary>
        /// Internal constructor so that it can only be created within the assembly.
        /// </summary>
        internal OmrSegmentResult(string strResult, int iConfidence, string[] arrayMultiMarkValues)
        {
            m_strResult = strResult;
            m_iConfidence = iConfidence;
            // arrayMultiMarkValues must not be null. FillResult passes an empty array when there
            // are no mark values. The strings are copied, so later changes to the array do not
            // reach this result.
            for (int i = 0; i < arrayMultiMarkValues.GetLength(0); i++)
            {
                m_collectionMultiMarkValues.Add(arrayMultiMarkValues[i]);
            }
        }

        /// <summary>
        /// Gets the text value of the result.
        /// </summary>
        public string Text
        {
            get { return m_strResult; }
        }

        /// <summary>
        ///  Gets the confidence level of the result. This is between 0 and 100.
        /// </summary>
        public int Confidence
        {
            get { return m_iConfidence; }
        }


        /// <summary>
        /// Gets a collection of bubbles for this particular segment.
        /// </summary>
        public OmrBubbleResultCollection Bubbles
        {
            get { return m_collectionBubbles; }
        }

        /// <summary>
        /// Gets a collection of strings when the OmrProcessor's MarkScheme is MultiMark.
        /// </summary>
        [System.Obsolete("Use the Bubbles collection and the OmrBubbleResult's MarkState and Value properties instead.")]
        public StringCollection MultiMarkValues
        {
            get { return m_collectionMultiMarkValues; }
        }
    }
}
