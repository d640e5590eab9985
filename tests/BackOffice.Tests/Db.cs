// SQL against the program's PostgreSQL database (BACKOFFICE_PG) for tests that check rows; values go as $1, $2, ...
using Npgsql;

namespace BackOffice.Tests;

public static class Db
{
    /// <summary>
    /// One data source is shared by all tests; BACKOFFICE_PG overrides the local default connection
    /// string.
    /// </summary>
    static readonly NpgsqlDataSource Source = NpgsqlDataSource.Create(Environment.GetEnvironmentVariable("BACKOFFICE_PG")
        ?? "Host=127.0.0.1;Port=55432;Username=postgres;Database=backoffice");

    /// <summary>The rows, each a column name (any case) to value map, DBNull as null.</summary>
    public static List<Dictionary<string, object>> Rows(string sql, params object[] values)
    {
        using var command = Command(sql, values);
        using var reader = command.ExecuteReader();
        var rows = new List<Dictionary<string, object>>();
        while (reader.Read())
        {
            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // Keys come from the column names, so a duplicate column name keeps only its last
            // value; NULL becomes null.
            for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        return rows;
    }

    public static object Scalar(string sql, params object[] values)
    {
        using var command = Command(sql, values);
        var value = command.ExecuteScalar();
        // No row and a NULL value both come back as null, which is what tests check with
        // Assert.Null.
        return value is DBNull ? null : value;
    }

    public static int Execute(string sql, params object[] values)
    {
        using var command = Command(sql, values);
        // Returns the number of rows the statement affected.
        return command.ExecuteNonQuery();
    }

    static NpgsqlCommand Command(string sql, object[] values)
    {
        var command = Source.CreateCommand(sql);
        // The parameters have no names, so they bind in order to $1, $2, and so on; a null value
        // is sent as SQL NULL.
        foreach (var value in values) command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
        return command;
    }
}
