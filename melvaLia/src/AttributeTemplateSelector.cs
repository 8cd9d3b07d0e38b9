using System.Windows;
using System.Windows.Controls;
using weldeRel.Data.Profiling;
using weldeRel.GUI.Client;

namespace melvaLia.GUI
{
    /// <summary>
    /// DataTemplate that returns a given template based on the description type
    /// </summary>
    public class AttributeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AttributeString { get; set; }
        public DataTemplate AttributeNumber { get; set; }
        public DataTemplate AttributeDate { get; set; }
        public DataTemplate AttributeList { get; set; }
        public DataTemplate AttributePercentage { get; set; }
        public DataTemplate AttributeCurrency { get; set; }

        /// <summary>
        /// Selects the template based on the data description type
        /// </summary>
        /// <param name="item">The item to get the data template for</param>
        /// <param name="container">The owner of the item being passed in</param>
        /// <returns>Returns a data template based on the description type</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Any other item, including null, falls through to the string template below.
            if (item is AldenoAttributeModel)
            {
                AldenoAttributeModel attribute = (AldenoAttributeModel)item;
                switch (attribute.Type)
                {
                    case AldenoAttributeType.String:
                        return this.AttributeString;
                    case AldenoAttributeType.Number:
                        return this.AttributeNumber;
                    case AldenoAttributeType.Date:
                        return this.AttributeDate;
                    case AldenoAttributeType.KeyValue:
                        return this.AttributeList;
                    case AldenoAttributeType.Percentage:
                        return this.AttributePercentage;
                    case AldenoAttributeType.Currency:
                        return this.AttributeCurrency;
                }
            }
            // Unmatched types and non-attribute items default to the string template, so a
            // template is returned whenever AttributeString is set.
            return this.AttributeString;
        }
    }
}
