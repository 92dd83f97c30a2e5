/*
 * Each test gets a new instance whose constructor loads the host page once in its own Browser
 * session, and posts its form to view a report by id or from a screen. Report follows the opened
 * viewer window to its frame and loads the report from there. Tests that expect an error check the
 * host's response and confirm that no window was opened.
 */
using System.IO;
using System.Net;
using Xunit;

namespace Welririx.ReportManagement.Tests
{
  /// <summary>
  /// Viewing a report by id or from a calling screen, and the viewer, as a user runs them from the
  /// host example (Host.aspx) in the started application.
  /// </summary>
  public class ViewReportTests
  {
    private readonly Browser browser = new Browser();
    private readonly string host;

    public ViewReportTests()
    {
      host = browser.Get("/Host.aspx");
    }

    private string ReportByIdPage(string reportId, string parameters, bool isDashboard = true)
    {
      // Passing false removes the checkbox field, so it is posted unchecked.
      return browser.Post("/Host.aspx", host, "viewReportButton", "View report", "reportIdEditBox", reportId, "parametersEditBox", parameters, "dashboardCheckBox", isDashboard ? "on" : null);
    }

    private string Report(string hostResult)
    {
      return browser.Get(Browser.Frame(browser.Get(Browser.Opened(hostResult))));
    }

    [Fact]
    public void ReportByIdShowsTheCallersValues()
    {
      Assert.Contains("<p>Account: 4711</p>", Report(ReportByIdPage("AccountSummary", "ACT_PK=4711")));
    }

    [Fact]
    public void ReportByIdIsRefusedWithoutAccessOrConfiguration()
    {
      string denied = ReportByIdPage("Payroll", "ACT_PK=1");
      // Access is refused before any window opens.
      Assert.Contains("Error 32025: You do not have access to this report (access id 90).", denied);
      Assert.Null(Browser.Opened(denied));
      Assert.Contains("Error -1: Report \\u0027Nope\\u0027 is not configured.", ReportByIdPage("Nope", ""));
    }

    [Fact]
    public void ScreenReportTakesComponentValuesStaticValuesOverThemAndPromptsTheRest()
    {
      // The account and branch come from the screen's edit boxes. The expected branch is Head
      // office, so a static value overrides the posted North.
      string result = browser.Post("/Host.aspx", host, "viewScreenReportButton", "x", "screenReportIdList", "AccountStatement", "accountEditBox", "55", "branchEditBox", "North");
      string dialogUrl = Browser.Opened(result);
      string dialog = browser.Get(dialogUrl);
      // One parameter is missing: 1 × 34 = 34, raised to 200, plus 200 gives 400.
      Assert.Contains("height=400", result);
      Assert.Contains("Statement from", dialog);
      // ACT_PK already has a value from the screen, so the dialog does not prompt for it.
      Assert.DoesNotContain("option_ACT_PK", dialog);

      string report = Report(browser.Post(dialogUrl, dialog, "ShowReportRule", "OK", "option_FROM_DATE", "2026-02-03"));

      Assert.Contains("Account: 55; branch: Head office; from: 2026-02-03", report);
    }

    [Fact]
    public void LookupReportTakesTheKeysOfTheSelectedRows()
    {
      // Rows 0 and 2 are selected, so their keys, 101 and 103, reach the report.
      string result = browser.Post("/Host.aspx", host, "viewScreenReportButton", "x", "screenReportIdList", "SelectedAccounts", "accountsGrid$0", "ROW_101", "accountsGrid$2", "ROW_103");
      Assert.Contains("Accounts: 101, 103", Report(result));

      string none = browser.Post("/Host.aspx", host, "viewScreenReportButton", "x", "screenReportIdList", "SelectedAccounts");
      Assert.Contains("Warning 32029: Select at least one row for this report.", none);
      Assert.Null(Browser.Opened(none));
    }

    [Fact]
    public void ViewerFramesTheProviderViewerAndClosingItClearsTheApplet()
    {
      string viewerUrl = Browser.Opened(ReportByIdPage("AccountSummary", "ACT_PK=1"));
      string viewer = browser.Get(viewerUrl);
      string frame = Browser.Frame(viewer);
      // The frame URL carries the parent applet's instance id, 32 lowercase hex digits, the length
      // of a Guid in "N" format.
      Assert.Matches("^/Core/ReportManagementApplet/ReportProviderViewers/SSRSViewer.aspx\\?parentAppletId=[0-9a-f]{32}$", frame);
      Assert.Equal(HttpStatusCode.OK, browser.Status(frame));

      // The post carries only the closing flag, and the module that handles it completes the
      // request before the page runs.
      browser.Post(viewerUrl, viewer, "isClosingHiddenInput", "true");

      // After the close the applet is gone, and the frame that names it now fails with a server
      // error.
      Assert.Equal(HttpStatusCode.InternalServerError, browser.Status(frame));
    }

    [Fact]
    public void ViewerShowsTheErrorPanelGenericOrWithTheMessages()
    {
      // The test edits the report server's settings file and restores its text in finally, so that
      // other tests read the original.
      string settings = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/ReportServer/ServerSettings.xml");
      string original = File.ReadAllText(settings);
      try
      {
        // Remote errors are off in the original settings, so only the generic message is shown.
        string generic = Report(ReportByIdPage("Archived", "", false));
        Assert.Matches("id=\"errorPanel\" style=\"display:\\s*block", generic);
        Assert.Matches("id=\"genericErrorMessage\" style=\"display:\\s*block", generic);

        File.WriteAllText(settings, original.Replace("EnableRemoteErrors=\"false\"", "EnableRemoteErrors=\"true\""));
        string specific = Report(ReportByIdPage("Archived", "", false));
        Assert.Matches("id=\"specificErrorMessage\" style=\"display:\\s*block", specific);
        Assert.Contains("The item \u0026#39;/Archived/AccountSummary\u0026#39; cannot be found. The remote server returned an error: (404) Not Found.", specific);
      }
      finally
      {
        File.WriteAllText(settings, original);
      }
    }
  }
}
