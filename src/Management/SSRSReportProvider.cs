using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Reporting.WebForms;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.Report.Management.ReportProviderInterfaces.Derived;

namespace Welririx.Core.Report.Management.ReportProviders
{
  /// <summary>
  /// Reports on an SSRS report server, shown in the ReportViewer control of SSRSViewer.aspx.
  /// </summary>
  public class SSRSReportProvider : IEmbeddedViewReportProvider<ReportViewer>, IDisposable
  {
    private static readonly Dictionary<ParameterDataType, Type> parameterTypes = new Dictionary<ParameterDataType, Type>
    {
      { ParameterDataType.Boolean, typeof(bool) },
      { ParameterDataType.DateTime, typeof(DateTime) },
      { ParameterDataType.Integer, typeof(int) },
      { ParameterDataType.Float, typeof(float) },
      { ParameterDataType.String, typeof(String) }
    };

    /// <see cref="Welririx.Core.Report.Management.ReportProviderInterfaces.Core.IViewReportProvider.ViewerUrl"/>
    public string ViewerUrl
    {
      get
      {
        return "Core/ReportManagementApplet/ReportProviderViewers/SSRSViewer.aspx";
      }
    }

    /// <see cref="Welririx.Core.Report.Management.ReportProviderInterfaces.Derived.IEmbeddedViewReportProvider{T}.PhysicalReport"/>
    public ReportViewer PhysicalReport { get; private set; }

    public SSRSReportProvider(ReportConfigElement configuration)
    {
      PhysicalReport = new ReportViewer();
      PhysicalReport.ProcessingMode = ProcessingMode.Remote;
      PhysicalReport.ServerReport.ReportServerUrl = new Uri(ServerApplication.ReportsConfig.Config.ReportServerUrl);
      PhysicalReport.ServerReport.ReportPath = configuration.Path;
    }

    /// <summary>
    /// The report's parameter definitions. A report the server cannot give is logged and has none,
    /// so that the viewer shows the server's error.
    /// </summary>
    public ReportParameterCollection GetParameters()
    {
      ReportParameterCollection parameters = new ReportParameterCollection();
      try
      {
        foreach (ReportParameterInfo info in PhysicalReport.ServerReport.GetParameters())
        {
          ReportParameter parameter = new ReportParameter(info.Name);
          parameter.DisplayName = info.Prompt;
          parameter.Type = parameterTypes[info.DataType];
          parameter.IsRequired = !info.Nullable;
          parameters.Add(parameter);
        }
      }
      catch (InvalidOperationException ex)
      {
        ServerApplication.LogEntry(ResultSeverity.Warning, ex.Message);
      }
      return parameters;
    }

    /// <summary>
    /// Sets the parameters that have values on the server report.
    /// </summary>
    public void SetParameters(ReportParameterCollection parameters)
    {
      PhysicalReport.ServerReport.SetParameters(parameters.Where(item => item.Values.Count > 0).Select(item => new Microsoft.Reporting.WebForms.ReportParameter(item.ParameterName, item.ToStringArray(), false)));
    }

    /// <summary>
    /// Renders the report in the given format (HTML4.0, CSV, ...).
    /// </summary>
    public byte[] Export(string format, out string fileNameExtension)
    {
      fileNameExtension = format.StartsWith("HTML", StringComparison.OrdinalIgnoreCase) ? "htm" : format.ToLowerInvariant();
      return PhysicalReport.ServerReport.Render(format);
    }

    public void Dispose()
    {
      PhysicalReport.Dispose();
    }
  }
}
