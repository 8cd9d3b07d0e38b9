/*
 * Picks a brush for a WPF binding: a boxed true gives green, and anything else, including false,
 * null or a non-bool value, gives black.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace melvaLia.GUI.Client.UserControls
{
    public sealed class ActionStartingToColorConverter : IValueConverter 
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture) 
        {
            var result = new SolidColorBrush(Colors.Black);
            // The type test guards the cast, so null falls through to black.
            if (value is bool && (bool)value)
            {
                result = new SolidColorBrush(Colors.Green);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
