// Stand-in for the mail-message viewer of WindowsFormsHostArea (the product's own assembly, missing from the tree).
// The real viewer renders an Outlook .msg file in a WinForms control that melvaLia puts inside a
// WindowsFormsHost. This plain stand-in names the file it was given.
using System;
using System.IO;
using System.Windows.Forms;

namespace WindowsFormsHostArea
{
    public class MsgViewer : UserControl
    {
        private readonly Label label;

        public MsgViewer()
        {
            label = new Label();
            label.Dock = DockStyle.Fill;
            Controls.Add(label);
        }

        public void ShowFile(string path)
        {
            label.Text = String.IsNullOrEmpty(path) ? String.Empty : Path.GetFileName(path);
        }
    }
}
