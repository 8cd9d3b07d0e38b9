// Stand-in for the WPF Toolkit's AutoCompleteBox (assembly System.Windows.Controls.Input.Toolkit), which no
// registry here serves: a text box (template part "Text") that drops down the items of ItemsSource that
// start with the typed text; picking one puts it in the box.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((AutoCompleteBox)d).OnTextChanged()));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.Register(
            "TextBoxStyle", typeof(Style), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
            "TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteBox));

        TextBox _textBox;
        Popup _popup;
        ListBox _list;
        bool _choosing;

        public AutoCompleteBox()
        {
            Template = CreateTemplate();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        public event RoutedEventHandler TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        // A TextBox named "Text" (its text and style bound to the box's), and a popup list below it.
        static ControlTemplate CreateTemplate()
        {
            var textBox = new FrameworkElementFactory(typeof(TextBox), "Text");
            textBox.SetBinding(TextBox.TextProperty, new Binding("Text") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            textBox.SetBinding(FrameworkElement.StyleProperty, new Binding("TextBoxStyle") { RelativeSource = RelativeSource.TemplatedParent });
            textBox.SetValue(Control.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));

            var list = new FrameworkElementFactory(typeof(ListBox), "Selector");
            list.SetValue(FrameworkElement.MaxHeightProperty, 200.0);
            var popup = new FrameworkElementFactory(typeof(Popup), "Popup");
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.AppendChild(list);

            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(textBox);
            root.AppendChild(popup);
            return new ControlTemplate(typeof(AutoCompleteBox)) { VisualTree = root };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("Text") as TextBox;
            _popup = GetTemplateChild("Popup") as Popup;
            _list = GetTemplateChild("Selector") as ListBox;
            if (_popup != null && _textBox != null)
                _popup.PlacementTarget = _textBox;
            if (_list != null)
            {
                _list.MouseUp += (s, e) => Choose();
                _list.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter)
                        Choose();
                };
            }
            if (_textBox != null)
                _textBox.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Down && _popup != null && _popup.IsOpen && _list.Items.Count > 0)
                    {
                        _list.SelectedIndex = 0;
                        (_list.ItemContainerGenerator.ContainerFromIndex(0) as UIElement)?.Focus();
                        e.Handled = true;
                    }
                };
        }

        void Choose()
        {
            if (_list?.SelectedItem == null)
                return;
            _choosing = true;
            Text = Convert.ToString(_list.SelectedItem);
            _choosing = false;
            _popup.IsOpen = false;
            _textBox?.Focus();
            _textBox?.Select(_textBox.Text.Length, 0);
        }

        void OnTextChanged()
        {
            RaiseEvent(new RoutedEventArgs(TextChangedEvent, this));
            if (_choosing || _popup == null || _list == null || _textBox == null || !_textBox.IsKeyboardFocused)
                return;
            var text = Text ?? string.Empty;
            var matches = text.Length == 0 || ItemsSource == null
                ? new object[0]
                : ItemsSource.Cast<object>().Where(o => Convert.ToString(o).StartsWith(text, StringComparison.CurrentCultureIgnoreCase)).ToArray();
            _list.ItemsSource = matches;
            _popup.IsOpen = matches.Length > 0;
        }
    }
}
