/*
 * Records scrub runs and list imports in a SQLite file named Log.db3 inside a given folder, and
 * reads them back as DataTables. The file is created by copying a template from a Resources folder
 * beside the assembly. Each method opens and closes its own connection. Every method except the
 * DeleteLog overloads first recreates the file if it has gone missing.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;

namespace GalbeLix.DNC.UI.Logging
{
    public class Logger
    {
        private const string Loggingdb = "Log.db3";
        private readonly string _connectionString;
        private readonly string _databasePath;

        /// <summary>
        /// For example, a databasePath of "logs" gives the file "logs\Log.db3" and the connection
        /// string "Data Source=logs\Log.db3;Version=3;".
        /// </summary>
        public Logger(string databasePath)
        {
            _databasePath = Path.Combine(databasePath, Loggingdb);
            _connectionString = "Data Source=" + _databasePath + ";Version=3;";
            CreateLoggingDatabase();
        }

        public bool ExistsLoggingDatabase()
        {
            return File.Exists(_databasePath);
        }

        /// <summary>
        /// Copies the template only when no file exists, so an existing log is never overwritten.
        /// File.Copy throws if the template is absent.
        /// </summary>
        public void CreateLoggingDatabase()
        {
            if (!ExistsLoggingDatabase())
            {
                File.Copy(Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location), "Resources"), Loggingdb), _databasePath);
            }
        }

        public void LogScrub(string fileName, int numDnc, int numOk, int numNotFound, int numErrors, int numInvalid)
        {
            if (!ExistsLoggingDatabase())
            {
                CreateLoggingDatabase();
            }

            using (var myConnection = new SQLiteConnection(_connectionString))
            {
                myConnection.Open();
                // The unnamed (?) placeholders are bound by position, so the parameter order must
                // match the column list. The user is the current Windows account name, and the
                // date is local time.
                var sqLiteCommand = new SQLiteCommand(myConnection)
                {
                    CommandText = "INSERT INTO SCRUB_LOG (USER_ID, FILENAME, LOG_DATE, NUM_DNC, NUM_OK, NUM_NOT_FOUND, NUM_ERRORS, NUM_INVALID) VALUES ((?),(?),(?),(?),(?),(?), (?), (?));",
                    Parameters =
                    {
                        new SQLiteParameter {Value = WindowsIdentity.GetCurrent().Name},
                        new SQLiteParameter {Value = fileName},
                        new SQLiteParameter {Value = DateTime.Now},
                        new SQLiteParameter {Value = numDnc},
                        new SQLiteParameter {Value = numOk},
                        new SQLiteParameter {Value = numNotFound},
                        new SQLiteParameter {Value = numErrors},
                        new SQLiteParameter {Value = numInvalid}
                    }
                };
                sqLiteCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Stores the status lines as one text value, each line followed by "\n". For example,
        /// ["a","b"] becomes "a\nb\n", and an empty array stores "".
        /// </summary>
        public void LogImport(string listType, string[] status)
        {
            if (!ExistsLoggingDatabase())
            {
                CreateLoggingDatabase();
            }

            var sBuilder = new StringBuilder();
            foreach (var item in status)
            {
                sBuilder.Append(item).Append("\n");
            }

            using (var myConnection = new SQLiteConnection(_connectionString))
            {
                myConnection.Open();
                var sqLiteCommand = new SQLiteCommand(myConnection)
                {
                    CommandText = "INSERT INTO IMPORT_LOG (USER_ID, LIST_TYPE, LOG_DATE, STATUS) VALUES ((?),(?),(?), (?));",
                    Parameters =
                    {
                        new SQLiteParameter {Value = WindowsIdentity.GetCurrent().Name},
                        new SQLiteParameter {Value = listType},
                        new SQLiteParameter {Value = DateTime.Now},
                        new SQLiteParameter {Value = sBuilder.ToString()}
                    }
                };
                sqLiteCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Returns every SCRUB_LOG row, newest LOG_DATE first; an empty table has columns but no
        /// rows.
        /// </summary>
        public DataTable LoadScrubLog()
        {
            if (!ExistsLoggingDatabase())
            {
                CreateLoggingDatabase();
            }

            var dt = new DataTable();
            var sqLiteDataAdapter = new SQLiteDataAdapter();


            using (var myConnection = new SQLiteConnection(_connectionString))
            {
                myConnection.Open();
                var sqLiteCommand = new SQLiteCommand(myConnection)
                {
                    CommandText = "SELECT * FROM [SCRUB_LOG] ORDER BY LOG_DATE DESC;"
                };
                sqLiteDataAdapter.SelectCommand = sqLiteCommand;
                sqLiteDataAdapter.Fill(dt);
                myConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// The table name is bracket-quoted with ']' doubled, so "A]B" becomes [A]]B]. The
        /// condition is inserted as raw SQL text after WHERE. A call with only a table name binds
        /// to the one-parameter overload, so this overload runs only when a condition argument is
        /// written out.
        /// </summary>
        public void DeleteLog(string logTable, string condition = null)
        {

            using (var myConnection = new SQLiteConnection(_connectionString))
            {
                myConnection.Open();
                var myCommand = new SQLiteCommand(myConnection);
                if (condition != null)
                {
                    myCommand.CommandText = "DELETE FROM [" + logTable.Replace("]", "]]") + "] WHERE " + condition + ";";
                }
                else
                {
                    myCommand.CommandText = "DELETE FROM [" + logTable.Replace("]", "]]") + "];";
                }
                myCommand.ExecuteNonQuery();
                // VACUUM runs after the delete to rebuild the file and shrink it to the remaining
                // data.
                myCommand.CommandText = "VACUUM;";
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        public void DeleteLog(string logTable)
        {
            using (var myConnection = new SQLiteConnection(_connectionString))
            {
                myConnection.Open();
                var myCommand = new SQLiteCommand(myConnection)
                {
                    CommandText = "DELETE FROM [" + logTable.Replace("]", "]]") + "];"
                };
                myCommand.ExecuteNonQuery();
                myCommand.CommandText = "VACUUM;";
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        public DataTable LoadImportLog(string listType = null)
        {
            if (!ExistsLoggingDatabase())
            {
                CreateLoggingDatabase();
            }

            var dt = new DataTable();
            var sqLiteDataAdapter = new SQLiteDataAdapter();


            using (var myConnection = new SQLiteConnection(_connectionString))
            {
                myConnection.Open();
                // A null listType leaves out the WHERE clause and returns all import rows;
                // otherwise exactly one positional parameter is added to match the placeholder.
                var where = listType == null ? "" : " WHERE LIST_TYPE = (?) ";
                var sqLiteCommand = new SQLiteCommand(myConnection)
                {
                    CommandText = $"SELECT * FROM [IMPORT_LOG] {where} ORDER BY LOG_DATE DESC;"
                };
                if (listType != null)
                {
                    sqLiteCommand.Parameters.Add(new SQLiteParameter { Value = listType });
                }
                sqLiteDataAdapter.SelectCommand = sqLiteCommand;
                sqLiteDataAdapter.Fill(dt);
                myConnection.Close();
            }

            foreach (DataRow row in dt.Rows)
            {
                // Only the returned table is changed: each "\n" becomes two spaces for single-line
                // display, so "a\nb\n" reads "a  b  ", and the stored text stays the same.
                row["STATUS"] = Convert.ToString(row["STATUS"]).Replace("\n", "  ");
            }
            return dt;
        }
    }
}
