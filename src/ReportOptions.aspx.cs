/*
 * Code-behind for the ReportOptions page; it declares the form, navigation bar and options group
 * area, and its Page_Load does nothing.
 */
using System;

namespace Welririx.Core.ReportManagement
{
	public class ReportOptions : Welririx.UI.Web.Controls.Page
	{
    protected System.Web.UI.HtmlControls.HtmlForm ReportOptionsForm;

    protected Welririx.UI.Web.Controls.NavigationBar PageNavBar;
    protected Welririx.UI.Web.Controls.GroupArea gaOptions;


    #region Web Form Designer generated code

    protected void Page_Load(object sender, System.EventArgs e)
		{

		}
	}

  #endregion
}
