// Stand-in for the host's common library: a logger and a query engine over the IDC SQLite file.
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Intel.SUR.Common
{
    public class SvcLogger
    {
        public enum LogLevel { Error }

        public void Log(LogLevel level, string message)
        {
            Console.Error.WriteLine(level + ": " + message);
        }
    }

    public class LogQueryResultsConfig
    {
        public string Prefix { get; set; }
        public string DirectoryPath { get; set; }
        public string FilenamePrefix { get; set; }
        public string Query { get; set; }
    }

    public class DBQueryEngine : IDisposable
    {
        private SqliteConnection m_connection;

        // Read-only, so that a missing file fails instead of becoming an empty database.
        public void InitDBConnection(string filename, SvcLogger logger)
        {
            m_connection = new SqliteConnection(new SqliteConnectionStringBuilder
                { DataSource = filename, Mode = SqliteOpenMode.ReadOnly }.ToString());
            m_connection.Open();
        }

        // The header ties a row to its system; there is none without a GUID.
        public void GetV8RowHeader(string systemGuid, out string header, char separator)
        {
            header = string.IsNullOrEmpty(systemGuid) ? null : systemGuid + separator;
        }

        // Writes each result row as the prefix followed by the row's values.
        public void LogQueryResults(LogQueryResultsConfig config)
        {
            string path = Path.Combine(config.DirectoryPath,
                config.FilenamePrefix + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
            using (SqliteCommand command = m_connection.CreateCommand())
            {
                command.CommandText = config.Query;
                using (SqliteDataReader reader = command.ExecuteReader())
                using (StreamWriter writer = new StreamWriter(path))
                {
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        writer.WriteLine(config.Prefix + string.Join("\u0001", values));
                    }
                }
            }
        }

        public void Dispose()
        {
            if (m_connection != null)
                m_connection.Dispose();
        }
    }
}
