// Stand-in for the Welririx web framework, the host that loads applets: it keeps each applet
// instance and its state in the session by instance id, creates and calls child applets, hands
// return values back, and turns windows into commands that the current Welririx page renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
  public delegate Result EventDelegate(params object[] values);
}

namespace Welririx.UI.Web
{
  public class User
  {
    [System.Xml.Serialization.XmlAttribute] public int[] AccessIds { get; set; }

    public bool HasAccess(int accessId)
    {
      return AccessIds != null && AccessIds.Contains(accessId);
    }
  }

  public class Moniker
  {
    public string MonikerName { get; set; }
  }

  public class Context
  {
    public string InstanceId { get; set; }
    public Moniker Moniker { get; set; }
  }

  public class GridState
  {
    public DataView Data { get; set; }
    public string PrimaryColumn { get; set; }
    public List<GridRow> SelectedRows { get; private set; }

    public GridState()
    {
      SelectedRows = new List<GridRow>();
    }

    public class GridRow
    {
      public Dictionary<string, GridCell> Cells { get; private set; }

      public GridRow(DataRow row)
      {
        Cells = row.Table.Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => new GridCell { Value = row[column] });
      }
    }

    public class GridCell
    {
      public object Value { get; set; }
    }
  }

  public class CmdOpenNonWelririxWindow
  {
    public string Url { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }

    public CmdOpenNonWelririxWindow(string url, int width, int height, bool modal, bool resizable)
    {
      Url = url;
      Width = width;
      Height = height;
    }
  }

  public static class SessionUtils
  {
    private static readonly Hashtable applets = new Hashtable();

    /// <summary>Applet instances by instance id: in the session, or in the process outside a request.</summary>
    internal static IDictionary Applets
    {
      get
      {
        HttpContext context = HttpContext.Current;
        if (context == null || context.Session == null)
          return applets;
        if (context.Session["WelririxApplets"] == null)
          context.Session["WelririxApplets"] = new Hashtable();
        return (IDictionary)context.Session["WelririxApplets"];
      }
    }

    public static VisualApplet GetApplet(string appletId)
    {
      return appletId == null ? null : Applets[appletId] as VisualApplet;
    }

    public static T GetSessionValue<T>(string appletId, string key)
    {
      VisualApplet applet = GetApplet(appletId);
      return applet == null ? default(T) : applet.GetStateValue<T>(key);
    }
  }

  public abstract class VisualApplet
  {
    private readonly Hashtable state = new Hashtable();
    private EventDelegate returnDelegate;

    public Context VContext { get; private set; }
    public VisualApplet ParentApplet { get; private set; }
    public string Title { get; private set; }

    /// <summary>Values of the applet's controls by id, filled by its page on each post.</summary>
    public IDictionary ControlValues { get; private set; }

    public User CurrentUser { get { return ServerApplication.SysConfig.Config.SignedInUser; } }

    /// <summary>The Welririx page that handles the current request.</summary>
    public Controls.Page Page { get { return HttpContext.Current == null ? null : HttpContext.Current.Handler as Controls.Page; } }

    protected virtual string PageUrl { get { return null; } }

    /// <summary>Pages of the applets in namespace X.Y live in Core/YApplet.</summary>
    protected string PagePath { get { return "Core/" + GetType().Namespace.Split('.').Last() + "Applet"; } }

    protected VisualApplet()
    {
      ControlValues = new Hashtable();
    }

    public static VisualApplet LoadApplet(string appletName)
    {
      Type type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(appletName)).First(item => item != null);
      VisualApplet applet = (VisualApplet)Activator.CreateInstance(type);
      applet.VContext = new Context { InstanceId = Guid.NewGuid().ToString("N"), Moniker = new Moniker { MonikerName = type.Name } };
      SessionUtils.Applets[applet.VContext.InstanceId] = applet;
      return applet;
    }

    protected internal abstract Result InitialLoad();

    public virtual object GetReportParameter(string componentId)
    {
      return ControlValues[componentId];
    }

    protected internal T GetStateValue<T>(string key)
    {
      object value = state[key];
      return value == null ? default(T) : (T)value;
    }

    protected void SaveStateValue(string key, object value)
    {
      state[key] = value;
    }

    protected void ClearStateValue(string key)
    {
      state.Remove(key);
    }

    protected T GetStateValueFromParent<T>(string key)
    {
      return ParentApplet.GetStateValue<T>(key);
    }

    protected void SaveStateValueToParent(string key, object value)
    {
      ParentApplet.SaveStateValue(key, value);
    }

    protected string LoadLocalString(string id, params object[] args)
    {
      ResourceManager resources = new ResourceManager(GetType().Namespace + ".Strings", GetType().Assembly);
      return String.Format(resources.GetString(id), args);
    }

    /// <summary>Creates the child, calls its InitView with args, and cleans it up when that fails.</summary>
    public Result CallChildApplet(string appletName, EventDelegate returnDelegate, params object[] args)
    {
      VisualApplet child = LoadApplet(appletName);
      child.ParentApplet = this;
      child.returnDelegate = returnDelegate;
      Result result = (Result)child.GetType().InvokeMember("InitView", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, child, args);
      if (!result.IsSuccess)
        child.CleanUp();
      return result;
    }

    protected Result CallAppletReturnDelegate(params object[] values)
    {
      return returnDelegate == null ? Result.Success : returnDelegate(values);
    }

    protected Result OpenModalWindow(string url, int width, int height, string title)
    {
      Title = title;
      return Page.AddCommand(new CmdOpenNonWelririxWindow(url + "?appletId=" + VContext.InstanceId, width, height, true, false));
    }

    /// <summary>Hands the values to the return delegate, closes the window and drops the applet.</summary>
    protected Result CloseModalView(bool callReturn, params object[] values)
    {
      Result result = callReturn ? CallAppletReturnDelegate(values) : Result.Success;
      Page.CloseWindow();
      CleanUpStateSettings();
      SessionUtils.Applets.Remove(VContext.InstanceId);
      return result;
    }

    /// <summary>What the host calls when the applet's window is closed without a button.</summary>
    public virtual Result CleanUp()
    {
      CleanUpStateSettings();
      SessionUtils.Applets.Remove(VContext.InstanceId);
      return Result.Success;
    }

    protected virtual void CleanUpStateSettings()
    {
      state.Clear();
    }

    protected Control FindControl(string id)
    {
      return Page.FindControl(id);
    }

    protected T FindControl<T>(string id) where T : Control
    {
      return (T)Page.FindControl(id);
    }

    protected object GetControlValue(string id)
    {
      return Controls.Page.GetValue(Page.FindControl(id));
    }

    protected T GetControlValContaining<T>(string id)
    {
      return (T)Controls.Page.GetValue(Controls.Page.AllControls(Page).First(control => control.ID != null && control.ID.Contains(id)));
    }

    /// <summary>A required edit box left empty fails and is marked.</summary>
    protected bool ValidatePageControls()
    {
      bool valid = true;
      foreach (Controls.EditBox editBox in Controls.Page.AllControls(Page).OfType<Controls.EditBox>().Where(item => item.Required && String.IsNullOrWhiteSpace(item.Text)))
      {
        editBox.BorderColor = System.Drawing.Color.Red;
        valid = false;
      }
      return valid;
    }
  }

  public abstract class ChildVisualApplet : VisualApplet
  {
  }

  /// <summary>
  /// Posts from a closing report viewer (isClosingHiddenInput set) reach the parent applet's
  /// OnViewReport_Closed.
  /// </summary>
  public class ViewerCloseModule : IHttpModule
  {
    public void Init(HttpApplication application)
    {
      application.PostAcquireRequestState += (sender, e) =>
      {
        HttpContext context = application.Context;
        if (context.Request.HttpMethod != "POST" || context.Request.Form["isClosingHiddenInput"] != "true")
          return;
        VisualApplet applet = SessionUtils.GetApplet(context.Request.Form["parentAppletIdHidden"]);
        if (applet != null)
          applet.GetType().GetMethod("OnViewReport_Closed").Invoke(applet, new object[] { new object[0] });
        application.CompleteRequest();
      };
    }

    public void Dispose()
    {
    }
  }
}
