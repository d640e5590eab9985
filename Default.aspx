<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="StartPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Back office</title><script src="js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h1>Back office</h1>
  <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
  <asp:Panel ID="pnlSignIn" runat="server">
    <p><asp:Label runat="server" AssociatedControlID="txtUser" Text="User" /> <asp:TextBox ID="txtUser" runat="server" /></p>
    <p><asp:Label runat="server" AssociatedControlID="txtPassword" Text="Password" /> <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
    <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
  </asp:Panel>
  <asp:Panel ID="pnlMenu" runat="server" Visible="false">
    <p><asp:Literal ID="litSession" runat="server" /> <asp:LinkButton ID="lnkSignOut" runat="server" Text="Sign out" OnClick="lnkSignOut_Click" /></p>
    <p><asp:Label runat="server" AssociatedControlID="ddlContact" Text="Contact for bank details" />
      <asp:DropDownList ID="ddlContact" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlContact_SelectedIndexChanged" /></p>
    <asp:Literal ID="litLinks" runat="server" />
  </asp:Panel>
</form>
</body>
</html>
