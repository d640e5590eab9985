<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="subbrkgsetup1.aspx.cs" Inherits="management_subbrkgsetup1" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sub-brokerage setups</title><script src="../js/common.js"></script>
<script type="text/javascript">
// The answer to CallServer('Segment~company'): Segment~Y when the company has exchange segments.
function ReceiveServerData(rValue, context) {
    if (rValue.split('~')[1] == 'N')
        alert('The company has no exchange segment.');
}
// After the grid's callback (hd1 = 1 from then on): shows the grid.
function CallGroup() {
    document.getElementById('divGrid').style.display = '';
}
</script>
</head>
<body>
<form id="form1" runat="server">
  <h2>Sub-brokerage setups</h2>
  <p><asp:Label runat="server" AssociatedControlID="cmbCompany" Text="Company" />
    <dxe:ASPxComboBox ID="cmbCompany" runat="server" DataSourceID="CompanyDataSource" TextField="cmp_Name" ValueField="cmp_internalId"
      onchange="CallServer('Segment~' + this.value, '')" /></p>
  <p><asp:Label runat="server" AssociatedControlID="ddlsegment" Text="Segment" />
    <dxe:ASPxComboBox ID="ddlsegment" runat="server" DataSourceID="SegmentDataSource" TextField="segment" ValueField="exch_internalId"
      onchange="BrokerageMainGrid.PerformCallback(this.value)" /></p>
  <p><asp:Label runat="server" AssociatedControlID="txtsubbroker" Text="Sub-broker" />
    <asp:TextBox ID="txtsubbroker" runat="server" /><asp:TextBox ID="txtsubbroker_hidden" runat="server" style="display:none" /></p>
  <p><asp:Label runat="server" AssociatedControlID="txtpartnerdealer" Text="Partner-dealer" />
    <asp:TextBox ID="txtpartnerdealer" runat="server" /><asp:TextBox ID="txtpartnerdealer_hidden" runat="server" style="display:none" /></p>
  <p><input type="button" value="Show" onclick="BrokerageMainGrid.PerformCallback('')" /></p>
  <asp:HiddenField ID="hd1" runat="server" />
  <div id="divGrid" style="display:none">
    <dxwgv:ASPxGridView ID="BrokerageMainGrid" runat="server" DataSourceID="BrokerageDataSource" KeyFieldName="subbrokeragemain_ID"
      OnCustomCallback="BrokerageMainGrid_CustomCallback" OnRowDeleting="BrokerageMainGrid_RowDeleting">
      <Columns>
        <dxwgv:GridViewDataTextColumn FieldName="Segment" Caption="Segment" />
        <dxwgv:GridViewDataTextColumn FieldName="subbrokeragemain_DateFrom" Caption="From" />
        <dxwgv:GridViewDataTextColumn FieldName="subbrokeragemain_DateTo" Caption="To" />
        <dxwgv:GridViewCommandColumn ShowDeleteButton="true" />
      </Columns>
    </dxwgv:ASPxGridView>
  </div>
  <asp:SqlDataSource ID="BrokerageDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"><%-- Mono's SqlDataSource loads its view state only into parameter collections that exist --%><SelectParameters /></asp:SqlDataSource>
  <asp:SqlDataSource ID="CompanyDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
    SelectCommand="select cmp_internalId, cmp_Name from tbl_master_company order by cmp_Name" />
  <asp:SqlDataSource ID="SegmentDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
    SelectCommand="select exch_internalId, (select exh_shortName from tbl_master_exchange where exh_cntId = exch_exchId) + '-' + exch_segmentId as segment from tbl_master_companyExchange where exch_compId = @company order by 1">
    <SelectParameters><asp:SessionParameter Name="company" SessionField="LastCompany" /></SelectParameters>
  </asp:SqlDataSource>
  <script type="text/javascript">if (document.getElementById('hd1').value == '1') CallGroup();</script>
</form>
</body>
</html>
