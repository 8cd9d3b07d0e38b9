/*
 * Groups per-page recognition results by the template form each page matched and builds one
 * FormIdentificationResult per form. The subclass chosen depends on two things: whether the form
 * received more pages than its template has, and whether any page was flagged as a first page.
 * BestTemplate then picks, among forms that are identified or partially matched, the one with the
 * highest AvgConfidence. Page numbers are stored zero-based, and the ToShow properties add one for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.EntityModel;

namespace DrarivanOCR
{
    public class IdentificationResult
    {
        /// <summary>
        /// Первый лист формы
        /// </summary>
        public int BeginFormPage { get; set; }
        /// <summary>
        /// Последний лист формы.
        /// </summary>
        public int EndFormPage { get; set; }

        /// <summary>
        /// Holds one entry per distinct Form in the input, filled by GetIdentificationResult in
        /// grouping order.
        /// </summary>
        public List<FormIdentificationResult> FormIdentificationResults { get; set; }

        /// <summary>
        /// Converts the zero-based page number for display, e.g. BeginFormPage 0 is shown as 1.
        /// </summary>
        public int BeginFormPageToShow { get { return BeginFormPage + 1; } }

        public int EndFormPageToShow { get { return EndFormPage + 1; } }

        /// <summary>
        /// Лучший шаблон
        /// </summary>
        public FormIdentificationResult BestTemplate
        {
            get
            {
                // With no candidate forms there is nothing to compare, so null is returned.
                if (FormIdentificationResults.Count == 0)
                {
                    return null;
                }

                var identifiedTemplates = FormIdentificationResults.Where(item => item.IsIdentified || item.IsPartialMatch);

                if (identifiedTemplates == null)
                {
                    return null;
                }

                // Returns null when no form is identified or partially matched. On equal
                // AvgConfidence the earliest entry in the list wins. Subclasses may average only
                // over their identified pages.
                return identifiedTemplates
                        .Where(item1 => item1.AvgConfidence == identifiedTemplates.Max(item2 => item2.AvgConfidence))
                        .FirstOrDefault();
            }
        }

        /// <summary>
        /// Конструктор класса перечисления результата распознавания, который содержит список возможных шаблонов.
        /// </summary>
        public IdentificationResult()
        {
            FormIdentificationResults = new List<FormIdentificationResult>();
        }

        /// <summary>
        /// Преобразование из обработанных данных распознавания в класс, дающий некоторые обощения распознанных данных. 
        /// </summary>
        /// <param name="allProccessingResults">Обработанные данные распознавания.</param>
        /// <param name="templatePagesCount">Количество страниц каждого шаблона распознавания.</param>
        /// <param name="isCheckFormMode"></param>
        /// <returns></returns>
        public static IdentificationResult GetIdentificationResult(
            List<PageProcessingResult> allProccessingResults,
            Dictionary<Form, int> templatePagesCount,
            bool isCheckFormMode = false)
        {
            // The input list must not be empty, because Min and Max throw on an empty sequence.
            var result = new IdentificationResult()
            {
                BeginFormPage = allProccessingResults.Min(item => item.PageNumber),
                EndFormPage = allProccessingResults.Max(item => item.PageNumber)
            };

            foreach (var group in allProccessingResults.GroupBy(item => item.Form))
            {
                // Every grouped form must be a key in templatePagesCount, otherwise the indexer
                // throws. For example, a 2-page template with 3 matched pages gives true.
                var isCountAboveFormPagesCount = group.Count() > templatePagesCount[group.Key];

                bool isRepeatedPages = group.Any(item => item.RecognitionResult.IsFirstPage);

                FormIdentificationResult formIdentificationResult;
                // More pages with a first page gives RepeatedAttachUnrecPages, and more pages
                // without one gives AttachedUnrecognizedPages. Otherwise a first page gives
                // RepeatedPages, and none gives the base class.
                if (isCountAboveFormPagesCount)
                {
                    if (isRepeatedPages)
                    {
                        formIdentificationResult = new FormIdentificationResultRepeatedAttachUnrecPages()
                        {
                            Form = group.Key,
                            FormPagesCount = templatePagesCount[group.Key]
                        };
                    }
                    else
                    {
                        formIdentificationResult = new FormIdentificationResultAttachedUnrecognizedPages()
                        {
                            Form = group.Key,
                            FormPagesCount = templatePagesCount[group.Key]
                        };
                    }
                }
                else
                {

                    if (!isRepeatedPages)
                        formIdentificationResult = new FormIdentificationResult() { Form = group.Key, FormPagesCount = templatePagesCount[group.Key] };
                    else
                        formIdentificationResult = new FormIdentificationResultRepeatedPages() { Form = group.Key, FormPagesCount = templatePagesCount[group.Key] };
                }

                // Sorting by page number makes First() in the subclasses' IsIdentified refer to
                // the lowest-numbered page.
                formIdentificationResult.PageProcessingResults.AddRange(group.OrderBy(item => item.PageNumber));
                result.FormIdentificationResults.Add(formIdentificationResult);
            }

            return result;
        }
    }
}
