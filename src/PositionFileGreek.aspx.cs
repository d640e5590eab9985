/*
 * Builds a position export for a chosen date and set of clients, writes it as a CSV file, records
 * it and sends it to the browser. The client set comes from the page's radio and drop-down
 * choices. A client callback turns picked items into id lists, and when all clients is selected,
 * fn_Client replaces the client list with every client of a group type, of chosen groups, of the
 * user's branch hierarchy or of chosen branches. procedure then runs ExportPosition_GREEK, whose
 * first table gives the file name and batch number and whose second table gives the rows.
 * CreatetxtFile writes those rows, records the file through sp_Insert_ExportFiles and calls
 * filegenerate to stream it.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
public partial class Reports_PositionFileGreek : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    Converter.Converter oconverter = new Converter.Converter();
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Result of ExportPosition_GREEK, shared by procedure and CreatetxtFile. It is also saved in
    /// ViewState and read back from there.
    /// </summary>
    DataSet ds = new DataSet();
    string path;
    /// <summary>
    /// Web-relative path of the export without the .csv extension, kept in ViewState for
    /// filegenerate.
    /// </summary>
    string savefilepath;
    /// <summary>
    /// Physical path of the CSV file being written, including the .csv extension.
    /// </summary>
    string filespath;
    DataTable dtgroupcontactid = new DataTable();
    DataTable Distinctclient = new DataTable();
    DataTable dtsp = new DataTable();
    /// <summary>
    /// Text handed from RaiseCallbackEvent to GetCallbackResult; within one callback request the
    /// framework calls them in that order.
    /// </summary>
    string data;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // On the first request only, this calls the client Page_Load function, applies the date
        // format from the converter and sets the date to oDBEngine.GetDate().
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
            dtDate.EditFormatString = oconverter.GetDateFormat("Date");
            dtDate.Value = oDBEngine.GetDate();
        }
        // Registered on every request, so the page always defines CallServer(arg, context). That
        // function sends arg to RaiseCallbackEvent and passes the result to the client function
        // ReceiveServerData.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context)" + "{ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);

    }
    #region Call Back
    /// <summary>
    /// Turns a client selection into an id list. The argument has the form kind~item,item,... where
    /// each item is id;label. For Group and Branch the ids are joined as they are; for Clients each
    /// id is cut at the first "-" and quoted. Example: "Clients~CL01-A;x,CL02-B;y" gives
    /// "Clients~'CL01','CL02'". An item without ";" makes the [1] index throw, and a kind other
    /// than the three known ones leaves data null.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(String eventArgument)
    {
        string[] varTemp = null;
        string varTemp1 = null;
        string[] varTempFinal = null;
        string varString = null;
        string varString1 = null;
        int i;
        string[] varTemp2;
        string[] varTemp3;
        string[] varTemp4;
        string eventArgument1 = eventArgument.ToString();
        varTemp = eventArgument1.Split('~');
        varTemp1 = varTemp[1].ToString();
        varTempFinal = varTemp1.Split(',');
        varString = "";
        varString1 = "";
        for (i = 0; i < varTempFinal.Length; i++)
        {
            if (varTemp[0] != "Clients")
            {
                varTemp2 = varTempFinal[i].Split(';');
                if (varString == "")
                {
                    varString = varTemp2[0];
                    varString1 = varTemp2[0] + ";" + varTemp2[1];
                }
                else
                {
                    varString = varString + "," + varTemp2[0];
                    varString1 = varString1 + "," + varTemp2[0] + ";" + varTemp2[1];
                }
            }
            else
            {
                varTemp3 = varTempFinal[i].Split(';');
                // Only the part before the first "-" is kept as the client id; the rest of the
                // item text is dropped.
                varTemp4 = varTemp3[0].Split('-');
                if (varString == "")
                {
                    varString = "'" + varTemp4[0] + "'";
                    varString1 = "'" + varTemp4[0] + "'" + ";" + varTemp3[1];
                }
                else
                {
                    varString = varString + ",'" + varTemp4[0] + "'";
                    varString1 = varString1 + ",'" + varTemp4[0] + "';" + varTemp3[1];
                }
            }
        }

        if (varTemp[0] == "Clients")
        {
            data = "Clients~" + varString;
        }
        else if (varTemp[0] == "Group")
        {
            data = "Group~" + varString;
        }
        else if (varTemp[0] == "Branch")
        {
            data = "Branch~" + varString;
        }


    }
    string ICallbackEventHandler.GetCallbackResult()
    {

        return data;
    }
    #endregion
    /// <summary>
    /// The group type list is loaded only when grouping by group (value "1") and no groups have
    /// been picked yet.
    /// </summary>
    protected void btnhide_Click(object sender, EventArgs e)
    {
        if (ddlGroup.SelectedItem.Value.ToString() == "1" && HiddenField_Group.Value.ToString().Trim() == "")
        {
            this.BindGroup();
        }
    }
    /// <summary>
    /// Fills the group type drop-down with the distinct gpm_Type values and puts a "Select
    /// GroupType" item with value "0" first. When the table holds no types, that item is the only
    /// entry.
    /// </summary>
    public void BindGroup()
    {
        ddlgrouptype.Items.Clear();

        DataTable dtGrouptype = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);

        if (dtGrouptype.Rows.Count > 0)
        {

            ddlgrouptype.DataSource = dtGrouptype;
            ddlgrouptype.DataTextField = "gpm_Type";
            ddlgrouptype.DataValueField = "gpm_Type";
            ddlgrouptype.DataBind();


            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
            dtGrouptype.Dispose();

        }
        else
        {
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
        }
    }

    private void fn_Client()
    {
        // Only the all-clients choice rebuilds the list here; otherwise HiddenField_Client keeps
        // its posted value.
        if (rdbClientALL.Checked == true)
        {
            string Client = null;
            // ddlGroup value "1" selects clients by group; any other value selects them by branch.
            if (ddlGroup.SelectedItem.Value.ToString() == "1")
            {
                if (rdddlgrouptypeAll.Checked == true)
                {
                    // The "0" placeholder item means no group type was chosen, so no clients are
                    // added and Client stays null.
                    if (ddlgrouptype.SelectedItem.Value.ToString() != "0")
                    {
                        DataTable dtCl = new DataTable();
                        // Selects clients (internal ids starting with CL) that belong to any group
                        // whose master has the chosen type. Quotes in the type name are doubled.
                        dtCl = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_internalid in(select grp_contactid from tbl_trans_group where  grp_groupmaster in(select gpm_id from tbl_master_groupmaster where gpm_type='" + ddlgrouptype.SelectedItem.Text.ToString().Replace("'", "''") + "'))");
                        if (dtCl.Rows.Count > 0)
                        {
                            for (int i = 0; i < dtCl.Rows.Count; i++)
                            {
                                // Builds a quoted comma list such as 'CL01','CL02', the same form
                                // the callback produces for picked clients.
                                if (Client == null) { Client = "'" + dtCl.Rows[i][0].ToString() + "'"; }
                                else { Client = Client + ",'" + dtCl.Rows[i][0].ToString() + "'"; }
                            }

                        }
                    }
                }
                else
                {
                    DataTable dtCl = new DataTable();
                    // The chosen group ids from the hidden field are bound one parameter per id by
                    // ClientsOfIds.
                    dtCl = ClientsOfIds("cnt_internalid in(select grp_contactid from tbl_trans_group where grp_groupmaster in(@ids))", HiddenField_Group.Value.ToString().Trim());
                    if (dtCl.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtCl.Rows.Count; i++)
                        {

                            if (Client == null) { Client = "'" + dtCl.Rows[i][0].ToString() + "'"; }
                            else { Client = Client + ",'" + dtCl.Rows[i][0].ToString() + "'"; }
                        }
                    }
                }

            }
            else
            {
                if (rdbranchAll.Checked == true)
                {
                    DataTable dtCl = new DataTable();
                    // Selects clients whose branch is in the session's userbranchHierarchy list,
                    // which is inserted into the IN clause as it stands.
                    dtCl = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%'  and cnt_branchid in(" + Session["userbranchHierarchy"].ToString() + ")");
                    if (dtCl.Rows.Count > 0)
                    {

                        for (int i = 0; i < dtCl.Rows.Count; i++)
                        {
                            if (Client == null) { Client = "'" + dtCl.Rows[i][0].ToString() + "'"; }
                            else { Client = Client + ",'" + dtCl.Rows[i][0].ToString() + "'"; }
                        }
                    }

                }
                else
                {
                    DataTable dtCl = new DataTable();
                    // The chosen branch ids from the hidden field are bound one parameter per id
                    // by ClientsOfIds.
                    dtCl = ClientsOfIds("cnt_branchid in(@ids)", HiddenField_Branch.Value.ToString().Trim());
                    if (dtCl.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtCl.Rows.Count; i++)
                        {
                            if (Client == null) { Client = "'" + dtCl.Rows[i][0].ToString() + "'"; }
                            else { Client = Client + ",'" + dtCl.Rows[i][0].ToString() + "'"; }
                        }
                    }

                }

            }

            // Stays null when no client matched.
            HiddenField_Client.Value = Client;
        }

    }


    /// <summary>
    /// The clients that the condition picks, its @ids standing for the comma-separated ids, one parameter each
    /// </summary>
    private DataTable ClientsOfIds(string condition, string ids)
    {
        DataTable dt = new DataTable();
        using (SqlDataAdapter adap = new SqlDataAdapter("", System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            string[] id = ids.Split(',');
            string names = "";
            for (int n = 0; n < id.Length; n++)
            {
                // Builds the placeholder list: ids "3, 7" give "@id0,@id1" with values "3" and "7"
                // after trimming. An empty input still yields one parameter holding an empty
                // string.
                names += (n == 0 ? "@id" : ",@id") + n;
                adap.SelectCommand.Parameters.AddWithValue("@id" + n, id[n].Trim());
            }
            // Every call is limited to CL clients, and the condition's @ids text is swapped for
            // the placeholder list.
            adap.SelectCommand.CommandText = "select cnt_internalID from tbl_master_contact where cnt_internalId like 'CL%' and " + condition.Replace("@ids", names);
            adap.Fill(dt);
        }
        return dt;
    }

    private void procedure()
    {
        // The client list must be settled first, since its hidden field is passed as @ClientsID.
        fn_Client();

        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "[ExportPosition_GREEK]";
            cmd.CommandType = CommandType.StoredProcedure;
            // The date comes from the page; segment, company and exchange segment come from the
            // session.
            cmd.Parameters.AddWithValue("@date", dtDate.Value);
            cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            cmd.Parameters.AddWithValue("@companyid", Session["LastCompany"].ToString());
            cmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            cmd.Parameters.AddWithValue("@ClientsID", HiddenField_Client.Value.ToString().Trim());

            SqlDataAdapter adap = new SqlDataAdapter();
            adap.SelectCommand = cmd;
            // A timeout of 0 lets the procedure run without a time limit.
            cmd.CommandTimeout = 0;
            // Reset drops the tables of any earlier fill, so table indexes 0 and 1 refer to this
            // result.
            ds.Reset();
            adap.Fill(ds);
            adap.Dispose();
            this.ViewState["dataset"] = ds;
            // Table 1 holds the export rows. When it is empty, the client NORECORD(1) function is
            // called and no file is made.
            if (ds.Tables[1].Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "NORECORD3", "NORECORD(1);", true);
                return;
            }

            CreatetxtFile();
            ScriptManager.RegisterStartupScript(this, this.GetType(), "Display", "Display();", true);
        }
    }
    private void CreatetxtFile()
    {
        // Reads the dataset back from ViewState, where procedure stored it earlier in the same
        // request.
        ds = (DataSet)this.ViewState["dataset"];
        if (ds.Tables[1].Rows.Count > 0)
        {

            // Row 0 of table 0 supplies filename1; the relative path keeps no extension while the
            // physical path adds .csv.
            savefilepath = "ExportFiles/POSITION/" + ds.Tables[0].Rows[0]["filename1"].ToString();
            filespath = Server.MapPath("../ExportFiles/POSITION/") + ds.Tables[0].Rows[0]["filename1"].ToString() + ".csv";


            // Creates ExportFiles and then its POSITION folder when missing, so the writer below
            // has a folder to write into.
            if (!Directory.Exists(Server.MapPath("../ExportFiles")))
                Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            if (!Directory.Exists(Server.MapPath("../ExportFiles/POSITION")))
                Directory.CreateDirectory(Server.MapPath("../ExportFiles/POSITION"));

            this.ViewState["filespath"] = savefilepath.ToString().Trim();


            // Opens with append false, so an existing file of the same name is replaced.
            using (StreamWriter sw = new StreamWriter(filespath, false))
            {
                int i = ds.Tables[1].Columns.Count;
                int a;
                // Writes each row as comma-separated values with no quoting and no header. A null
                // cell leaves an empty field: a row A, null, C becomes A,,C, and a null in the
                // last column ends the line right after the preceding comma.
                foreach (DataRow r in ds.Tables[1].Rows)
                {
                    for (a = 0; a < i; a++)
                    {
                        if (!Convert.IsDBNull(r[a]))
                        {
                            if (a == i - 1)
                            {
                                sw.Write(r[a]);
                            }
                            else
                            {
                                sw.Write(r[a] + ",");
                            }
                        }
                        else if (a != i - 1)
                        {
                            sw.Write(",");
                        }

                    }
                    sw.Write(sw.NewLine);
                }

            }

            {
                // Records the file with its segment, the fixed type FO Position csv, its name, the
                // user, the batch number from table 0's rowno and the relative path.
                string consString = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
                using (SqlConnection conn = new SqlConnection(consString))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand("[sp_Insert_ExportFiles]", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
                        cmd.Parameters.AddWithValue("@file_type", "FO Position csv");
                        cmd.Parameters.AddWithValue("@file_name", ds.Tables[0].Rows[0]["filename1"].ToString());
                        cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["userid"]);
                        cmd.Parameters.AddWithValue("@batch_number", ds.Tables[0].Rows[0]["rowno"].ToString());
                        cmd.Parameters.AddWithValue("@file_path", savefilepath);


                        cmd.CommandTimeout = 0;

                        cmd.ExecuteNonQuery();

                        conn.Close();

                        // The file is sent only after its record has been written.
                        filegenerate();
                    }
                }
            }
        }

    }
    /// <summary>
    /// Runs the export only while a session user exists.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] != null)
            procedure();

    }
    /// <summary>
    /// Streams the CSV written by CreatetxtFile. Prefixing the stored relative path with ..\ and
    /// adding .csv resolves to the same file as filespath. If the file is missing, nothing is sent.
    /// </summary>
    private void filegenerate()
    {
        string filePath = Server.MapPath(@"..\" + this.ViewState["filespath"].ToString()) + ".csv";

        System.IO.FileInfo toDownload = new System.IO.FileInfo(filePath);
        if (toDownload.Exists)
        {
            // Clears buffered page output so only the file goes out, with its name and length in
            // the headers; Response.End then ends the request.
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + toDownload.Name);
            Response.AddHeader("Content-Length", toDownload.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(toDownload.FullName);
            Response.End();
        }
    }



}
