<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_INUXClosingRates.aspx.cs" Inherits="management_frm_INUXClosingRates" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Import INUX closing rates</title>
  <script src="../js/common.js"></script>
  <script>
    function HideShowGrid(show) { document.getElementById('divMissing').style.display = show == '1' ? '' : 'none'; }
  </script>
</head>
<body>
<form id="form1" runat="server">
  <h1>Import INUX closing rates</h1>
  <p><asp:Label runat="server" AssociatedControlID="OFDSelectFile" Text="Closing rate file" />
    <asp:FileUpload ID="OFDSelectFile" runat="server" />
    <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></p>
  <div id="divMissing" style="display:none">
    <p>Products not in the masters</p>
    <asp:GridView ID="GvMissingProducts" runat="server" />
  </div>
</form>
</body>
</html>
