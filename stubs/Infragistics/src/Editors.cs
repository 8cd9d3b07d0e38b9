// Stand-in for Infragistics' value editors (Infragistics.Windows.Editors), which no registry here serves:
// a text box whose text is converted to and from a typed Value (a number, a date).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    public abstract class TextEditorBase : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(TextEditorBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TextEditorBase)d).OnValueChanged(),
                (d, value) => ((TextEditorBase)d).ToValueType(value)));

        public static readonly DependencyProperty ValueTypeProperty = DependencyProperty.Register(
            "ValueType", typeof(Type), typeof(TextEditorBase), new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));

        bool _updating;

        protected TextEditorBase(Type defaultValueType)
        {
            ValueType = defaultValueType;
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Type ValueType
        {
            get { return (Type)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        // A value of another type (an int in a double editor) is stored as the value type where it converts.
        object ToValueType(object value)
        {
            var type = Nullable.GetUnderlyingType(ValueType ?? typeof(object)) ?? ValueType;
            if (value == null || type == null || type.IsInstanceOfType(value) || !(value is IConvertible))
                return value;
            try { return Convert.ChangeType(value, type, CultureInfo.CurrentCulture); }
            catch (FormatException) { return value; }
            catch (InvalidCastException) { return value; }
            catch (OverflowException) { return value; }
        }

        void OnValueChanged()
        {
            if (_updating)
                return;
            _updating = true;
            Text = Value == null ? string.Empty : Convert.ToString(Value, CultureInfo.CurrentCulture);
            _updating = false;
        }

        // Text that converts to the value type becomes the Value; empty text clears it.
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_updating)
                return;
            _updating = true;
            try
            {
                var type = Nullable.GetUnderlyingType(ValueType) ?? ValueType ?? typeof(string);
                if (string.IsNullOrWhiteSpace(Text))
                    Value = null;
                else
                    Value = Convert.ChangeType(Text, type, CultureInfo.CurrentCulture);
            }
            catch (FormatException) { }
            catch (OverflowException) { }
            catch (InvalidCastException) { }
            finally { _updating = false; }
        }
    }

    public class XamNumericEditor : TextEditorBase
    {
        public XamNumericEditor() : base(typeof(double)) { }
    }

    public class XamDateTimeEditor : TextEditorBase
    {
        public XamDateTimeEditor() : base(typeof(DateTime)) { }
    }
}
