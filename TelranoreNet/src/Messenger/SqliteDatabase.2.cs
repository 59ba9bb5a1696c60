/*
 * Runs SQL against a SQLite file and reports failures as a false return instead of exceptions.
 * Initialize must come first to set the connection string. Each Execute method then opens its own
 * connection, fills a command with the SQL and named parameters through ComposeCommand, runs it
 * and disposes the connection. A failed open is logged and also shown in a modal message box,
 * while command errors are only logged. Reader results come back as one dictionary per row, keyed
 * by column name.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using Newtonsoft.Json.Linq;
using NLog;

namespace Telranor.eNet.Messenger
{
    internal class SqliteDatabase
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private string _connectionString = "";

        public void Initialize(string path)
        {
            // Only builds the connection string from the file path; nothing is opened until a
            // query runs.
            _connectionString = "URI=file:" + path;
            _logger.Log(LogLevel.Info, "Message database path: " + path);
        }

        /// <summary>
        /// Returns true with a possibly empty row list on success. On any failure rows stays null
        /// and the result is false, so callers can tell "no rows" apart from an error.
        /// </summary>
        public bool ExecuteReader(string sqlText, Dictionary<string, object> parameters,
            out List<Dictionary<string, object>> rows)
        {
            rows = null;

            using (var connection = new SQLiteConnection(_connectionString))
            {
                if (!OpenConnection(connection))
                {
                    return false;
                }

                using (var command = new SQLiteCommand(connection))
                {
                    try
                    {
                        ComposeCommand(command, sqlText, parameters);

                        using (var reader = command.ExecuteReader())
                        {
                            rows = new List<Dictionary<string, object>>();

                            while (reader.Read())
                            {
                                var row = ReaderToDictionary(reader);
                                rows.Add(row);
                            }

                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        var msg = "Error executing reader:\n\tSQL Text: " + sqlText + "\ntError: " + e.Message;
                        _logger.Log(LogLevel.Error, msg);
                    }
                }

                // Reached only after an exception; on the early returns, the using blocks close
                // the connection.
                connection.Close();
            }

            return false;
        }

        private bool OpenConnection(SQLiteConnection connection)
        {
            try
            {
                connection.Open();
                return true;
            }
            catch (Exception e)
            {
                var msg = $"SQL Connection Error: {e.Message} Connection String: {connection.ConnectionString};";
                _logger.Log(LogLevel.Error, msg);

                // Shows a blocking dialog on the calling thread for every failed open, in addition
                // to the log entry.
                MessageBox.Show(msg, "SQL Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private Dictionary<string, object> ReaderToDictionary(SQLiteDataReader reader)
        {
            var dict = new Dictionary<string, object>();

            // Column names become keys, and values are stored as read, so SQL NULL appears as
            // DBNull. A result with two columns of the same name makes Add throw, which
            // ExecuteReader catches and reports as a failure.
            for (var i = 0; i < reader.FieldCount; i++)
            {
                dict.Add(reader.GetName(i), reader[i]);
            }

            return dict;
        }
        
        /// <summary>
        /// Convenience overload that discards the affected row count.
        /// </summary>
        public bool ExecuteNonQuery(string sqlText, Dictionary<string, object> parameters = null)
        {
            var affectedRowCount = 0;
            return ExecuteNonQuery(sqlText, parameters, out affectedRowCount);
        }

        public bool ExecuteNonQuery(string sqlText, Dictionary<string, object> parameters, out int affectedRowCount)
        {
            // Stays 0 when the open or the command fails.
            affectedRowCount = 0;
            
            using (var connection = new SQLiteConnection(_connectionString))
            {
                if (!OpenConnection(connection))
                {
                    return false;
                }

                using (var command = new SQLiteCommand(connection))
                {
                    try
                    {
                        ComposeCommand(command, sqlText, parameters);
                        affectedRowCount = command.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        var msg = "Error executing non query:\n\tSQL Text: " + sqlText + "\ntError: " + e.Message;
                        _logger.Log(LogLevel.Error, msg);
                        return false;
                    }
                }

                connection.Close();
            }

            return true;
        }

        public bool ExecuteScalar(string sqlText, Dictionary<string, object> parameters, out object result)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                // -1 marks failure. After success, result holds whatever ExecuteScalar returned,
                // which is null when the query yields no rows.
                result = -1;

                if (!OpenConnection(connection))
                {
                    return false;
                }

                using (var command = new SQLiteCommand(connection))
                {
                    try
                    {
                        ComposeCommand(command, sqlText, parameters);
                        result = command.ExecuteScalar();
                    }
                    catch (Exception e)
                    {
                        var msg = "Error executing scalar:\n\tSQL Text: " + sqlText + "\ntError: " + e.Message;
                        _logger.Log(LogLevel.Error, msg);
                        return false;
                    }
                }

                connection.Close();
            }

            return true;
        }

        private void ComposeCommand(SQLiteCommand command, string sqlText, Dictionary<string, object> parameters)
        {
            command.CommandText = sqlText;

            // Null means no parameters. Each key is bound to the placeholder of that name in the
            // SQL text.
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    command.Parameters.AddWithValue(param.Key, param.Value);
                }
            }
        }
    }
}
