<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmPL_SharingSlab.aspx.cs" Inherits="management_PLSharingSlab" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>P/L sharing slabs</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>P/L sharing slabs</h2>
  <p>
    <input type="button" value="Filter" onclick="GridPlSlab.PerformCallback('s')" />
    <input type="button" value="All records" onclick="GridPlSlab.PerformCallback('All')" />
    <asp:Label runat="server" AssociatedControlID="cmbExport" Text="Export to" />
    <asp:DropDownList ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
      <asp:ListItem Value="0" Text="Select" />
      <asp:ListItem Value="1" Text="PDF" />
      <asp:ListItem Value="2" Text="XLS" />
      <asp:ListItem Value="3" Text="RTF" />
      <asp:ListItem Value="4" Text="CSV" />
    </asp:DropDownList>
  </p>
  <dxwgv:ASPxGridView ID="GridPlSlab" runat="server" DataSourceID="PlSlabDataSource" KeyFieldName="PLSlab_ID"
    OnCustomCallback="GridPlSlab_CustomCallback" OnRowDeleting="GridPlSlab_RowDeleting" OnCustomJSProperties="GridPlSlab_CustomJSProperties">
    <Columns>
      <dxwgv:GridViewDataTextColumn FieldName="PLSlab_Type" Caption="Type" />
      <dxwgv:GridViewDataTextColumn FieldName="PLSlab_Code" Caption="Code" />
      <dxwgv:GridViewDataTextColumn FieldName="PLSlab_AmountFrom" Caption="Amount from" />
      <dxwgv:GridViewDataTextColumn FieldName="PLSlab_AmountTo" Caption="Amount to" />
      <dxwgv:GridViewDataTextColumn FieldName="PLSlab_Rate" Caption="Rate" />
      <dxwgv:GridViewCommandColumn ShowDeleteButton="true" />
    </Columns>
  </dxwgv:ASPxGridView>
  <asp:SqlDataSource ID="PlSlabDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" />
  <dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="GridPlSlab" />
</form>
</body>
</html>
