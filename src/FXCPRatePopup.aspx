<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="FXCPRatePopup.aspx.cs" Inherits="management_FXCPRatePopup" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>FX conversion premium rate</title>
<script src="../js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <table>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtFromCurrency" Text="From currency" /></td>
      <td><asp:TextBox ID="txtFromCurrency" runat="server" autocomplete="off" />
        <asp:TextBox ID="txtFromCurrency_hidden" runat="server" style="display:none" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtToCurrency" Text="To currency" /></td>
      <td><asp:TextBox ID="txtToCurrency" runat="server" autocomplete="off" />
        <asp:TextBox ID="txtToCurrency_hidden" runat="server" style="display:none" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="DtAddRateDate" Text="Rate date" /></td>
      <td><dxe:ASPxDateEdit ID="DtAddRateDate" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtFXPPRate" Text="FX premium profit rate" /></td>
      <td><asp:TextBox ID="txtFXPPRate" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtFXPLRate" Text="FX premium loss rate" /></td>
      <td><asp:TextBox ID="txtFXPLRate" runat="server" /></td></tr>
    <tr><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></td>
      <td><asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" /></td></tr>
  </table>
</form>
</body>
</html>
