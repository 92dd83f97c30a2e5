/*
 * Each test drives the running host page through a Browser session, opens the email dialog of a
 * report that exports a file to the export folder, and checks the dialog's prefilled fields, the
 * mail recorded in the SMTP log, and that the exported file is deleted once the dialog ends. The
 * last test skips the browser: it calls the report management applet in this process through a
 * caller applet and checks the code or message of each failing export check. xUnit makes a new
 * instance per test and calls Dispose after it, which drops both configuration objects; that test
 * also calls Dispose between its cases so that each change is cleared before the next case.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.ReportManagement.Tests
{
  /// <summary>
  /// Export and email, from the host example; its export checks through the applets in this process.
  /// </summary>
  public class EmailReportTests : IDisposable
  {
    private const string ExportFolder = "/tmp/welririx-reports";
    private readonly Browser browser = new Browser();

    /// <summary>
    /// Compares the export folder's listing before and after the action and returns only the new
    /// paths. The callers take Single(), so each action must export exactly one file. The action's
    /// return value is ignored; callers use it to capture the dialog page.
    /// </summary>
    private string[] ExportedNow(Func<string> action)
    {
      string[] before = Directory.GetFiles(ExportFolder);
      action();
      return Directory.GetFiles(ExportFolder).Except(before).ToArray();
    }

    private string OpenEmailDialog(string reportId, out string dialogUrl)
    {
      // Only the button's name has to be posted for it to count as clicked, so its value is
      // arbitrary; the grid field selects the row keyed 102, the key that the attachment check
      // expects.
      string opening = browser.Post("/Host.aspx", browser.Get("/Host.aspx"), "viewScreenReportButton", "x", "screenReportIdList", reportId, "accountsGrid$1", "ROW_102");
      dialogUrl = Browser.Opened(opening);
      return browser.Get(dialogUrl);
    }

    [Fact]
    public void ReportIsExportedAndMailedWithItsAttachmentThenDeleted()
    {
      string dialogUrl = null, dialog = null;
      // The file is exported while the dialog opens, so it already exists before Send is posted.
      string file = ExportedNow(() => dialog = OpenEmailDialog("SelectedAccountsByEmail", out dialogUrl)).Single();
      Assert.Equal("reports@welririx.test", Browser.Value(dialog, "fromEditBox"));
      Assert.Equal("clerk@welririx.test", Browser.Value(dialog, "toEditBox"));
      Assert.Equal(Path.GetFileName(file), Browser.Value(dialog, "attachmentsEditBox"));
      string subject = "Accounts " + Guid.NewGuid();

      // The cc addresses are posted separated by semicolons, and the log check expects them joined
      // by ", ".
      string result = browser.Post(dialogUrl, dialog, "sendEmailButton", "Send", "subjectEditBox", subject, "ccEditBox", "a@welririx.test;b@welririx.test");

      Assert.Contains("window.close();", result);
      Assert.False(File.Exists(file));
      string smtpLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.run/smtp.log");
      // Polls at most 50 times, 100 ms apart, for about 5 seconds in all, because the log can lag
      // behind the response.
      for (int i = 0; i < 50 && !File.ReadAllText(smtpLog).Contains(subject); i++)
        Thread.Sleep(100);
      // The subject carries a fresh Guid, so exactly one logged message matches, even when the log
      // holds earlier runs.
      string message = File.ReadAllText(smtpLog).Split(new[] { "MESSAGE FOLLOWS" }, StringSplitOptions.None).Single(item => item.Contains("Subject: " + subject));
      Assert.Contains("Cc: a@welririx.test, b@welririx.test", message);
      Assert.Contains("filename=" + Path.GetFileName(file), message);
      // 16 base64 characters encode exactly 12 bytes, here ACT_KEYS, CR LF, a quote and the digit
      // 1. The prefix ends on a whole 3-byte group, so it matches whatever bytes follow in the
      // attachment.
      Assert.Contains(System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("ACT_KEYS\r\n\"102\"")).Substring(0, 16), message);
    }

    [Fact]
    public void HtmlReportIsTheBodyAnEmptyToFailsAndClosingDeletesTheFile()
    {
      string dialogUrl = null, dialog = null;
      string file = ExportedNow(() => dialog = OpenEmailDialog("StatementByEmail", out dialogUrl)).Single();
      Assert.Contains("<h2>Account statement</h2><p>Account: 101; branch: Head office; from: 2026-01-01</p>", Browser.Value(dialog, "messageHtmlComments"));
      Assert.Equal("(the report is in the message body)", Browser.Value(dialog, "attachmentsEditBox"));

      // An empty To makes Send fail with code -1. The dialog stays open and the exported file is
      // kept.
      string empty = browser.Post(dialogUrl, dialog, "sendEmailButton", "Send", "toEditBox", "");
      Assert.Contains("alert(\"Error -1:", empty);
      Assert.DoesNotContain("window.close();", empty);
      Assert.True(File.Exists(file));

      Assert.Contains("window.close();", browser.Post(dialogUrl, dialog, "closebutton", "Close"));
      Assert.False(File.Exists(file));

      // Closing the window without a button deletes the file too.
      file = ExportedNow(() => dialog = OpenEmailDialog("StatementByEmail", out dialogUrl)).Single();
      browser.Post(dialogUrl, dialog, "isClosing", "true");
      Assert.False(File.Exists(file));
    }

    /// <summary>
    /// A minimal parent applet. LoadApplet registers it under a new instance id, in the
    /// process-wide table because no request is running, so it can call a child applet.
    /// </summary>
    private class CallerApplet : VisualApplet
    {
      protected override Result InitialLoad()
      {
        return Result.Success;
      }
    }

    private static Result Export(string reportId, IDictionary parameters)
    {
      VisualApplet caller = VisualApplet.LoadApplet(typeof(CallerApplet).FullName);
      // InitView of the report applet is invoked by reflection with these three arguments. The
      // return delegate is null, and a failed result makes CallChildApplet clean up the child.
      return caller.CallChildApplet("Welririx.Core.ReportManagement.ReportManagementApplet", null, reportId, false, parameters);
    }

    public void Dispose()
    {
      // Nulls both configuration objects that the cases change, so that no change carries over
      // into the next test.
      ServerApplication.ReportsConfig.Config = null;
      ServerApplication.SysConfig.Config = null;
    }

    [Fact]
    public void EachExportCheckStopsTheExportWithItsOwnCode()
    {
      Hashtable account = new Hashtable { { "ACT_PK", "1" } };
      ServerApplication.ReportsConfig.Config.ReportFileExportPath = "/tmp/no-such-folder";
      Result result = Export("AccountSummaryCsv", account);
      Assert.Equal(34051, result.Code);
      Assert.Equal("The report export folder '/tmp/no-such-folder' does not exist.", result.Message);

      // This folder exists, so the existence check passes and the export fails with 32045 instead.
      ServerApplication.ReportsConfig.Config.ReportFileExportPath = "/proc";
      Assert.Equal(32045, Export("AccountSummaryCsv", account).Code);
      Dispose();

      ServerApplication.SysConfig.Config.Email.SmtpServer = "";
      Assert.Equal(32042, Export("AccountSummaryCsv", account).Code);
      Dispose();

      // This report has no ReportOutput, and the export stops before it uses the given parameters.
      Assert.Equal("The report has no output format (ReportOutput) set.", Export("AccountSummaryNoOutput", account).Message);

      ServerApplication.ReportsConfig.Config.UseReportServerForParameterOptions = true;
      // Null parameters convert to an empty collection, so the required parameter has no value.
      Assert.Equal("The report cannot be exported: a required parameter has no value.", Export("AccountSummaryCsv", null).Message);
    }
  }
}
