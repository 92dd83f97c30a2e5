/*
 * Each test gets a new instance whose constructor opens the options dialog for AccountActivity in
 * its own Browser session, with every parameter missing. The test then posts OK, Cancel or a
 * window close to that dialog and checks whether the viewer window is opened.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Welririx.ReportManagement.Tests
{
  /// <summary>
  /// The report options dialog, as a user runs it from the host example.
  /// </summary>
  public class ReportOptionsTests
  {
    private readonly Browser browser = new Browser();
    private readonly string opening;
    private readonly string dialogUrl;
    private readonly string dialog;

    public ReportOptionsTests()
    {
      // AccountActivity has a required parameter of each of the five types and none is given.
      opening = browser.Post("/Host.aspx", browser.Get("/Host.aspx"), "viewReportButton", "x", "reportIdEditBox", "AccountActivity", "parametersEditBox", "", "dashboardCheckBox", null);
      dialogUrl = Browser.Opened(opening);
      dialog = browser.Get(dialogUrl);
    }

    [Fact]
    public void OkHandsTheValuesToTheReport()
    {
      // Each value is posted in the form its control sends: the ISO date from the date input, and
      // "on" for the checked checkbox.
      string result = browser.Post(dialogUrl, dialog, "ShowReportRule", "OK", "option_ACT_PK", "12", "option_FROM_DATE", "2026-04-05", "option_MIN_AMOUNT", "2.5", "option_NARRATIVE", "rent", "option_PENDING", "on");

      Assert.Contains("window.close();", result);
      // The page after OK opens the viewer window, the viewer frames the report, and the report
      // page is loaded from that frame's URL.
      string report = browser.Get(Browser.Frame(browser.Get(Browser.Opened(result))));
      Assert.Contains("Account: 12; from: 2026-04-05; minimum: 2.5; narrative: rent; pending: True", report);
    }

    [Fact]
    public void EachTypeHasItsControlInNameOrderInAWindowOfClampedHeight()
    {
      // Five missing parameters: 5 * 34 = 170, raised to 200, plus 200.
      Assert.Contains("height=400", opening);
      Assert.Contains("<title>\r\n\tReport Options", dialog);
      // Only inputs whose id starts with option_ are taken, in page order, so the indexes below
      // also check the name order.
      string[] controls = Regex.Matches(dialog, "<input[^>]*id=\"option_[^>]*>").Cast<Match>().Select(item => item.Value).ToArray();
      Assert.Equal(5, controls.Length);
      Assert.Matches("option_ACT_PK.*type=\"number\".*step=\"1\"", controls[0]);
      Assert.Matches("option_FROM_DATE.*type=\"date\"", controls[1]);
      Assert.Matches("option_MIN_AMOUNT.*type=\"number\".*step=\"any\"", controls[2]);
      Assert.Matches("type=\"text\".*option_NARRATIVE", controls[3]);
      Assert.Matches("option_PENDING.*type=\"checkbox\"", controls[4]);
      Assert.Contains("showPicker", dialog);
      Assert.Contains(">Minimum amount</label>", dialog);
    }

    [Fact]
    public void AnEmptyRequiredFieldKeepsTheDialogOpen()
    {
      // Only ACT_PK is filled, so the required text field is still empty and gets the red border.
      string result = browser.Post(dialogUrl, dialog, "ShowReportRule", "OK", "option_ACT_PK", "12");

      Assert.DoesNotContain("window.close();", result);
      Assert.Null(Browser.Opened(result));
      Assert.Matches("id=\"option_NARRATIVE\"[^>]*border-color:Red", result);
    }

    [Fact]
    public void CancelOrClosingTheWindowEndsTheReportWithoutViewer()
    {
      string result = browser.Post(dialogUrl, dialog, "CancelRule", "Cancel");
      Assert.Contains("window.close();", result);
      Assert.Null(Browser.Opened(result));
      // After Cancel the dialog URL no longer renders any option controls.
      Assert.DoesNotContain("option_", browser.Get(dialogUrl));

      // A second dialog is opened in a separate session, because the first one has already ended.
      ReportOptionsTests closed = new ReportOptionsTests();
      Assert.Null(Browser.Opened(closed.browser.Post(closed.dialogUrl, closed.dialog, "isClosing", "true")));
      Assert.DoesNotContain("option_", closed.browser.Get(closed.dialogUrl));
    }
  }
}
