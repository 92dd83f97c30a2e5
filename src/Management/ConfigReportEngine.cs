using System;
using System.IO;

using Welririx.UI.Web;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.Report.Management.Data;
using Welririx.Core.Report.Management.ReportProviderInterfaces.Core;
using Welririx.Core.Report.Management.ReportProviders;

namespace Welririx.Core.Report.Management
{
  /// <summary>
  /// Report engine for one configured report: its provider, its parameters (first the report's own
  /// definitions, then the values merged in) and where the report goes.
  /// </summary>
  public class ConfigReportEngine : IDisposable
  {
    private readonly SSRSReportProvider reportProvider;

    /// <summary>
    /// Report parameters.
    /// </summary>
    public ReportParameterCollection Parameters { get; private set; }

    /// <summary>
    /// Report configuration element.
    /// </summary>
    public ReportConfigElement Configuration { get; private set; }

    /// <summary>
    /// Viewer or export.
    /// </summary>
    public Destinations Destination { get; private set; }

    /// <summary>
    /// Provider that views and exports the report.
    /// </summary>
    public IViewReportProvider ReportProvider
    {
      get
      {
        return reportProvider;
      }
    }

    /// <summary>
    /// True when every required parameter has a value.
    /// </summary>
    public bool IsReportParametersSatisfied
    {
      get
      {
        return Parameters.IsRequiredParametersSatisfied;
      }
    }

    public ConfigReportEngine(User user, ReportConfigElement configuration, Destinations destination)
    {
      Configuration = configuration;
      Destination = destination;
      reportProvider = new SSRSReportProvider(configuration);
      Parameters = reportProvider.GetParameters();
    }

    /// <summary>
    /// Hands the parameter values to the provider's report.
    /// </summary>
    public void ApplyReportSettings()
    {
      reportProvider.SetParameters(Parameters);
    }

    /// <summary>
    /// Renders the report in its ReportOutput format into the export folder.
    /// </summary>
    /// <returns>Path of the exported file.</returns>
    public string ExportToFile()
    {
      string extension;
      byte[] content = reportProvider.Export(Configuration.ReportOutput, out extension);
      string path = Path.Combine(ServerApplication.ReportsConfig.Config.ReportFileExportPath, String.Format("{0}_{1:yyyyMMddHHmmssfff}.{2}", Configuration.Id, DateTime.Now, extension));
      File.WriteAllBytes(path, content);
      return path;
    }

    public void Dispose()
    {
      reportProvider.Dispose();
    }
  }
}
