/*
 * A sealed SmartZoneOCRException subtype with no state of its own. ErrorMapper throws it for code
 * 0x1f73, and its constructors only forward to the base.
 */
namespace Drarivan.SmartZoneOCRSdk
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public sealed class UnsupportedClassifierException : SmartZoneOCRException
    {
        public UnsupportedClassifierException()
        {
        }

        /// <summary>
        /// ErrorMapper uses this overload, together with the message overload, so the numeric code
        /// travels with the exception.
        /// </summary>
        public UnsupportedClassifierException(int errorNumber) : base(errorNumber)
        {
        }

        public UnsupportedClassifierException(string message) : base(message)
        {
        }

        public UnsupportedClassifierException(int errorNumber, string message) : base(errorNumber, message)
        {
        }

        public UnsupportedClassifierException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The constructor is private because the class is sealed. The serialization runtime calls
        /// it when restoring an instance.
        /// </summary>
        private UnsupportedClassifierException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
