using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Edits the note sent with a file (or with all files) uploaded to MelreRa.
    /// </summary>
    public partial class UserControlMelreRaFileNote : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Holds the starting value until Save, so callers read it only after a true result.
        /// </summary>
        public string Note { get; set; }

        public UserControlMelreRaFileNote(string note)
        {
            InitializeComponent();

            Note = note;
            txtNote.Text = Note;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtNote.Focus();
            txtNote.SelectAll();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Copied before CloseOutAction so the listener reads the new value.
            Note = txtNote.Text;

            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        #region [IClosableInPageControl]
        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return StringExt.GetStringFromResource("UserControlMelreRaNoteForFileTitle"); }
            set { }
        }
        #endregion
    }
}
