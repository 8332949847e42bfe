/*
 * Runs the PHAT analyzer task end to end against a small SQLite database built in a fresh
 * temporary directory, which is also the collector data location where output files land. Each
 * test builds the database, runs the task with stderr captured, then checks the log and the
 * V8_1_PHAT_*.txt files in that directory. The tests cover one row per complete session, no output
 * without a GUID, and logging instead of throwing on a missing database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AnalyzerTask;
using Intel.DCA.PhatAnalyzer;
using Intel.SUR.Common;
using Microsoft.Data.Sqlite;
using Xunit;

public class PhatAnalyzerTaskTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own directory, which Dispose
    /// removes with its contents.
    /// </summary>
    private readonly string m_dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(m_dir, true);

    // Runs the task as the host does and returns what it logged.
    private string Run(string database, string guid)
    {
        // SvcLogger writes to Console.Error, so swapping it captures the task's log; the finally
        // restores it even if the task throws.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            new PhatAnalyzerTask(new List<string>()).Execute(new AnalyzerTaskExecutionOptions
            {
                IdcDatabaseFilename = database,
                SystemGuid = guid,
                CollectorDataLocation = m_dir,
                Logger = new SvcLogger()
            });
        }
        finally
        {
            Console.SetError(stderr);
        }
        return log.ToString();
    }

    // Session 1 has all four PHAT inputs, session 2 all but the collection timestamp.
    private string Database()
    {
        string path = Path.Combine(m_dir, "idc.db");
        string[] names = { "COLLTIMESTAMP", "BOOTTIMESTAMP", "HASH", "FILENAME" };
        object[] values = { 1700000000L, 1699990000L, "ab12", "phat.bin" };
        using (SqliteConnection db = new SqliteConnection("Data Source=" + path))
        {
            db.Open();
            // The schema is read from idc.sql, relative to the working directory.
            Exec(db, File.ReadAllText("idc.sql"));
            // Session 1 starts at index 0 and gets all four inputs; session 2 starts at 1, so it
            // never gets COLLTIMESTAMP.
            for (int session = 1; session <= 2; session++)
                for (int i = session - 1; i < 4; i++)
                {
                    Exec(db, "insert into INPUTS values ($0, $1, $2)", i, session, "HW:FW:ACPI:PHAT_" + names[i] + "::");
                    // Indices 0 and 1, the two timestamps, go to the integer table; HASH and
                    // FILENAME go to the string table.
                    Exec(db, "insert into " + (i < 2 ? "COUNTERS_ULL_TIME_DATA" : "COUNTERS_STRING_TIME_DATA")
                        + " values ($0, $1, $2)", i, session, values[i]);
                }
        }
        return path;
    }

    private static void Exec(SqliteConnection db, string sql, params object[] values)
    {
        SqliteCommand command = db.CreateCommand();
        command.CommandText = sql;
        for (int i = 0; i < values.Length; i++)
            command.Parameters.AddWithValue("$" + i, values[i]);
        command.ExecuteNonQuery();
    }

    private string[] Files() => Directory.GetFiles(m_dir, "V8_1_PHAT_*.txt");

    [Fact]
    public void WritesOneRowPerSessionWithCollectionTimestamp()
    {
        Run(Database(), "guid-1");
        Assert.Equal(new[] { "guid-1\u00011700000000\u00011699990000\u0001ab12\u0001phat.bin" },
            File.ReadAllLines(Assert.Single(Files())));
    }

    [Fact]
    public void WritesNoFileWithoutSystemGuid()
    {
        Assert.Contains("PHAT: Empty/Null V8Header", Run(Database(), ""));
        Assert.Empty(Files());
    }

    [Fact]
    public void LogsMissingDatabaseInsteadOfThrowing()
    {
        Assert.Contains("Exception while running PHAT analyzer task", Run(Path.Combine(m_dir, "none.db"), "guid-1"));
        Assert.Empty(Files());
    }
}
