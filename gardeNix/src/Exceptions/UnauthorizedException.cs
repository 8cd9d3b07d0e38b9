/*
 * Exception that stores an HTTP status code and uses the given content string as its message.
 */
using System;
using System.Net;

namespace gardeNix.Exceptions
{
    public class UnauthorizedException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }
        public UnauthorizedException(HttpStatusCode statusCode, string content) : base(content)
        {
            StatusCode = statusCode;
        }
    }
}
