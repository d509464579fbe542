/*
 * Writes a DataTable to a delimited text file, replacing any existing file. It writes a header
 * line of column names, then one line per row, with every field wrapped in double quotes and
 * embedded quotes doubled. Write and WriteAsync produce the same text through CreateLine and
 * GetHeaders; only the way they write differs.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;

namespace GalbeLix.Data.FileDatabases.CSV
{
    public class CsvWriter
    {
        private readonly DataTable _data;
        private readonly char _delimiter;
        private readonly string _targetPath;

        public CsvWriter(DataTable data, char delimiter, string targetPath)
        {
            _data = data;
            _delimiter = delimiter;
            _targetPath = targetPath;
        }

        public void Write()
        {
            string Headers = GetHeaders();

            using (StreamWriter writer = new StreamWriter(_targetPath, false))
            {
                writer.WriteLine(Headers);
                foreach (DataRow row in _data.Rows)
                {
                    string Line = CreateLine(row);
                    writer.WriteLine(Line);
                }
            }
        }

        public async Task WriteAsync()
        {
            string Headers = GetHeaders();

            using (StreamWriter writer = new StreamWriter(_targetPath, false))
            {
                await writer.WriteLineAsync(Headers);
                foreach (DataRow row in _data.Rows)
                {
                    string Line = CreateLine(row);
                    await writer.WriteLineAsync(Line);
                }
            }
        }

        /// <summary>
        /// Joins the row's values with the delimiter and puts none after the last value. A value He
        /// said "hi" becomes "He said ""hi""", and with ';' a row of a and b becomes "a";"b".
        /// DBNull values become "" because their ToString is empty.
        /// </summary>
        private string CreateLine(DataRow dr)
        {
            string Result = "";

            int i = 0;
            foreach (var item in dr.ItemArray)
            {
                string ToWrite = item.ToString();
                ToWrite = ToWrite.Replace("\"", "\"\""); // Doppelte Anfuehrungszeichen
                ToWrite = "\"" + ToWrite + "\"";         // In Anfuehrungszeichen setzen
                i++;
                if (i < dr.ItemArray.Length)
                    ToWrite = ToWrite + _delimiter;
                Result = Result + ToWrite;
            }

            return Result;
        }

        // Header erzeugen
        private string GetHeaders()
        {
            // Applies the same quoting and delimiter rule as CreateLine to the column names. A
            // table without columns gives an empty header line.
            string Result = "";

            int i = 0;
            foreach (DataColumn column in _data.Columns)
            {
                Result += string.Format("\"{0}\"", column.ColumnName.Replace("\"", "\"\""));
                i++;
                if (i < _data.Columns.Count)
                    Result += _delimiter;
            }

            return Result;
        }


    }


    
}
