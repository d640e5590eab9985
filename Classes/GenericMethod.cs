/*
 * Gathers helpers the pages call on start and while working. PageInitializer checks page access
 * through DBEngine, but only on the first request of a page. The look-up name methods build the
 * list keys that Lookup.ashx splits on '~'. The scalar-function call and file writer each run on
 * their own, opening a connection or file per call.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;

/// <summary>
/// Helpers the pages share: access on page start, server date, the look-up lists' names, scalar functions, files.
/// </summary>
public class GenericMethod
{
    public enum WhichCall { Management, Create_Other_Masters }

    DBEngine oDBEngine = new DBEngine(string.Empty);

    public void PageInitializer(WhichCall call, string[] callerName)
    {
        HttpContext context = HttpContext.Current;
        // The current handler is cast to Page, so this only works when called from a page;
        // postbacks skip the access query.
        if (!((System.Web.UI.Page)context.Handler).IsPostBack)
            oDBEngine.Call_CheckPageaccessebility(context.Request.Url.ToString());
    }

    public DateTime GetDate()
    {
        return oDBEngine.GetDate();
    }

    /// <summary>
    /// The name under which the look-up list (Lookup.ashx) knows the underlying assets of a kind in a segment.
    /// </summary>
    public string GetUnderLyingAssets(string type, int segment)
    {
        // Type "F" and segment 2 give "UnderLyingAssets~F~2", which Lookup splits into the list
        // name, @type and @segment.
        return "UnderLyingAssets~" + type + "~" + segment;
    }

    public string GetCurrencyDetail()
    {
        return "Currency";
    }

    public int CallGeneric_ScalerFunction_Int(string function, string arguments)
    {
        // Arguments "5~ABC" become @p0 = "5" and @p1 = "ABC", and the command text becomes select
        // fn(@p0,@p1). Every value is sent as a string.
        string[] values = arguments.Split('~');
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand())
        {
            string names = "";
            for (int i = 0; i < values.Length; i++)
            {
                names += (i > 0 ? "," : "") + "@p" + i;
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            cmd.CommandText = "select " + function + "(" + names + ")";
            cmd.Connection = con;
            con.Open();
            // The function's result must convert to an int; a null result gives 0 through
            // Convert.ToInt32.
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    public void WriteFile(string text, string path, bool append)
    {
        string file = HttpContext.Current.Server.MapPath(path);
        // The folder is created first so that the StreamWriter below can open a file in a new
        // path.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (StreamWriter writer = new StreamWriter(file, append))
            writer.Write(text);
    }

    public bool isObjNull(string kind, object obj, int count)
    {
        if (obj == null)
            return true;
        // For kind "DT" the object counts as empty when it has fewer than count rows; for any
        // other kind only null counts.
        if (kind == "DT")
            return ((DataTable)obj).Rows.Count < count;
        return false;
    }
}
