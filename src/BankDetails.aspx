<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BankDetails.aspx.cs" Inherits="management_HRrecruitmentagent_BankDetails" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Bank details</title><script src="../js/common.js"></script></head>
<body>
<form id="form1" runat="server">
  <h2><asp:Label ID="lblHeader" runat="server" /></h2>
  <h3>Finance profile</h3>
  <table>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtgrossannualsalary" Text="Gross annual salary" /></td><td><asp:TextBox ID="txtgrossannualsalary" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtannualTrunover" Text="Annual turnover" /></td><td><asp:TextBox ID="txtannualTrunover" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtGrossProfit" Text="Gross profit" /></td><td><asp:TextBox ID="txtGrossProfit" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtPMExpenses" Text="Monthly expenses" /></td><td><asp:TextBox ID="txtPMExpenses" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtPMSaving" Text="Monthly saving" /></td><td><asp:TextBox ID="txtPMSaving" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtequity" Text="Equity" /></td><td><asp:TextBox ID="txtequity" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtMutalFund" Text="Mutual funds" /></td><td><asp:TextBox ID="txtMutalFund" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtBankFD" Text="Bank FD" /></td><td><asp:TextBox ID="txtBankFD" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtDebtsInstruments" Text="Debt instruments" /></td><td><asp:TextBox ID="txtDebtsInstruments" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtNSS" Text="NSS" /></td><td><asp:TextBox ID="txtNSS" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtLifeInsurance" Text="Life insurance" /></td><td><asp:TextBox ID="txtLifeInsurance" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtHealthInsurance" Text="Health insurance" /></td><td><asp:TextBox ID="txtHealthInsurance" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtRealEstate" Text="Real estate" /></td><td><asp:TextBox ID="txtRealEstate" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtPreciousMetals" Text="Precious metals" /></td><td><asp:TextBox ID="txtPreciousMetals" runat="server" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtOthers" Text="Others" /></td><td><asp:TextBox ID="txtOthers" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="chkHasFundInvestment" runat="server" Text="Has fund for investment" /></td></tr>
    <tr><td><asp:Label runat="server" AssociatedControlID="txtAvailableFund" Text="Available fund" /></td><td><asp:TextBox ID="txtAvailableFund" runat="server" /></td>
        <td><asp:Label runat="server" AssociatedControlID="txtInvestmentHorizon" Text="Investment horizon" /></td><td><asp:TextBox ID="txtInvestmentHorizon" runat="server" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="chkPortFoilio" runat="server" Text="Ready to transfer portfolio" AutoPostBack="true" OnCheckedChanged="chkPortFoilio_CheckedChanged" /></td>
        <td><asp:Label runat="server" AssociatedControlID="TxtPortFoilioAmount" Text="Portfolio amount" /></td><td><asp:TextBox ID="TxtPortFoilioAmount" runat="server" Enabled="false" /></td></tr>
    <tr><td colspan="2"><asp:CheckBox ID="chkhouse" runat="server" Text="House" /></td><td colspan="2"><asp:CheckBox ID="chkVehicle" runat="server" Text="Vehicle" /></td></tr>
  </table>
  <asp:Button ID="btn_Finance_Save" runat="server" Text="Save" OnClick="btn_Finance_Save_Click" />
  <h3>Bank accounts</h3>
  <p><asp:Label ID="lblmessage" runat="server" ForeColor="Red" /></p>
  <dxwgv:ASPxGridView ID="BankDetailsGrid" runat="server" DataSourceID="BankDetails" KeyFieldName="Id"
      OnHtmlEditFormCreated="BankDetailsGrid_HtmlEditFormCreated" OnRowValidating="BankDetailsGrid_RowValidating"
      OnRowInserting="BankDetailsGrid_RowInserting" OnRowUpdating="BankDetailsGrid_RowUpdating">
    <Columns>
      <dxwgv:GridViewDataTextColumn FieldName="Category" />
      <dxwgv:GridViewDataTextColumn FieldName="AccountType" Caption="Account type" />
      <dxwgv:GridViewDataTextColumn FieldName="AccountNumber" Caption="Account number" />
      <dxwgv:GridViewDataTextColumn FieldName="BankName" Caption="Bank" />
      <dxwgv:GridViewCommandColumn ShowNewButton="true" ShowEditButton="true" />
    </Columns>
    <Templates>
      <EditForm>
        <asp:Label runat="server" AssociatedControlID="cmbCategory" Text="Category" />
        <dxe:ASPxComboBox ID="cmbCategory" runat="server" Value='<%# Bind("Category") %>'>
          <Items>
            <dxe:ListEditItem Text="Default" Value="Default" />
            <dxe:ListEditItem Text="Secondary" Value="Secondary" />
            <dxe:ListEditItem Text="Other" Value="Other" />
          </Items>
        </dxe:ASPxComboBox>
        <asp:Label runat="server" AssociatedControlID="cmbAccountType" Text="Account type" />
        <dxe:ASPxComboBox ID="cmbAccountType" runat="server" Value='<%# Bind("AccountType") %>'>
          <Items>
            <dxe:ListEditItem Text="Saving" Value="Saving" />
            <dxe:ListEditItem Text="Current" Value="Current" />
          </Items>
        </dxe:ASPxComboBox>
        <asp:Label runat="server" AssociatedControlID="txtAccountNumber" Text="Account number" />
        <asp:TextBox ID="txtAccountNumber" runat="server" Text='<%# Bind("AccountNumber") %>' />
        <asp:Label runat="server" AssociatedControlID="txtbankname" Text="Bank (type the bank, branch or MICR and pick)" />
        <asp:TextBox ID="txtbankname" runat="server" Text='<%# Bind("BankName1") %>' autocomplete="off" />
      </EditForm>
    </Templates>
  </dxwgv:ASPxGridView>
  <asp:SqlDataSource ID="BankDetails" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
      SelectCommand="select cbd_id as Id, cbd_accountCategory as Category, cbd_accountType as AccountType, cbd_accountNumber as AccountNumber, bnk_bankName + ' ' + bnk_branchName + ' ' + bnk_micrNo as BankName, bnk_bankName + '~' + bnk_branchName + '~' + bnk_micrNo + '~0' as BankName1 from tbl_trans_contactBankDetails inner join tbl_master_bank on bnk_id = cbd_bankCode where cbd_cntId = @cntId order by cbd_id"
      InsertCommand="insert into tbl_trans_contactBankDetails (cbd_cntId, cbd_accountCategory, cbd_accountType, cbd_accountNumber, cbd_bankCode, CreateDate, CreateUser) select @cntId, @Category, @AccountType, @AccountNumber, bnk_id, getdate(), @userid from tbl_master_bank where cast(bnk_id as varchar) = @BankName1"
      UpdateCommand="update tbl_trans_contactBankDetails set cbd_accountCategory = @Category, cbd_accountType = @AccountType, cbd_accountNumber = @AccountNumber, cbd_bankCode = @BankName1 where cbd_id = @Id">
    <SelectParameters><asp:SessionParameter Name="cntId" SessionField="KeyVal_InternalID" /></SelectParameters>
    <InsertParameters><asp:SessionParameter Name="cntId" SessionField="KeyVal_InternalID" /><asp:SessionParameter Name="userid" SessionField="userid" /></InsertParameters>
  </asp:SqlDataSource>
</form>
</body>
</html>
