/*
 * Negates a boolean for WPF bindings in both directions; input that Convert.ToBoolean cannot read
 * raises InvalidOperationException.
 */
using System;
using System.Windows.Data;

namespace melvaLia.GUI.Client
{
	public class BoolToOppositeBoolConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, 
			System.Globalization.CultureInfo culture)
		{
			return Invert(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, 
			System.Globalization.CultureInfo culture)
		{
			return Invert(value);
		}

		private object Invert(object value)
		{
			try
			{
				// Convert.ToBoolean maps null to false, so a null value comes back as true.
				return !System.Convert.ToBoolean(value);
			} catch (Exception ex)
			{
				throw new InvalidOperationException("The target must be a boolean", ex);
			}
		}
	}
}
