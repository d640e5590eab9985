/*
 * Builds SQL text from the pieces each page passes, runs it against the configured database, and
 * returns tables, two-dimensional string arrays, counts or affected-row totals. The query helpers
 * all end in the single-string GetDataTable, and the writes all go through Execute. Each call
 * opens and closes its own connection, so no connection state is shared between calls.
 * Call_CheckPageaccessebility is the one method that sends its values as parameters, and it ends
 * the request with a redirect when access is refused.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;

/// <summary>
/// The pages' data access: table, field, where and order text come from the pages as given SQL.
/// </summary>
public class DBEngine
{
    string connectionString;

    public DBEngine(string connection)
    {
        // A null or empty argument falls back to the DBConnectionDefault app setting, so new
        // DBEngine(string.Empty) uses the default database.
        connectionString = string.IsNullOrEmpty(connection) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connection;
    }

    public DataTable GetDataTable(string sql)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlDataAdapter da = new SqlDataAdapter(sql, con))
        {
            // Fill opens and closes the connection itself, so there is no Open call here.
            da.Fill(dt);
        }
        return dt;
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        return GetDataTable(table, fields, where, null);
    }

    public DataTable GetDataTable(string table, string fields, string where, string orderBy)
    {
        // The pieces are joined as given: table "T", fields "a, b", where "a = 1" and order "b"
        // give "select a, b from T where a = 1 order by b". Where and order are added only when
        // they are non-empty.
        string sql = "select " + fields + " from " + table;
        if (!string.IsNullOrEmpty(where))
            sql += " where " + where;
        if (!string.IsNullOrEmpty(orderBy))
            sql += " order by " + orderBy;
        return GetDataTable(sql);
    }

    public string[,] GetFieldValue(string table, string fields, string where, int fieldCount)
    {
        DataTable dt = GetDataTable(table, fields, where);
        // With no rows the result still has one row, with "n" in its first cell and null in the
        // rest, so callers test [0,0] for "n" rather than the array length.
        if (dt.Rows.Count == 0)
        {
            string[,] none = new string[1, fieldCount];
            none[0, 0] = "n";
            return none;
        }
        string[,] values = new string[dt.Rows.Count, fieldCount];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < fieldCount; j++)
                values[i, j] = dt.Rows[i][j].ToString();
        return values;
    }

    /// <summary>
    /// Returns the rows affected as reported by ExecuteNonQuery; unlike Fill, a command needs the
    /// connection opened first.
    /// </summary>
    int Execute(string sql)
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    public int SetFieldValue(string table, string values, string where)
    {
        // The where text is always appended, so callers must pass a condition.
        return Execute("update " + table + " set " + values + " where " + where);
    }

    public int InsurtFieldValue(string table, string fields, string values)
    {
        return Execute("insert into " + table + " (" + fields + ") values (" + values + ")");
    }

    public int DeleteValue(string table, string where)
    {
        return Execute("delete from " + table + " where " + where);
    }

    public int InsertDataFromAnotherTable(string target, string source, string fields, string where)
    {
        return Execute("insert into " + target + " select " + fields + " from " + source + " where " + where);
    }

    public int getCount(string table, string where)
    {
        // A count(*) select always returns exactly one row, so [0][0] is present even when nothing
        // matches.
        return Convert.ToInt32(GetDataTable(table, "count(*)", where).Rows[0][0]);
    }

    public DateTime GetDate()
    {
        return Convert.ToDateTime(GetDataTable("select getdate()").Rows[0][0]);
    }

    public string GetDate(int style)
    {
        // The style number goes into SQL Server's convert, which picks the text format of the
        // server's current date.
        return Convert.ToString(GetDataTable("select convert(varchar, getdate(), " + style + ")").Rows[0][0]);
    }

    /// <summary>
    /// Turns away a request for a page that the signed-in user's group is not granted.
    /// </summary>
    public void Call_CheckPageaccessebility(string url)
    {
        HttpContext context = HttpContext.Current;
        // Only the file name of the URL path is compared, so a request for .../src/tax.aspx?id=ADD
        // is checked as tax.aspx.
        string page = Path.GetFileName(new Uri(url).AbsolutePath);
        // Redirect with true ends the request here, so the query below never runs without a user
        // id.
        if (context.Session["userid"] == null)
            context.Response.Redirect("~/Default.aspx", true);
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlCommand cmd = new SqlCommand("select count(*) from tbl_trans_pageaccess, tbl_master_user where pga_group = user_group and user_id = @user and lower(pga_page) = lower(@page)", con))
        {
            cmd.Parameters.AddWithValue("@user", Convert.ToInt32(context.Session["userid"]));
            cmd.Parameters.AddWithValue("@page", page);
            con.Open();
            // A count of zero means no row links the user's group to this page; lower() on both
            // sides makes the match ignore case.
            if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                context.Response.Redirect("~/Default.aspx?denied=" + HttpUtility.UrlEncode(page), true);
        }
    }
}
