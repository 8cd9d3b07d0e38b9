using System;
using System.Windows;
using System.Windows.Controls;

namespace weldeRel.GUI
{
    /// <summary>
    /// A window that shows one user control as a dialog. A control that is an
    /// IClosableInPageControl gets the window as its CurentWindow, gives the title when none is
    /// passed, and closes the window through CloseOutAction (its bool becomes the DialogResult).
    /// </summary>
    public class WindowModalDialog : Window
    {
        public WindowModalDialog(UserControl uc)
            : this(uc, null)
        {
        }

        public WindowModalDialog(UserControl uc, string title)
        {
            ucAccess = uc;
            Content = uc;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            var closable = uc as IClosableInPageControl;
            if (closable != null)
            {
                closable.CurentWindow = this;
                closable.CloseOutAction += OnCloseOutAction;
                if (title == null)
                    title = closable.Title;
            }
            Title = title ?? string.Empty;
        }

        /// <summary>
        /// The control the window shows.
        /// </summary>
        public UserControl ucAccess { get; private set; }

        /// <summary>
        /// The window's title, for a hosted control that renames its dialog.
        /// </summary>
        public string dTitle
        {
            get { return Title; }
            set { Title = value ?? string.Empty; }
        }

        /// <summary>
        /// Shows the dialog over owner (when it is another, shown window).
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            if (owner != null && owner != this && owner.IsLoaded)
                Owner = owner;
            return ShowDialog();
        }

        private void OnCloseOutAction(bool result)
        {
            try
            {
                DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                // Shown without ShowDialog: there is no dialog result to set.
                Close();
            }
        }
    }
}
