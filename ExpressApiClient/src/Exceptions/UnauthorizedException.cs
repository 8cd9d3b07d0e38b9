/*
 * Carries a non-success HTTP status and its error text; RequestsExecutor uses it for every failed
 * reply except some 404s.
 */
using System;
using System.Net;

namespace ExpressApiClient.Exceptions
{
    public class UnauthorizedException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }

        public UnauthorizedException(HttpStatusCode statusCode, string content) : base(content)
        {
            this.StatusCode = statusCode;
        }
    }
}
