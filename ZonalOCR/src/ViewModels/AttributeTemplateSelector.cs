/*
 * Picks the WPF data template for an attribute item according to its attribute type. It chooses
 * among six template properties that are assigned on the selector instance, typically in XAML
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using weldeRel.Data.Profiling;
using weldeRel.GUI.Client;

namespace ZonalOCR.ViewModels
{
    public class AttributeTemplateSelector : DataTemplateSelector
    {
        #region Properties

        public DataTemplate AttributeString { get; set; }
        public DataTemplate AttributeNumber { get; set; }
        public DataTemplate AttributeDate { get; set; }
        public DataTemplate AttributeList { get; set; }
        public DataTemplate AttributePercentage { get; set; }
        public DataTemplate AttributeCurrency { get; set; }

        #endregion Properties

        #region Implementation of DataTemplateSelector

        /// <summary>
        /// Maps each of the six AldenoAttributeType cases to its matching template. Anything that
        /// is not an AldenoAttributeModel, including null, falls through to the text template, and
        /// so does any type value outside those cases. A template property left unset makes the
        /// selector return null for that case.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            AldenoAttributeModel element = item as AldenoAttributeModel;
            if (element != null)
                switch (element.Type)
                {
                    case AldenoAttributeType.Text:
                        return AttributeString;
                    case AldenoAttributeType.Currency:
                        return AttributeCurrency;
                    case AldenoAttributeType.Date:
                        return AttributeDate;
                    case AldenoAttributeType.List:
                        return AttributeList;
                    case AldenoAttributeType.Percentage:
                        return AttributePercentage;
                    case AldenoAttributeType.Number:
                        return AttributeNumber;
                }

            return AttributeString;
        }

        #endregion Implementation of DataTemplateSelector
    }
}
