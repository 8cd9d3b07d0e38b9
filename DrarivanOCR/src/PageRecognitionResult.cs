/*
 * Builds a page-level result from a native FormResult. The processed image is saved to a new temp
 * file, the identification confidence and state are copied, and each field result is converted in
 * order. The saved file is later found through processedImagePath and removed by TempFilesUtils.
 */
using System.Collections.Generic;
using Drarivan.Forms;
using RegistryAndPathUtils;

namespace DrarivanOCR
{
    public class PageRecognitionResult
    {
        public bool IsIdentified { get; set; }
        public int IdentificationConfidence { get; set; }
        public string processedImagePath { get; set; }
        public List<FieldRecognitionResult> FieldsRecognitionResult
        {
            get => fieldsRecognitionResult; 
            set => fieldsRecognitionResult = value;
        }

        public bool IsFirstPage { get; set; }
        /// <summary>
        /// Starts as an empty list so ConvertFormResult can add to it without a null check.
        /// </summary>
        List<FieldRecognitionResult> fieldsRecognitionResult = new List<FieldRecognitionResult>();

        public static PageRecognitionResult ConvertFormResult(FormResult formResult)
        {
            var pageRecognitionResult = new PageRecognitionResult();

            // A fresh path is made on every call, but it is only stored when an image is saved to
            // it; with neither image present processedImagePath stays null.
            string tempFileForFilteredImage = TempFilesUtils.GetTempFileForProcessedImage();
            // The aligned image is preferred over the identification input image.
            if (formResult.AlignedImage != null)
            {
                formResult.AlignedImage.Save(tempFileForFilteredImage);
                pageRecognitionResult.processedImagePath = tempFileForFilteredImage;
            }
            else if (formResult.IdentificationInputImage != null)
            {
                formResult.IdentificationInputImage.Save(tempFileForFilteredImage);
                pageRecognitionResult.processedImagePath = tempFileForFilteredImage;
            }

            // With no best match the confidence is 0.
            pageRecognitionResult.IdentificationConfidence =
                    formResult.IdentificationResult.BestMatch != null
                        ? formResult.IdentificationResult.BestMatch.MatchConfidence
                        : 0;

            pageRecognitionResult.IsIdentified = formResult.IdentificationResult.State ==
                                                 IdentificationState.Identified;
            if (formResult.FieldResults != null)
            {
                foreach (FieldResult fieldResult in formResult.FieldResults)
                {
                    FieldRecognitionResult fieldRecognitionResult =
                        FieldRecognitionResult.GetFieldRecognitionResult(fieldResult);
                    pageRecognitionResult.FieldsRecognitionResult.Add(fieldRecognitionResult);
                }
            }

            return pageRecognitionResult;
        }
    }

}
