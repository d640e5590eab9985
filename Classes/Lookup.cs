/*
 * Serves the type-ahead lists as plain text. The list name and the '~'-separated arg pick one
 * fixed query and its extra parameters. Any unknown name returns an empty body. The typed text is
 * always bound as @q with a trailing wildcard. The rows are written one line each, text then
 * value, separated by a tab.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;

/// <summary>
/// The look-up lists behind CallAjax and CallList: Lookup.ashx?list=name&amp;arg=what the page names&amp;q=typed text.
/// Answers one match a line, "text\tvalue"; runs only the queries below, the typed text as a parameter.
/// </summary>
public class Lookup : IHttpHandler, IRequiresSessionState
{
    /// <summary>
    /// The handler keeps no fields, so one instance can serve many requests.
    /// </summary>
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        // Without a signed-in user the response is simply empty.
        if (context.Session["userid"] == null)
            return;
        // A missing arg becomes "", so the Split below still yields one element.
        string list = context.Request["list"], arg = context.Request["arg"] ?? "";
        string[] args = arg.Split('~');
        SqlCommand cmd = new SqlCommand();
        // This branch reads args[1] and args[2], so its arg must hold three parts, as
        // GetUnderLyingAssets builds them; a non-numeric segment throws in Convert.ToInt32.
        if (list == "GenericAjaxList" && args[0] == "UnderLyingAssets")
        {
            cmd.CommandText = "select rtrim(Products_Name) + ' [' + rtrim(Products_ShortName) + ']', cast(Products_ID as varchar) from Master_Products where Products_Type = @type and Products_ExchangeSegmentID = @segment and (Products_Name like @q or Products_ShortName like @q) order by 1";
            cmd.Parameters.AddWithValue("@type", args[1]);
            cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(args[2]));
        }
        else if (list == "GenericAjaxList" && args[0] == "Currency")
            cmd.CommandText = "select rtrim(Currency_Name) + ' [' + rtrim(Currency_AlphaCode) + ']', cast(Currency_ID as varchar) from Master_Currency where Currency_Name like @q or Currency_AlphaCode like @q order by 1";
        else if (list == "SubBrokerageName")
        {
            cmd.CommandText = "select rtrim(cnt_firstName) + ' ' + rtrim(cnt_lastName) + ' [' + cnt_shortName + ']', cnt_internalId from tbl_master_contact where cnt_internalId like @kind and (cnt_firstName like @q or cnt_lastName like @q or cnt_shortName like @q) order by 1";
            // Only the exact arg "PARTNERDEALER" selects ids starting with PD; any other arg
            // selects SB ids.
            cmd.Parameters.AddWithValue("@kind", arg == "PARTNERDEALER" ? "PD%" : "SB%");
        }
        else if (list == "GroupHrchyCH")
            cmd.CommandText = "select isnull(ChargeGroup_Name, '') + '[' + ChargeGroup_Code + ']', ChargeGroup_Code from Master_ChargeGroup where ChargeGroup_Type = '2' and (ChargeGroup_Name like @q or ChargeGroup_Code like @q) order by 1";
        else if (list == "bankdetails")
            cmd.CommandText = "select bnk_bankName + ' ' + bnk_branchName + ' ' + bnk_micrNo, bnk_bankName + '~' + bnk_branchName + '~' + bnk_micrNo + '~0' from tbl_master_bank where bnk_bankName like @q"
                + " union select bnk_micrNo + ' ' + bnk_bankName + ' ' + bnk_branchName, bnk_micrNo + '~' + bnk_bankName + '~' + bnk_branchName + '~1' from tbl_master_bank where bnk_micrNo like @q"
                + " union select bnk_branchName + ' ' + bnk_bankName + ' ' + bnk_micrNo, bnk_branchName + '~' + bnk_bankName + '~' + bnk_micrNo + '~2' from tbl_master_bank where bnk_branchName like @q order by 1";
        else
            return;
        // The trailing % makes a prefix match, so an empty q matches every row of the chosen list.
        cmd.Parameters.AddWithValue("@q", (context.Request["q"] ?? "") + "%");
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            cmd.Connection = con;
            // The adapter opens and closes the connection during Fill.
            new SqlDataAdapter(cmd).Fill(dt);
        }
        foreach (DataRow row in dt.Rows)
            context.Response.Write(row[0] + "\t" + row[1] + "\n");
    }
}
