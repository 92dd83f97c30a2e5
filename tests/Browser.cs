using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Welririx.ReportManagement.Tests
{
  /// <summary>
  /// A user's browser on the application that run.sh started: one session, forms posted back with
  /// their fields, and the windows that a page's script opens.
  /// </summary>
  internal class Browser
  {
    private const string Root = "http://127.0.0.1:8480";
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

    public string Get(string url)
    {
      return client.GetStringAsync(Root + url).Result;
    }

    public HttpStatusCode Status(string url)
    {
      return client.GetAsync(Root + url).Result.StatusCode;
    }

    /// <summary>Posts the page's form with its fields, changed, added or (null) left out by name and value pairs.</summary>
    public string Post(string url, string page, params string[] values)
    {
      Dictionary<string, string> form = new Dictionary<string, string>();
      foreach (Match input in Regex.Matches(page, "<input ([^>]*)>"))
      {
        Dictionary<string, string> attributes = Regex.Matches(input.Groups[1].Value, "(\\w+)=\"([^\"]*)\"").Cast<Match>().ToDictionary(item => item.Groups[1].Value, item => WebUtility.HtmlDecode(item.Groups[2].Value));
        string type = attributes.ContainsKey("type") ? attributes["type"] : "text";
        if (attributes.ContainsKey("name") && (type != "checkbox" || attributes.ContainsKey("checked")) && type != "submit" && type != "button")
          form[attributes["name"]] = attributes.ContainsKey("value") ? attributes["value"] : type == "checkbox" ? "on" : "";
      }
      foreach (Match textArea in Regex.Matches(page, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
        form[textArea.Groups[1].Value] = WebUtility.HtmlDecode(textArea.Groups[2].Value);
      for (int i = 0; i < values.Length; i += 2)
        form[values[i]] = values[i + 1];
      foreach (string name in values.Where((value, i) => i % 2 == 0 && values[i + 1] == null))
        form.Remove(name);
      return client.PostAsync(Root + url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>The URL of the window that the page opens, or null.</summary>
    public static string Opened(string page)
    {
      Match open = Regex.Match(page, "window\\.open\\(\"([^\"]*)\"");
      return open.Success ? open.Groups[1].Value.Replace("\\u0026", "&") : null;
    }

    public static string Frame(string page)
    {
      return WebUtility.HtmlDecode(Regex.Match(page, "<iframe[^>]*src=\"([^\"]*)\"").Groups[1].Value);
    }

    public static string Value(string page, string id)
    {
      Match field = Regex.Match(page, "id=\"" + id + "\"[^>]*>(?<text>[^<]*)</textarea>|value=\"(?<text>[^\"]*)\"[^>]*id=\"" + id + "\"");
      return WebUtility.HtmlDecode(field.Groups["text"].Value).Trim();
    }
  }
}
