using System;
using System.Linq;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Win32;
using weldeRel.Ext;

namespace weldeRel
{
    /// <summary>
    /// Loads branding resources, letting a file in the Branding folder next to the assembly replace
    /// the built-in default.
    /// </summary>
    public class BrandingUtil
    {
        /// <summary>
        /// Loads the custom branded resource string dictionary.
        /// </summary>
        /// <param name="assemblyName">The name of the calling project WITHOUT the '.dll' suffix. Ex: 'BetaStudio'</param>
        public static void LoadBrandedStringDictionary(string assemblyName)
        {
            //Default BrandedStrings file location in same assembly as this class
            ResourceDictionary brandedStringDictionary = new ResourceDictionary();
            brandedStringDictionary.Source = new System.Uri(string.Format("pack://application:,,,/{0};component/BrandedStrings.xaml", assemblyName), UriKind.Absolute);

            //Load from file system, overriding default if found
            string brandedStringsFilePath = System.IO.Path.Combine(DirectoryExt.GetCurrentAssemblyPath(),@".\Branding\BrandedStrings.xaml");
            if (File.Exists(brandedStringsFilePath))
            {
                // A file on disk replaces the built-in dictionary entirely, so it must define
                // every key the UI uses.
                brandedStringDictionary = (ResourceDictionary)XamlReader.Load(File.OpenRead(brandedStringsFilePath));
            }

            // Inserted at index 0 of MergedDictionaries; any dictionary added later in that
            // collection is checked first for a key both define.
            Application.Current.Resources.MergedDictionaries.Insert(0, brandedStringDictionary);
        }
    }

    /// <summary>
    /// An image source converter for branded images.
    /// </summary>
    public class BrandingImageSource : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// When implemented in a derived class, converts a source value to the value for the binding target. The data is passed through the specified System.Windows.Data.IValueConverter.
        /// </summary>
        /// <param name="value">The source object passed to the target dependency property.</param>
        /// <param name="targetType">The System.Type to return as a parameter. If you have a custom converter, handle the following types: System.String, System.Boolean, System.Double, System.Int32, System.Windows.Thickness, System.Windows.Media.Brush, and System.Windows.Media.Color. If you do not have a custom converter, your converter is passed the following types: System.String, System.Boolean, System.Double, and System.Int32.</param>
        /// <param name="parameter">The parameter data to use. This should be the default image path.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the target dependency property.</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is ignored; the converter parameter holds the default image path.
            return GetPath(parameter as string);
        }

        /// <summary>
        /// Gets the relative path for the given branded image.
        /// </summary>
        public static string GetPath(string imagePath)
        {
            // Format the file path
            string path = System.IO.Path.Combine(DirectoryExt.GetCurrentAssemblyPath(), @"Branding", System.IO.Path.GetFileName(imagePath));

            // Ensure path exists otherwise return image used for default branding
            if (File.Exists(path))
            {
                imagePath = path;
            }

            return imagePath;
        }

        /// <summary>
        /// Returns an absolute Uri to the given relative image path.
        /// </summary>
        public static Uri GetPathUri(string imagePath)
        {
            // Format the file path
            string path = System.IO.Path.Combine(DirectoryExt.GetCurrentAssemblyPath(), @"Branding", System.IO.Path.GetFileName(imagePath));

            // Ensure path exists otherwise return image used for default branding
            if (File.Exists(path))
            {
                imagePath = path;
            }
            // RelativeOrAbsolute lets the unchanged default path come back as a relative Uri when
            // no branded file exists.
            return new Uri(imagePath, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// When implemented in a derived class, converts a binding target value to the source binding value or a null reference (Nothing in Visual Basic) if the conversion is not possible. The data is passed through the specified System.Windows.Data.IValueConverter.
        /// </summary>
        /// <param name="value">The target object being passed to the source object's conversion method.</param>
        /// <param name="targetType">The System.Type to convert to.</param>
        /// <param name="parameter">The parameter data to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An empty string.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; converting back always yields an empty string.
            return string.Empty;
        }
    }
}
