/*
 * Pairs a rebuilt form entity with the route conversion failures collected for it, so callers keep
 * the form while seeing what failed.
 */
using DataAccess.EntityModel;
using System;
using System.Collections.Generic;

namespace DataTransmission
{
    public class ImportFormResult
    {
        public ImportFormResult(Form form, IEnumerable<Exception> exceptions)
        {
            Form = form;
            Exceptions = exceptions;
        }
        public Form Form { get; set; }
        public IEnumerable<Exception> Exceptions { get; set; }

    }
}
