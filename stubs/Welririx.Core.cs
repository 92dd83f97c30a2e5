// Stand-in for the Welririx framework's core (Result, ServerApplication, EMail, EnumerationUtil and
// the reports and system settings), which the host application provides. Settings are read from
// the XML files in the folder that the "WelririxSettings" app setting names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Xml.Serialization;
using Welririx.Core.ConfigurationNew.Derived.Reports;
using Welririx.Core.ConfigurationNew.Derived.Welririx8;

namespace Welririx.Core
{
  public enum ResultSeverity { Success, Information, Warning, Error }

  public class Result
  {
    public static Result Success { get { return new Result(0, ResultSeverity.Success, ""); } }

    public long Code { get; private set; }
    public ResultSeverity Severity { get; private set; }
    public string Message { get; private set; }

    public bool IsSuccess { get { return Code == 0; } }

    public Result(long code, ResultSeverity severity, string message)
    {
      Code = code;
      Severity = severity;
      Message = message;
    }

    /// <summary>A ResultException keeps the code of the result it carries.</summary>
    public Result(long code, ResultSeverity severity, Exception exception)
      : this(exception is ResultException ? ((ResultException)exception).Result.Code : code, severity, exception.Message)
    {
      ServerApplication.LogEntry(severity, exception.ToString());
    }

    public Result(object source, long code, ResultSeverity severity, string message)
      : this(code, severity, message)
    {
    }
  }

  public class ResultException : Exception
  {
    public Result Result { get; private set; }

    public ResultException(Result result) : base(result.Message)
    {
      Result = result;
    }
  }

  public class ConfigFile<T> where T : class
  {
    private readonly string fileName;
    private T config;

    public ConfigFile(string fileName)
    {
      this.fileName = fileName;
    }

    /// <summary>Read on first use; settable so that a test can change it.</summary>
    public T Config
    {
      get
      {
        if (config == null)
        {
          string folder = ConfigurationManager.AppSettings["WelririxSettings"] ?? "Settings";
          using (Stream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, fileName)))
            config = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
        return config;
      }
      set { config = value; }
    }
  }

  public static class ServerApplication
  {
    public static readonly ConfigFile<ReportsConfigElement> ReportsConfig = new ConfigFile<ReportsConfigElement>("Reports.config");
    public static readonly ConfigFile<Welririx8ConfigElement> SysConfig = new ConfigFile<Welririx8ConfigElement>("Welririx8.config");

    public static void LogEntry(ResultSeverity severity, string message)
    {
      Console.Error.WriteLine("{0:s} {1}: {2}", DateTime.Now, severity, message);
    }
  }

  public class EMail
  {
    public MailMessage Message { get; private set; }

    public AttachmentCollection Attachments { get { return Message.Attachments; } }

    public EMail()
    {
      Message = new MailMessage();
    }

    public void SendMail()
    {
      EmailConfigElement email = ServerApplication.SysConfig.Config.Email;
      using (SmtpClient client = new SmtpClient(email.SmtpServer, email.SmtpPort))
        client.Send(Message);
    }
  }
}

namespace Welririx.Core.Configuration
{
  public static class EnumerationUtil
  {
    public static T GetValue<T>(string value)
    {
      return (T)Enum.Parse(typeof(T), value, true);
    }
  }
}

namespace Welririx.Core.ConfigurationNew.Derived.Welririx8
{
  [XmlRoot("Welririx8")]
  public class Welririx8ConfigElement
  {
    public EmailConfigElement Email { get; set; }

    /// <summary>The signed-in user; sign-in itself is the host's and is not rebuilt.</summary>
    public Welririx.UI.Web.User SignedInUser { get; set; }
  }

  public class EmailConfigElement
  {
    [XmlAttribute] public string SmtpServer { get; set; }
    [XmlAttribute] public int SmtpPort { get; set; }
    [XmlAttribute] public string FromAddress { get; set; }
  }
}

namespace Welririx.Core.ConfigurationNew.Derived.Reports
{
  public enum ReportEmailDeliveryMethod { None, Attachment, AttachmentWithMessage }

  [XmlRoot("Reports")]
  public class ReportsConfigElement
  {
    [XmlAttribute] public string ReportFileExportPath { get; set; }
    [XmlAttribute] public bool UseReportServerForParameterOptions { get; set; }
    [XmlAttribute] public string ReportServerUrl { get; set; }

    public PageConfigElement Dashboard { get; set; }
    public PageConfigElement General { get; set; }
    [XmlElement("Page")] public List<PageConfigElement> Pages { get; set; } = new List<PageConfigElement>();

    public PageConfigElement GetDashboardReports() { return Dashboard; }

    public PageConfigElement GetGeneralReports() { return General; }

    public PageConfigElement GetPage(string appletMoniker, string page)
    {
      return Pages.First(item => item.Moniker == appletMoniker && item.Name == page);
    }
  }

  public class PageConfigElement
  {
    [XmlAttribute] public string Moniker { get; set; }
    [XmlAttribute] public string Name { get; set; }
    [XmlElement("Report")] public List<ReportConfigElement> Reports { get; set; } = new List<ReportConfigElement>();

    public ReportConfigElement GetReport(string reportId)
    {
      ReportConfigElement report = Reports.Find(item => item.Id == reportId);
      if (report == null)
        throw new ArgumentException(String.Format("Report '{0}' is not configured.", reportId));
      return report;
    }
  }

  public class ReportConfigElement
  {
    [XmlAttribute] public string Id { get; set; }
    [XmlAttribute] public int AccessId { get; set; }
    [XmlAttribute] public string Path { get; set; }
    [XmlAttribute] public string DisplayText { get; set; }
    [XmlAttribute] public string ReportOutput { get; set; }
    [XmlAttribute] public string EmailDeliveryMethod { get; set; }
    [XmlAttribute] public string EmailComponent { get; set; }
    [XmlAttribute] public bool IsForLookupOnly { get; set; }
    [XmlElement("ComponentParameter")] public List<ComponentParameterConfigElement> ComponentParameters { get; set; } = new List<ComponentParameterConfigElement>();
    [XmlElement("StaticQueryParameter")] public List<StaticQueryParameterConfigElement> StaticQueryParameters { get; set; } = new List<StaticQueryParameterConfigElement>();
    [XmlElement("UserPromptParameter")] public List<UserPromptParameterConfigElement> UserOptionParameters { get; set; } = new List<UserPromptParameterConfigElement>();
  }

  public class ComponentParameterConfigElement
  {
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public string ComponentListId { get; set; }
  }

  public class StaticQueryParameterConfigElement
  {
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public string Value { get; set; }
  }

  public class UserPromptParameterConfigElement
  {
    [XmlAttribute] public string Name { get; set; }
    [XmlAttribute] public string UserPrompt { get; set; }
  }
}
