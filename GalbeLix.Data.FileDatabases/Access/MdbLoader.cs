/*
 * Reads an Access database through the ACE OLE DB provider. GetMdbTables lists its user tables,
 * and either Load overload runs a SELECT against one table and keeps the filled DataTable as the
 * result. Each call opens its own connection from path and password and closes it in a finally
 * block. Exceptions are reported to HockeyApp before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Microsoft.HockeyApp;

namespace GalbeLix.Data.FileDatabases.Access
{
    public class MdbLoader
    {
        /// <summary>
        /// Starts empty, so ResultTable returns an empty table before any successful Load.
        /// </summary>
        private DataTable _mResultTable = new DataTable();
        /// <summary>
        /// Returns a new copy on each read, so callers can change the result without affecting the
        /// stored table or each other.
        /// </summary>
        public DataTable ResultTable { get { return _mResultTable.Copy(); } }

        // Table names cannot contain brackets, so removing them keeps the name inside its brackets.
        private static string SanitizeName(string name)
        {
            return name == null ? null : name.Replace("]", "");
        }
      
        public string[] GetMdbTables(string path, string password)
        {
            // DbConnectionStringBuilder quotes values, so a path or password containing a
            // semicolon stays a single value.
            var constr = new DbConnectionStringBuilder { { "Provider", "Microsoft.ACE.OLEDB.12.0" }, { "Data Source", path }, { "Jet OLEDB:Database Password", password } }.ConnectionString;

            OleDbConnection objConn = null;
            DataTable dt = null;

            List<string> resultStr = new List<string>();


            try
            {
                // Connection String.
                objConn = new OleDbConnection(constr);

                // Open connection with the database.
                objConn.Open();

                // Get the data table containg the schema.
                dt = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                // A null schema yields null rather than an empty array, so callers must handle
                // both cases.
                if (dt == null)
                {
                    return null;
                }

         

                // Add the sheet name to the string array.
                foreach (DataRow row in dt.Rows)
                {
                    // Skips any name containing msys in any letter case. This drops Access system
                    // tables such as MSysObjects, and also any user table with that text anywhere
                    // in its name.
                    if (!row["TABLE_NAME"].ToString().ToLower().Contains("msys"))
                    {
                            resultStr.Add(row["TABLE_NAME"].ToString());
                    }
                  

                
                }
            }
          
            catch (Exception e)
            {
                HockeyClient.Current.TrackException(e);
                throw e;
            }
            finally
            {
                // Clean up.
                if (objConn != null)
                {
                    objConn.Close();
                }

            }
            return resultStr.ToArray();
        }

        public void Load(string path, string password, string table)
        {
            var conn =
                new OleDbConnection(
                    new DbConnectionStringBuilder { { "Provider", "Microsoft.ACE.OLEDB.12.0" }, { "Data Source", path }, { "Jet OLEDB:Database Password", password } }.ConnectionString);

            try
            {
                conn.Open();
                var cmd = new OleDbCommand("SELECT * FROM [" + SanitizeName(table) + "]", conn);

                var ad = new OleDbDataAdapter();
                ad.SelectCommand = cmd;

                var ds = new DataSet();
                ad.Fill(ds);

                // Assigned only after Fill returns, so a failed query leaves the previous result
                // in place.
                _mResultTable = ds.Tables[0];
            }
            catch (Exception e)
            {
                HockeyClient.Current.TrackException(e);
                throw e;
            }
            finally
            {
                conn.Close();
            }
        }

        public void Load(string path, string password, string table, int top)
        {
            var conn =
                  new OleDbConnection(
                      new DbConnectionStringBuilder { { "Provider", "Microsoft.ACE.OLEDB.12.0" }, { "Data Source", path }, { "Jet OLEDB:Database Password", password } }.ConnectionString);

            try
            {
                conn.Open();
                // For top 10 and table Orders the query is SELECT Top 10 * FROM [Orders]. Because
                // top is an int, only the table name goes through SanitizeName.
                var cmd = new OleDbCommand("SELECT Top " + top + " * FROM [" + SanitizeName(table) + "]", conn);

                var ad = new OleDbDataAdapter();
                ad.SelectCommand = cmd;

                var ds = new DataSet();
                ad.Fill(ds);

                _mResultTable = ds.Tables[0];
            }
            catch (Exception e)
            {
                HockeyClient.Current.TrackException(e);
                // Unlike the other overload, this one gives the caller a plain Exception that
                // holds only the original message.
                throw new Exception(e.Message);
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
