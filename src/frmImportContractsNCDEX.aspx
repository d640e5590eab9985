<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmImportContractsNCDEX.aspx.cs" Inherits="management_frmImportContractsNCDEX" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import NCDEX contracts</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>Import NCDEX contracts</h2>
  <p><asp:Label runat="server" AssociatedControlID="NCDEXSelectFile" Text="Contract file (CSV with a header row: Symbol, Instrument, ExpiryDate, LotSize, TickSize)" />
    <asp:FileUpload ID="NCDEXSelectFile" runat="server" /></p>
  <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
</form>
</body>
</html>
