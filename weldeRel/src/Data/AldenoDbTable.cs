/*
 * Carries a table in memory as a name, a list of column names and a list of rows, each row a list
 * of object cells.
 */
using System;
using System.Collections.Generic;

namespace weldeRel.Data
{
    [Serializable]
    public class AldenoDbTable
    {
        public string TableName { get; set; }
        public List<string> ColumnNames { get; set; }
        public List<List<object>> TableValues { get; set; }

        public AldenoDbTable()
        {
            TableName = string.Empty;
            ColumnNames = new List<string>();
            TableValues = new List<List<object>>();
        }

        /// <summary>
        /// Keeps the passed lists themselves, not copies, so later changes by the caller show in
        /// this table.
        /// </summary>
        public AldenoDbTable(string tableName, List<string> columnNames, List<List<object>> tableValues)
        {
            TableName = tableName;
            ColumnNames = columnNames;
            TableValues = tableValues;
        }

    }
}
