/*
 * Checks the CSV, Excel and Access loaders and the CSV writer against files in a new temp folder,
 * or against a workbook copied beside the test assembly. Each loader is given a path and an
 * optional row limit, and its DataTable is read from ResultTable. Rows flattens a table into
 * strings so that whole tables compare in one assertion.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using GalbeLix.Data.FileDatabases.Access;
using GalbeLix.Data.FileDatabases.CSV;
using GalbeLix.Data.FileDatabases.Excel;
using Xunit;

namespace GalbeLix.DNC.Tests
{
    /// <summary>
    /// The loaders as the program calls them: a preview reads the first 10 rows, a scrub reads all.
    /// </summary>
    public class LoaderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The tests expect this workbook to hold sheets Contacts$ and Other$, with 12 data rows on
        /// Contacts$.
        /// </summary>
        private static readonly string Workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Contacts.xlsx");

        public LoaderTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static string[][] Rows(DataTable table)
        {
            // DBNull.ToString() returns an empty string, so a null cell and a loaded empty field
            // compare equal.
            return table.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => v.ToString()).ToArray()).ToArray();
        }

        [Fact]
        public void CsvLoaderReadsQuotedFieldsShortRecordsAndStopsAtTheRowLimit()
        {
            var path = Path.Combine(_folder, "contacts.csv");
            // The first line is the header. The records that follow cover a quoted comma, doubled
            // quotes inside quotes, and a short record with one field.
            File.WriteAllLines(path, new[] { "Name,Phone", "\"Smith, John\",\"(864) 555-1234\"", "\"Say \"\"hi\"\"\",8645550000", "Short" });

            var all = new CsvLoader(path, ',').ResultTable;
            Assert.Equal(new[] { "Name", "Phone" }, all.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The missing second field of "Short" becomes an empty string.
            Assert.Equal(new[] { new[] { "Smith, John", "(864) 555-1234" }, new[] { "Say \"hi\"", "8645550000" }, new[] { "Short", "" } }, Rows(all));
            // The limit counts data rows without the header, so three records are cut to two.
            Assert.Equal(2, new CsvLoader(path, 2, ',').ResultTable.Rows.Count);
        }

        [Fact]
        public void CsvWriterFileReadsBackThroughCsvLoader()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Phone Number");
            // This value has both quotes and a comma, so the writer has to quote it and double its
            // inner quotes.
            table.Rows.Add("He said \"hi\", then left", "8645551234");
            table.Rows.Add(DBNull.Value, "8645550000");
            var path = Path.Combine(_folder, "export.csv");

            new CsvWriter(table, ',', path).Write();

            // Index 1 is the first data row after the header; every field is quoted, including the
            // number.
            Assert.Equal("\"He said \"\"hi\"\", then left\",\"8645551234\"", File.ReadAllLines(path)[1]);
            // The DBNull cell is written as empty and read back as "", so the round trip matches
            // through Rows.
            Assert.Equal(Rows(table), Rows(new CsvLoader(path, ',').ResultTable));
        }

        [Fact]
        public void XlsLoaderListsSheetsAndLoadsThemWithAndWithoutARowLimit()
        {
            var loader = new XlsLoader();
            // Sheet names carry the trailing $ that Excel table names have through OLE DB.
            Assert.Equal(new[] { "Contacts$", "Other$" }, loader.GetExcelSheetNames(Workbook, XlsLoader.OfficeProvider.Office12));

            // A limit of 10 gives the preview of the first 10 of the 12 rows.
            loader.Load(Workbook, "Contacts$", 10, XlsLoader.OfficeProvider.Office12);
            var preview = loader.ResultTable;
            Assert.Equal(new[] { "Name", "Phone" }, preview.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(10, preview.Rows.Count);
            Assert.Equal(new[] { "Contact 0", "8645551200" }, Rows(preview)[0]);

            loader.Load(Workbook, "Contacts$", XlsLoader.OfficeProvider.Office12);
            Assert.Equal(12, loader.ResultTable.Rows.Count);
            // A failed load throws and leaves the previous 12-row ResultTable in place.
            Assert.Throws<Exception>(() => loader.Load(Workbook, "Missing$", XlsLoader.OfficeProvider.Office12));
            Assert.Equal(12, loader.ResultTable.Rows.Count);
        }

        [Fact]
        public void MdbLoaderReportsAFileThatIsNotADatabase()
        {
            var path = Path.Combine(_folder, "contacts.mdb");
            File.WriteAllText(path, "not a database");
            var loader = new MdbLoader();

            // GetMdbTables may throw any exception type, while Load must throw exactly Exception;
            // either way ResultTable stays an empty table.
            Assert.ThrowsAny<Exception>(() => loader.GetMdbTables(path, "secret"));
            Assert.Throws<Exception>(() => loader.Load(path, "secret", "Contacts", 10));
            Assert.Equal(0, loader.ResultTable.Rows.Count);
        }
    }
}
