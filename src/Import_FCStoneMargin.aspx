<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Import_FCStoneMargin.aspx.cs" Inherits="Import_FCStoneMargin" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Import FCStone margin</title>
  <script src="../js/common.js"></script>
</head>
<body>
<form id="form1" runat="server">
  <h1>Import FCStone margin</h1>
  <p><asp:Label runat="server" AssociatedControlID="ddlImport_Compare" Text="Action" />
    <asp:DropDownList ID="ddlImport_Compare" runat="server">
      <asp:ListItem Value="M" Text="Import margins" />
      <asp:ListItem Value="C" Text="Compare with stored margins" />
    </asp:DropDownList></p>
  <p>Compare:
    <asp:RadioButton ID="rdball" runat="server" GroupName="CompareRows" Text="All rows" Checked="true" />
    <asp:RadioButton ID="rdbdiff" runat="server" GroupName="CompareRows" Text="Differences only" /></p>
  <p><asp:Label runat="server" AssociatedControlID="OFDSelectFile" Text="Margin file" />
    <asp:FileUpload ID="OFDSelectFile" runat="server" />
    <asp:Button ID="BtnSave" runat="server" Text="Go" OnClick="BtnSave_Click" /></p>
</form>
</body>
</html>
