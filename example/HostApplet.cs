using System;
using System.Collections;
using System.Data;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Example
{
  /// <summary>
  /// The calling screen of the host example (Host.aspx): opens reports through
  /// ReportManagementApplet, by id or from this screen's "Accounts" page.
  /// </summary>
  public class HostApplet : VisualApplet
  {
    private const string ReportManagementApplet = "Welririx.Core.ReportManagement.ReportManagementApplet";

    protected override Result InitialLoad()
    {
      return Result.Success;
    }

    /// <summary>
    /// A dashboard or general report by id, with "NAME=value; ..." as its parameters.
    /// </summary>
    public Result viewReportButton_Click()
    {
      Hashtable parameters = new Hashtable();
      foreach (string pair in ((string)ControlValues["parametersEditBox"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] nameValue = pair.Split('=');
        parameters[nameValue[0].Trim()] = nameValue.Length > 1 ? nameValue[1].Trim() : null;
      }
      return CallChildApplet(ReportManagementApplet, null, (string)ControlValues["reportIdEditBox"], (bool)ControlValues["dashboardCheckBox"], parameters);
    }

    /// <summary>
    /// A report of this screen's page, with the screen's boxes and the ticked grid rows.
    /// </summary>
    public Result viewScreenReportButton_Click()
    {
      DataTable rows = new DataTable();
      rows.Columns.Add("RowKey");
      GridState grid = new GridState { Data = rows.DefaultView, PrimaryColumn = "RowKey" };
      foreach (ListItem item in FindControl<CheckBoxList>("accountsGrid").Items)
      {
        DataRow row = rows.Rows.Add(item.Value);
        if (item.Selected)
          grid.SelectedRows.Add(new GridState.GridRow(row));
      }
      ControlValues["accountsGrid"] = grid;
      return CallChildApplet(ReportManagementApplet, null, VContext.Moniker.MonikerName, "Accounts", (string)ControlValues["screenReportIdList"], this);
    }
  }
}
