// Stand-in for LumenWorks.Framework.IO.Csv, which no registry serves: the members CsvLoader calls.
// The reading itself is handed on to the served CsvHelper package.
using System;
using System.IO;
using System.Linq;
using CsvHelper;

namespace LumenWorks.Framework.IO.Csv
{
    public enum MissingFieldAction
    {
        ReplaceByEmpty
    }

    /// <summary>
    /// Reads quoted fields, doubled quotes and the given delimiter; fields missing from a short
    /// record read as empty strings.
    /// </summary>
    public class CsvReader : IDisposable
    {
        private readonly CsvHelper.CsvReader _reader;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _reader = CsvHelper.CsvReader.Create(reader, new CsvReaderOptions { HasHeader = hasHeaders, Separator = delimiter });
        }

        public MissingFieldAction MissingFieldAction { get; set; }

        public string[] GetFieldHeaders()
        {
            return _reader.Headers.ToArray();
        }

        public bool ReadNextRecord()
        {
            return _reader.Read();
        }

        public void CopyCurrentRecordTo(string[] array)
        {
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = _reader.GetString(i);
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
