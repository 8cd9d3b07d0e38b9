// Stand-in for the file previewer of WindowsFormsHostArea (the product's own assembly, missing from the tree).
// The real pane loads a host program's previewer (Acrobat / preview handler) into a WinForms control that
// melvaLia puts inside a WindowsFormsHost. This plain stand-in shows the preview file in a WinForms
// WebBrowser, which hands it to whatever viewer the machine has registered for its type.
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using weldeRel.Data;

namespace WindowsFormsHostArea
{
    public class PreviewPane : UserControl
    {
        private readonly WebBrowser browser;
        private AldenoFile currentFile;

        public PreviewPane()
        {
            browser = new WebBrowser();
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
        }

        /// <summary>
        /// True when the machine has a viewer registered for PDF files.
        /// </summary>
        public bool PreviewerLoaded
        {
            get
            {
                try
                {
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(".pdf"))
                    {
                        return key != null && key.GetValue(null) != null;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The file shown; setting it shows its preview copy (PreviewPath).
        /// </summary>
        public AldenoFile CurrentFile
        {
            get { return currentFile; }
            set
            {
                currentFile = value;
                if (value == null || String.IsNullOrEmpty(value.PreviewPath))
                    browser.Navigate("about:blank");
                else
                    browser.Navigate(new Uri(value.PreviewPath));
            }
        }
    }
}
