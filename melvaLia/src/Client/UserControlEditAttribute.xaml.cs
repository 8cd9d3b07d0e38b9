using System;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Data.Profiling;
using weldeRel.GUI.Client;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Edits the name, type and required flag of a profile attribute. The attribute is changed
    /// only on OK, so a cancelled edit leaves it as it was. Without an attribute given, a new one
    /// is edited.
    /// </summary>
    public partial class UserControlEditAttribute : UserControl
    {
        public delegate void ControlClosedDelegate(bool canceled);
        public event ControlClosedDelegate ControlClosed = delegate { };

        private AldenoAttributeModel _attribute = new AldenoAttributeModel();

        public UserControlEditAttribute()
        {
            InitializeComponent();
            cmbType.ItemsSource = new[] { AldenoAttributeType.Text, AldenoAttributeType.Number, AldenoAttributeType.Date, AldenoAttributeType.List,
                AldenoAttributeType.Percentage, AldenoAttributeType.Currency, AldenoAttributeType.HiddenText, AldenoAttributeType.Year, AldenoAttributeType.CheckBox };
            ShowAttribute();
        }

        public AldenoAttributeModel Attribute
        {
            get
            {
                return _attribute;
            }
            set
            {
                _attribute = value ?? new AldenoAttributeModel();
                ShowAttribute();
            }
        }

        private void ShowAttribute()
        {
            txtName.Text = _attribute.DisplayName;
            cmbType.SelectedItem = _attribute.Type;
            chkRequired.IsChecked = _attribute.Required;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.Focus();
            txtName.SelectAll();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string name = (txtName.Text ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                txtError.Text = "Please enter a name for the attribute.";
                txtError.Visibility = Visibility.Visible;
                return;
            }

            _attribute.DisplayName = name;
            if (cmbType.SelectedItem is AldenoAttributeType)
                _attribute.Type = (AldenoAttributeType)cmbType.SelectedItem;
            _attribute.Required = chkRequired.IsChecked.GetValueOrDefault();

            ControlClosed(false);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ControlClosed(true);
        }
    }
}
