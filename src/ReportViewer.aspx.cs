using Welririx.Core.Report.Management;
using Welririx.Core.Report.Management.ReportProviderInterfaces.Core;
using Welririx.UI.Web;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Welririx.Core.ReportManagement
{
    /// <summary>
    /// report viewer page that is common to all providers - home page for report wrapper
    /// </summary>
    public partial class ReportViewer : System.Web.UI.Page
    {
        /// <summary>
        /// Method that will be called when report wrapper is loaded 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {            
            if (!IsPostBack)
            {
                var parentAppletId = Request.QueryString["parentAppletId"];
                // set parameters in hidden fields that are used in provider viewer just to keep them throughout the process
                parentAppletIdHidden.Value = parentAppletId;
                parentMonikerHidden.Value = Request.QueryString["parentMoniker"];
                parentViewIdHidden.Value = Request.QueryString["parentViewId"];

                // The frame source is set only on the first load, and postbacks keep the existing
                // frame.
                reportViewerFrame.Attributes["src"] = GetReportProviderViewerUrl(parentAppletId);
            }
        }

        private string GetReportProviderViewerUrl(string parentAppletId)
        {
            var configReportEngine = SessionUtils.GetSessionValue<ConfigReportEngine>(parentAppletId, ReportManagementApplet.ConfigReportEngineStateId);
            var reportProvider = configReportEngine.ReportProvider as IViewReportProvider;

            // The leading slashes are trimmed and the application path's trailing slash removed,
            // so the joined URL has exactly one slash. Example: "/app/" and "/v.aspx" become
            // "/app/v.aspx".
            var viewerUrl = reportProvider.ViewerUrl.TrimStart('/');
            viewerUrl = Request.ApplicationPath.TrimEnd('/') + "/" + viewerUrl;
            var separator = "?";
            // "&" is used when the viewer URL already has a query string, so parentAppletId is
            // added to it rather than starting a second "?".
            if(viewerUrl.IndexOf("?") > -1)
            {
                separator = "&";
            }

            // pass parameter so that having more than one provider applet works properly
            viewerUrl += string.Format("{0}{1}={2}", separator, "parentAppletId", parentAppletId);

            return viewerUrl;
        }
    }
}
