/*
 * A plain holder that pairs a document number with a document id and a cabinet id.
 */
using System;

namespace weldeRel.Classes
{
    public class DocumentToCheck
    {
		public string DocumentNumber { get; set; }
		public Int64 AldenoDocId { get; set; }
        public Int64 AldenoCabinetId { get; set; }
    }
}
