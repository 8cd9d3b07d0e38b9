/*
 * Wraps the WPF open-file dialog and whole-file reads. Both dialog methods use the same file-type
 * filter from the resources, preselect its first entry and accept only files that exist. They
 * return null when the user cancels or closes the dialog.
 */
using System.IO;
using Microsoft.Win32;
using ZonalOCR.Properties;

namespace ZonalOCR.Helpers
{
    public class FileHelper
    {
        /// <summary>
        /// Returns the full path of the one file picked, or null if ShowDialog does not return
        /// true.
        /// </summary>
        public static string ShowOpenFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = Resources.OpenFileDialog_SupportedFileTypes;
            openFileDialog.FilterIndex = 1;

            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileName;
            }
            return null;
        }

        public static byte[] ReadAllBytes(string file)
        {
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// The multi-select version of ShowOpenFileDialog. It returns every chosen path, or null on
        /// cancel rather than an empty array.
        /// </summary>
        public static string[] SelectFiles()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = Resources.OpenFileDialog_SupportedFileTypes;
            openFileDialog.FilterIndex = 1;

            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileNames;
            }
            return null;
        }
    }
}
