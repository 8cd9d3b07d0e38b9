// Stands in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which is not served here
// (CsvHelper is, with another API). Written from the product's callers: a small working CSV parser
// (comma separated, double-quoted fields with "" escapes and line breaks inside quotes) with only
// the members they use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public enum ParseErrorAction
    {
        RaiseEvent = 0,
        AdvanceToNextLine = 1,
        ThrowException = 2
    }

    public enum MissingFieldAction
    {
        ParseError = 0,
        ReplaceByEmpty = 1,
        ReplaceByNull = 2
    }

    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message) : base(message) { }
    }

    public class CsvReader : IDisposable
    {
        private readonly TextReader _reader;
        private readonly bool _hasHeaders;
        private string[] _headers;
        private string[] _fields;
        private int _fieldCount = -1;
        private bool _started;
        private long _line;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            _reader = reader;
            _hasHeaders = hasHeaders;
            DefaultParseErrorAction = ParseErrorAction.RaiseEvent;
            MissingFieldAction = MissingFieldAction.ParseError;
            SkipEmptyLines = true;
        }

        public ParseErrorAction DefaultParseErrorAction { get; set; }
        public MissingFieldAction MissingFieldAction { get; set; }
        public bool SkipEmptyLines { get; set; }

        /// <summary>Number of fields of a record, taken from the header or the first record.</summary>
        public int FieldCount
        {
            get { EnsureStarted(); return _fieldCount < 0 ? 0 : _fieldCount; }
        }

        public string[] GetFieldHeaders()
        {
            EnsureStarted();
            return _headers == null ? new string[0] : (string[])_headers.Clone();
        }

        public int GetFieldIndex(string header)
        {
            EnsureStarted();
            if (_headers == null) return -1;
            for (int i = 0; i < _headers.Length; i++)
            {
                if (String.Equals(_headers[i], header, StringComparison.CurrentCultureIgnoreCase))
                    return i;
            }
            return -1;
        }

        public string this[int field]
        {
            get
            {
                if (_fields == null) throw new InvalidOperationException("No current record.");
                if (field < 0 || field >= _fields.Length) throw new ArgumentOutOfRangeException("field");
                return _fields[field];
            }
        }

        public bool ReadNextRecord()
        {
            EnsureStarted();
            while (true)
            {
                string[] record;
                try
                {
                    record = ReadRecord();
                    if (record == null)
                    {
                        _fields = null;
                        return false;
                    }
                    if (_fieldCount < 0) _fieldCount = record.Length;
                    record = Normalize(record);
                }
                catch (MalformedCsvException)
                {
                    if (DefaultParseErrorAction == ParseErrorAction.ThrowException) throw;
                    // RaiseEvent (nobody subscribes) and AdvanceToNextLine both skip the record.
                    continue;
                }
                _fields = record;
                return true;
            }
        }

        private void EnsureStarted()
        {
            if (_started) return;
            _started = true;
            if (_hasHeaders)
            {
                _headers = ReadRecord();
                if (_headers != null) _fieldCount = _headers.Length;
            }
        }

        private string[] Normalize(string[] record)
        {
            if (record.Length == _fieldCount) return record;
            if (record.Length > _fieldCount)
                throw new MalformedCsvException(String.Format("Record at line {0} has {1} fields, {2} expected.", _line, record.Length, _fieldCount));
            if (MissingFieldAction == MissingFieldAction.ParseError)
                throw new MalformedCsvException(String.Format("Record at line {0} has {1} fields, {2} expected.", _line, record.Length, _fieldCount));
            var filled = new string[_fieldCount];
            for (int i = 0; i < _fieldCount; i++)
                filled[i] = i < record.Length ? record[i] : (MissingFieldAction == MissingFieldAction.ReplaceByNull ? null : String.Empty);
            return filled;
        }

        /// <summary>Reads one record; null at the end of the input.</summary>
        private string[] ReadRecord()
        {
            while (true)
            {
                string line = _reader.ReadLine();
                if (line == null) return null;
                _line++;
                if (line.Length == 0 && SkipEmptyLines) continue;

                var fields = new List<string>();
                var field = new StringBuilder();
                int i = 0;
                bool quoted = false;
                bool afterQuote = false;
                while (true)
                {
                    if (i >= line.Length)
                    {
                        if (quoted)
                        {
                            // a quoted field goes on over the line break
                            string next = _reader.ReadLine();
                            if (next == null) throw new MalformedCsvException(String.Format("Unterminated quoted field at line {0}.", _line));
                            _line++;
                            field.Append('\n');
                            line = next;
                            i = 0;
                            continue;
                        }
                        fields.Add(afterQuote ? field.ToString() : field.ToString().Trim());
                        return fields.ToArray();
                    }
                    char c = line[i];
                    if (quoted)
                    {
                        if (c == '"')
                        {
                            if (i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i += 2; continue; }
                            quoted = false;
                            afterQuote = true;
                        }
                        else field.Append(c);
                        i++;
                        continue;
                    }
                    if (c == ',')
                    {
                        fields.Add(afterQuote ? field.ToString() : field.ToString().Trim());
                        field.Clear();
                        afterQuote = false;
                    }
                    else if (afterQuote)
                    {
                        if (!Char.IsWhiteSpace(c))
                            throw new MalformedCsvException(String.Format("Unexpected character after a closing quote at line {0}.", _line));
                    }
                    else if (c == '"' && field.ToString().Trim().Length == 0)
                    {
                        field.Clear();
                        quoted = true;
                    }
                    else field.Append(c);
                    i++;
                }
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
