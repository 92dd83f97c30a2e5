namespace Welririx.Core.Report.Management.ReportProviderInterfaces.Core
{
  /// <summary>
  /// A report provider whose reports are shown in a viewer page of its own.
  /// </summary>
  public interface IViewReportProvider
  {
    /// <summary>
    /// Application-relative URL of the provider's viewer page.
    /// </summary>
    string ViewerUrl { get; }
  }

  /// <summary>
  /// A provider's viewer page.
  /// </summary>
  public interface IReportProviderViewer
  {
  }
}

namespace Welririx.Core.Report.Management.ReportProviderInterfaces.Derived
{
  using Welririx.Core.Report.Management.ReportProviderInterfaces.Core;

  /// <summary>
  /// A view provider whose report is an object of type T that the viewer page embeds.
  /// </summary>
  public interface IEmbeddedViewReportProvider<T> : IViewReportProvider
  {
    /// <summary>
    /// The report, set up with its server and path.
    /// </summary>
    T PhysicalReport { get; }
  }
}
