<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmScriptIsinZALVITRO.aspx.cs" Inherits="management_frmScriptIsinZALVITRO" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import scrips</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <h2>Import scrips</h2>
  <p><asp:Label runat="server" AssociatedControlID="OFDSelectFile" Text="Scrip file (.txt: the file date yyyy-mm-dd on line 1, then Code, Symbol, Name, ISIN a line)" />
    <asp:FileUpload ID="OFDSelectFile" runat="server" /></p>
  <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
  <p><asp:Label ID="importstatus" runat="server" /></p>
</form>
</body>
</html>
