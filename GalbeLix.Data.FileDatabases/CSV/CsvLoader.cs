/*
 * Reads a delimited text file whose first line is a header into a DataTable of string columns. All
 * the work happens in the constructor, which can stop after a given number of data rows;
 * ResultTable hands out copies.
 */
using System.Data;
using System.IO;
using LumenWorks.Framework.IO.Csv;

namespace GalbeLix.Data.FileDatabases.CSV
{
    public class CsvLoader
    {
        /// <summary>
        /// int.MaxValue acts as no row limit.
        /// </summary>
        public CsvLoader(string path, char delimiter) : this(path, int.MaxValue, delimiter)
        {
        }

        private readonly DataTable _mResultTable = new DataTable();

        public DataTable ResultTable { get { return _mResultTable.Copy(); } }

        public CsvLoader(string path, int top, char delimiter)
        {

            using (var sr = new StreamReader(path))
            {
                using (
                    var reader = new CsvReader(sr, true,delimiter))
                {
                    // Records with fewer fields than the header are padded with empty strings
                    // instead of failing.
                    reader.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;

                    var columns = reader.GetFieldHeaders();


                    _mResultTable = new DataTable();

                    foreach (var s in columns)
                    {
                        _mResultTable.Columns.Add(s);
                    }
                    // A file with no header fields yields an empty table, and no records are read.
                    if (_mResultTable.Columns.Count > 0)
                    {
                        int i = 0;
                        // ReadNextRecord runs before the count check, so with top 2 a third record
                        // is read and discarded. With top 0, one record is read and none is added.
                        while (reader.ReadNextRecord() && i < top)
                        {
                            string[] newRow = new string[_mResultTable.Columns.Count];
                            reader.CopyCurrentRecordTo(newRow);

                            DataRow r = _mResultTable.NewRow();
                            r.ItemArray = newRow;
                            _mResultTable.Rows.Add(r);
                            i++;
                        }
                    }

                }
            }

         

        }


    }
}
