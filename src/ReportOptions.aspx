<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Core.ReportManagement.ReportOptions" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title></title>
</head>
<body>
  <form id="ReportOptionsForm" runat="server">
    <w:GroupArea ID="gaOptions" runat="server" GroupingText="Report options" />
    <w:NavigationBar ID="PageNavBar" runat="server">
      <w:Button ID="ShowReportRule" runat="server" Text="OK" />
      <w:Button ID="CancelRule" runat="server" Text="Cancel" />
    </w:NavigationBar>
  </form>
</body>
</html>
