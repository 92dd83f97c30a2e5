/*
 * Code-behind for the page that EmailReportApplet opens as its modal window; Page_Load does
 * nothing, so the applet fills and reads these controls by their string IDs.
 */
using System;

using Welririx.UI.Web.Controls;

namespace Welririx.Core.ReportManagement
{
	public class EmailReport : Welririx.UI.Web.Controls.Page
	{
    protected System.Web.UI.HtmlControls.HtmlForm EmailReportForm;

    protected Welririx.UI.Web.Controls.NavigationBar navigationBar;
    protected Welririx.UI.Web.Controls.Button sendEmailButton;
    protected Welririx.UI.Web.Controls.GroupArea recipientsGroupArea;
    /// <summary>
    /// Filled with the configured sender address on first load, yet sending takes that address from
    /// configuration again, not from this box.
    /// </summary>
    protected Welririx.UI.Web.Controls.EditBox fromEditBox;
    protected Welririx.UI.Web.Controls.EditBox toEditBox;
    protected Welririx.UI.Web.Controls.EditBox ccEditBox;
    protected Welririx.UI.Web.Controls.EditBox bccEditBox;
    protected Welririx.UI.Web.Controls.EditBox subjectEditBox;
    protected Welririx.UI.Web.Controls.GroupArea attachmentsGroupArea;
    protected Welririx.UI.Web.Controls.EditBox attachmentsEditBox;
    protected Welririx.UI.Web.Controls.GroupArea messageGroupArea;
    protected Welririx.UI.Web.Controls.HTMLComments messageHtmlComments;


    #region Web Form Designer generated code

    protected void Page_Load(object sender, System.EventArgs e)
		{

		}
	}

	#endregion
}
