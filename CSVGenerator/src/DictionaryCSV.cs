using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Log4NetSingleton;

namespace CSVGenerator
{
    public class DictionaryCSV : CSV
    {
        public List<string> Headers;
        public Dictionary<string, string>[] Records;

        private readonly string loggerName = "CSVGenerator.DictionaryCSV";

        /// <param name="header">
        /// List<string> should be in the format from top to bottom
        /// eg : 
        /// {
        ///    "Bob",
        ///    "John"
        /// }
        /// indicates that in the row Bob comes before John.
        /// </param>
        public DictionaryCSV(List<string> header, Dictionary<string, string>[] records)
        {
            Headers = header ?? new List<string>();
            Records = records;
        }

        public override StringBuilder GetCsvStringBuilder()
        {
            var csvStr = new StringBuilder();
            try
            {
                // Returns empty text only when there are no records and no headers.
                if (Records.Count() <=0 && Headers.Count() <= 0)
                    return csvStr;
                if (Headers != null && Headers.Count() > 0)
                    csvStr.AppendLine(String.Join(",", Headers.Select(x => Escape(x))));

                foreach (var record in Records)
                {
                    // Columns follow the Headers order. A key missing from a record or holding null
                    // gives an empty field, and keys not listed in Headers are dropped, so every row
                    // has as many fields as Headers.
                    csvStr.AppendLine(String.Join(",", Headers.Select(key => record.ContainsKey(key) ? Escape(record[key] ?? "") : "")));
                }
                return csvStr;
            }
            catch(Exception e)
            {
                // The header list is logged before the error to show which export failed; whatever
                // rows were built before the failure are still returned.
                String.Join(", ", Headers).Warn(loggerName);
                e.Error(null, loggerName);
                return csvStr;
            }
        }

        public override string GetCsvString()
        {
            return GetCsvStringBuilder().ToString();
        }
    }
}
