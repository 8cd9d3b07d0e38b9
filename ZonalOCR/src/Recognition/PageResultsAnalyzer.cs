/*
 * Groups a stream of recognized pages into form instances, one page at a time. For each page, the
 * caller passes in four things: that page's matches, a running list of matches for the form in
 * progress, the list of finished identification results, and two ref counters, which are the
 * position inside the current template and the page number. IsFirstPageStarted handles pages whose
 * best match opens a form or belongs to an opened form. For other pages, GetPageState and
 * IsFormEnd decide whether the form continues or ends. An ended form becomes an
 * IdentificationResult and the running list is emptied, and IsProcessingFinished lets the caller
 * stop early in single-document modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrarivanOCR;
using DataAccess.EntityModel;
using ZonalOCR.Constants;

namespace ZonalOCR.Recognition
{
    /// <summary>
    /// The pages collected so far and the counters live in the caller's lists and ref variables;
    /// the instance only keeps the settings and the page-count map, which it never modifies.
    /// </summary>
    public class PageResultsAnalyzer
    {
        /// <summary>
        /// Page count per template form; used to build identification results and to wrap
        /// templatePageNumber back to 0 after a form's last page.
        /// </summary>
        private Dictionary<Form, int> templatePagesCount;

        private OcrMode settingsOcrMode;
        private SingleOcrMode settingsSingleOcrMode;

        public PageResultsAnalyzer(
            Dictionary<Form, int> templatePagesCount,
            OcrMode settingsOcrMode,
            SingleOcrMode settingsSingleOcrMode)
        {
            this.templatePagesCount = templatePagesCount;

            this.settingsOcrMode = settingsOcrMode;
            this.settingsSingleOcrMode = settingsSingleOcrMode;
        }

        /// <summary>
        /// templatePageNumber and pageNumber may be advanced, reset or decremented here, so the
        /// caller must carry the updated values into the call for the next page.
        /// </summary>
        public void ProcessCurrentPageResults(
            List<PageProcessingResult> currentResult, 
            List<IdentificationResult> identificationResults,
            List<PageProcessingResult> allProccessingResults,
            ref int templatePageNumber, ref int pageNumber)
        {
            // When this returns true, the page has already been accumulated (or dropped) and the
            // counters updated, so the state analysis below is skipped.
            if (IsFirstPageStarted(currentResult, allProccessingResults, identificationResults, ref templatePageNumber))
                return;

            // The snapshot is taken before the current page is added, so GetPageState and
            // GetRemainderBehavior judge only the earlier pages.
            var allProccessingResultsCopy = allProccessingResults.ToList();
            PageProcessingState pageState = GetPageState(currentResult, allProccessingResultsCopy, templatePageNumber, pageNumber);
            allProccessingResults.AddRange(currentResult);

            // The page is already in the accumulated list; only the template position advances.
            if (pageState == PageProcessingState.FormContinue)
            {
                templatePageNumber++;
                return;
            }

            if ((pageState == PageProcessingState.NewFormStartedNoPreviousData) || (pageState == PageProcessingState.NewFormStartedPreviousDataExists))
            {
                // collecting identification results
                if (pageState == PageProcessingState.NewFormStartedPreviousDataExists)
                {
                    // If no page of current form was identified and remainder behavior is AttachUnrecognized pages, do nothing
                    if (!currentResult.Any(item => item.IsIdentified) && (GetRemainderBehavior(allProccessingResultsCopy) == RemainderBehavior.AttachUnrecognizedPages))
                    {
                        // When templatePageNumber is 0, nothing is removed or reset, so the
                        // unrecognized page stays attached to the pending pages.
                        if (templatePageNumber > 0)
                        {
                            // Because of Skip pages behavior, pageNumber is increased,
                            // But this page will belongs to next form
                            currentResult.ForEach(item => allProccessingResults.Remove(item));
                            templatePageNumber = 0;
                            pageNumber--;
                        }
                        return;
                    }
                    else
                        pageNumber--; // pageNumber - 1 contains number of last page of previous form 
                }

                // Copied into a local because a ref parameter cannot be captured by the lambda
                // below; only entries up to this page number go into the finished result.
                var lastTemplatePageNumber = pageNumber;
                var identificationResult = IdentificationResult.GetIdentificationResult(
                    allProccessingResults.Where(item => item.PageNumber <= lastTemplatePageNumber).ToList(),
                    templatePagesCount, settingsOcrMode == OcrMode.Template);

                identificationResults.Add(identificationResult);
                // Emptying the list starts the next form from nothing, including any entries above
                // the cut-off page.
                allProccessingResults.Clear();
                templatePageNumber = 0;
            }
        }

        /// <summary>
        /// Returns false until at least one identification result exists; outside the branches
        /// below, processing is never reported finished.
        /// </summary>
        public bool IsProcessingFinished(bool isFirstPage, List<PageProcessingResult> currentResult, List<IdentificationResult> identificationResults)
        {
            if ((identificationResults == null) || (identificationResults.Count == 0))
                return false;

            if (settingsOcrMode == OcrMode.Template)
            {
                // Takes the latest result that has a template, skipping trailing results where
                // none was found.
                var result = identificationResults.LastOrDefault(ir => ir.BestTemplate != null);
                if (result != null && result.BestTemplate.Form.OcrMode == (int)TemplateOcrMode.SingleDocument)
                {
                    return IsProcessingFinishedInSingleDocumentMode(currentResult, identificationResults);
                }
                else if (isFirstPage)
                {
                    // For a template form that is not SingleDocument, processing ends whenever the
                    // caller reports isFirstPage as true.
                    return true;
                }
            }

            if (settingsOcrMode == OcrMode.Normal && settingsSingleOcrMode == SingleOcrMode.Single)
            {
                return IsProcessingFinishedInSingleDocumentMode(currentResult, identificationResults);
            }

            return false;
        }

        private PageProcessingState GetPageState(List<PageProcessingResult> currentResult, List<PageProcessingResult> previousResults, int templatePageNumber, int pageNumber)
        {
            bool previosFormHaveData;
            // IsFormEnd also reports whether the earlier pages held matching data, which selects
            // between the two new-form states.
            if (IsFormEnd(currentResult, previousResults, templatePageNumber, out previosFormHaveData))
            {
                return previosFormHaveData ? PageProcessingState.NewFormStartedPreviousDataExists :
                    PageProcessingState.NewFormStartedNoPreviousData;
            }
            else
            {
                return PageProcessingState.FormContinue;
            }
        }

        /// <summary>
        /// Picks the identified match with the highest IdentificationConfidence. It handles the
        /// page only if that match is a first page, or a first page of the same form (by Id) is
        /// already accumulated. For example, with a two-page template, page 1 gives
        /// templatePageNumber 1. Page 2 then gives 2, which reaches the count and wraps to 0.
        /// </summary>
        private bool IsFirstPageStarted(List<PageProcessingResult> currentResult, List<PageProcessingResult> allProccessingResults, List<IdentificationResult> identificationResults, ref int templatePageNumber)
        {
            var bestResult = currentResult.Where(item => item.IsIdentified)
                                            .OrderByDescending(item => item.RecognitionResult.IdentificationConfidence)
                                            .FirstOrDefault();

            if (bestResult == null)
                return false;

            var previousFormRunnedItemList = allProccessingResults.Any(
                item => item.RecognitionResult.IsFirstPage &&
                    (bestResult.Form.Id == item.Form.Id)
                    );

            if (!bestResult.RecognitionResult.IsFirstPage && !previousFormRunnedItemList)
                return false;

            // A new first page while pages are pending closes the previous form into its own
            // identification result.
            if (bestResult.RecognitionResult.IsFirstPage && (allProccessingResults.Count > 0))
            {
                var identificationResult = IdentificationResult.GetIdentificationResult(
                    allProccessingResults, templatePagesCount, settingsOcrMode == OcrMode.Template);

                identificationResults.Add(identificationResult);
                allProccessingResults.Clear();
                templatePageNumber = 0;
                
                // In single-form mode the new first page is discarded by clearing the caller's
                // list, and nothing is accumulated for it.
                if (IsSingleFormOcrMode(bestResult))
                {
                    currentResult.Clear();
                    return true;
                }
            }

            allProccessingResults.AddRange(currentResult);
            templatePageNumber++;

            // Forms missing from the map never wrap, so the counter keeps growing for them.
            if (templatePagesCount.ContainsKey(bestResult.Form) && (templatePagesCount[bestResult.Form] <= templatePageNumber))
            {
                templatePageNumber = 0;
            }

            return true;
        }

        private bool IsSingleFormOcrMode(PageProcessingResult bestResult)
        {
            return IsSingleFormOcrMode(bestResult.Form);
        }

        /// <summary>
        /// In template mode the form's own OcrMode decides; in normal mode the global single
        /// setting decides; any other case is not single-form.
        /// </summary>
        private bool IsSingleFormOcrMode(Form form)
        {
            if (settingsOcrMode == OcrMode.Template && form != null)
            {
                return form.OcrMode == (int)TemplateOcrMode.SingleDocument;
            }
            else if (settingsOcrMode == OcrMode.Normal)
            {
                return settingsSingleOcrMode == SingleOcrMode.Single;
            }
            return false;
        }

        private bool IsFormEnd(
            List<PageProcessingResult> currentResult, 
            List<PageProcessingResult> previousResults, 
            int templatePageNumber,
            out bool previosFormHaveData)
        {
            // Mid-template: the form ends if the current page has no identified match at this
            // template position. It also ends if the previous position had matches and none of
            // their forms recur. For example, at position 1, previous matches of form A at
            // position 0 and current matches only of form B end the form.
            if (templatePageNumber != 0)
            {
                var previous = previousResults.Where(item => item.IsIdentified && (item.TemplatePageNumber == templatePageNumber - 1));
                var current = currentResult.Where(item => item.IsIdentified && (item.TemplatePageNumber == templatePageNumber));

                previosFormHaveData = previous.Count() > 0;

                return current.Count() == 0 || (previosFormHaveData && !IsIdentifiedFormContinue(previous, current));
            }
            else
            {
                // At position 0, any accumulated data counts as previous data, identified or not.
                previosFormHaveData = previousResults.Count > 0;

                bool isPrevFinish = previosFormHaveData && currentResult.Any(item => item.IsIdentified);

                // A non-empty page with no identified match also counts as a boundary; an empty
                // page never does.
                bool isNewStart = currentResult.Count > 0 && !currentResult.Any(item => item.IsIdentified);

                return isPrevFinish || isNewStart;
            }
        }

        private bool IsIdentifiedFormContinue(IEnumerable<PageProcessingResult> previous, IEnumerable<PageProcessingResult> current)
        {
            // Forms are compared with Intersect, i.e. by the Form type's equality, not by Id.
            var forms = previous.Select(item => item.Form);
            return current.Select(item => item.Form).Intersect(forms).Any();
        }

        /// <summary>
        /// Tells the caller whether an unrecognized page should stay with the pending pages; only
        /// AttachUnrecognizedPages changes the caller's flow.
        /// </summary>
        private RemainderBehavior GetRemainderBehavior(List<PageProcessingResult> previousResults)
        {
            if (previousResults == null)
                return RemainderBehavior.NotAttachUnrecognizedPages;

            if (settingsOcrMode == OcrMode.Normal)
            {
                if (settingsSingleOcrMode == SingleOcrMode.Single)
                    return RemainderBehavior.ProcessingFinished;
                else
                    return RemainderBehavior.AttachUnrecognizedPages;
            }
            else if (settingsOcrMode == OcrMode.Normal)
            {
                return RemainderBehavior.NotAttachUnrecognizedPages;
            }
            else
            {
                // Template mode: the pending pages are identified again with the template flag
                // off, and the best template's form mode picks the behavior.
                var identificationResult = IdentificationResult.GetIdentificationResult(
                    previousResults, templatePagesCount, false);

                if ((identificationResult == null) || (identificationResult.BestTemplate == null))
                    return RemainderBehavior.NotAttachUnrecognizedPages;

                if (identificationResult.BestTemplate.Form.OcrMode == (int)TemplateOcrMode.SingleDocument)
                    return RemainderBehavior.ProcessingFinished;
                else if (identificationResult.BestTemplate.Form.OcrMode == (int)TemplateOcrMode.SplitDocument)
                    return RemainderBehavior.AttachUnrecognizedPages;
                else
                    return RemainderBehavior.NotAttachUnrecognizedPages;
            }
        }

        /// <summary>
        /// Reports completion from the most recent identification result and, in normal mode, from
        /// the current page's matches.
        /// </summary>
        private bool IsProcessingFinishedInSingleDocumentMode(List<PageProcessingResult> currentResult, List<IdentificationResult> identificationResults)
        {
            if (identificationResults.Count == 0)
                return currentResult.Count == 0;

            // This is the last result overall, which can differ from the one IsProcessingFinished
            // chose; a missing template here means not finished.
            var lastResult = identificationResults.Last();

            if (lastResult.BestTemplate == null)
                return false;

            if (settingsOcrMode == OcrMode.Template)
            {
                TemplateOcrMode mode = (TemplateOcrMode)lastResult.BestTemplate.Form.OcrMode;

                // Standard forms never stop early; every page must be seen.
                if (mode == TemplateOcrMode.Standard)
                    return false;

                return
                    mode == TemplateOcrMode.SingleDocument && // Form has TemplateOcrMode.Single
                    lastResult.BestTemplate.IsIdentified; // and identified successfully
            }
            else
                return settingsOcrMode == OcrMode.Normal && settingsSingleOcrMode == SingleOcrMode.Single &&
                    lastResult.BestTemplate.IsIdentified &&
                    !currentResult.Any(ppr => ppr.IsIdentified && (ppr.Form.Id == lastResult.BestTemplate.Form.Id));
        }
    }
}
