using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Drarivan.Forms;
using DrarivanFormsApi;
using DrarivanOCR;
using RegistryAndPathUtils;
using Xunit;

namespace DrarivanOCR.Tests
{
    public class TempImageTests
    {
        [Fact]
        public void FormResultIsCopiedOutWithItsImageInATempFileThatHousekeepingRemoves()
        {
            PageRecognitionResult page;
            using (var formResult = new FormResult
            {
                AlignedImage = new Bitmap(8, 8),
                IdentificationResult = new FormIdentification { State = IdentificationState.Identified, BestMatch = new IdentificationMatch { MatchConfidence = 77 } },
                FieldResults = new List<FieldResult>
                {
                    new FieldResult { FieldName = "Total", Result = new CommonTextResult { Text = "12.50", Confidence = 93 } },
                    new FieldResult { FieldName = "Empty", Result = null }
                }
            })
            {
                page = PageRecognitionResult.ConvertFormResult(formResult);
            }

            Assert.True(page.IsIdentified);
            Assert.Equal(77, page.IdentificationConfidence);
            Assert.Equal("12.50", page.FieldsRecognitionResult[0].ocrResult);
            Assert.Equal(93, page.FieldsRecognitionResult[0].ocrConfidence);
            Assert.Equal(string.Empty, page.FieldsRecognitionResult[1].ocrResult);
            Assert.Equal(ZonalOcrPath.GetTempFolder(), Path.GetDirectoryName(page.processedImagePath));
            Assert.True(File.Exists(page.processedImagePath));

            var identification = new IdentificationResult();
            var form = new FormIdentificationResult();
            form.PageProcessingResults.Add(new PageProcessingResult { RecognitionResult = page });
            identification.FormIdentificationResults.Add(form);
            TempFilesUtils.RemoveFileTempImages(identification);

            Assert.False(File.Exists(page.processedImagePath));
        }
    }
}
