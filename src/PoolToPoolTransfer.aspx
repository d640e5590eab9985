<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PoolToPoolTransfer.aspx.cs" Inherits="management_PoolToPoolTransfer" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Pool to pool transfer</title><script src="../js/common.js"></script>
<script>
function Exchange(kind) {
    document.getElementById('HiddenField_Chk').value = kind;
    document.getElementById('BtnChk').click();
}
function FnAlert(n) {
    if (n == '1') alert('No holdings in the source pool account at that settlement.');
    if (n == '4') alert('The transfers are recorded.');
}
function ChangeRowColor(rowID, count) {
    var rows = document.getElementById('GrdPoolToPool').rows;
    for (var i = 0; i < rows.length; i++) rows[i].style.backgroundColor = rows[i].id == rowID ? 'lavender' : '';
}
// The quantity to transfer: a number from 0 up to the transferable quantity.
function FnTransfer(box, outQty, value, transferQty, stockQty) {
    if (isNaN(value) || Number(value) < 0 || Number(value) > Number(transferQty)) {
        alert('Give a quantity from 0 to ' + transferQty + '.');
        box.value = transferQty;
    }
}
</script></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <h3>Pool to pool transfer</h3>
  <p><label for="DtTransferDate">Transfer date</label> <dxe:ASPxDateEdit ID="DtTransferDate" runat="server" /></p>
  <p><label for="txtSourceSettNo">Source settlement</label> <asp:TextBox ID="txtSourceSettNo" runat="server" ReadOnly="true" />
    <asp:TextBox ID="txtSourceSettNo_hidden" runat="server" style="display:none" />
    <label for="txtTargetSettNo_hidden">Target settlement (number and type)</label> <asp:TextBox ID="txtTargetSettNo_hidden" runat="server" /></p>
  <p><label for="DdlSourceExchange">Source exchange</label> <asp:DropDownList ID="DdlSourceExchange" runat="server" onchange="Exchange('SourceExchange')" />
    <label for="DdlSourcePoolAc">Source pool account</label> <asp:DropDownList ID="DdlSourcePoolAc" runat="server" /></p>
  <p><label for="DdlTargetExchange">Target exchange</label> <asp:DropDownList ID="DdlTargetExchange" runat="server" onchange="Exchange('TargetExchange')" />
    <label for="DdlTargetPoolAc">Target pool account</label> <asp:DropDownList ID="DdlTargetPoolAc" runat="server" /></p>
  <p><label for="txtRemarks">Remarks</label> <asp:TextBox ID="txtRemarks" runat="server" />
    <asp:Button ID="BtnScreen" runat="server" Text="Screen" OnClick="BtnScreen_Click" />
    <asp:Button ID="btnProcessing1" runat="server" Text="Process" OnClick="btnProcessing1_Click" /></p>
  <asp:HiddenField ID="HiddenField_Chk" runat="server" />
  <asp:Button ID="BtnChk" runat="server" Text="Accounts" OnClick="BtnChk_Click" style="display:none" />
  <div id="divdisplay" runat="server"></div>
  <asp:GridView ID="GrdPoolToPool" runat="server" AutoGenerateColumns="false" OnRowCreated="GrdPoolToPool_RowCreated" OnRowDataBound="GrdPoolToPool_RowDataBound">
    <Columns>
      <asp:TemplateField HeaderText="Transfer"><ItemTemplate><asp:CheckBox ID="chkSelected" runat="server" /></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="Client"><ItemTemplate><asp:Label ID="lblClientid" runat="server" Text='<%# Eval("ClientID") %>' /></ItemTemplate></asp:TemplateField>
      <asp:BoundField HeaderText="Name" DataField="ClientName" />
      <asp:TemplateField HeaderText="Product (source, target)"><ItemTemplate><asp:Label ID="lblSourceProductid" runat="server" Text='<%# Eval("SourceProductID") %>' />,
        <asp:Label ID="lblTargetProductid" runat="server" Text='<%# Eval("TargetProductID") %>' /></ItemTemplate></asp:TemplateField>
      <asp:BoundField HeaderText="Scrip" DataField="ProductName" />
      <asp:TemplateField HeaderText="ISIN"><ItemTemplate><asp:Label ID="lblIsin" runat="server" Text='<%# Eval("ISIN") %>' /></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="Out"><ItemTemplate><asp:Label ID="lblOutQty" runat="server" Text='<%# Eval("OutQty") %>' /></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="Stock"><ItemTemplate><asp:Label ID="lblStockQty" runat="server" Text='<%# Eval("StockQty") %>' /></ItemTemplate></asp:TemplateField>
      <asp:TemplateField HeaderText="Transferable, to transfer"><ItemTemplate><asp:Label ID="lblTrasferQty" runat="server" Text='<%# Eval("TransferQty") %>' />
        <asp:TextBox ID="txtTrasferQty" runat="server" Text='<%# Eval("TransferQty") %>' /></ItemTemplate></asp:TemplateField>
    </Columns>
  </asp:GridView>
  <asp:Button ID="btnProcessing2" runat="server" Text="Process" OnClick="btnProcessing2_Click" />
</form>
</body>
</html>
