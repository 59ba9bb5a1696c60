/*
 * A thin wrapper over System.Data.SQLite that runs parameterized SQL against one database file.
 * Initialize must be called first, because it builds the connection string every call uses. Each
 * Execute method then opens its own connection, fills the command through ComposeCommand, runs it
 * and closes the connection. Failures are not thrown to the caller: connection errors are logged
 * and shown in a message box, command errors are logged, and the method returns false.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;

namespace Telranor.eNet.Messenger
{
    internal class SqliteDatabase
    {
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private string _connectionString = "";

        public void Initialize(string path)
        {
            // The path is prefixed with "URI=file:", so "msg.db" becomes "URI=file:msg.db".
            _connectionString = "URI=file:" + path;
            _logger.Log(NLog.LogLevel.Info, "Message database path: " + path);
        }
        
        public bool ExecuteReader(string sqlText, Dictionary<string, object> parameters, out List<Dictionary<string, object>> rows)
        {
            // rows stays null on any failure. A query that matches nothing returns true with an
            // empty list.
            rows = null;
            using (SQLiteConnection connection = new SQLiteConnection(_connectionString))
            {
                if (!OpenConnection(connection))
                {
                    return false;
                }

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    try
                    {
                        ComposeCommand(command, sqlText, parameters);
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            rows = new List<Dictionary<string, object>>();
                            while (reader.Read())
                            {
                                Dictionary<string, object> row = ReaderToDictionary(reader);
                                rows.Add(row);
                            }

                            // The using blocks dispose the reader, command and connection when
                            // returning from here.
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from composing, executing or reading end up here, including a
                        // duplicate column name in ReaderToDictionary, and the method returns
                        // false.
                        string message = "Error executing reader:\n\tSQL Text: " + sqlText + "\ntError: " + e.Message;
                        _logger.Log(NLog.LogLevel.Error, message);
                    }
                }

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
            catch (Exception ex)
            {
                string message = $"SQL Connection Error: {ex.Message} Connection String: {connection.ConnectionString};";
                _logger.Log(NLog.LogLevel.Error, message);
                // The message box blocks the calling thread until dismissed, and its text includes
                // the connection string with the database path.
                MessageBox.Show(message, "SQL Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private Dictionary<string, object> ReaderToDictionary(SQLiteDataReader reader)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            for (int i = 0; i < reader.FieldCount; i++) 
            {
                // Keys are the column names or aliases from the query, and a SQL NULL comes back
                // as DBNull.Value. Two columns with the same name make Add throw.
                row.Add(reader.GetName(i), reader[i]);
            }
            return row;
        }

        public bool ExecuteNonQuery(string sqlText, Dictionary<string, object> parameters = null)
        {
            int affectedRowCount = 0;
            // A convenience overload that discards the affected-row count.
            return ExecuteNonQuery(sqlText, parameters, out affectedRowCount);
        }
        
        public bool ExecuteNonQuery(string sqlText, Dictionary<string, object> parameters, out int affectedRowCount)
        {
            // affectedRowCount stays 0 when the connection or the command fails.
            affectedRowCount = 0;
            using (SQLiteConnection connection = new SQLiteConnection(_connectionString))
            {
                if (!OpenConnection(connection))
                {
                    return false;
                }

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    try
                    {
                        ComposeCommand(command, sqlText, parameters);
                        affectedRowCount = command.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        string message = "Error executing non query:\n\tSQL Text: " + sqlText + "\ntError: " + e.Message;
                        _logger.Log(NLog.LogLevel.Error, message);
                        return false;
                    }
                }

                connection.Close();
            }

            return true;
        }

        public bool ExecuteScalar(string sqlText, Dictionary<string, object> parameters, out object result)
        {
            using (SQLiteConnection connection = new SQLiteConnection(_connectionString))
            {
                // result is -1 whenever the method returns false, because it is set before opening
                // and only replaced by a successful ExecuteScalar.
                result = -1;
                if (!OpenConnection(connection))
                {
                    return false;
                }

                using (SQLiteCommand command = new SQLiteCommand(connection))
                {
                    try
                    {
                        ComposeCommand(command, sqlText, parameters);
                        // ExecuteScalar gives the first column of the first row, or null when the
                        // query returns no rows.
                        result = command.ExecuteScalar();
                    }
                    catch (Exception e)
                    {
                        string message = "Error executing scalar:\n\tSQL Text: " + sqlText + "\ntError: " + e.Message;
                        _logger.Log(NLog.LogLevel.Error, message);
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
            // A null dictionary runs the SQL with no parameters.
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    // Keys must match the placeholders in sqlText, such as key "@id" for "WHERE Id
                    // = @id". Values are bound as parameters rather than pasted into the text.
                    command.Parameters.AddWithValue(param.Key, param.Value);
                }
            }
        }
    }
}
