/*
 * Runs a stored procedure from three parallel arrays (parameter names, type codes and values) and
 * returns its result sets. SelectProcedureArr wraps SelectProcedureArrDS and keeps only the first
 * set. Each code is mapped to a database type by its position in Codes.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs a procedure from parallel arrays of names, types (V, I, C, D, DE, X) and values; unfilled slots are left out.
/// </summary>
public static class SQLProcedures
{
    /// <summary>
    /// Codes and Types are parallel: "DE" at index 4 maps to Decimal at index 4, so both arrays
    /// must change together.
    /// </summary>
    static readonly string[] Codes = { "V", "I", "C", "D", "DE", "X" };
    static readonly SqlDbType[] Types = { SqlDbType.VarChar, SqlDbType.Int, SqlDbType.Char, SqlDbType.DateTime, SqlDbType.Decimal, SqlDbType.Xml };

    public static DataTable SelectProcedureArr(string procedure, string[] names, string[] types, string[] values)
    {
        DataSet ds = SelectProcedureArrDS(procedure, names, types, values);
        // A procedure that returns no result set gives an empty table instead of an index error.
        return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
    }

    public static DataSet SelectProcedureArrDS(string procedure, string[] names, string[] types, string[] values)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 0;
            for (int i = 0; i < names.Length; i++)
            {
                // The loop runs over names, so types and values must be at least as long; an empty
                // or null name leaves out its slot entirely.
                if (string.IsNullOrEmpty(names[i]))
                    continue;
                // An unknown code gives IndexOf -1, and reading Types at -1 throws.
                SqlParameter p = cmd.Parameters.Add("@" + names[i], Types[Array.IndexOf(Codes, types[i])]);
                // A null value is sent as DBNull, so the procedure sees SQL NULL instead of the
                // parameter being dropped.
                p.Value = values[i] == null ? (object)DBNull.Value : values[i];
            }
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                da.Fill(ds);
        }
        return ds;
    }
}
