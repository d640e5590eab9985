<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Import_Custom_CashBank.aspx.cs" Inherits="management_Import_Custom_CashBank" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Import cash/bank entries</title>
  <script src="../js/common.js"></script>
  <script>
    function FnShowlnk() { document.getElementById('btnhideXL').style.display = ''; }
  </script>
</head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <h1>Import cash/bank entries</h1>
  <p><asp:Label runat="server" AssociatedControlID="ComboReImpOrDel" Text="Entries" />
    <dxe:ASPxComboBox ID="ComboReImpOrDel" runat="server" Value="G">
      <Items>
        <dxe:ListEditItem Text="Generate" Value="G" />
        <dxe:ListEditItem Text="Delete" Value="D" />
      </Items>
    </dxe:ASPxComboBox></p>
  <p><asp:Label runat="server" AssociatedControlID="FileControle" Text="Entry file" />
    <asp:FileUpload ID="FileControle" runat="server" />
    <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
    <asp:Button ID="btnhide" runat="server" Text="Sample file" OnClick="btnhide_Click" /></p>
  <p><asp:Label ID="importstatus" runat="server" /></p>
  <asp:Button ID="btnhideXL" runat="server" Text="Result workbook" OnClick="btnhideXL_Click" style="display:none" />
</form>
</body>
</html>
