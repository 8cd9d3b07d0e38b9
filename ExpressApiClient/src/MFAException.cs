/*
 * Exception thrown for sign-in failures that need multifactor authentication, optionally carrying
 * the server's parsed error details.
 */
using System;
using ExpressApiClient.Models;

namespace ExpressApiClient
{
    public class MfaException : Exception
    {
        public ExpressErrorInfo ExpressError { get; set; }

        public MfaException(string content) : base(content)
        {
        }

        public MfaException(string content, ExpressErrorInfo expressError) : base(content)
        {
            ExpressError = expressError;
        }
    }
}
