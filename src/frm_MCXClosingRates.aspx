<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_MCXClosingRates.aspx.cs" Inherits="management_frm_MCXClosingRates" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import closing rates</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>Import closing rates</h2>
  <p><asp:Label runat="server" AssociatedControlID="cmbTrade" Text="Kind" />
    <dxe:ASPxComboBox ID="cmbTrade" runat="server">
      <Items>
        <dxe:ListEditItem Text="BSE CDX futures (Date, Symbol, ExpiryDate, ClosePrice)" Value="1" />
        <dxe:ListEditItem Text="BSE CDX options (Date, Symbol, ExpiryDate, StrikePrice, OptionType, ClosePrice)" Value="2" />
        <dxe:ListEditItem Text="BSE CDX reference rates (Date, Symbol, ReferenceRate)" Value="3" />
        <dxe:ListEditItem Text="BSE index closing (Date, IndexName, ClosingValue)" Value="4" />
      </Items>
    </dxe:ASPxComboBox></p>
  <p><asp:Label runat="server" AssociatedControlID="MarketStatsSelectFile" Text="File (CSV with a header row)" />
    <asp:FileUpload ID="MarketStatsSelectFile" runat="server" /></p>
  <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
</form>
</body>
</html>
