using System;
using System.Windows.Controls;
using weldeRel.GUI;
using System.Windows; 
using System.Windows.Data;
using System.Printing; 
using System.Windows.Input;
using weldeRel.Ext;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlPrinterSelection.xaml
    /// </summary>
    public partial class UserControlPrinterSelection : UserControl, IClosableInPageControl
    {
        public PrintQueue SelectedPrinter { get; set; }
        public PrintQueueCollection Printers {get; set;}

        public UserControlPrinterSelection()
        {
            // Lists both locally installed queues and connections to shared printers, the latter
            // being what the template selector treats as network printers.
            Printers = new PrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections});
            // DataContext is set before InitializeComponent so the ListBox binding to Printers
            // resolves as soon as the XAML is loaded.
            this.DataContext = this;
            InitializeComponent();
        }

        #region In Page Control Implementation

        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }

        #region IAldenoPageAction Members

        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("PrinterSelection");
            }
            set
            {

            }
        }
        #endregion//IAldenoPageAction members

        #endregion//In Page Control Implementation

        #region Event Handlers
        private void CanclePrinting(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Cancel clears any earlier choice so callers see null when no printer was picked.
            this.SelectedPrinter = null;
            this.CloseDialog();
        }

        private void SelectPrinter(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // If nothing is selected, the cast gives null and the page stays open after the
            // message.
            this.SelectedPrinter = this.printerList.SelectedItem as PrintQueue;

            if (this.SelectedPrinter == null)
            {
                MessageBox.Show(StringExt.GetStringFromResource("NoPrinterSelected"));
                return;
            }

            this.CloseDialog();
        }

        private void CloseDialog()
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }
        #endregion Event Handlers
    }

    /// <summary>
    /// Template selector for printers
    /// </summary>
    public class PrinterTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LocalPrinter { get; set; }
        public DataTemplate NetworkPrinter { get; set; }

        /// <summary>
        /// Select the template to use to display local or network printers
        /// </summary>
        /// <param name="item">item being passed in</param>
        /// <param name="container">container of items</param>
        /// <returns>A data template for the printer item</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Assumes every item is a PrintQueue; any other item makes the FullName access throw.
            PrintQueue printer = item as PrintQueue;

            // Shared printers have full names starting with a backslash, for example
            // \\server\printer, which sends them to the network template.
            if (printer.FullName.StartsWith("\\"))
            {
                return this.NetworkPrinter;
            }

            return this.LocalPrinter;
        }
    }

    /// <summary>
    /// Displays the network printer usin a different naming convention.
    /// </summary>
    public class NetworkPrinterConverter : IValueConverter
    {
        /// <summary>
        /// Converts a PrintQuere to a display name for that printer
        /// </summary>
        /// <param name="item">The item to confrt</param>
        /// <param name="targetType">The type to convert to, must be a string</param>
        /// <param name="parameter">n/a</param>
        /// <param name="culture">n/a</param>
        /// <returns></returns>
        public object Convert(object item, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            PrintQueue printer = item as PrintQueue;
            if (printer != null)
            {
                // For a full name like \\server\printer, splitting on backslashes with empty
                // entries removed gives server first, producing text like "printer on server".
                return string.Format("{0} on {1}", printer.Name,
                                     printer.FullName.Split(new string[]
                                     {"\\"}, StringSplitOptions.RemoveEmptyEntries)[0]);
            }

            // Non-PrintQueue values show as blank text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way display only, so conversion back is not supported.
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
