<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="tax.aspx.cs" Inherits="management_tax" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Service tax</title>
<script src="../js/common.js"></script>
<script>
// Save needs a date; the rates, where given, must read as numbers.
function textValidation() {
    if (document.getElementById('Dateedit').value == '') { alert('Enter the date.'); return false; }
    var rates = ['txttaxrate', 'txtedurate', 'txthigheredurate', 'txtswachhbharat', 'TxtKBC'];
    for (var i = 0; i < rates.length; i++)
        if (isNaN(Number(document.getElementById(rates[i]).value))) { alert('Enter the rates as numbers.'); return false; }
    return true;
}
// On opening: does the company have segments to set the tax for?
function Valueseg(seg) {
    if (seg) CallServer('Segment~' + ddlcmpname.GetValue(), '');
}
// A main account chosen: does it keep sub-accounts?
function AccountChanged(kind, code) {
    CallServer(kind + '~' + code, '');
}
function ReceiveServerData(answer) {
    var a = (answer || '').split('~'), rel = a[0] == 'AccRel';
    if (a[0] == 'Segment') {
        if (a[1] == 'N') alert('The company has no segment.');
        return;
    }
    if (a[1] != 'Y') return rel ? displaysubclientnot() : displaytaxnot();
    if (rel) { displaysubclient(); ddlrsubacc.PerformCallback(ddlrmainacc.GetValue()); }
    else { displaytax(); ddlunrsubacc.PerformCallback(ddlunracc.GetValue()); }
}
function show(id, on) { document.getElementById(id).style.display = on ? '' : 'none'; }
function displaysubclient() { show('rowRSub', true); }
function displaysubclientnot() { show('rowRSub', false); }
function displaytax() { show('rowUSub', true); }
function displaytaxnot() { show('rowUSub', false); }
function ALERT() { alert('A setup of this date already exists for the segment, company and charge group.'); }
function winclose() {
    if (window.opener) window.close(); else location.href = '../Default.aspx';
}
</script>
</head>
<body>
<form id="form1" runat="server">
  <h1>Service tax</h1>
  <asp:SqlDataSource ID="dsCompany" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" SelectCommand="SELECT cmp_internalId, cmp_Name FROM tbl_master_company" />
  <asp:SqlDataSource ID="dsSegment" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" SelectCommand="SELECT seg_id, seg_name FROM tbl_master_segment" />
  <asp:SqlDataSource ID="AccessDataSourceaccount" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" />
  <asp:SqlDataSource ID="AccessDataSourceSubAcc" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
    SelectCommand="SELECT SubAccount_Name, SubAccount_Code FROM Master_SubAccount WHERE SubAccount_MainAcReferenceID = @MainAccount ORDER BY SubAccount_Name">
    <SelectParameters><asp:Parameter Name="MainAccount" /></SelectParameters>
  </asp:SqlDataSource>
  <p><label for="ddlcmpname">Company</label> <dxe:ASPxComboBox ID="ddlcmpname" runat="server" DataSourceID="dsCompany" TextField="cmp_Name" ValueField="cmp_internalId" /></p>
  <p><label for="ddlsegment">Segment</label> <dxe:ASPxComboBox ID="ddlsegment" runat="server" DataSourceID="dsSegment" TextField="seg_name" ValueField="seg_id" /></p>
  <p><label for="Dateedit">From (MM/dd/yyyy)</label> <dxe:ASPxDateEdit ID="Dateedit" runat="server" /></p>
  <p><label for="txttaxrate">Tax rate</label> <asp:TextBox ID="txttaxrate" runat="server" /></p>
  <p><label for="txtedurate">Education cess</label> <asp:TextBox ID="txtedurate" runat="server" /></p>
  <p><label for="txthigheredurate">Higher education cess</label> <asp:TextBox ID="txthigheredurate" runat="server" /></p>
  <p><label for="txtswachhbharat">Swachh Bharat cess</label> <asp:TextBox ID="txtswachhbharat" runat="server" /></p>
  <p><label for="TxtKBC">Krishi Kalyan cess</label> <asp:TextBox ID="TxtKBC" runat="server" /></p>
  <p><label for="cmbcharge">Charge to</label> <asp:DropDownList ID="cmbcharge" runat="server">
    <asp:ListItem Value="1">Client</asp:ListItem><asp:ListItem Value="2">Company</asp:ListItem></asp:DropDownList></p>
  <p><label for="ddlrmainacc">Realised account</label> <dxe:ASPxComboBox ID="ddlrmainacc" runat="server" DataSourceID="AccessDataSourceaccount"
    TextField="MainAccount_Name" ValueField="MainAccount_AccountCode" onchange="AccountChanged('AccRel', this.value)" /></p>
  <p id="rowRSub"><label for="ddlrsubacc">Realised sub-account</label> <dxe:ASPxComboBox ID="ddlrsubacc" runat="server" DataSourceID="AccessDataSourceSubAcc"
    TextField="SubAccount_Name" ValueField="SubAccount_Code" OnCallback="ddlrsubacc_Callback" /></p>
  <p><label for="ddlunracc">Unrealised account</label> <dxe:ASPxComboBox ID="ddlunracc" runat="server" DataSourceID="AccessDataSourceaccount"
    TextField="MainAccount_Name" ValueField="MainAccount_AccountCode" onchange="AccountChanged('AccUnRel', this.value)" /></p>
  <p id="rowUSub"><label for="ddlunrsubacc">Unrealised sub-account</label> <dxe:ASPxComboBox ID="ddlunrsubacc" runat="server" DataSourceID="AccessDataSourceSubAcc"
    TextField="SubAccount_Name" ValueField="SubAccount_Code" OnCallback="ddlunrsubacc_Callback" /></p>
  <p><asp:Label ID="lbl6" runat="server" AssociatedControlID="txtGroup" Text="Charge group" /> <asp:TextBox ID="txtGroup" runat="server" autocomplete="off" />
    <asp:TextBox ID="txtGroup_hidden" runat="server" style="display:none" /></p>
  <asp:HiddenField ID="hdType" runat="server" />
  <asp:Button ID="Button1" runat="server" Text="Save" OnClick="Button1_Click" />
</form>
</body>
</html>
