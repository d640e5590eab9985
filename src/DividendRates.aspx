<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DividendRates.aspx.cs" Inherits="Management_DividendRates" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Dividend rate</title>
<script src="../js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <table>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtasset" Text="Asset" /></td>
      <td><asp:TextBox ID="txtasset" runat="server" autocomplete="off" />
        <asp:TextBox ID="txtasset_hidden" runat="server" style="display:none" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="dtDate" Text="Ex-date" /></td>
      <td><dxe:ASPxDateEdit ID="dtDate" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtRate" Text="Rate" /></td>
      <td><dxe:ASPxSpinEdit ID="txtRate" runat="server" /></td></tr>
    <tr><td id="td_yes" runat="server"><asp:Button ID="btnYes" runat="server" Text="Save" OnClick="btnYes_Click" /></td>
      <td id="td_no" runat="server"><asp:Button ID="btnNo" runat="server" Text="Cancel" OnClick="btnNo_Click" /></td></tr>
  </table>
  <asp:ValidationSummary ID="validate" runat="server" />
</form>
</body>
</html>
