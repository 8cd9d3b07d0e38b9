/*
 * Abstract base for CSV writers: subclasses produce the text through GetCsvString or
 * GetCsvStringBuilder and share the static Escape and Unescape helpers for single fields, logging
 * each input at debug level.
 */
using System;
using System.Linq;
using System.Text;
using Log4NetSingleton;

namespace CSVGenerator
{
    public abstract class CSV
    {
        private static char[] CharactersThatMustBeQuoted = {',', '"', '\n'};

        private const string Quote = "\"";
        private const string EscapedQuote = "\"\"";

        public abstract StringBuilder GetCsvStringBuilder();
        public abstract string GetCsvString();

        protected static string Escape(string str)
        {
            if (Log.IsDebugEnabled) str.Debug(null);
            // Quotes are doubled before wrapping so the added outer quotes stay single; for
            // example a"b becomes a""b, and since it contains a quote it is then wrapped as
            // "a""b".
            if (str.Contains(Quote))
                str = str.Replace(Quote, EscapedQuote);
            if (str.IndexOfAny(CharactersThatMustBeQuoted) > -1)
                str = Quote + str + Quote;
            return str;
        }

        protected static string Unescape(string str)
        {
            if (Log.IsDebugEnabled) str.Debug(null);
            if (str.StartsWith(Quote) && str.EndsWith(Quote))
            {
                str = str.Substring(1, str.Length - 2);
                if (str.Contains(EscapedQuote))
                    str = str.Replace(EscapedQuote, Quote);
            }
            return str;
        }
    }
}
