/*
 * Signals that a document has no pages left to process.
 */
using System;

namespace ZonalOCR.Exceptions
{
    public class FileHasNoPagesException: Exception
    {
        public FileHasNoPagesException()
        {
        }
    }
}
