/*
 * A WPF page that loads its XAML-defined layout when constructed and exposes a replaceable
 * collection of tree view items as a public property.
 */
using weldeRel;
using weldeRel.GUI;
using Infragistics.Controls.Menus;
using Infragistics.Windows.DataPresenter;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.ServiceModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace selnoTo.Pages
{
    public partial class Test : Page
    {
        /// <summary>
        /// Being observable, the collection notifies bound controls when items are added or
        /// removed.
        /// </summary>
        public ObservableCollection<CabinetTreeViewView> Children { get; set; }

        public Test()
        {
            // Must run first so elements named in the XAML exist before other code touches them.
            InitializeComponent();
            return;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string ip = "";
        }
    
    }
}
