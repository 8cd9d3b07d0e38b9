/*
 * Hosts the attribute edit control in a window, passing Attribute straight through to it and
 * turning the control's close event into the window's DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for WinEditAttribute.xaml
    /// </summary>
    public partial class winEditAttribute : Window
    {
        public winEditAttribute()
        {
            InitializeComponent();

            userControlEditAttribute.ControlClosed += new UserControlEditAttribute.ControlClosedDelegate(userControlEditAttribute_ControlClosed);
        }

        /// <summary>
        /// The attribute to edit.
        /// </summary>
        public weldeRel.GUI.Client.AldenoAttributeModel Attribute
        {
            get { return this.userControlEditAttribute.Attribute; }
            set { this.userControlEditAttribute.Attribute = value; }
        }

        void userControlEditAttribute_ControlClosed(bool canceled)
        {
            // A cancel gives false, otherwise true; setting DialogResult closes the window and is
            // only valid when it was opened with ShowDialog.
            this.DialogResult = !canceled;
        }
    }
}
