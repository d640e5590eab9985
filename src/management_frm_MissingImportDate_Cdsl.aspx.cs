/*
 * Lets a user pick a date range and shows three grids of rows that a stored procedure returns for
 * that range. On first load the result area is hidden and the range defaults to the first of the
 * current month through today. The button calls BindGrid, which runs the procedure and binds its
 * first three result tables, in order, to the grids.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;

public partial class management_frm_MissingImportDate_Cdsl : System.Web.UI.Page
{
  
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no session user the SignOff script is registered, but the rest of Page_Load still
        // runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        if (!IsPostBack)
        {
            tabdata.Visible = false;
            DateTime dt;
            dt = System.DateTime.Today;
            // For example, on the 18th the range runs from the 1st to the 18th of that month.
            dtexec.Value = new DateTime(dt.Year, dt.Month, 1);
            dtexecTo.Value = dt;
        }
        ClientScript.RegisterStartupScript(this.GetType(), "HeightCalling", "<script language='Javascript'>height();</script>");
    }

    protected void BindGrid()
  {
        tabdata.Visible = true;
        DataSet ds = new DataSet();
        using (SqlConnection conn = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]))
        {
            using (SqlDataAdapter sda = new SqlDataAdapter("Fetch_MissingImportDates_Cdsl", conn))
            {
                sda.SelectCommand.CommandType = CommandType.StoredProcedure;
                // 600 seconds lets the procedure run up to ten minutes.
                sda.SelectCommand.CommandTimeout = 600;
                sda.SelectCommand.Parameters.AddWithValue("@startDate", dtexec.Value);
                sda.SelectCommand.Parameters.AddWithValue("@endDate", dtexecTo.Value);
                sda.Fill(ds);
                // Tables bind by position, so fewer than three result sets makes this indexing
                // throw.
                gridMissingDateTransaction.DataSource = ds.Tables[0];
                gridMissingDateTransaction.DataBind();
                gridMissingDateHolding.DataSource = ds.Tables[1];
                gridMissingDateHolding.DataBind();
                gridMissingDateDpPrice.DataSource = ds.Tables[2];
                gridMissingDateDpPrice.DataBind();
            }

        }
    }
    
    protected void Button1_Click(object sender, EventArgs e)
    {
        // Each click queries again with the pickers' current values.
        BindGrid();
    }
}
