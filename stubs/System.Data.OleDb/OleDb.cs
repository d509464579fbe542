// Stand-in for System.Data.OleDb with the Microsoft ACE OLE DB 12.0 and Jet 4.0 providers, which
// exist on Windows only: the members XlsLoader and MdbLoader call. Excel workbooks (.xls, .xlsx)
// are read through the served ExcelDataReader package, Access databases (.mdb, .accdb) through
// mdbtools' mdb-tables and mdb-export. mdbtools does not check a database password: a database is
// read whatever password is given.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public class OleDbConnection : IDisposable
    {
        private readonly string _dataSource;
        private readonly bool _isExcel;

        public OleDbConnection(string connectionString)
        {
            var builder = new Common.DbConnectionStringBuilder { ConnectionString = connectionString };
            _dataSource = (string)builder["Data Source"];
            _isExcel = builder.ContainsKey("Extended Properties");
        }

        /// <summary>
        /// Only checks that the file exists, unlike OleDbConnection.Open, which opens a connection
        /// through the provider.
        /// </summary>
        public void Open()
        {
            if (!File.Exists(_dataSource))
                throw new InvalidOperationException("Could not find file '" + _dataSource + "'.");
        }

        /// <summary>
        /// Close and Dispose do nothing here, while the real connection releases its provider
        /// connection.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// One TABLE_NAME row per table: an Excel sheet is named as OLE DB names it, "Sheet1$".
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            // The schema and restrictions are ignored and only TABLE_NAME is filled, unlike OLE
            // DB, which filters by the restrictions and also returns columns such as TABLE_TYPE.
            var tables = new DataTable();
            tables.Columns.Add("TABLE_NAME");
            var names = _isExcel
                ? ReadWorkbook().Select(sheet => sheet.TableName + "$")
                : Run("mdb-tables", "-1", _dataSource).Split('\n').Where(name => name.Length > 0);
            foreach (var name in names) tables.Rows.Add(name);
            return tables;
        }

        /// <summary>
        /// Reads a table with the first row as column names, at most top rows of data.
        /// </summary>
        internal DataTable ReadTable(string name, int top)
        {
            if (_isExcel)
            {
                var sheet = ReadWorkbook().FirstOrDefault(s => s.TableName + "$" == name);
                if (sheet == null) throw new InvalidOperationException("'" + name + "' is not a valid name.");
                while (sheet.Rows.Count > top) sheet.Rows.RemoveAt(top);
                return sheet;
            }

            var table = new DataTable(name);
            using (var reader = new LumenWorks.Framework.IO.Csv.CsvReader(new StringReader(Run("mdb-export", _dataSource, name)), true, ','))
            {
                foreach (var column in reader.GetFieldHeaders()) table.Columns.Add(column);
                while (table.Rows.Count < top && reader.ReadNextRecord())
                {
                    var row = new string[table.Columns.Count];
                    reader.CopyCurrentRecordTo(row);
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        private List<DataTable> ReadWorkbook()
        {
            var sheets = new List<DataTable>();
            using (var stream = File.OpenRead(_dataSource))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    var sheet = new DataTable(reader.Name);
                    var isHeader = true;
                    while (reader.Read())
                    {
                        var values = Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i)).ToArray();
                        if (isHeader)
                        {
                            for (var i = 0; i < values.Length; i++) sheet.Columns.Add(values[i]?.ToString() ?? "F" + (i + 1));
                            isHeader = false;
                        }
                        else
                        {
                            sheet.Rows.Add(values.Take(sheet.Columns.Count).ToArray());
                        }
                    }
                    sheets.Add(sheet);
                } while (reader.NextResult());
            }
            return sheets;
        }

        private static string Run(string program, params string[] arguments)
        {
            var start = new ProcessStartInfo(program, string.Join(" ", arguments.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException(error.Trim());
                return output;
            }
        }
    }

    public class OleDbCommand
    {
        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; }
        public OleDbConnection Connection { get; }
    }

    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// Runs "SELECT * FROM [x]" or "SELECT Top N * FROM [x]" into a new table of the set.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            // Only these two query forms are accepted, while the real adapter passes any command
            // text to the provider.
            var query = Regex.Match(SelectCommand.CommandText, @"^SELECT (?:Top (\d+) )?\* FROM \[(.*)\]$", RegexOptions.IgnoreCase);
            if (!query.Success) throw new InvalidOperationException("Syntax error in query: " + SelectCommand.CommandText);
            var top = query.Groups[1].Success ? int.Parse(query.Groups[1].Value) : int.MaxValue;
            var table = SelectCommand.Connection.ReadTable(query.Groups[2].Value, top);
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }
    }
}
