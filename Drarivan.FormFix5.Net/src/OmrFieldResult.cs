/*
 * Builds one field's OMR result by querying a native worker handle through WorkerImports calls,
 * and exposes it as Text, Confidence and Segments. FillResult is the only code that fills these
 * fields; until it runs, Text is empty, Confidence is 0 and Segments is empty. It reads the field
 * area and the field settings, then walks the segments in read order. For each segment it makes an
 * OmrSegmentResult and, when the worker reports no error for that segment, fills in its bubbles
 * and adds to the confidence total.
 */
using System;
using System.Text;
using System.Drawing;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Contains a result from an analysis by an OmrProcessor.
    /// </summary>
    public class OmrFieldResult
    {
        private Rectangle area;
        private StringBuilder fieldResult = new StringBuilder();
        private readonly OmrSegmentResultCollection segments = new OmrSegmentResultCollection();
        /// <summary>
        /// During FillResult this holds a running sum of the confidences of error-free segments,
        /// and is then divided by the total segment count. For example, confidences 90 and 60 plus
        /// one segment with an error give (90 + 60) / 3 = 50.
        /// </summary>
        private int averagedFieldConfidence;
        /// <summary>
        /// Counts the segments that the worker flagged with an error during FillResult.
        /// </summary>
        private int fieldSegmentErrors;

        /// <summary>
        /// Creates a new, empty instance of OmrFieldResult.
        /// </summary>
        public OmrFieldResult()
        {
        }

        /// <summary>
        /// The value of the OmrProcessor analysis.
        /// </summary>
        public String Text
        {
            // Only error-free segments append to this text, in read order, so a segment with an
            // error adds nothing to it.
            get { return fieldResult.ToString();  }
        }

        /// <summary>
        /// This result's confidence level, which is a value between 0 and 100.
        /// </summary>
        public int Confidence
        {
            get { return averagedFieldConfidence;  }
        }

        /// <summary>
        /// Gets the segments for this particular result.
        /// </summary>
        public OmrSegmentResultCollection Segments
        {
            get { return segments; }
        }

        /// <summary>
        /// Fills the OmrSegmentResult collection from the underlying SatelliteHandle.
        /// </summary>
        /// <param name="pObject">The underlying handle to the worker object holding the results.</param>
        internal void FillResult(SatelliteHandle pObject)
        {
            int x = 0;
            int y = 0;
            int width = 0;
            int height = 0;
            int numMarkedBubbles = 0;
            int digitMarkDensity = 0;
            ErrorInfo errInfo = new ErrorInfo();
            // Every worker call returns nonzero on failure and fills errInfo. ThrowErrorInfo turns
            // that into an exception, which ends the fill partway, with any segments read so far
            // already added.
            if (WorkerImports.WorkerOMRProcessor_GetFieldResultArea(pObject, out x, out y, out width, out height, errInfo) != 0)
            {
                FormFixException.ThrowErrorInfo(errInfo);
            }
            area.X = x;
            area.Y = y;
            area.Width = width;
            area.Height = height;

            bool multimarked = false;
            int markScheme;
            if (WorkerImports.WorkerOMRProcessor_GetMarkScheme(pObject, out markScheme, errInfo) != 0)
            {
                FormFixException.ThrowErrorInfo(errInfo);
            }
            // A MultiMark scheme turns on the extra multi-mark queries for each error-free segment
            // below.
            if (markScheme == (int)OmrMarkScheme.MultiMark)
            {
                multimarked = true;
            }

            bool reverseReadDir = false;
            int readDir;
            if (WorkerImports.WorkerOMRProcessor_GetMultiSegmentReadDirection(pObject, out readDir, errInfo) != 0)
            {
                FormFixException.ThrowErrorInfo(errInfo);
            }
            // A Reversed direction makes the loop below visit segments from last to first, which
            // changes the order of Text and Segments.
            if (readDir == (int)OmrMultiSegmentReadDirection.Reversed)
            {
                reverseReadDir = true;
            }

            int numSegments = 0;
            if (WorkerImports.WorkerOMRProcessor_GetNumSegments(pObject, out numSegments, errInfo) != 0)
            {
                FormFixException.ThrowErrorInfo(errInfo);
            }

            int numSegmentsBubbles = 0;
            if (WorkerImports.WorkerOMRProcessor_GetNumSegmentBubbles(pObject, out numSegmentsBubbles, errInfo) != 0)
            {
                FormFixException.ThrowErrorInfo(errInfo);
            }

            // This buffer is reused for every segment. Its capacity is also passed to the worker
            // as the maximum length it may write.
            StringBuilder strFieldSegmentResult = new StringBuilder(WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH);
            int i = reverseReadDir ? numSegments - 1 : 0;
            // One test covers both directions, since i leaves the range at -1 or at numSegments.
            // If numSegments is 0, the loop body never runs.
            while (i >= 0 && i < numSegments)
            {
                // This stays an empty array unless multi-mark values are read, because the
                // OmrSegmentResult constructor iterates over it.
                string[] multiMarks = new string[0];
                int resultConfidence = 0;
                int fSegError = 0;
                if (WorkerImports.WorkerOMRProcessor_GetFieldSegmentResult(pObject, i, strFieldSegmentResult, WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH, out resultConfidence, out fSegError, errInfo) != 0)
                {
                    FormFixException.ThrowErrorInfo(errInfo);
                }
                if (fSegError == WorkerImports.OMR_NO_SEGMENT_ERROR)
                {
                    fieldResult.Append(strFieldSegmentResult);

                    if (multimarked)
                    {
                        int multiMarkResultCount = 0;
                        int multiMarkError;
                        if (WorkerImports.WorkerOMRProcessor_GetFieldSegmentMultiMarkResultCount(pObject, i, out multiMarkResultCount, out multiMarkError, errInfo) != 0)
                        {
                            FormFixException.ThrowErrorInfo(errInfo);
                        }
                        if (multiMarkResultCount > 0)
                        {
                            multiMarks = new string[multiMarkResultCount];
                            for (int j = 0; j < multiMarkResultCount; j++)
                            {
                                StringBuilder strMultiMarkResult = new StringBuilder(WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH);
                                if (WorkerImports.WorkerOMRProcessor_GetFieldSegmentMultiMarkResult(pObject, i, j, strMultiMarkResult, WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH, out multiMarkError, errInfo) != 0)
                                {
                                    FormFixException.ThrowErrorInfo(errInfo);
                                }
                                multiMarks[j] = strMultiMarkResult.ToString();
                            }
                        }
                    }
                }

                // Construct our individual OmrSegmentResult
                OmrSegmentResult segResult = new OmrSegmentResult(strFieldSegmentResult.ToString(), resultConfidence, multiMarks);

                // Analyze the ones that have the answers now filled in.
                if (fSegError == WorkerImports.OMR_NO_SEGMENT_ERROR)
                {
                    for (int j = 0; j < numSegmentsBubbles; j++)
                    {
                        int left = 0;
                        // The chained assignment zeroes top, height and width. It reuses the
                        // locals of the field area, which were already copied into area.
                        int top = height = width = 0;
                        numMarkedBubbles = digitMarkDensity = 0;
                        if (WorkerImports.WorkerOMRProcessor_GetSegmentBubbleResult(pObject, i, j, out left, out top, out width, out height, out digitMarkDensity, out numMarkedBubbles, errInfo) != 0)
                        {
                            FormFixException.ThrowErrorInfo(errInfo);
                        }

                        StringBuilder strBubbleValue = new StringBuilder(WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH);
                        if (WorkerImports.WorkerOMRProcessor_GetSegmentBubbleValue(pObject, i, j, strBubbleValue, WorkerImports.OMR_MAX_SEGMENT_RESULT_LENGTH, errInfo) != 0)
                        {
                            FormFixException.ThrowErrorInfo(errInfo);
                        }

                        // The worker's marked-bubble value is cast straight to MarkState.
                        OmrBubbleResult bubbleResult = new OmrBubbleResult(new Rectangle(left, top, width, height), digitMarkDensity, strBubbleValue.ToString(), (MarkState)numMarkedBubbles);
                        segResult.Bubbles.Add(bubbleResult);
                    }

                    // Segments with an error add nothing to the sum but still count in the divisor
                    // below.
                    averagedFieldConfidence += resultConfidence;
                }
                else
                {
                    // Count the segments that could not be read at all.
                    fieldSegmentErrors++;
                }

                // Every segment is added, including ones with an error; those carry no bubbles.
                segments.Add(segResult);

                if (reverseReadDir)
                {
                    i--;
                }
                else
                {
                    i++;
                }
            }

            if (numSegments > 0)
            {
                // Integer division truncates the average. The guard skips the division when there
                // are no segments, so Confidence stays at its current value.
                averagedFieldConfidence = averagedFieldConfidence / numSegments;
            }
        }
    }
}
