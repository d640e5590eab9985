<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_ACEContracts.aspx.cs" Inherits="frm_ACEContracts" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import ACE contracts</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2>Import ACE contracts</h2>
  <p><asp:Label runat="server" AssociatedControlID="ACESelectFile" Text="Contract file (CSV with a header row: Symbol, Instrument, ExpiryDate, LotSize, TickSize)" />
    <asp:FileUpload ID="ACESelectFile" runat="server" /></p>
  <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
</form>
</body>
</html>
