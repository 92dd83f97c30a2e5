using Welririx.Core.Report.Management;
using Welririx.Core.Report.Management.ReportProviderInterfaces.Derived;
using Welririx.Core.Report.Management.ReportProviders;
using Welririx.UI.Web;
using Microsoft.Reporting.WebForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Welririx.Core.ReportManagement.ReportProviderViewers
{
    /// <summary>
    /// ssrs viewer code behind
    /// </summary>
    public partial class SSRSViewer : System.Web.UI.Page, Core.Report.Management.ReportProviderInterfaces.Core.IReportProviderViewer
    {
        /// <summary>
        /// Matches messages that mention keyword, supported and version in that order, with the
        /// first letter of each case-insensitive.
        /// </summary>
        private const string isDPEHandlingVersionRegexExpression = "^.*[Kk]eyword.*[Ss]upported.*[Vv]ersion.*";
        private static Regex _isDPEHandlingVersionRegex = new Regex(isDPEHandlingVersionRegexExpression, RegexOptions.Compiled);

        /// <summary>
        /// Method that will be called when report viewer page is loaded 
        /// Method to initialize the controls in the web application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // parentAppletId selects the session entry for this applet, so several report applets
            // can run in the same session.
            string parentAppletId = Request.QueryString["parentAppletId"];

            ConfigReportEngine configReportEngine = SessionUtils.GetSessionValue<ConfigReportEngine>(parentAppletId, ReportManagementApplet.ConfigReportEngineStateId);
            var reportProvider = configReportEngine.ReportProvider as IEmbeddedViewReportProvider<Microsoft.Reporting.WebForms.ReportViewer>;

            ssrsReportViewerControl.ServerReport.ReportServerUrl = reportProvider.PhysicalReport.ServerReport.ReportServerUrl;
            ssrsReportViewerControl.ServerReport.ReportPath = reportProvider.PhysicalReport.ServerReport.ReportPath;
            ssrsReportViewerControl.ServerReport.ReportServerCredentials = reportProvider.PhysicalReport.ServerReport.ReportServerCredentials;
            ssrsReportViewerControl.ProcessingMode = Microsoft.Reporting.WebForms.ProcessingMode.Remote;
            ssrsReportViewerControl.ServerReport.DisplayName = configReportEngine.Configuration.DisplayText;


            // The handler is attached on every request, postbacks included, because event wiring
            // isn't kept between requests.
            ssrsReportViewerControl.ReportError += new ReportErrorEventHandler(reportViewer_ReportError);

            // If page is loaded first time then only assign the parameters, if not we donot need to overwrite the existing parameters in state
            if (!IsPostBack)
            {
                IList<Microsoft.Reporting.WebForms.ReportParameter> ssrsParameters = new List<Microsoft.Reporting.WebForms.ReportParameter>();
                foreach (Welririx.Core.Report.Management.ReportParameter parameter in configReportEngine.Parameters)
                {
                    // Only parameters that have values are sent. Empty ones are left to the server
                    // report.
                    if (parameter.Values.Count > 0)
                    {
                        ssrsParameters.Add(new Microsoft.Reporting.WebForms.ReportParameter(parameter.ParameterName, parameter.ToStringArray(), false));
                    }
                }

                // set report parameters
                ssrsReportViewerControl.ServerReport.SetParameters(ssrsParameters);
            }
        }

        /// <summary>
        /// Event to display the error with in the SSRSviewer
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="e">Arguments for the event</param>
        private void reportViewer_ReportError(object sender, ReportErrorEventArgs e)
        {
            errorPanel.Style["display"] = "block";
            ssrsReportViewerControl.Style["display"] = "none";

            // The error panel is shown and the viewer hidden even when there is no exception, but
            // message text and logging happen only when one exists.
            if (e.Exception != null)
            {
                SSRSServicesProxy proxyService = new SSRSServicesProxy();  
                bool isRemoteErrorModeEnabled = proxyService.EnableRemoteErrors;  

                //hide all message sections
                genericErrorMessage.Style["display"] = "none";
                specificErrorMessage.Style["display"] = "none";
                dpeNotHandlingVersionMessage.Style["display"] = "none";  

                // With remote errors disabled, only the generic message is shown, so server
                // details don't reach the browser.
                if (!isRemoteErrorModeEnabled)
                {
                    genericErrorMessage.Style["display"] = "block";
                }
                else
                {
                    if(!IsDPEHandlingVersion(e.Exception))
                    {
                        //we show a hardcoded message with what version of DPE is required
                        dpeNotHandlingVersionMessage.Style["display"] = "block";  
                    }
                    else
                    {
                        specificErrorMessage.Style["display"] = "block";
                        IList<string> messages = new List<string>();
                        Exception currentException = e.Exception;
                        while (currentException != null)
                        {
                            // Each message in the inner-exception chain ends with exactly one
                            // period before joining. Example: "Failed." and "Timeout" become
                            // "Failed. Timeout."
                            messages.Add(currentException.Message.Trim().TrimEnd('.') + "."); 
                            currentException = currentException.InnerException;
                        }  

                        errorMessage.InnerText = (string.Join(" ", messages.ToArray())); 
                    }
                }

                ServerApplication.LogEntry(ResultSeverity.Error, "Error while rendering report. Msg: " + e.Exception.ToString());
            }
        }

        /// <summary>
        /// This methods checks if rude exception or one of his inner exceptions is specific for not 
        /// handling the versions of DPE 
        /// </summary>
        /// <param name="e">The report exception</param>
        /// <returns>True if DPE is handling the version passed in config, otherwise false</returns>  
        private bool IsDPEHandlingVersion(Exception e) 
        { 
            // Returns false as soon as any message in the chain matches the version regex, and
            // true for a null exception or when nothing matches.
            bool result = true; 
            Exception currentException = e; 
            while (currentException != null) 
            { 
                if (_isDPEHandlingVersionRegex.IsMatch(currentException.Message)) 
                { 
                    result = false; 
                    break; 
                } 

                currentException = currentException.InnerException; 
            }  

            return result; 
        } 
    }
}
