using System;
using System.Net.Mail;
using System.IO;

using Welririx.Core.Report.Management;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.ConfigurationNew.Derived.Reports;

namespace Welririx.Core.ReportManagement
{
	/// <summary>
	/// Implement email report applet.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Subject 
  /// : <_db ID="ProductName">&lt;Report Name&gt;</_db> _ <_db ID="RS0026">&lt;Report Output&gt;</_db> Report - 
  /// <_db ID="ProductName">&lt;Date&gt;</_db>(<_db ID="ProductName">&lt;Time&gt;</_db>) </para>
  /// 
  /// <para>
  /// Message Body
  /// <list type="bullet">
  /// <item>
  /// Report recipients can be separated by a semi colon or comma
  /// </item>
  /// 
  /// <item>
  /// Default file to email is the exported report and exporting format is HTML
  /// </item>
  /// 
  /// <item>
  /// If email is successful, delete exported file
  /// </item>
  /// </list>  
  ///</para>
  /// 
  /// </remarks>
	public class EmailReportApplet : ChildVisualApplet
	{

    #region state variables

    /// <summary>
    /// State keys are scoped to this applet. ParentAppletIdStateId has no reader or writer in this
    /// class.
    /// </summary>
    private const string ParentAppletIdStateId = "ParentAppletId";
    private const string ExportPathStateId = "ExportPath";
    private const string DeliveryMethodStateId = "DeliveryMethod";

    #endregion


    /// <summary>
    /// Report export file path
    /// </summary>
    public string ExportPath
    {
      get
      {
        return GetStateValue<string>(ExportPathStateId);
      }
    }

    /// <summary>
    /// Report delivery method.
    /// </summary>
    public ReportEmailDeliveryMethod DeliveryMethod
    {
      get
      {
        return GetStateValue<ReportEmailDeliveryMethod>(DeliveryMethodStateId);
      }
      set
      {
        SaveStateValue(DeliveryMethodStateId, value);
      }
    }

    /// <see cref="Welririx.UI.Web.VisualApplet.PageUrl"/>
    protected override string PageUrl
    {
      get
      {
        return PagePath + "/EmailReport.aspx";
      }
    }

    /// <summary>
    /// Initialize the view.
    /// </summary>
    /// <param name="parentAppletId">
    /// Parent applet id
    /// </param>
    /// <param name="exportPath">
    /// Exported report file path.
    /// </param>
    /// <returns>
    /// Success <br/>
    /// Error <see cref="ResultException" />
    /// </returns>
    public Result InitView(string parentAppletId, string exportPath)
    {
      Result result = Result.Success;
      try
      {

        // The path is saved before the engine lookup, so even if InitView fails, CleanUp still
        // hands the path back to the parent, which deletes the file.
        SaveStateValue(ExportPathStateId, exportPath);
        // The engine is read from the parent's session under the key that ReportManagementApplet
        // stores it with. A null result leads to a NullReferenceException, which becomes an Error
        // result.
        ConfigReportEngine configReport = SessionUtils.GetSessionValue<ConfigReportEngine>(parentAppletId, ReportManagementApplet.ConfigReportEngineStateId);
        string deliveryMethod = configReport.Configuration.EmailDeliveryMethod;
        // An empty delivery method in the configuration counts as "None", the same rule that
        // GetDestination uses in the parent.
        deliveryMethod = (!String.IsNullOrEmpty(deliveryMethod) ? deliveryMethod : "None");
        DeliveryMethod = Welririx.Core.Configuration.EnumerationUtil.GetValue<ReportEmailDeliveryMethod>(deliveryMethod);

        // The width and height are 700 and 656 pixels.
        result = this.OpenModalWindow(PageUrl, 700, 656, LoadLocalString("EmailReportTitle"));
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }
      return result;
    }

    /// <see cref="Welririx.UI.Web.VisualApplet.InitialLoad()" />
    protected override Result InitialLoad()
    {
      Result result = Result.Success;

      try
      {
        EditBox emailFrom = FindControl<EditBox>("fromEditBox");
        emailFrom.Text = ServerApplication.SysConfig.Config.Email.FromAddress;

        // The configured method is captured before it can be overridden below, so the
        // AttachmentWithMessage case can still be detected.
        ReportEmailDeliveryMethod deliveryMethod = DeliveryMethod;

        // An ExportPath with no extension gives "", so it counts as non-HTML and is forced to
        // Attachment.
        string fileExtension = Path.GetExtension(ExportPath).ToLower();
        // Only HTML exports can be embedded as the message body. Any other format is sent as an
        // attachment whatever the configuration says.
        if (!fileExtension.EndsWith(".htm") && !fileExtension.EndsWith(".html"))
        {
          DeliveryMethod = ReportEmailDeliveryMethod.Attachment;
        }
        
        if(DeliveryMethod == ReportEmailDeliveryMethod.Attachment)
        {
          // This keeps only the file's name, so "C:\exp\r.pdf" or "/exp/r.pdf" shows as "r.pdf".
          string reportName = ExportPath.Substring(ExportPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
          FindControl<EditBox>("attachmentsEditBox").Text = reportName;
          if (!fileExtension.EndsWith(".htm") && !fileExtension.EndsWith(".html"))
          {
            // The explanatory text is only added when the configuration asked for
            // AttachmentWithMessage. A plain Attachment leaves the body empty.
            if(deliveryMethod == ReportEmailDeliveryMethod.AttachmentWithMessage)
            {
              FindControl<HTMLComments>("messageHtmlComments").Text = LoadLocalString("SendAsAttachmentMessage");
            }
          }
        }
        else
        {
          // Here the HTML export itself becomes the editable message body, and no file is
          // attached.
          FindControl<HTMLComments>("messageHtmlComments").Text = Welririx.Core.Report.Management.Common.IO.GetFile(ExportPath);
          FindControl<EditBox>("attachmentsEditBox").Text = LoadLocalString("AttachmentInMessage");
        }

        // The recipient comes from the parent's EmailRecipient state, which SetEmailRecipient
        // filled from the calling screen.
        FindControl<EditBox>("toEditBox").Text = GetStateValueFromParent<string>(ReportManagementApplet.EmailRecipientStateId);
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }

      return result;
    }

    /// <summary>
    /// Closes Email Report applet.
    /// </summary>
    /// <returns>
    /// Success <br/>
    /// Error <see cref="ResultException" />
    /// </returns>
    public Result closebutton_Click()
    {
      Result result = Result.Success;

      try
      {
        // The export path is passed back so that the parent's OnEmailReport_Closed deletes the
        // file even when nothing was sent.
        result = this.CloseModalView(true, ExportPath);
      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }

      return result;
    }

    /// <summary>
    /// Send email report and close applet.
    /// </summary>
    /// <returns>
    /// Success <br/>
    /// Error <see cref="ResultException" />
    /// </returns>
    public Result sendEmailbutton_Click()
    {
      Result result = Result.Success;
      try
      {

        // The sender is always the configured address, and the From box is only for display.
        string emailFrom = ServerApplication.SysConfig.Config.Email.FromAddress;
        string emailTo = this.GetControlValContaining<string>("toEditBox");
        string emailCc = this.GetControlValContaining<string>("ccEditBox");
        string emailBcc = this.GetControlValContaining<string>("bccEditBox");
        string emailSubject = this.GetControlValContaining<string>("subjectEditBox");
        string emailMessage = this.GetControlValContaining<string>("messageHtmlComments");

        //instantiate an EMail object
        EMail email = new EMail();

        email.Message.From = new System.Net.Mail.MailAddress(emailFrom);
        // Semicolons are turned into commas because MailAddressCollection.Add accepts only
        // comma-separated lists, so "a@x;b@y" becomes "a@x,b@y". An empty To throws, and the error
        // is returned as a Result.
        email.Message.To.Add(emailTo != null ? emailTo.Replace(';', ',') : emailTo);
        if (!String.IsNullOrEmpty(emailCc))
        {
          email.Message.CC.Add(emailCc.Replace(';', ','));
        }
        if (!String.IsNullOrEmpty(emailBcc))
        {
          email.Message.Bcc.Add(emailBcc.Replace(';', ','));
        }
        email.Message.Subject = emailSubject;
        email.Message.Body = emailMessage;
        // Only Attachment attaches the file. In the other case the body already holds the exported
        // HTML.
        if(DeliveryMethod == ReportEmailDeliveryMethod.Attachment)
        {
          email.Message.Attachments.Add(new Attachment(ExportPath));
        }
        // This is set to true in both cases, because an embedded report and the HTML comments
        // editor both produce HTML.
        email.Message.IsBodyHtml = true;

        try
        {
          email.SendMail();
        }
        finally
        {
          // free all resources consumed while sending attachment, also when the send fails
          email.Attachments.Dispose();
        }
        
        // This runs only after a successful send. If the send fails, the dialog stays open for a
        // retry.
        result = this.CloseModalView(true, ExportPath);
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
      ClearStateValue(ExportPathStateId);
      ClearStateValue(DeliveryMethodStateId);
      
      base.CleanUpStateSettings();
    }

    /// <see cref="Welririx.UI.Web.VisualApplet.CleanUp()" />
    public override Result CleanUp()
    {
      // The path is read before the base cleanup clears this applet's state.
      string exportPath = ExportPath;
      Result result = base.CleanUp();
      try
      {
        if (result.IsSuccess)
        {
          // The export path is returned to the parent's callback, which deletes the file. This
          // only happens if the base cleanup succeeded.
          result = CallAppletReturnDelegate(exportPath);
        }

      }
      catch (Exception ex)
      {
        result = new Result(-1, ResultSeverity.Error, ex);
      }

      return result;
    }
	}
}
