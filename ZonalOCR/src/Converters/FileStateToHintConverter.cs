/*
 * Turns a file's processing state into a short hint string for display in a WPF binding.
 * Conversion runs one way only: states without a message give null, and converting back always
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZonalOCR.Constants;

namespace ZonalOCR.Converters
{
    /// <summary>
    /// The attribute tells WPF tooling that the source is a FileState and the target is a string.
    /// </summary>
    [ValueConversion(typeof(FileState), typeof(string))]
    public class FileStateToHintConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed FileState, so any other type throws
            // InvalidCastException and a null value throws NullReferenceException.
            switch ((FileState)value)
            {
                case FileState.SybeLixClientIsNotInstalled:
                    return "sybeLix client is not installed.";
                case FileState.FileCantBeProcessed:
                    return "Incorrect file format.";
                case FileState.NotIdentified:
                    return "Form identification failed.";
                case FileState.NotRecognized:
                    return "One or more fields cannot be recognized.";
                case FileState.AutomatedRoutingFailed:
                    return "The automated routing has failed.";
                case FileState.AutomatedRoutingNotConfigured:
                    return "The automated routing is not configured.";
                case FileState.Saved:
                    return "Saved.";
                case FileState.PartialMatch:
                    return "Partial match: one or more pages are missing for complete form identification.";
                case FileState.FileHasNoPages:
                    return "This form is attempting to remove the first and only page of the document.";
                // States with no case here, for example a plain processed state, give null, so the
                // bound hint is empty.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType,
                                 object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
