namespace weldeRel.Ext
{
    using System;
    using System.Text.RegularExpressions;
    using System.IO;
    using System.Windows;
    using weldeRel.Util;
    using System.Text;

    using System.ComponentModel;
    using System.Windows.Controls;


    public static class StringExt
    {
        /// <summary>
        /// Return true if the String is not null and is not empty, else return false
        /// </summary>
        /// <param name="tString"></param>
        /// <returns></returns>
        public static bool IsNotNullOrEmpty(this string tString)
        {
            return !string.IsNullOrEmpty(tString);
        }

        /// <summary>
        /// get's a string from a resource dictionary in the application or return the string being passed in
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        public static string GetStringFromResource(this string sID)
        {
            // Resource lookup is skipped in the designer, so design views always show the key
            // itself.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                try
                {
                    if(Application.Current != null)
                    {
                        string s = Application.Current.TryFindResource(sID) as string;
                        if (!string.IsNullOrEmpty(s))
                        {
                            // Resource text stores line breaks as the two characters backslash and
                            // n; they are turned into real newlines here.
                            return s.Replace("\\n", "\n");
                        }
                    }
                }
                catch (ResourceReferenceKeyNotFoundException)
                {
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "GetStringFromResource Application.Current");
                }
            }
            // Falls back to the key whenever no application is running, the resource is missing or
            // empty, or the lookup throws.
            return sID;
        }

        /// <summary>
        /// this method will check if the extension is contained in the original string and return the string - or insert extension 
        /// on the end of the string if it's not found
        /// </summary>
        /// <param name="original"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static string EnsureExtension(this string original, string extension)
        {
            // The comparison ignores case, so "a.PDF" with ".pdf" is returned unchanged. The
            // extension must include the leading dot, because Path.GetExtension returns ".pdf". A
            // null extension leaves the string as it is.
            if (extension != null && Path.GetExtension(original).ToLower() != extension.ToLower())
            {
                return original + extension;
            }
            return original;
        }

        /// <summary>
        /// this method will return true if the string represents an existing directory path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsExistingDirectoryPath(this string path)
        {
            try
            {
                // Any exception from the existence check is treated as "not an existing
                // directory".
                return Directory.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// this method will return true if the string represents an existing file path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsExistingFilePath(this string path)
        {
            try
            {
                return File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }    
        }

        /// <summary>
        /// this method will try to open the file provided.  It tests if the file is in use and locked
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool IsFileLocked(this string filePath)
        {
            try
            {
                // Any failure to open the file for reading counts as locked, including a missing
                // file or denied access.
                File.OpenRead(filePath).Close();
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// this method will take a (16) digit string value and return it in dash separated groups of four
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string FormatRegistrationKey(this string key)
        {
            // Only exactly sixteen characters with no non-digit are grouped: "1234567812345678"
            // becomes "1234-5678-1234-5678". Any other input comes back unchanged. A null key
            // throws.
            if (key.Length == 16 && !Regex.IsMatch(key, @"\D"))
            {
                return Regex.Replace(key, @"(\d{4})(\d{4})(\d{4})(\d{4})", "$1-$2-$3-$4");
            }
            return key;
        }

        public static bool IsPrintedFile(this string fileName)
        {
            // The dot before "pdf" is unescaped, so it matches any character. Only the file name
            // part is tested, and the match is case-sensitive.
            return Regex.IsMatch(Path.GetFileName(fileName), @"^eFileDoc[\d]*.pdf$");
        }

        /// <summary>
        /// test if the text string passed in has an extension associated with it.  If so, it's a file path, else return false
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public static bool IsFile(this string test)
        {
            try
            {
                // Only the presence of an extension is tested, not whether the file exists. A path
                // that Path rejects returns false.
                if (!string.IsNullOrEmpty(Path.GetExtension(test)))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        public static string ConvertToBase64(this string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string ConvertFromBase64(this string base64)
        {
            // Throws FormatException on input that is not valid base64.
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        public static string ReplaceFirst(this string text, string search, string replace)
        {
            // IndexOf(string) compares using the current culture. An empty search matches at 0,
            // which puts the replacement in front.
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Replaces every run of white space with a single space
        /// </summary>
        public static string ReplaceMultipleWhiteSpace(this string text)
        {
            return Regex.Replace(text, @"\s+", " ");
        }
    }
}
