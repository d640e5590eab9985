<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="management_frm_MissingImportDate_Cdsl.aspx.cs" Inherits="management_frm_MissingImportDate_Cdsl" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Missing CDSL import dates</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h3>Dates without CDSL imports</h3>
  <p><label for="dtexec">From</label> <dxe:ASPxDateEdit ID="dtexec" runat="server" EditFormatString="dd-MM-yyyy" />
    <label for="dtexecTo">To</label> <dxe:ASPxDateEdit ID="dtexecTo" runat="server" EditFormatString="dd-MM-yyyy" />
    <asp:Button ID="Button1" runat="server" Text="Show" OnClick="Button1_Click" /></p>
  <table id="tabdata" runat="server">
    <tr><th>No transaction import</th><th>No holding import</th><th>No DP price import</th></tr>
    <tr style="vertical-align:top">
      <td><dxwgv:ASPxGridView ID="gridMissingDateTransaction" runat="server"><Columns><dxwgv:GridViewDataTextColumn FieldName="MissingDate" Caption="Date" /></Columns></dxwgv:ASPxGridView></td>
      <td><dxwgv:ASPxGridView ID="gridMissingDateHolding" runat="server"><Columns><dxwgv:GridViewDataTextColumn FieldName="MissingDate" Caption="Date" /></Columns></dxwgv:ASPxGridView></td>
      <td><dxwgv:ASPxGridView ID="gridMissingDateDpPrice" runat="server"><Columns><dxwgv:GridViewDataTextColumn FieldName="MissingDate" Caption="Date" /></Columns></dxwgv:ASPxGridView></td>
    </tr>
  </table>
</form>
</body>
</html>
