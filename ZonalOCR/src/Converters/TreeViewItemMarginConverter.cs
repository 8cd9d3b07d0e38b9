/*
 * Computes a left-only margin for a tree view item so that it is indented in proportion to its
 * depth in the tree.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ZonalOCR.Extensions;

namespace ZonalOCR.Converters
{
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    public class TreeViewItemMarginConverter : IValueConverter
    {
        public double Length { get; set; }

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            var item = value as TreeViewItem;
            if (item == null)
                return new Thickness(0);

            // The depth comes from the GetDepth extension. For example, with Length 19 and a depth
            // of 2 the result is a left margin of 38, and anything that is not a TreeViewItem gets
            // a zero margin.
            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
