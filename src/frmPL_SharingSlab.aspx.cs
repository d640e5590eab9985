/*
 * Lists, exports and deletes profit/loss sharing slabs stored in Master_PLSlab through a
 * DevExpress grid. Page_Load sets the grid's SQL and rebinds on every request. The export combo
 * streams the grid through the exporter, and grid callbacks toggle the filter row, clear filters
 * and sorting, or delete a slab group.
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
using DevExpress.Web.ASPxGridView;
using BusinessLogicLayer;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxClasses;


public partial class management_PLSharingSlab : System.Web.UI.Page
{
    /// <summary>
    /// Connected through DBConnectionDefault; it serves both the access check and the delete
    /// queries.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    #region Event
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the first request and is given the full request URL.
        if (!IsPostBack)
        {
            string str = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(str);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // A type of 'P' displays as Profit and any other value as Loss. Rows are ordered by the
        // stored type code, then by code and amount range. The command is set again on every
        // request, before each rebind.
        PlSlabDataSource.SelectCommand = "SELECT PLSlab_ID,Case When PLSlab_Type='P' Then 'Profit' Else 'Loss' End as PLSlab_Type,PLSlab_Code,PLSlab_AmountFrom,PLSlab_AmountTo,PLSlab_Rate  from Master_PLSlab order by PLSlab_Type,PLSlab_Code,PLSlab_AmountFrom,PLSlab_AmountTo";
        GridPlSlab.DataBind();
    }
    #endregion

    #region GridControl Events
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Values 1 to 4 select PDF, XLS, RTF or CSV output written straight to the response. Any
        // other number does nothing, and a non-numeric value makes int.Parse throw.
        int indexExport = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (indexExport)
        {
            case 1:
                exporter.WritePdfToResponse();
                break;
            case 2:
                exporter.WriteXlsToResponse();
                break;
            case 3:
                exporter.WriteRtfToResponse();
                break;
            case 4:
                exporter.WriteCsvToResponse();
                break;
        }

    }

    protected void GridPlSlab_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        if (e.Keys["PLSlab_ID"] != null && e.Keys["PLSlab_ID"].ToString().Trim() != "")
        {
            string IDs = e.Keys["PLSlab_ID"].ToString();
            // Reads the clicked row's code and type as one string, for example "S1,P". It then
            // deletes every row with that code and type, so the whole slab group goes, not just
            // the selected range. Single quotes are doubled so the values stay inside their SQL
            // literals.
            string[,] FieldValues = oDBEngine.GetFieldValue(@"Master_PLSlab", "cast(PLSlab_Code as varchar)+','+cast(PLSlab_Type as varchar)", "PLSlab_ID='" + IDs.Replace("'", "''") + "'", 1);
            string values = FieldValues[0, 0].ToString();
            string[] Arrvalue = values.Split(',');
            this.oDBEngine.DeleteValue(@"Master_PLSlab", " PLSlab_Code='" + Arrvalue[0].ToString().Trim().Replace("'", "''") + "' and PLSlab_Type='" + Arrvalue[1].ToString().Trim().Replace("'", "''") + "'");
        }
    }

    protected void GridPlSlab_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {


        // Each grid render exposes a client-side property, cpEND, with the value "2".
        e.Properties["cpEND"] = "2";

    }
    protected void GridPlSlab_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        // "s" turns on the filter row and "All" drops the filter expression. For any parameter,
        // the sort is then cleared and the grid rebound.
        if (e.Parameters.ToString() == "s")
        {
            GridPlSlab.Settings.ShowFilterRow = true;
        }
        else if (e.Parameters.ToString() == "All")
        {
            GridPlSlab.FilterExpression = string.Empty;

        }


        GridPlSlab.ClearSort();
        GridPlSlab.DataBind();
    }
    #endregion
}
