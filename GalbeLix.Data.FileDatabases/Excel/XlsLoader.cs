/*
 * Reads Excel workbooks through OLE DB, using the Jet 4.0 or ACE 12.0 provider chosen by
 * OfficeProvider. GetExcelSheetNames lists the workbook's tables, and the Load overloads select
 * all rows, or the first rows, of one sheet into the stored result table. Every call builds its
 * own connection and closes it in a finally block. The result is replaced only when Fill
 * completes, and failures are reported to HockeyApp before being rethrown.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Microsoft.HockeyApp;

namespace GalbeLix.Data.FileDatabases.Excel
{
    public class XlsLoader
    {
        /// <summary>
        /// Office8 maps to Jet 4.0 with Excel 8.0, and Office12 maps to ACE 12.0 with Excel 12.0.
        /// </summary>
        public enum OfficeProvider
        {
            Office8,
            Office12
        }
        private DataTable _mResultTable = new DataTable();
        public DataTable ResultTable { get { return _mResultTable.Copy(); } }

        /// <summary>
        /// Any value other than Office12 falls back to the Jet provider, including integers cast to
        /// the enum outside its defined values.
        /// </summary>
        private string GetProviderString(OfficeProvider provider)
        {
            if (provider == OfficeProvider.Office12)
            {
                return "Microsoft.ACE.OLEDB.12.0";
            }

            return "Microsoft.Jet.OLEDB.4.0";
        }

        /// <summary>
        /// Must stay in step with GetProviderString, because the pair forms Extended Properties
        /// such as Excel 12.0 for Office12.
        /// </summary>
        private string GetProviderVersion(OfficeProvider provider)
        {
            if (provider == OfficeProvider.Office12)
            {
                return "12.0";
            }

            return "8.0";
        }

        // Sheet names cannot contain brackets, so removing them keeps the name inside its brackets.
        private static string SanitizeName(string name)
        {
            return name == null ? null : name.Replace("]", "");
        }

        public void Load(string path, string sheet, OfficeProvider provider)
        {
            var providerString = GetProviderString(provider);
            var providerVersion = GetProviderVersion(provider);

            var conn =
                new OleDbConnection(
                    new DbConnectionStringBuilder { { "Provider", providerString }, { "Data Source", path }, { "Extended Properties", "Excel " + providerVersion } }.ConnectionString);

            try
            {
                conn.Open();
                // The sheet name is used as given apart from removing ], so it must match a name
                // the provider reports, such as one returned by GetExcelSheetNames.
                var cmd = new OleDbCommand("SELECT * FROM [" + SanitizeName(sheet) + "]", conn);

                var ad = new OleDbDataAdapter();
                ad.SelectCommand = cmd;

                var ds = new DataSet();
                ad.Fill(ds);

                _mResultTable = ds.Tables[0];
            }
            catch (Exception e)
            {
                HockeyClient.Current.TrackException(e);
                // Callers receive a plain Exception with only the original message, not the
                // original exception type.
                throw new Exception(e.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        public void Load(string path, string sheet, int top, OfficeProvider provider)
        {
            var providerString = GetProviderString(provider);
            var providerVersion = GetProviderVersion(provider);

            var conn =
                new OleDbConnection(
                    new DbConnectionStringBuilder { { "Provider", providerString }, { "Data Source", path }, { "Extended Properties", "Excel " + providerVersion } }.ConnectionString);

            try
            {
                conn.Open();
                // For top 5 and sheet Sheet1$ the query reads SELECT Top 5 * FROM [Sheet1$].
                var cmd = new OleDbCommand("SELECT Top " + top + " * FROM [" + SanitizeName(sheet) + "]", conn);

                var ad = new OleDbDataAdapter();
                ad.SelectCommand = cmd;

                var ds = new DataSet();
                ad.Fill(ds);

                _mResultTable = ds.Tables[0];
            }
           
            catch(InvalidOperationException e)
            {
                HockeyClient.Current.TrackException(e);
                throw e;
            }
            catch (Exception e)
            {
                HockeyClient.Current.TrackException(e);
                throw new Exception(e.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        public string[] GetExcelSheetNames(string excelFile, OfficeProvider provider)
        {
            OleDbConnection objConn = null;
            DataTable dt = null;

            var providerString = GetProviderString(provider);
            var providerVersion = GetProviderVersion(provider);

            try
            {
                // Connection String.
                objConn = new OleDbConnection(new DbConnectionStringBuilder { { "Provider", providerString }, { "Data Source", excelFile }, { "Extended Properties", "Excel " + providerVersion } }.ConnectionString);

                // Open connection with the database.
                objConn.Open();

                // Get the data table containg the schema.
                dt = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                if (dt == null)
                {
                    // Null is returned when no schema table comes back. Otherwise the array may
                    // still be empty.
                    return null;
                }

                // Sized from the schema rows and filled in their order. Unlike the Access listing,
                // no names are filtered out.
                var excelSheets = new string[dt.Rows.Count];
                int i = 0;

                // Add the sheet name to the string array.
                foreach (DataRow row in dt.Rows)
                {
                    excelSheets[i] = row["TABLE_NAME"].ToString();

                    i++;
                }

                return excelSheets;
            }
            catch (InvalidOperationException err)
            {
                HockeyClient.Current.TrackException(err);
                throw err;
            }
            catch (Exception err)
            {
                HockeyClient.Current.TrackException(err);
                throw err;
            }
            finally
            {
                // Clean up.
                if (objConn != null)
                {
                    // The returned array holds strings, so closing the connection and disposing dt
                    // afterwards leaves it intact.
                    objConn.Close();
                    objConn.Dispose();
                }
                if (dt != null)
                {
                    dt.Dispose();
                }
            }
        }
    }
}
