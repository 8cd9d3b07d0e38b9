/*
 * Three WPF value converters: one returns the negation of a bool for bool binding targets, and two
 * turn a DateTime into display text, one as full date and time and one as short date. Both
 * DateTime converters give null for a non-DateTime value and for DateTime.MinValue.
 */
using System;
using System.Windows.Data;

namespace weldeRel.Classes
{
  
  [ValueConversion(typeof(bool), typeof(bool))]
  public class BoolToOppositeBoolConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only bool targets are accepted; any other target type throws instead of returning a value.
      if (targetType != typeof(bool))
        throw new InvalidOperationException("The target must be a boolean");

      return !(bool)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // One-way only: pushing a value back from the target always throws.
      throw new NotSupportedException();
    }

  }

	public class DateTimeToShortDatePlusTimeStringConverter : IValueConverter 
	{ 
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
		{ 
			if (value != null && value is DateTime) 
			{ 
				DateTime d = (DateTime) value;
				// DateTime.MinValue, the default of an unset DateTime, counts as no date and
				// yields null so the bound text stays empty. The parameterless ToString formats
				// with the current thread culture, not the culture argument.
				if (d > DateTime.MinValue)
					return d.ToString();

				return null; 
			} 
			else 
				return null; 
		} 
		
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
		{ 
			return (DateTime)value;
		} 
	}        

	public class DateTimeToShortDateStringConverter : IValueConverter 
	{ 
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
		{ 
			if (value != null && value is DateTime) 
			{ 
				DateTime d = (DateTime) value;
				// Same MinValue rule as above; ToShortDateString also uses the current thread
				// culture.
				if (d > DateTime.MinValue)
					return d.ToShortDateString();

				return null; 
			} 
			else 
				return null; 
		} 
		
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
		{ 
			return (DateTime)value;
		} 
	}    
}
