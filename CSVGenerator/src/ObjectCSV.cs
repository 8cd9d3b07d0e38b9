/*
 * Writes a list of objects as CSV text by reflection: a header line, then one line per object of
 * its escaped public property values. Any exception is logged and the text built so far is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Log4NetSingleton;

namespace CSVGenerator
{
    public class ObjectCSV<T>: CSV
    {
        public string[] Headers { get; set; }
        public List<T> Records { get; set; } 

        public ObjectCSV(List<T> objects)
            : this(objects, null)
        {

        }

        private readonly string loggerName = "CSVGenerator.ObjectCSV";
        public ObjectCSV(List<T> objects, string[] headers)
        {
            Records = objects;
            Headers = headers;
        }

        public override string GetCsvString()
        {
            return GetCsvStringBuilder().ToString();
        }

        public override StringBuilder GetCsvStringBuilder()
        {
            var csvStr = new StringBuilder();
            try
            {
                // An empty list gives empty text, with no header row.
                if (Records.Count() <= 0)
                    return csvStr;

                // Without headers, the property names of the first record's runtime type form the
                // header row.
                if (Headers != null && Headers.Count() > 0)
                    csvStr.AppendLine(String.Join(",", Headers.Select(x => Escape(x))));
                else
                    csvStr.AppendLine(String.Join(",", Records[0].GetType().GetProperties().Select(x => Escape(x.Name))));

                // get records
                foreach (var record in Records)
                {
                    // Fields come from each record's own runtime type in GetProperties order and
                    // are not matched to Headers by name; a null value becomes an empty field.
                    csvStr.AppendLine(String.Join(",", 
                        record.GetType().GetProperties().Select(x => Escape(Convert.ToString(x.GetValue(record, null))))));
                }

                return csvStr;
            }
            catch (Exception e)
            {
                String.Join(", ", Headers ?? new string[0]).Warn(loggerName);
                e.Error(null, loggerName);

                return csvStr;
            }
        }
    }
}
