// Stand-in helper, not product code: where the stand-ins of this folder keep their data.
using System;
using System.IO;
using Mono.Data.Sqlite;

internal static class StubData
{
    /// <summary>
    /// LORLENO_STUB_DATA, or lorleno-stub-data in the temp folder.
    /// </summary>
    public static string Folder =>
        Environment.GetEnvironmentVariable("LORLENO_STUB_DATA") ?? Path.Combine(Path.GetTempPath(), "lorleno-stub-data");

    /// <summary>
    /// The SQLite file that stubs/data/make-databases.sh makes from name.sql.
    /// </summary>
    public static string PathOf(string name) => Path.Combine(Folder, name + ".db");

    /// <summary>
    /// Opens the SQLite file PathOf(name).
    /// </summary>
    public static SqliteConnection Open(string name)
    {
        var path = PathOf(name);
        if (!File.Exists(path))
        {
            throw new InvalidOperationException($"The stand-in database {path} is missing: run stubs/data/make-databases.sh.");
        }

        var connection = new SqliteConnection("Data Source=" + path);
        connection.Open();
        return connection;
    }

    public static object Value(object value) => value == DBNull.Value ? null : value;
}
