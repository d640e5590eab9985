<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_uploadIINXContracts.aspx.cs" Inherits="management_frm_IINXContracts" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import IINX contracts</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>Import IINX contracts</h2>
  <p><asp:Label runat="server" AssociatedControlID="IINXSelectFile" Text="Contract file (CSV with a header row: Symbol, Instrument, ExpiryDate, LotSize, TickSize)" />
    <asp:FileUpload ID="IINXSelectFile" runat="server" /></p>
  <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
</form>
</body>
</html>
