/*
 * Tests the update form end to end by writing a script to a fresh temporary directory, running it
 * through the form and checking the row count and the log file.
 */
using System;
using System.Data.Odbc;
using System.IO;
using Xunit;

namespace JalvaDex.Tests
{
    public class UpdateTests
    {
        private static string Update(string script, out long rows)
        {
            // The relative update.sql and update.log resolve against this new directory, keeping
            // each test isolated.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllText("update.sql", script);
            string cs = "Driver=SQLite3;Database=" + Path.GetFullPath("test.db");
            using (frm_update form = new frm_update("update.sql", true, true, cs))
            {
                // Show raises Load, so the update finishes before the form is disposed.
                form.Show();
            }
            using (OdbcConnection connection = new OdbcConnection(cs))
            {
                connection.Open();
                rows = Convert.ToInt64(new OdbcCommand("SELECT COUNT(*) FROM t", connection).ExecuteScalar());
            }
            return File.ReadAllText("update.log");
        }

        [Fact]
        public void RunsEveryBatch()
        {
            long rows;
            // The GO lines mix case, spaces and CRLF, and each still splits, giving one CREATE and
            // two inserts.
            string log = Update("CREATE TABLE t (a INT);\ngo\nINSERT INTO t VALUES (1);\r\n GO \r\nINSERT INTO t VALUES (2);\nGO\n", out rows);
            Assert.Contains("Aktualizacja zakończona", log);
            Assert.Equal(2, rows);
        }

        [Fact]
        public void StopsAtFailingBatch()
        {
            long rows;
            string log = Update("CREATE TABLE t (a INT);\nGO\nINSERT INTO brak VALUES (1);\nGO\nINSERT INTO t VALUES (1);\n", out rows);
            Assert.Contains("Błąd", log);
            // CREATE succeeds, the insert into the missing table throws, and the last insert never
            // runs, so t exists but is empty.
            Assert.Equal(0, rows);
        }
    }
}
