/*
 * Exception that carries only a message, derived from ApplicationException rather than Exception.
 */
using System;

namespace gardeNix.Exceptions
{
    public class SendMfaCodeException : ApplicationException
    {
        public SendMfaCodeException(string message) : base(message)
        {
        }
    }
}
