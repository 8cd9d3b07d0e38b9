using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace weldeRel.Util
{
    /// <summary>
    /// Wraps the Win32 private-profile functions for one file path. Every call reads or writes the
    /// file directly, with no caching in this class.
    /// </summary>
    public class IniFile
    {
        #region Dll Imports

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        #endregion

        #region Variables

        public string path;

        #endregion

        #region Constructor
        /// <param name="INIPath">Path to the INI File. (eg: "c:/folder/file.ini")</param>
        public IniFile(string INIPath)
        {
            // An existing file is kept as it is. A missing one is created empty before any profile
            // call uses the path.
            path = INIPath;
            if (!File.Exists(path))
            {
                FileStream myFStream = File.Create(path);
                myFStream.Flush();
                myFStream.Close();
            }
        }
        #endregion

        #region Public IniFile methods

        /// <summary>
        /// Write a specified value to a specified key on a specified section of the INI file.
        /// </summary>
        /// <param name="Section">Section name to write to</param>
        /// <param name="Key">Key name to write to</param>
        /// <param name="Value">Value to write to the key</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// Deletes a whole section from the INI file.
        /// </summary>
        /// <param name="Section">Section name to delete</param>
        public void IniDeleteSection(string Section)
        {
            // A null key with a null value is the Win32 form that removes the whole section.
            WritePrivateProfileString(Section, null, null, path);
        }

        /// <summary>
        /// Loads a value from a specified section and key from the INI file.
        /// </summary>
        /// <param name="Section">Section name to read from</param>
        /// <param name="Key">Key name to read from</param>
        /// <param name="Default">If the key does not exist or does not have a value, return this</param>
        /// <returns>The value from the specified section & key, or the default value</returns>
        public string IniReadValue(string Section, string Key, string Default)
        {
            StringBuilder str = new StringBuilder(1024);
            // String.Empty as the native default makes a missing key and an empty value both come
            // back with length 0, so both return Default. The 1024-char buffer holds at most 1023
            // characters of a value.
            GetPrivateProfileString(Section, Key, String.Empty, str, 1024, path);
            if (str.Length > 0)
                return str.ToString();
            else
                return Default;
        }

        #endregion
    }

}
