// Stand-in for the Welririx web controls. The page finds its applet from the request (appletId,
// or the AppletName it is given), has it fill the controls (InitialLoad), sends a button's click
// to the applet's "<button id>_Click", and renders the applet's window commands as script.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
  public class Page : System.Web.UI.Page
  {
    private readonly List<string> scripts = new List<string>();

    /// <summary>The applet that a page opened without an appletId loads.</summary>
    public string AppletName { get; set; }

    public VisualApplet Applet { get; private set; }

    public string ViewId { get { return AppRelativeVirtualPath; } }

    internal static IEnumerable<Control> AllControls(Control parent)
    {
      return parent.Controls.Cast<Control>().SelectMany(control => new[] { control }.Concat(AllControls(control)));
    }

    internal static object GetValue(Control control)
    {
      ICheckBoxControl checkBox = control as ICheckBoxControl;
      return checkBox != null ? checkBox.Checked : (object)((ITextControl)control).Text;
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      Applet = SessionUtils.GetApplet(Request["appletId"]);
      if (Applet == null && AppletName != null && !IsPostBack)
        Applet = VisualApplet.LoadApplet(AppletName);
      if (Applet == null)
        return;
      if (Request.Form["isClosing"] == "true")
      {
        Show(Applet.CleanUp());
        Applet = null;
        return;
      }
      ClientScript.RegisterHiddenField("appletId", Applet.VContext.InstanceId);
      if (Applet.Title != null)
        Title = Applet.Title;
      Show(Applet.InitialLoad());
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (Applet != null && IsPostBack)
      {
        foreach (Control control in AllControls(this).Where(item => item.ID != null && (item is ITextControl || item is ICheckBoxControl)))
          Applet.ControlValues[control.ID] = GetValue(control);
      }
    }

    internal void RaiseClick(string buttonId)
    {
      if (Applet == null)
        return;
      MethodInfo method = Applet.GetType().GetMethod(buttonId + "_Click", BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
      Show((Result)method.Invoke(Applet, null));
    }

    public Result AddCommand(CmdOpenNonWelririxWindow command)
    {
      scripts.Add(String.Format("window.open({0}, '_blank', 'width={1},height={2}');", HttpUtility.JavaScriptStringEncode(ResolveUrl("~/" + command.Url), true), command.Width, command.Height));
      return Result.Success;
    }

    internal void CloseWindow()
    {
      scripts.Add("window.close();");
    }

    private void Show(Result result)
    {
      if (!result.IsSuccess)
        scripts.Add(String.Format("alert({0});", HttpUtility.JavaScriptStringEncode(result.Severity + " " + result.Code + ": " + result.Message, true)));
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      if (Applet != null)
      {
        // Closing the window without a button cleans the applet up; a post back is no closing.
        scripts.Add("var submitting = false; document.forms[0].addEventListener('submit', function () { submitting = true; });"
          + "window.addEventListener('pagehide', function () { if (!submitting) navigator.sendBeacon(location.href, new URLSearchParams({ appletId: '" + Applet.VContext.InstanceId + "', isClosing: 'true' })); });");
      }
      ClientScript.RegisterStartupScript(GetType(), "WelririxCommands", String.Join("\n", scripts), true);
    }
  }

  public class NavigationBar : Panel
  {
  }

  public class Button : System.Web.UI.WebControls.Button
  {
    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);
      ((Page)Page).RaiseClick(ID);
    }
  }

  public class CheckBox : System.Web.UI.WebControls.CheckBox
  {
  }

  public class HTMLComments : TextBox
  {
    public HTMLComments()
    {
      TextMode = TextBoxMode.MultiLine;
    }
  }

  public class GroupArea : Panel
  {
    public PositionedControlCollection PositionedControls { get; private set; }

    public GroupArea()
    {
      PositionedControls = new PositionedControlCollection(this);
    }
  }

  public class PositionedControlCollection
  {
    private readonly GroupArea owner;

    public PositionedControlCollection(GroupArea owner)
    {
      this.owner = owner;
    }

    public void AddControlRow(Control control)
    {
      Panel row = new Panel();
      row.Controls.Add(control);
      owner.Controls.Add(row);
    }
  }

  public class EditBox : TextBox
  {
    public enum TextFormats { GeneralText, DateTime, Integer, Float }

    public string LabelText { get; set; }
    public bool Required { get; set; }
    public bool HasPopupButton { get; set; }
    public Unit LabelOffset { get; set; }

    public TextFormats FormatType
    {
      set
      {
        if (value == TextFormats.GeneralText)
          return;
        // Mono's TextBox renders no type for these modes.
        TextMode = value == TextFormats.DateTime ? TextBoxMode.Date : TextBoxMode.Number;
        Attributes["type"] = value == TextFormats.DateTime ? "date" : "number";
        if (value != TextFormats.DateTime)
          Attributes["step"] = value == TextFormats.Integer ? "1" : "any";
      }
    }

    protected override void Render(HtmlTextWriter writer)
    {
      if (LabelText != null)
        writer.Write("<label for=\"{0}\" style=\"display:inline-block;width:{1}\">{2}</label>", ClientID, LabelOffset, HttpUtility.HtmlEncode(LabelText));
      base.Render(writer);
      if (HasPopupButton)
        writer.Write("<input type=\"button\" value=\"...\" onclick=\"document.getElementById('{0}').showPicker()\" />", ClientID);
    }
  }
}
