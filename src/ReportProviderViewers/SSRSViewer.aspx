<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Core.ReportManagement.ReportProviderViewers.SSRSViewer" %>
<%@ Register TagPrefix="rsweb" Namespace="Microsoft.Reporting.WebForms" Assembly="Welririx.Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Report</title>
</head>
<body>
  <form id="SSRSViewerForm" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    <div id="errorPanel" runat="server" style="display: none">
      <p id="genericErrorMessage" runat="server">The report could not be shown. Please contact your system administrator.</p>
      <p id="dpeNotHandlingVersionMessage" runat="server">The report server does not support the version that this report needs.</p>
      <p id="specificErrorMessage" runat="server">The report could not be shown: <span id="errorMessage" runat="server"></span></p>
    </div>
    <rsweb:ReportViewer ID="ssrsReportViewerControl" runat="server" />
  </form>
</body>
</html>
