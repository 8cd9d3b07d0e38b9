using System;
using System.Collections.Generic;
using CSVGenerator;
using Xunit;

namespace CSVGenerator.Tests
{
    public class CsvTests
    {
        private static readonly string NL = Environment.NewLine;

        private class Row
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public string Note { get; set; }
        }

        [Fact]
        public void DictionariesBecomeCsvInHeaderOrderWithQuoting()
        {
            var headers = new List<string> { "Name", "Note", "Amount, USD" };
            var records = new[]
            {
                new Dictionary<string, string> { { "Note", "says \"hi\"" }, { "Name", "Bob" }, { "Amount, USD", "1,5" }, { "Extra", "dropped" } },
                new Dictionary<string, string> { { "Name", "two\nlines" }, { "Note", null } },
            };

            var csv = new DictionaryCSV(headers, records).GetCsvString();

            Assert.Equal(
                "Name,Note,\"Amount, USD\"" + NL +
                "Bob,\"says \"\"hi\"\"\",\"1,5\"" + NL +
                "\"two\nlines\",," + NL, csv);
        }

        [Fact]
        public void ObjectsBecomeCsvWithPropertyNamesAsHeader()
        {
            var rows = new List<Row>
            {
                new Row { Name = "a\"b", Count = 3, Note = null },
                new Row { Name = "x", Count = 0, Note = "p,q" },
            };

            var csv = new ObjectCSV<Row>(rows).GetCsvString();

            Assert.Equal(
                "Name,Count,Note" + NL +
                "\"a\"\"b\",3," + NL +
                "x,0,\"p,q\"" + NL, csv);
        }

        [Fact]
        public void GivenHeadersReplaceOnlyTheHeaderRow()
        {
            var rows = new List<Row> { new Row { Name = "x", Count = 1, Note = "n" } };

            var csv = new ObjectCSV<Row>(rows, new[] { "Who", "How many", "Remark" }).GetCsvString();

            Assert.Equal("Who,How many,Remark" + NL + "x,1,n" + NL, csv);
        }

        [Fact]
        public void NoObjectsGiveEmptyTextWithoutHeader()
        {
            Assert.Equal("", new ObjectCSV<Row>(new List<Row>(), new[] { "A" }).GetCsvString());
        }
    }
}
