// Stand-in for the ReportViewer WebForms control and the SSRS report server behind it (not served
// here). The "server" is a folder of plain report definitions (ReportServer/ beside this file)
// read from ReportServerUrl + ReportPath + ".xml": the parameters and an HTML body in which
// {Name} stands for a parameter's values. It renders HTML (HTML4.0) and CSV.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.Reporting.WebForms
{
  public enum ProcessingMode { Local, Remote }

  public enum ParameterDataType { Boolean, DateTime, Integer, Float, String }

  public interface IReportServerCredentials
  {
  }

  public class ReportParameter
  {
    public string Name { get; private set; }
    public string[] Values { get; private set; }

    /// <summary>
    /// The visible argument is dropped here, unlike the library's ReportParameter, which keeps it
    /// in its Visible property.
    /// </summary>
    public ReportParameter(string name, string[] values, bool visible)
    {
      Name = name;
      Values = values;
    }
  }

  public class ReportParameterInfo
  {
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public ParameterDataType DataType { get; set; }
    [XmlAttribute] public string Prompt { get; set; }
    [XmlAttribute] public bool Nullable { get; set; }
  }

  public class ReportParameterInfoCollection : List<ReportParameterInfo>
  {
  }

  [XmlRoot("Report")]
  public class ReportDefinition
  {
    [XmlElement("Parameter")] public ReportParameterInfoCollection Parameters { get; set; }
    public string Body { get; set; }
  }

  public class ReportErrorEventArgs : EventArgs
  {
    public Exception Exception { get; private set; }

    public ReportErrorEventArgs(Exception exception)
    {
      Exception = exception;
    }
  }

  public delegate void ReportErrorEventHandler(object sender, ReportErrorEventArgs e);

  public class ServerReport
  {
    private readonly List<ReportParameter> parameters = new List<ReportParameter>();

    public Uri ReportServerUrl { get; set; }
    public string ReportPath { get; set; }
    /// <summary>
    /// Never read in this stub, while the library uses these credentials to authenticate to the
    /// report server.
    /// </summary>
    public IReportServerCredentials ReportServerCredentials { get; set; }
    public string DisplayName { get; set; }

    public void SetParameters(IEnumerable<ReportParameter> values)
    {
      foreach (ReportParameter value in values)
      {
        parameters.RemoveAll(item => item.Name == value.Name);
        parameters.Add(value);
      }
    }

    public ReportParameterInfoCollection GetParameters()
    {
      return Load().Parameters;
    }

    /// <summary>
    /// Renders only HTML and CSV and throws NotSupportedException for any other format, whereas the
    /// library also renders formats such as PDF, Excel and Word.
    /// </summary>
    public byte[] Render(string format)
    {
      ReportDefinition report = Load();
      Dictionary<string, string> values = new Dictionary<string, string>();
      foreach (ReportParameterInfo info in report.Parameters)
      {
        ReportParameter parameter = parameters.Find(item => item.Name == info.Name);
        if (!info.Nullable && (parameter == null || parameter.Values.Length == 0))
          throw new InvalidOperationException(String.Format("The '{0}' parameter is missing a value.", info.Name));
        values[info.Name] = parameter == null ? "" : String.Join(", ", parameter.Values);
      }

      string text;
      if (format.StartsWith("HTML", StringComparison.OrdinalIgnoreCase))
        text = values.Aggregate(report.Body, (body, value) => body.Replace("{" + value.Key + "}", HttpUtility.HtmlEncode(value.Value)));
      else if (format.Equals("CSV", StringComparison.OrdinalIgnoreCase))
        text = String.Join(",", values.Keys) + "\r\n" + String.Join(",", values.Values.Select(value => "\"" + value.Replace("\"", "\"\"") + "\"")) + "\r\n";
      else
        throw new NotSupportedException(String.Format("The rendering format '{0}' is not supported.", format));
      return Encoding.UTF8.GetBytes(text);
    }

    private ReportDefinition Load()
    {
      try
      {
        using (XmlReader reader = XmlReader.Create(ReportServerUrl.AbsoluteUri.TrimEnd('/') + ReportPath + ".xml"))
          return (ReportDefinition)new XmlSerializer(typeof(ReportDefinition)).Deserialize(reader);
      }
      catch (Exception ex) when (ex is WebException || ex is IOException)
      {
        throw new InvalidOperationException(String.Format("The item '{0}' cannot be found.", ReportPath), ex);
      }
    }
  }

  public class ReportViewer : WebControl
  {
    private string html;

    public ServerReport ServerReport { get; private set; }
    /// <summary>
    /// Not read by this stub, which always works from ServerReport, whereas the library's Local
    /// mode processes a LocalReport instead.
    /// </summary>
    public ProcessingMode ProcessingMode { get; set; }

    public event ReportErrorEventHandler ReportError;

    public ReportViewer() : base(HtmlTextWriterTag.Div)
    {
      ServerReport = new ServerReport();
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      try
      {
        html = Encoding.UTF8.GetString(ServerReport.Render("HTML4.0"));
      }
      catch (Exception ex)
      {
        // With no handler the error is swallowed and the viewer renders nothing, whereas the
        // library's viewer shows the error message when the event is not handled.
        if (ReportError != null)
          ReportError(this, new ReportErrorEventArgs(ex));
      }
    }

    protected override void RenderContents(HtmlTextWriter writer)
    {
      writer.Write(html);
    }
  }
}

namespace Welririx.Core.Report.Management.ReportProviders
{
  /// <summary>Proxy to the report server's settings (ServerSettings.xml on the server stand-in).</summary>
  public class SSRSServicesProxy
  {
    public bool EnableRemoteErrors
    {
      get
      {
        XmlDocument settings = new XmlDocument();
        settings.Load(Welririx.Core.ServerApplication.ReportsConfig.Config.ReportServerUrl.TrimEnd('/') + "/ServerSettings.xml");
        return settings.DocumentElement.GetAttribute("EnableRemoteErrors") == "true";
      }
    }
  }
}
