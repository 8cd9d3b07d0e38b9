using System.Collections.Generic;
using System.Linq;
using DataAccess.EntityModel;
using DrarivanOCR;
using Xunit;
using ZonalOCR.Constants;
using ZonalOCR.Recognition;

namespace ZonalOCR.Tests
{
    public class PageNumberCheckerTests
    {
        [Fact]
        public void PageNumberOneMarksTheFormsFirstPage()
        {
            var checker = new PageNumberChecker();
            var page = new PageRecognitionResult();
            int pageNumber = 3, templatePageNumber = 0;

            Assert.True(checker.Check(" 01 "));
            checker.Action(ref pageNumber, ref templatePageNumber, page);

            Assert.True(page.IsFirstPage);
            Assert.Equal(3, pageNumber);
        }

        [Theory]
        [InlineData("2")]
        [InlineData("1a")]
        [InlineData("")]
        public void OtherReadingsAreNotAFirstPage(string reading)
        {
            Assert.False(new PageNumberChecker().Check(reading));
        }
    }

    public class PageResultsAnalyzerTests
    {
        private static PageProcessingResult Page(int pageNumber, Form form, bool identified, bool firstPage = false, int templatePage = 0)
        {
            return new PageProcessingResult
            {
                PageNumber = pageNumber,
                Form = form,
                TemplatePageNumber = templatePage,
                RecognitionResult = new PageRecognitionResult { IsIdentified = identified, IsFirstPage = firstPage, IdentificationConfidence = identified ? 90 : 10 }
            };
        }

        private static Form OnePageForm(int id, TemplateOcrMode mode = TemplateOcrMode.Standard)
        {
            return new Form { Id = id, Name = "F" + id, OcrMode = (int)mode };
        }

        /// <summary>
        /// Feeds the pages one by one as FileProcessing does, and closes the last form as it does.
        /// </summary>
        private static List<IdentificationResult> Analyze(PageResultsAnalyzer analyzer, Dictionary<Form, int> pagesCount,
            params List<PageProcessingResult>[] pages)
        {
            var results = new List<IdentificationResult>();
            var collected = new List<PageProcessingResult>();
            int templatePageNumber = 0;
            for (int pageNumber = 0; pageNumber < pages.Length; pageNumber++)
            {
                analyzer.ProcessCurrentPageResults(pages[pageNumber], results, collected, ref templatePageNumber, ref pageNumber);
            }

            if (collected.Count > 0)
            {
                results.Add(IdentificationResult.GetIdentificationResult(collected, pagesCount));
            }

            return results;
        }

        [Fact]
        public void EachFirstPageStartsANewDocument()
        {
            var form = OnePageForm(1);
            var pagesCount = new Dictionary<Form, int> { { form, 1 } };
            var analyzer = new PageResultsAnalyzer(pagesCount, OcrMode.Normal, SingleOcrMode.Split);

            var results = Analyze(analyzer, pagesCount,
                new List<PageProcessingResult> { Page(0, form, true, firstPage: true) },
                new List<PageProcessingResult> { Page(1, form, true, firstPage: true) },
                new List<PageProcessingResult> { Page(2, form, true, firstPage: true) });

            Assert.Equal(new[] { 0, 1, 2 }, results.Select(r => r.BeginFormPage));
            Assert.All(results, r => Assert.Same(form, r.BestTemplate.Form));
        }

        [Fact]
        public void SplitModeAttachesUnrecognisedPagesToTheDocumentBefore()
        {
            var form = OnePageForm(1);
            var pagesCount = new Dictionary<Form, int> { { form, 1 } };
            var analyzer = new PageResultsAnalyzer(pagesCount, OcrMode.Normal, SingleOcrMode.Split);

            var results = Analyze(analyzer, pagesCount,
                new List<PageProcessingResult> { Page(0, form, true, firstPage: true) },
                new List<PageProcessingResult> { Page(1, form, false) },
                new List<PageProcessingResult> { Page(2, form, true, firstPage: true) });

            Assert.Equal(2, results.Count);
            Assert.Equal(0, results[0].BeginFormPage);
            Assert.Equal(1, results[0].EndFormPage);
            Assert.Equal(2, results[1].BeginFormPage);
        }

        [Fact]
        public void AFirstPageWhileAFormIsHalfReadIsTheNewFormsFirstPage()
        {
            var form = OnePageForm(1);
            var pagesCount = new Dictionary<Form, int> { { form, 3 } };
            var analyzer = new PageResultsAnalyzer(pagesCount, OcrMode.Normal, SingleOcrMode.Split);
            var results = new List<IdentificationResult>();
            var collected = new List<PageProcessingResult>();
            int templatePageNumber = 0;

            for (int pageNumber = 0; pageNumber < 2; pageNumber++)
            {
                analyzer.ProcessCurrentPageResults(new List<PageProcessingResult> { Page(pageNumber, form, true, firstPage: true) },
                    results, collected, ref templatePageNumber, ref pageNumber);
            }

            // The first form is closed; the next page is read against the template's second page.
            Assert.Single(results);
            Assert.Equal(1, templatePageNumber);
        }

        [Fact]
        public void SingleDocumentTemplateStopsAfterItsDocument()
        {
            var single = OnePageForm(1, TemplateOcrMode.SingleDocument);
            var pagesCount = new Dictionary<Form, int> { { single, 1 } };
            var analyzer = new PageResultsAnalyzer(pagesCount, OcrMode.Template, SingleOcrMode.Split);
            var done = new List<IdentificationResult>
            {
                IdentificationResult.GetIdentificationResult(new List<PageProcessingResult> { Page(0, single, true, firstPage: true) }, pagesCount, true)
            };

            Assert.True(analyzer.IsProcessingFinished(false, new List<PageProcessingResult> { Page(1, single, false) }, done));
        }

        [Fact]
        public void StandardTemplateReadsEveryPage()
        {
            var standard = OnePageForm(1, TemplateOcrMode.Standard);
            var pagesCount = new Dictionary<Form, int> { { standard, 1 } };
            var analyzer = new PageResultsAnalyzer(pagesCount, OcrMode.Template, SingleOcrMode.Split);
            var done = new List<IdentificationResult>
            {
                IdentificationResult.GetIdentificationResult(new List<PageProcessingResult> { Page(0, standard, true, firstPage: true) }, pagesCount, true)
            };

            Assert.False(analyzer.IsProcessingFinished(false, new List<PageProcessingResult> { Page(1, standard, false) }, done));
            Assert.False(analyzer.IsProcessingFinished(false, new List<PageProcessingResult>(), new List<IdentificationResult>()));
        }

        [Fact]
        public void NormalSingleModeStopsWhenAnotherFormFollows()
        {
            var first = OnePageForm(1);
            var second = OnePageForm(2);
            var pagesCount = new Dictionary<Form, int> { { first, 1 }, { second, 1 } };
            var analyzer = new PageResultsAnalyzer(pagesCount, OcrMode.Normal, SingleOcrMode.Single);
            var done = new List<IdentificationResult>
            {
                IdentificationResult.GetIdentificationResult(new List<PageProcessingResult> { Page(0, first, true) }, pagesCount)
            };

            Assert.True(analyzer.IsProcessingFinished(false, new List<PageProcessingResult> { Page(1, second, true) }, done));
            Assert.False(analyzer.IsProcessingFinished(false, new List<PageProcessingResult> { Page(1, first, true) }, done));
        }
    }
}
