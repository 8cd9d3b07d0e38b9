/*
 * Marks a 404 reply in RequestsExecutor's GET and string POST.
 */
using System;

namespace ExpressApiClient.Exceptions
{
    public class EndpointNotFoundException : Exception
    {
        public EndpointNotFoundException() : base() { }
    }
}
