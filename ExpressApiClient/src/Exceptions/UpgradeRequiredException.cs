/*
 * Thrown to callers when an upgrade-listed endpoint answers 404.
 */
using System;

namespace ExpressApiClient.Exceptions
{
    public class UpgradeRequiredException : Exception
    {
        public UpgradeRequiredException() : base() { }
    }
}
