/*
 * Signals that one route could not be rebuilt on import; Form.ToEntityObject catches it per route,
 * records it and continues with the rest.
 */
using System;

namespace DataTransmission.Exceptions
{
    public class RoutingImportException : Exception
    {
        public RoutingImportException()
        {

        }

        public RoutingImportException(string message) :
            base(message)
        {

        }

        public RoutingImportException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }
}
