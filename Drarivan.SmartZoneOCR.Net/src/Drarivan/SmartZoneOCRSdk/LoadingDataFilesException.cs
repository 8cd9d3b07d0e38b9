/*
 * A sealed SmartZoneOCRException subtype that adds no state. Each constructor passes its arguments
 * straight to the base class, so callers can catch this case on its own.
 */
namespace Drarivan.SmartZoneOCRSdk
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public sealed class LoadingDataFilesException : SmartZoneOCRException
    {
        public LoadingDataFilesException()
        {
        }

        public LoadingDataFilesException(int errorNumber) : base(errorNumber)
        {
        }

        public LoadingDataFilesException(string message) : base(message)
        {
        }

        public LoadingDataFilesException(int errorNumber, string message) : base(errorNumber, message)
        {
        }

        public LoadingDataFilesException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The constructor is private because the class is sealed. The serialization runtime calls
        /// it to rebuild an instance, and it hands the stored data to the base constructor.
        /// </summary>
        private LoadingDataFilesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
