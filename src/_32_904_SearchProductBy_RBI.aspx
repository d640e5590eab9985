<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="_32_904_SearchProductBy_RBI.aspx.cs" Inherits="management_frmIssuedSlip_NsdlCdsl" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Slips issued</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>Slips issued to the beneficiary</h2>
  <p>
    <input type="button" value="Filter" onclick="gridSlipIssued.PerformCallback('s')" />
    <input type="button" value="All records" onclick="gridSlipIssued.PerformCallback('All')" />
  </p>
  <dxwgv:ASPxGridView ID="gridSlipIssued" runat="server" KeyFieldName="DpSlipsUsage_ID" OnCustomCallback="gridSlipIssued_CustomCallback">
    <Columns>
      <dxwgv:GridViewDataTextColumn FieldName="dpslipsusage_sLIptype" Caption="Slip type" />
      <dxwgv:GridViewDataTextColumn FieldName="dpslipsusage_slipnumber" Caption="Slip number" />
      <dxwgv:GridViewDataTextColumn FieldName="dpslipsusage_status" Caption="Status" />
      <dxwgv:GridViewDataTextColumn FieldName="dpslipsusage_issuedate" Caption="Issued on" />
      <dxwgv:GridViewDataTextColumn FieldName="dpslipsusage_useddate" Caption="Used on" />
      <dxwgv:GridViewDataTextColumn FieldName="remarks_reason" Caption="Remarks" />
    </Columns>
  </dxwgv:ASPxGridView>
</form>
</body>
</html>
