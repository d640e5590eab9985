<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frame_MCXSX.aspx.cs" Inherits="management_dailyvariframe_MCXSX" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import MCX-SX VaR file</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>Import MCX-SX VaR file</h2>
  <table>
    <tr><td><asp:Label runat="server" AssociatedControlID="MarketStatsSelectFile" Text="VaR file (CSV with a header row: Date, Symbol, VaRMargin, ExtremeLossMargin)" /></td>
      <td><asp:FileUpload ID="MarketStatsSelectFile" runat="server" /><asp:HiddenField ID="hdfname" runat="server" /></td></tr>
    <tr id="trYesNo" runat="server"><td>Import this file as MCX-SX FO closing rates (Date, Symbol, ExpiryDate, StrikePrice, OptionType, ClosePrice)?</td>
      <td><asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" /> <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
  </table>
  <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
</form>
</body>
</html>
