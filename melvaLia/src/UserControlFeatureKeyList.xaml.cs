using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI
{
    /// <summary>
    /// Takes feature keys typed or pasted by the user (server settings, Add Keys), or lists the
    /// installed ones read-only (View Keys). The caller reads FeatureKeyString after OK.
    /// </summary>
    public partial class UserControlFeatureKeyList : UserControl, IClosableInPageControl, INotifyPropertyChanged
    {
        private string _featureKeyString = string.Empty;
        private readonly bool _readOnly;

        public UserControlFeatureKeyList()
            : this(false)
        {
        }

        public UserControlFeatureKeyList(bool readOnly)
        {
            InitializeComponent();
            _readOnly = readOnly;
            DataContext = this;

            if (_readOnly)
            {
                txtFeatureKeys.IsReadOnly = true;
                txtInstruction.Visibility = Visibility.Collapsed;
                btnCancel.Visibility = Visibility.Collapsed;
            }
        }

        public string FeatureKeyString
        {
            get
            {
                return _featureKeyString;
            }
            set
            {
                if (_featureKeyString != value)
                {
                    _featureKeyString = value ?? string.Empty;
                    Changed("FeatureKeyString");
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_readOnly)
                txtFeatureKeys.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction = delegate { };

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Feature Keys"; }
            set { }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
