using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;
using Welririx.Core.Report.Management;
using Welririx.Core.Report.Management.Common;
using Welririx.Core.Report.Management.Data;

namespace Welririx.Core.ReportManagement
{
  #region ReportManagementApplet

  /// <summary>
  /// Report applet which launches reports according to given report id that is defined in config.
  /// </summary>
  /// <remarks>
  /// Composite layer makes a call to this applet by
  /// <example>
  /// <code>
  /// /* code in child applet */
  /// ChildApp = LoadApplet("Welririx.Core.ReportManagement.ReportManagementApplet");
  /// ChildApp.InitView(reportId, ParentAppletId, etc);
  /// </code>
  /// </example>
  /// </remarks>
  public class ReportManagementApplet : ChildVisualApplet
  {
    /// <summary>
    /// These keys are internal because EmailReportApplet and the viewer pages read them from this
    /// applet's state and session.
    /// </summary>
    internal const string ConfigReportEngineStateId = "ConfigReportEngine";
    internal const string EmailRecipientStateId = "EmailRecipient";

    private const string ConfigurationStateId = "Configuration";
    private const string ReportOptionsReturnStateId = "ReportOptionsReturn";

    /// <summary>
    /// Config Report Engine that contains user/app selections.
    /// </summary>
    private ConfigReportEngine ConfigReportEngine
    {
      get
      {
        return GetStateValue<ConfigReportEngine>(ConfigReportEngineStateId);
      }
      set
      {
        // Null is refused, so the getter can only return null before InitiateReportProcess runs or
        // after cleanup.
        if (value == null)
          throw new ArgumentNullException(LoadLocalString("ReportEngineNullInstance"));
        SaveStateValue(ConfigReportEngineStateId, value);
      }
    }

    /// <summary>
    /// Report configuration element.
    /// </summary>
    private ReportConfigElement Configuration
    {
      get
      {
        return GetStateValue<ReportConfigElement>(ConfigurationStateId);
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException(LoadLocalString("ConfigurationNullInstance"));
        SaveStateValue(ConfigurationStateId, value);
      }
    }

    /// <summary>
    /// Email address of the report recipient
    /// </summary>
    private string EmailRecipient
    {
      get
      {
        return GetStateValue<string>(EmailRecipientStateId);
      }
      set
      {
        SaveStateValue(EmailRecipientStateId, value);
      }
    }

    #region OutsideApplet

    /// <summary>
    /// View report for dashboard.
    /// </summary>
    /// <param name="reportId">Id of the report.</param>
    /// <param name="parameters">list of report parameters to be used, see <see cref="Welririx.Core.Report.Management.ReportFacade"/></param>
    /// <returns>
    /// Success      <br/>
    /// <see cref="VerifyReportAccess"/> will see if current user is allowed to view report.
    /// <see cref="ProcessReport"/> will see if report parameters are met, otherwise a report options modal will appear.
    /// </returns>
    /// <example>
    /// <code>
    /// Dictionary&lt;string, object&gt; reportParameters = new Dictionary&lt;string, object&gt;();
    /// reportParameters.Add("ACT_PK", "1");
    /// CallAppletLauncher(true, "ReportManagementApplet", "ViewReport", "ACTCustomATMViewer", reportParameters, new EventDelegate(AppletReturn));
    /// </code>
    /// </example>
    public Result InitView(string reportId, IDictionary parameters)
    {
      return InitView(reportId, true, parameters);
    }

    /// <summary>
    /// View report for dashboard.
    /// </summary>
    /// <param name="reportId">Id of the report.</param>
    /// <param name="isDashboard">true if for dashboard, false if not</param>
    /// <param name="parameters">list of report parameters to be used, see <see cref="Welririx.Core.Report.Management.ReportFacade"/></param>
    /// <returns>
    /// Success      <br/>
    /// <see cref="VerifyReportAccess"/> will see if current user is allowed to view report.
    /// <see cref="ProcessReport"/> will see if report parameters are met, otherwise a report options modal will appear.
    /// </returns>
    public Result InitView(string reportId, bool isDashboard, IDictionary parameters)
    {
      Result result = Result.Success;
      try
      { 
        // A null dictionary is passed on to the converter unchanged. The composite overloads pass
        // null when there are no parameters.
        ReportParameterCollection reportPassedParameters = Welririx.Core.Report.Management.Common.Convert.ConvertParametersToReportParameters(parameters);

        PageConfigElement reportConfigPage = null;
        if (isDashboard)
        {
          reportConfigPage = ServerApplication.ReportsConfig.Config.GetDashboardReports();
        }
        else
        {
          reportConfigPage = ServerApplication.ReportsConfig.Config.GetGeneralReports();
        }
        // The report is looked up only in the dashboard or the general section, chosen by
        // isDashboard.
        ReportConfigElement configuration = reportConfigPage.GetReport(reportId);
        result = InitiateReportProcess(configuration, reportPassedParameters);
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }

      return result;
    }

    /// <summary>
    /// View report for composite layer.
    /// </summary>
    /// <param name="appletMoniker">Applet Moniker</param>
    /// <param name="page">Report Config page attribute</param>
    /// <param name="reportId">Id of the report.</param>
    /// <param name="parentApplet">Parent applet, usually instance of 'this'</param>
    /// <returns>
    /// Success      <br/>
    /// <see cref="SetComponentParameterValues"/> to get report parameter values from parent applet.
    /// <see cref="SetStaticParameterValues"/> to get static report parameter values.
    /// <see cref="SetEmailRecipient"/> to get email component value from parent applet.
    /// <see cref="VerifyReportAccess"/> will see if current user is allowed to view report.
    /// <see cref="ProcessReport"/> will see if report parameters are met, otherwise report options modal will appear.
    /// </returns>
    public Result InitView(string appletMoniker, string page, string reportId, VisualApplet parentApplet)
    {
      return InitView(appletMoniker, page, reportId, parentApplet, null);
    }

    /// <summary>
    /// View report for composite layer.
    /// </summary>
    /// <param name="appletMoniker">Applet Moniker</param>
    /// <param name="page">Report Config page attribute</param>
    /// <param name="reportId">Id of the report.</param>
    /// <param name="parentApplet">Parent applet, usually instance of 'this'</param>
    /// <param name="parameters">Report Parameters.</param>
    /// <returns>
    /// Success      <br/>
    /// <see cref="SetComponentParameterValues"/> to get report parameter values from parent applet.
    /// <see cref="SetStaticParameterValues"/> to get static report parameter values.
    /// <see cref="SetEmailRecipient"/> to get email component value from parent applet.
    /// <see cref="VerifyReportAccess"/> will see if current user is allowed to view report.
    /// <see cref="ProcessReport"/> will see if report parameters are met, otherwise report options modal will appear.
    /// </returns>
    public Result InitView(string appletMoniker, string page, string reportId, VisualApplet parentApplet, IDictionary parameters)
    {
      Result result = Result.Success;
      try
      {
        ReportConfigElement configuration = ServerApplication.ReportsConfig.Config.GetPage(appletMoniker, page).GetReport(reportId);

        ReportParameterCollection reportPassedParameters = Welririx.Core.Report.Management.Common.Convert.ConvertParametersToReportParameters(parameters);
        // Order matters. Component values go in first, then static values overwrite any of the
        // same name, and last the user-prompt entries are marked as required.
        SetComponentParameterValues(reportPassedParameters, configuration, parentApplet);
        SetStaticParameterValues(reportPassedParameters, configuration);
        SetUserPromptParameterValues(reportPassedParameters, configuration);
        SetEmailRecipient(configuration, parentApplet);
        result = InitiateReportProcess(configuration, reportPassedParameters);
      }
      catch (ResultException ex)
      {
        // This keeps the severity of a ResultException, such as the Warning for no grid selection,
        // instead of turning it into an Error.
        result = new Result(-1, ex.Result.Severity, ex);
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }
      return result;
    }
    #endregion

    #region Child Applets

    /// <summary>
    /// Determine what actions to do whether user clicks on 'OK' or 'Cancel' on ReportOptionsApplet.
    /// </summary>
    /// <param name="values">Return values.</param>
    /// <returns>
    /// Success <br/>
    /// Error <see cref="ResultException"/>
    /// </returns>
    public Result OnReportOptions_Closed(params object[] values)
    {
      Result result = Result.Success;
      try
      {
        ReportOptionsReturn returnValues = GetStateValue<ReportOptionsReturn>(ReportOptionsReturnStateId);
        // A missing return value is treated the same as Cancel, and the applet is cleaned up.
        if (returnValues != null && returnValues.Result == ReportOptionsReturn.WindowResult.OK)
        {
          ReportParameterCollection parameters = returnValues.Parameters;
          // The chosen options are merged into the existing engine, so values filled earlier from
          // the calling screen are kept.
          ConfigReportEngine.Parameters.MergeReportParameters(parameters);
          result = ProcessReport();
        }
        else
        {
          result = CleanUpReportApplet();
        }
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }

      return result;
    }

    /// <summary>
    /// Determine what actions to do when user closed ReportViewer.
    /// </summary>
    /// <param name="values">Return values.</param>
    /// <returns>
    /// Success <br/>
    /// Error <see cref="ResultException"/>
    /// </returns>
    public Result OnViewReport_Closed(params object[] values)
    {
      return CleanUpReportApplet();
    }

    /// <summary>
    /// Clean down exported file on close of Email Report applet
    /// </summary>
    /// <returns>
    /// Success <br/> 
    /// Error <see cref="ResultException"/>
    /// </returns>
    public Result OnEmailReport_Closed(params object[] values)
    {
      Result result = Result.Success;
      try
      {
        // values[0] is the export path that EmailReportApplet returns on both send and close. The
        // file is deleted here whichever way the dialog ended.
        if (values != null && values.Length > 0)
        {
          string reportPath = System.Convert.ToString(values[0]);
          if (File.Exists(reportPath))
          {
            File.Delete(reportPath);
          }          
        }

        result = CleanUpReportApplet();
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }
      return result;
    }
    #endregion

    /// <see cref="Welririx.UI.Web.VisualApplet.InitialLoad()" />
    protected override Result InitialLoad()
    {
      return Result.Success;
    }

    /// <summary>
    /// Iterates thru all component within the report config file to get the values.
    /// </summary>
    /// <param name="reportParameters">Report config page and report engine to be used.</param>
    /// <param name="configuration">Report configuration element</param>
    /// <param name="parentApplet">Parent applet</param>
    private void SetComponentParameterValues(ReportParameterCollection reportParameters, ReportConfigElement configuration, VisualApplet parentApplet)
    {
      foreach (ComponentParameterConfigElement componentParam in configuration.ComponentParameters)
      {
        string componentListId = componentParam.ComponentListId;
        object queryParameterValue = null;
        // Lookup-only reports take their values from the keys of the selected grid rows, not from
        // one component value.
        if (!configuration.IsForLookupOnly)
        {
          queryParameterValue = parentApplet.GetReportParameter(componentListId);
        }
        else
        {
          List<object> paramValues = new List<object>();
          Result result = GetSelectedRowsGridKeys(parentApplet, ref paramValues);
          if (!result.IsSuccess)
          {
            throw new ResultException(result);
          }
          queryParameterValue = paramValues.ToArray();
        }
        if (!reportParameters.Contains(componentParam.Name))
        {
          reportParameters.Add(new ReportParameter(componentParam.Name));
        }
        // A value supplied by the calling screen counts as satisfied even if it is null, so it
        // never triggers the options prompt.
        ReportParameter reportParameter = reportParameters.Set(componentParam.Name, queryParameterValue);
        reportParameter.IsValueSatified = true;
      }
    }

    /// <summary>
    /// Iterates thru all static parameter elements.  This will get the static parameters within a report config
    /// file and map it in IReport, the values that are assigned as static parameters will be used on all IReports
    /// created for the report IDs.
    /// </summary>
    /// <param name="reportParameters">report parameters</param>
    /// <param name="configuration">report configuration element.</param>
    private void SetStaticParameterValues(ReportParameterCollection reportParameters, ReportConfigElement configuration)
    {
      foreach (StaticQueryParameterConfigElement staticParam in configuration.StaticQueryParameters)
      {
        if (!reportParameters.Contains(staticParam.Name))
        {
          reportParameters.Add(new ReportParameter(staticParam.Name));
        }
        reportParameters.Set(staticParam.Name, staticParam.Value);
      }
    }

    /// <summary>
    /// Sets the user prompt parameters.
    /// </summary>
    /// <param name="reportParameters">report parameters</param>
    /// <param name="configuration">report configuration element.</param>
    private void SetUserPromptParameterValues(ReportParameterCollection reportParameters, ReportConfigElement configuration)
    {
      
      foreach (UserPromptParameterConfigElement promptParam in configuration.UserOptionParameters)
      {
        ReportParameter reportParameter = reportParameters[promptParam.Name];
        if (reportParameter == null)
        {
          reportParameter = new ReportParameter(promptParam.Name);
          reportParameters.Add(reportParameter);
        }
        reportParameter.DisplayName = promptParam.UserPrompt;
        // A prompt parameter stays required even if it already has a value. Whether it is
        // satisfied decides if the options dialog opens.
        reportParameter.IsRequired = true;
      }
    }

    /// <summary>
    /// Get all selected rows from the grid list.
    /// </summary>
    /// <param name="parentApplet">Parent of who called this applet.</param>
    /// <param name="parameterValues">list that will be used to contain all object values as keys from grid list.</param>
    /// <returns>
    /// Success <br/>
    /// Error <see cref="ResultException" />
    /// </returns>
    private Result GetSelectedRowsGridKeys(VisualApplet parentApplet, ref List<object> parameterValues)
    {
      Result result = Result.Success;
      foreach (DictionaryEntry entry in parentApplet.ControlValues)
      {
        object controlValue = entry.Value;
        if (controlValue is GridState)
        {
          GridState gridState = controlValue as GridState;
          string primaryKeyColumnVal = "";
          // Only the first grid with selected rows is used, because of the break below. Other
          // grids are ignored.
          if (gridState.Data != null && gridState.Data.Table != null && gridState.SelectedRows.Count > 0)
          {
            string primaryKeyColumnName = gridState.PrimaryColumn;
            foreach (GridState.GridRow row in gridState.SelectedRows)
            {
              primaryKeyColumnVal = row.Cells[primaryKeyColumnName].Value.ToString();
              // Only the text after the last underscore is kept, so "ROW_12" becomes "12". A value
              // with no underscore is used whole.
              if (primaryKeyColumnVal.LastIndexOf("_") >= 0)
              {
                primaryKeyColumnVal = primaryKeyColumnVal.Substring(primaryKeyColumnVal.LastIndexOf("_") + 1, primaryKeyColumnVal.Length - primaryKeyColumnVal.LastIndexOf("_") - 1);
              }
              parameterValues.Add(primaryKeyColumnVal);
            }
            break;
          }
        }
      }
      // An empty selection gives Warning 32029, which the caller turns into a ResultException.
      if (parameterValues.Count == 0)
        result = new Result(32029, ResultSeverity.Warning, LoadLocalString("ParameterValueMissing"));
      return result;
    }

    private void SetEmailRecipient(ReportConfigElement configuration, VisualApplet parentApplet)
    {
      // The recipient is reset first, so a value from an earlier run never carries over.
      EmailRecipient = "";
      if (parentApplet != null && !String.IsNullOrEmpty(configuration.EmailComponent))
      {
        EmailRecipient = System.Convert.ToString(parentApplet.GetReportParameter(configuration.EmailComponent));
      }
      
    }

    private Result InitiateReportProcess(ReportConfigElement configuration, ReportParameterCollection parameters)
    {
      Result result = VerifyReportAccess(configuration.AccessId);

      if (result.IsSuccess)
      {
        // The engine is created only after the access check, so a user without access never builds
        // or stores one.
        ConfigReportEngine = new ConfigReportEngine(CurrentUser, configuration, GetDestination(configuration));
        ConfigReportEngine.Parameters.MergeReportParameters(parameters);
        Configuration = configuration;

        // The options dialog is skipped when the report server supplies parameter options, and the
        // report then runs with unsatisfied parameters.
        if (!ConfigReportEngine.Parameters.IsRequiredParametersSatisfied && !ServerApplication.ReportsConfig.Config.UseReportServerForParameterOptions)
        {
          result = CallChildApplet("Welririx.Core.ReportManagement.ReportOptionsApplet", new EventDelegate(OnReportOptions_Closed), ConfigReportEngine.Parameters);
        }
        else
        {
          result = ProcessReport();
        }
      }
      return result;
    }

    private Destinations GetDestination(ReportConfigElement configuration)
    {
      string deliveryMethod = configuration.EmailDeliveryMethod;
      if (String.IsNullOrEmpty(deliveryMethod))
      {
        deliveryMethod = "None";
      }
      ReportEmailDeliveryMethod emailDelivery = Welririx.Core.Configuration.EnumerationUtil.GetValue<ReportEmailDeliveryMethod>(deliveryMethod);
      if (emailDelivery != ReportEmailDeliveryMethod.None)
      {
        // Any delivery method other than None sends the report to export and email, never to the
        // viewer.
        return Destinations.Export;
      }
      else
      {
        return Destinations.Viewer;
      }
    }

    private Result VerifyReportAccess(int accessId)
    {
      Result result = Result.Success;
      // An accessId of 0 means no restriction. Without a current user, access is denied.
      if (accessId != 0)
      {
        if (CurrentUser == null || !CurrentUser.HasAccess(accessId))
          result = new Result(this, 32025, ResultSeverity.Error, LoadLocalString("ReportAccessDenied", accessId.ToString()));
      }
      return result;
    }

    private Result ProcessReport()
    {
      Result result = Result.Success;
      // This must run before Destination is read, since ApplyReportSettings works on the engine's
      // settings.
      ConfigReportEngine.ApplyReportSettings();
      if (ConfigReportEngine.Destination == Destinations.Viewer)
      {
        result = ViewReport();
      }
      else
      {
        result = ExportAndEmailReport();
      }

      return result;
    }

    private Result ViewReport()
    {
      // The viewer page gets the parent's instance id so it can reach the engine stored in this
      // applet's session.
      string parentAppletId = ((Context)VContext).InstanceId;
      string monikerName = ((Context)VContext).Moniker.MonikerName;
      string monikerPage = Page.ViewId;
      string url = string.Format("Core/ReportManagementApplet/ReportViewer.aspx?parentAppletId={0}&parentMoniker={1}&parentViewId={2}", parentAppletId, monikerName, monikerPage);
      return Page.AddCommand(new CmdOpenNonWelririxWindow(url, 900, 700, false, false));
    }

    private Result ExportAndEmailReport()
    {
      Result result = Result.Success;
      try
      {
        if (ConfigReportEngine.IsReportParametersSatisfied)
        {
          result = VerifyExportAndEmailProperties();
          if (result.IsSuccess)
          {
            // The exported file is owned by the email applet from here on and is deleted in
            // OnEmailReport_Closed.
            string path = ConfigReportEngine.ExportToFile();

            result = CallChildApplet("Welririx.Core.ReportManagement.EmailReportApplet", new EventDelegate(OnEmailReport_Closed), ((Context)VContext).InstanceId, path);
          }
        }
        else
        {
          result = new Result(-1, ResultSeverity.Error, LoadLocalString("ReportExportParametersNotMet"));
        }
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }
      return result;
    }

    private Result VerifyExportAndEmailProperties()
    {
      Result result = IsExportDirectoryExist();
      result = IsExportDirectoryExist();
      if (result.IsSuccess)
      {
        result = IsExportDirectoryWritable();
      }

      if (result.IsSuccess)
      {
        result = IsEmailConfigurationSet();
      }
      if (result.IsSuccess)
      {
        result = IsReportOutputSet();
      }

      return result;
    }

    private Result IsExportDirectoryExist()
    {
      Result result = Result.Success;
      try
      {
        string exportDirectory = ServerApplication.ReportsConfig.Config.ReportFileExportPath;
        if (!Directory.Exists(exportDirectory))
        {
          // A path starting with a backslash, such as a UNC share, may report as missing because
          // of permissions. It is only logged, and the write test decides.
          if (!exportDirectory.StartsWith(@"\"))
          {
            result = new Result(34051, ResultSeverity.Warning, LoadLocalString("ExportDirectoryNotFound", exportDirectory));
          }
          else
          {
            ServerApplication.LogEntry(ResultSeverity.Information, LoadLocalString("ExportDirectoryNotFound", exportDirectory));
          }
        }
      }
      catch (Exception ex)
      {
        result = new Result(34051, ResultSeverity.Error, ex);
      }
      return result;
    }

    private Result IsExportDirectoryWritable()
    {
      Result result = Result.Success;
      StreamWriter stream = null;
      try
      {
        string exportDirectory = ServerApplication.ReportsConfig.Config.ReportFileExportPath;
        // A GUID in the file name keeps concurrent tests from colliding.
        string file = Path.Combine(exportDirectory, String.Format("export_writetest_{0}.txt", Guid.NewGuid()));

        stream = new StreamWriter(file);
        stream.WriteLine("Welririx8 testing write access for report exporting.");
        stream.Close();

        if (File.Exists(file))
        {
          File.Delete(file);
        }
      }
      catch (Exception ex)
      {
        result = new Result(32045, ResultSeverity.Error, ex);
      }
      finally
      {
        if (stream != null)
          stream.Dispose();
      }
      return result;
    }

    private Result IsEmailConfigurationSet()
    {
      Result result = Result.Success;
      try
      {
        Welririx8ConfigElement config = ServerApplication.SysConfig.Config;
        if (config.Email == null || String.IsNullOrEmpty(config.Email.SmtpServer) || String.IsNullOrEmpty(config.Email.FromAddress))
        {
          result = new Result(32042, ResultSeverity.Warning, LoadLocalString("SmtpNotConfigured"));
        }
      }
      catch (Exception ex)
      {
        result = new Result(32042, ResultSeverity.Error, ex);
      }
      return result;
    }

    private Result IsReportOutputSet()
    {
      // Configuration must already be set, which InitiateReportProcess does before ProcessReport.
      if (String.IsNullOrEmpty(Configuration.ReportOutput))
      {
        return new Result(-1, ResultSeverity.Warning, LoadLocalString("ReportOutputNotSet"));
      }
      return Result.Success;
    }

    private Result CleanUpReportApplet()
    {
      Result result = Result.Success;
      try
      {
        // The engine is disposed before CleanUp clears the state that holds it.
        if(ConfigReportEngine != null)
          ConfigReportEngine.Dispose();

        result = CleanUp();
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }
      return result;
    }

    /// <see cref="Welririx.UI.Web.VisualApplet.CleanUpStateSettings()" />
    protected override void CleanUpStateSettings()
    {
      // The base cleanup runs before this applet's keys are cleared, the opposite of the order in
      // EmailReportApplet.
      base.CleanUpStateSettings();
      
      ClearStateValue(ConfigReportEngineStateId);
      ClearStateValue(ReportOptionsReturnStateId);
      ClearStateValue(ConfigurationStateId);
      ClearStateValue(EmailRecipientStateId);
    }
  }

  #endregion
}
