using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess.EntityModel;

namespace DrarivanOCR
{
    /// <summary>
    /// Основной класс сопоставления шаблона и обработанного изображения-формы.
    /// </summary>
    public class FormIdentificationResult
    {
        /// <summary>
        /// Дубликат шаблона.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Сам шаблон
        /// </summary>
        public Form Form { get; set; }
        /// <summary>
        /// Результат распознавания шаблонов по набору страниц формы.
        /// </summary>
        public List<PageProcessingResult> PageProcessingResults { get; set; }
        /// <summary>
        /// Страницы обработанного файла формы -> сопоставляются  с набором шаблона на соответствие конкретных областей.
        /// </summary>
        public int PagesCount { get { return PageProcessingResults.Count(); } }
        /// <summary>
        /// Количество страниц в сет-файле шаблона.
        /// </summary>
        public int FormPagesCount { get; set; }

        /// <summary>
        /// Среднестатистическая достоверность шаблона по каждой странице.
        /// </summary>
        public virtual double AvgConfidence { get { return PageProcessingResults.Average(item => item.RecognitionResult.IdentificationConfidence); } }

        /// <summary>
        /// Форма идентифицирована
        /// </summary>
        public virtual bool IsIdentified
        {
            get
            {
                // Every page must be identified and the page count must equal the template page
                // count. An empty list with FormPagesCount 0 counts as identified.
                return PageProcessingResults.All(item => item.IsIdentified) && PagesCount == FormPagesCount;
            }
        }

        /// <summary>
        /// Форма в частичном совпадении
        /// </summary>
        public virtual bool IsPartialMatch
        {
            get
            {
                // True as soon as any page is identified. False for an empty list.
                return PageProcessingResults.Any(item => item.IsIdentified);
            }
        }

        /// <summary>
        /// Форма обработана.
        /// </summary>
        public bool IsProcessed
        {
            get
            {
                // Also counts as processed when no page was identified but some page still has at
                // least one field result.
                return (IsIdentified || IsPartialMatch) ? true : PageProcessingResults.Any(item => item.RecognitionResult.FieldsRecognitionResult.Count > 0);
            }
        }

        public FormIdentificationResult()
        {
            // Starts with an empty list, so the counters never see null. AvgConfidence on an empty
            // list throws InvalidOperationException.
            PageProcessingResults = new List<PageProcessingResult>();
        }
    }
}
