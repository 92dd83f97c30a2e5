<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Core.ReportManagement.ReportViewer" %>
<%@ Register TagPrefix="stub" Namespace="System.Web.UI.HtmlControls" Assembly="Welririx.Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Report</title>
</head>
<body style="margin: 0">
  <form id="reportViewerForm" runat="server">
    <input type="hidden" id="parentAppletIdHidden" runat="server" />
    <input type="hidden" id="parentMonikerHidden" runat="server" />
    <input type="hidden" id="parentViewIdHidden" runat="server" />
    <input type="hidden" id="isClosingHiddenInput" runat="server" value="false" />
    <stub:HtmlIframe id="reportViewerFrame" runat="server" style="border: 0; width: 100%; height: 98vh" />
  </form>
  <script>
    // Closing the viewer tells the parent applet (OnViewReport_Closed) through the hidden fields.
    window.addEventListener('pagehide', function () {
      document.getElementById('isClosingHiddenInput').value = 'true';
      navigator.sendBeacon(location.href, new URLSearchParams(new FormData(document.forms[0])));
    });
  </script>
</body>
</html>
