using System;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TSMS_API.Tests
{
    /// <summary>
    /// Each test gets a fresh folder with a database built from db/schema.sql, and the settings
    /// pointed at them; the system's zh-TW culture is set.
    /// </summary>
    public abstract class DbTest : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tsms-test-" + Guid.NewGuid().ToString("N"));

        protected DbTest()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("zh-TW");
            Directory.CreateDirectory(Dir);
            API.Settings.Instance.ConnectionString = "Data Source=" + Path.Combine(Dir, "tsms.db");
            API.Settings.Instance.OutputDir = Path.Combine(Dir, "output");
            Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
        }

        /// <summary>Runs statements on the test's database, e.g. to put in rows.</summary>
        protected void Sql(string statements)
        {
            using var conn = new SqliteConnection(API.Settings.Instance.ConnectionString);
            conn.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = statements;
            cmd.ExecuteNonQuery();
        }

        public virtual void Dispose()
        {
            SqliteConnection.ClearAllPools();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
