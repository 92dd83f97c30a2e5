<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" AppletName="Welririx.Example.HostApplet" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Welririx8 reports: host example</title>
</head>
<body>
  <form id="hostForm" runat="server">
    <w:GroupArea ID="reportByIdGroupArea" runat="server" GroupingText="Report by id (dashboard or general list)">
      <div><w:EditBox ID="reportIdEditBox" runat="server" LabelText="Report id" LabelOffset="160px" Text="AccountSummary" /></div>
      <div><w:CheckBox ID="dashboardCheckBox" runat="server" Text="Dashboard report" Checked="true" /></div>
      <div><w:EditBox ID="parametersEditBox" runat="server" LabelText="Parameters (NAME=value; ...)" LabelOffset="160px" Text="ACT_PK=101" /></div>
      <w:Button ID="viewReportButton" runat="server" Text="View report" />
    </w:GroupArea>
    <w:GroupArea ID="accountsGroupArea" runat="server" GroupingText="Accounts screen">
      <div><w:EditBox ID="accountEditBox" runat="server" LabelText="Account" LabelOffset="160px" Text="101" /></div>
      <div><w:EditBox ID="branchEditBox" runat="server" LabelText="Branch" LabelOffset="160px" Text="North" /></div>
      <div><w:EditBox ID="emailEditBox" runat="server" LabelText="Email" LabelOffset="160px" Text="clerk@welririx.test" /></div>
      <asp:CheckBoxList ID="accountsGrid" runat="server">
        <asp:ListItem Value="ROW_101">Account 101</asp:ListItem>
        <asp:ListItem Value="ROW_102">Account 102</asp:ListItem>
        <asp:ListItem Value="ROW_103">Account 103</asp:ListItem>
      </asp:CheckBoxList>
      <asp:DropDownList ID="screenReportIdList" runat="server">
        <asp:ListItem>AccountStatement</asp:ListItem>
        <asp:ListItem>SelectedAccounts</asp:ListItem>
        <asp:ListItem>StatementByEmail</asp:ListItem>
        <asp:ListItem>SelectedAccountsByEmail</asp:ListItem>
      </asp:DropDownList>
      <w:Button ID="viewScreenReportButton" runat="server" Text="View screen report" />
    </w:GroupArea>
  </form>
</body>
</html>
