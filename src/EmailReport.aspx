<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Core.ReportManagement.EmailReport" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title></title>
</head>
<body>
  <form id="EmailReportForm" runat="server">
    <w:NavigationBar ID="navigationBar" runat="server">
      <w:Button ID="sendEmailButton" runat="server" Text="Send" />
      <w:Button ID="closebutton" runat="server" Text="Close" />
    </w:NavigationBar>
    <w:GroupArea ID="recipientsGroupArea" runat="server" GroupingText="Recipients">
      <div><w:EditBox ID="fromEditBox" runat="server" LabelText="From" LabelOffset="80px" Width="500px" ReadOnly="true" /></div>
      <div><w:EditBox ID="toEditBox" runat="server" LabelText="To" LabelOffset="80px" Width="500px" /></div>
      <div><w:EditBox ID="ccEditBox" runat="server" LabelText="Cc" LabelOffset="80px" Width="500px" /></div>
      <div><w:EditBox ID="bccEditBox" runat="server" LabelText="Bcc" LabelOffset="80px" Width="500px" /></div>
      <div><w:EditBox ID="subjectEditBox" runat="server" LabelText="Subject" LabelOffset="80px" Width="500px" /></div>
    </w:GroupArea>
    <w:GroupArea ID="attachmentsGroupArea" runat="server" GroupingText="Attachments">
      <w:EditBox ID="attachmentsEditBox" runat="server" Width="580px" ReadOnly="true" />
    </w:GroupArea>
    <w:GroupArea ID="messageGroupArea" runat="server" GroupingText="Message">
      <w:HTMLComments ID="messageHtmlComments" runat="server" Rows="14" Width="580px" />
    </w:GroupArea>
  </form>
</body>
</html>
