using System.Collections;
using System.IO;

namespace Welririx.Core.Report.Management.Common
{
  /// <summary>
  /// Conversions to report types.
  /// </summary>
  public static class Convert
  {
    /// <summary>
    /// One satisfied parameter per entry, named by its key; null gives an empty collection.
    /// </summary>
    public static ReportParameterCollection ConvertParametersToReportParameters(IDictionary parameters)
    {
      ReportParameterCollection reportParameters = new ReportParameterCollection();
      if (parameters != null)
      {
        foreach (DictionaryEntry entry in parameters)
        {
          string name = System.Convert.ToString(entry.Key);
          reportParameters.Add(new ReportParameter(name));
          reportParameters.Set(name, entry.Value);
        }
      }
      return reportParameters;
    }
  }

  /// <summary>
  /// File access for exported reports.
  /// </summary>
  public static class IO
  {
    /// <summary>
    /// The text of the file.
    /// </summary>
    public static string GetFile(string path)
    {
      return File.ReadAllText(path);
    }
  }
}

namespace Welririx.Core.Report.Management.Data
{
  /// <summary>
  /// Where a report goes: the viewer window, or export and email.
  /// </summary>
  public enum Destinations
  {
    Viewer,
    Export
  }
}
