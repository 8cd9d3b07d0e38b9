using System.Collections.Generic;
using System.Linq;
using DataAccess.EntityModel;
using DrarivanOCR;
using Xunit;

namespace DrarivanOCR.Tests
{
    public class IdentificationTests
    {
        private static PageProcessingResult Page(Form form, int number, bool identified, int confidence, bool firstPage = false)
        {
            return new PageProcessingResult
            {
                Form = form,
                PageNumber = number,
                RecognitionResult = new PageRecognitionResult { IsIdentified = identified, IdentificationConfidence = confidence, IsFirstPage = firstPage }
            };
        }

        [Fact]
        public void PagesAreGroupedPerFormAndTheBestTemplateWins()
        {
            var invoice = new Form { Name = "invoice" };
            var receipt = new Form { Name = "receipt" };
            var pages = new List<PageProcessingResult>
            {
                Page(invoice, 3, true, 70), Page(receipt, 1, true, 90), Page(invoice, 2, true, 80)
            };

            var result = IdentificationResult.GetIdentificationResult(pages, new Dictionary<Form, int> { { invoice, 2 }, { receipt, 1 } });

            Assert.Equal(1, result.BeginFormPage);
            Assert.Equal(3, result.EndFormPage);
            var invoiceResult = result.FormIdentificationResults.Single(r => r.Form == invoice);
            Assert.Equal(typeof(FormIdentificationResult), invoiceResult.GetType());
            Assert.Equal(new[] { 2, 3 }, invoiceResult.PageProcessingResults.Select(p => p.PageNumber));
            Assert.True(invoiceResult.IsIdentified);
            Assert.Same(receipt, result.BestTemplate.Form);
        }

        [Fact]
        public void ExtraUnrecognizedPagesAreAttachedToTheForm()
        {
            var form = new Form();
            var pages = new List<PageProcessingResult> { Page(form, 0, true, 60), Page(form, 1, false, 10), Page(form, 2, true, 80) };

            var result = IdentificationResult.GetIdentificationResult(pages, new Dictionary<Form, int> { { form, 2 } }).FormIdentificationResults.Single();

            Assert.IsType<FormIdentificationResultAttachedUnrecognizedPages>(result);
            Assert.True(result.IsIdentified);
            Assert.Equal(70, result.AvgConfidence);
        }

        [Fact]
        public void RepeatedFormsAreDecidedByTheirFirstPage()
        {
            var form = new Form();
            var repeated = new List<PageProcessingResult> { Page(form, 1, false, 20), Page(form, 0, true, 90, true) };
            var repeatedAttached = new List<PageProcessingResult> { Page(form, 0, true, 90, true), Page(form, 1, false, 20), Page(form, 2, false, 30) };
            var counts = new Dictionary<Form, int> { { form, 2 } };

            var one = IdentificationResult.GetIdentificationResult(repeated, counts).FormIdentificationResults.Single();
            var two = IdentificationResult.GetIdentificationResult(repeatedAttached, counts).FormIdentificationResults.Single();

            Assert.IsType<FormIdentificationResultRepeatedPages>(one);
            Assert.True(one.IsIdentified);
            Assert.Equal(55, one.AvgConfidence);
            Assert.IsType<FormIdentificationResultRepeatedAttachUnrecPages>(two);
            Assert.True(two.IsIdentified);
            Assert.Equal(90, two.AvgConfidence);
        }

        [Fact]
        public void NoTemplateIsBestWhenNoPageWasIdentified()
        {
            var form = new Form();
            var pages = new List<PageProcessingResult> { Page(form, 0, false, 5) };

            var result = IdentificationResult.GetIdentificationResult(pages, new Dictionary<Form, int> { { form, 1 } });

            Assert.False(result.FormIdentificationResults.Single().IsIdentified);
            Assert.Null(result.BestTemplate);
        }
    }
}
