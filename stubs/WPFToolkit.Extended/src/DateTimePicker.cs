// Stand-in for WPFToolkit.Extended's DateTimePicker (Xceed.Wpf.Toolkit), which no registry here serves:
// a text box that edits a date and time, bound through Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).OnValueChanged()));

        bool _updating;

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        void OnValueChanged()
        {
            if (_updating)
                return;
            _updating = true;
            Text = Value.HasValue ? Value.Value.ToString("g", CultureInfo.CurrentCulture) : string.Empty;
            _updating = false;
        }

        // Text that reads as a date sets Value; empty text clears it.
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updating)
                return;
            _updating = true;
            DateTime date;
            if (string.IsNullOrWhiteSpace(Text))
                Value = null;
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
                Value = date;
            _updating = false;
        }
    }
}
