// Stand-in for System.Web.UI.HtmlControls.HtmlIframe, which Mono's System.Web lacks.
namespace System.Web.UI.HtmlControls
{
  public class HtmlIframe : HtmlGenericControl
  {
    public HtmlIframe() : base("iframe")
    {
    }

    /// <summary>Mono's page parser hands the markup's tag name in; the element stays an iframe.</summary>
    public HtmlIframe(string tag) : base("iframe")
    {
    }
  }
}
