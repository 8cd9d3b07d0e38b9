/*
 * Provides a hosted input panel with a label, a text box and OK/cancel buttons, whose XAML binds
 * to the control's own properties. The caller sets the texts, an optional validator and the
 * empty-input rules, then subscribes to CloseOutAction. OK pushes the text box value into
 * ImpInputText and checks it against the empty rule and then the validator. It sets
 * ImpResponseCode only if both checks pass, and then raises CloseOutAction. After the panel
 * closes, the caller reads ImpResponseCode and ImpInputText.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.GUI;
using weldeRel.Ext;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlInputDialog.xaml
    /// </summary>
    public partial class UserControlInputDialog : UserControl, IClosableInPageControl
    {
        private string _impInputText;
        /// <summary>
        /// Starts as true, so the first non-empty text is selected when it appears unless the
        /// caller turns this off first.
        /// </summary>
        private bool _impSelectText = true;
        /// <summary>
        /// Arms the one-time select-all. It is cleared after the first non-empty text is selected,
        /// or when ImpSelectTextOnShow is set to false.
        /// </summary>
        private bool _firstTimeTextChange = true;

        public string ImpLabelText { get; set; }

        public string ImpInputText
        {
            get
            {
                return _impInputText;
            }
            set
            {
                if (_impInputText!=value)
                {
                    _impInputText = value;
                }
            }
        }


        public string ImpOkText { get; set; }
        public string ImpCancelText { get; set; }
        public string ImpTitelText { get; set; }
        public bool ImpSelectTextOnShow
        {
            get
            {
                return _impSelectText;
            }
            set
            {
                if (_impSelectText!=value)
                {
                    _impSelectText = value;
                    // Turning selection off disarms the one-time select-all for good; setting the
                    // property back to true afterwards does not re-arm it.
                    if (_firstTimeTextChange && !_impSelectText)
                    {
                        _firstTimeTextChange = false;
                    }
                }
            }
        }
        /// <summary>
        /// Returns null to accept the text, or a message that is shown while the panel stays open.
        /// </summary>
        public Func<string, string> validateInput;
        public bool AllowEmptyInput { get; set; }
        public string EmptyInputErrorMessage { get; set; }
        
        public enum InputResponseCodes { Ok, Cancle, Abort };

        public InputResponseCodes ImpResponseCode { get; set; }

        public UserControlInputDialog()
        {
            InitializeComponent();
            // Abort remains the result unless OK or cancel sets another code.
            ImpResponseCode = InputResponseCodes.Abort;
            // Makes the XAML bindings resolve the Imp* properties on this control.
            this.DataContext = this;
            AllowEmptyInput = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TextBoxFolderName.Focus();
        }

        private void TextBoxFolderName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Selecting the whole preset text the first time it appears lets typing replace it.
            if (_firstTimeTextChange && !String.IsNullOrEmpty(TextBoxFolderName.Text))
            {
                TextBoxFolderName.SelectAll();
                _firstTimeTextChange = false;
            }
        }

        public event Action<bool> CloseOutAction;
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ImpResponseCode = InputResponseCodes.Cancle;
            CallClosing();
        }

        private void CallClosing()
        {
            // Without a subscriber, neither button closes anything; they only set ImpResponseCode.
            if (CloseOutAction!=null)
            {
                CloseOutAction(true);
            }
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // Forces the binding to write the text box content into _impInputText before the
            // checks run, even if the binding would not have updated it yet.
            TextBoxFolderName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Whitespace-only input counts as empty here; the constructor sets AllowEmptyInput to
            // true, so this check only applies when the caller turns it off.
            if (!AllowEmptyInput && string.IsNullOrWhiteSpace(_impInputText))
            {
                MessageBox.Show(EmptyInputErrorMessage);
                return;
            }
            if (validateInput!=null)
            {
                var result = validateInput(_impInputText);
                if (result!=null)
                {
                    MessageBox.Show(result);
                    return;
                }
            }
            ImpResponseCode = InputResponseCodes.Ok;
            CallClosing();
        }

        public Window CurentWindow { get; set; }

        public string Title
        {
            get
            {
                // The title always comes from resources, and the setter discards assigned values.
                return StringExt.GetStringFromResource("InputDialogTitle");
            }
            set
            {
            }
        }
    }
}
