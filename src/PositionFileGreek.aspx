<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PositionFileGreek.aspx.cs" Inherits="Reports_PositionFileGreek" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>FO position file</title><script src="../js/common.js"></script>
<script>
// Sends the chosen items of a list ("Clients", "Group" or "Branch") to the server, which answers with their ids.
function Choose(kind, list) {
    var items = [];
    for (var i = 0; i < list.options.length; i++)
        if (list.options[i].selected) items.push(list.options[i].value + ';' + list.options[i].text);
    if (items.length == 0) ReceiveServerData(kind + '~');
    else CallServer(kind + '~' + items.join(','), '');
}
function ReceiveServerData(rValue) {
    var part = rValue.split('~');
    document.getElementById(part[0] == 'Clients' ? 'HiddenField_Client' : 'HiddenField_' + part[0]).value = part[1];
}
function NORECORD(n) { alert('No open positions of these clients at that date.'); }
function Display() { alert('The position file is made.'); }
</script></head>
<body>
<form id="form1" runat="server">
  <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
  <h3>FO position file</h3>
  <p><label for="dtDate">Date</label> <dxe:ASPxDateEdit ID="dtDate" runat="server" /></p>
  <p><label for="ddlGroup">Clients by</label>
    <asp:DropDownList ID="ddlGroup" runat="server" onchange="if (this.value == '1') document.getElementById('btnhide').click();">
      <asp:ListItem Value="0" Text="Branch" /><asp:ListItem Value="1" Text="Group" /></asp:DropDownList>
    <asp:Button ID="btnhide" runat="server" Text="Group types" OnClick="btnhide_Click" style="display:none" /></p>
  <p><label for="ddlgrouptype">Group type</label> <asp:DropDownList ID="ddlgrouptype" runat="server" />
    <asp:RadioButton ID="rdddlgrouptypeAll" runat="server" GroupName="GroupKind" Checked="true" Text="All groups of the type" />
    <asp:RadioButton ID="rdddlgrouptypeSelected" runat="server" GroupName="GroupKind" Text="Chosen groups" />
    <label for="lstGroup">Groups</label>
    <asp:ListBox ID="lstGroup" runat="server" SelectionMode="Multiple" DataSourceID="dsGroup" DataTextField="name" DataValueField="gpm_id" onchange="Choose('Group', this)" /></p>
  <p><asp:RadioButton ID="rdbranchAll" runat="server" GroupName="BranchKind" Checked="true" Text="All my branches" />
    <asp:RadioButton ID="rdbranchSelected" runat="server" GroupName="BranchKind" Text="Chosen branches" />
    <label for="lstBranch">Branches</label>
    <asp:ListBox ID="lstBranch" runat="server" SelectionMode="Multiple" DataSourceID="dsBranch" DataTextField="branch_description" DataValueField="branch_id" onchange="Choose('Branch', this)" /></p>
  <p><asp:RadioButton ID="rdbClientALL" runat="server" GroupName="ClientKind" Checked="true" Text="All clients of these" />
    <asp:RadioButton ID="rdbClientSelected" runat="server" GroupName="ClientKind" Text="Chosen clients" />
    <label for="lstClient">Clients</label>
    <asp:ListBox ID="lstClient" runat="server" SelectionMode="Multiple" DataSourceID="dsClient" DataTextField="name" DataValueField="cnt_internalId" onchange="Choose('Clients', this)" /></p>
  <asp:HiddenField ID="HiddenField_Group" runat="server" /><asp:HiddenField ID="HiddenField_Branch" runat="server" /><asp:HiddenField ID="HiddenField_Client" runat="server" />
  <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
  <asp:SqlDataSource ID="dsGroup" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
    SelectCommand="select gpm_id, gpm_Description + ' (' + gpm_Type + ')' as name from tbl_master_groupmaster order by gpm_Type, gpm_Description" />
  <asp:SqlDataSource ID="dsBranch" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
    SelectCommand="select branch_id, branch_description from tbl_master_branch order by branch_id" />
  <asp:SqlDataSource ID="dsClient" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
    SelectCommand="select cnt_internalId, cnt_firstName + ' ' + cnt_lastName + ' [' + cnt_internalId + ']' as name from tbl_master_contact where cnt_internalId like 'CL%' order by 2" />
</form>
</body>
</html>
