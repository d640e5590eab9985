// A browser for the tests: one session (cookies) against the running program (BACKOFFICE_URL), pages fetched and
// their form posted back the way ASP.NET Web Forms expects it.
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;

// The tests share one program and one database: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackOffice.Tests;

public sealed class Browser : IDisposable
{
    public static readonly string BaseUrl = Environment.GetEnvironmentVariable("BACKOFFICE_URL") ?? "http://127.0.0.1:8080";
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer() })
        { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromMinutes(3) };

    /// <summary>The last page received.</summary>
    public Page Page { get; private set; }

    public Page Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, url));

    /// <summary>Signs in through the start page's form.</summary>
    public Page SignIn(string user = "admin", string password = "admin")
    {
        Get("/Default.aspx");
        return Post(new() { ["txtUser"] = user, ["txtPassword"] = password }, button: "btnSignIn");
    }

    /// <summary>Posts the last page's form back with its fields as they stand, changed by <paramref name="fields"/>
    /// (control name, id, or the end of either; a null value leaves the field out), with <paramref name="button"/>
    /// pressed or __EVENTTARGET/__EVENTARGUMENT set, and <paramref name="files"/> uploaded (control: file name, content).</summary>
    public Page Post(Dictionary<string, string> fields = null, string button = null, string target = null,
        string argument = null, Dictionary<string, (string Name, byte[] Content)> files = null)
    {
        var form = Page.Document.Forms.FirstOrDefault() ?? throw new InvalidOperationException("no form in " + Page.Url);
        var controls = form.Elements.Where(e => e.HasAttribute("name") && !e.HasAttribute("disabled")).ToList();
        string NameOf(string key) => (controls.FirstOrDefault(e => e.GetAttribute("name") == key || e.Id == key)
            ?? controls.FirstOrDefault(e => e.GetAttribute("name").EndsWith("$" + key) || (e.Id ?? "").EndsWith("_" + key)))
            ?.GetAttribute("name") ?? key;

        var values = new List<(string Name, string Value)>();
        foreach (var e in controls)
        {
            string name = e.GetAttribute("name"), type = (e.GetAttribute("type") ?? "text").ToLowerInvariant();
            if (e is IHtmlSelectElement select)
            {
                var options = select.QuerySelectorAll("option").ToList();
                var chosen = options.Where(o => o.HasAttribute("selected")).ToList();
                if (chosen.Count == 0 && !select.HasAttribute("multiple")) chosen = options.Take(1).ToList();
                values.AddRange(chosen.Select(o => (name, o.GetAttribute("value") ?? o.TextContent)));
            }
            else if (e is IHtmlTextAreaElement) values.Add((name, e.TextContent));
            else if (e is IHtmlInputElement && (type == "checkbox" || type == "radio"))
            {
                if (e.HasAttribute("checked")) values.Add((name, e.GetAttribute("value") ?? "on"));
            }
            else if (e is IHtmlInputElement && !new[] { "submit", "button", "image", "reset", "file" }.Contains(type))
                values.Add((name, e.GetAttribute("value") ?? ""));
        }
        void Set(string name, string value) { values.RemoveAll(v => v.Name == name); if (value != null) values.Add((name, value)); }
        foreach (var f in fields ?? new()) Set(NameOf(f.Key), f.Value);
        if (target != null) { Set("__EVENTTARGET", NameOf(target)); Set("__EVENTARGUMENT", argument ?? ""); }
        if (button != null)
        {
            var name = NameOf(button);
            var b = controls.FirstOrDefault(e => e.GetAttribute("name") == name);
            if (b?.GetAttribute("type") == "image") { values.Add((name + ".x", "1")); values.Add((name + ".y", "1")); }
            else values.Add((name, b?.GetAttribute("value") ?? ""));
        }

        HttpContent content;
        if (files == null && form.GetAttribute("enctype") != "multipart/form-data")
            content = new FormUrlEncodedContent(values.Select(v => KeyValuePair.Create(v.Name, v.Value)));
        else
        {
            var multipart = new MultipartFormDataContent();
            foreach (var v in values) multipart.Add(Part(new StringContent(v.Value), v.Name, null));
            foreach (var f in files ?? new()) multipart.Add(Part(new ByteArrayContent(f.Value.Content), NameOf(f.Key), f.Value.Name));
            content = multipart;
        }
        var action = form.GetAttribute("action");
        var url = string.IsNullOrEmpty(action) ? Page.Url : new Uri(Page.Url, action);
        return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
    }

    static HttpContent Part(HttpContent part, string name, string fileName)
    {
        part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            { Name = $"\"{name}\"", FileName = fileName == null ? null : $"\"{fileName}\"" };
        part.Headers.ContentType = fileName == null ? null : new MediaTypeHeaderValue("application/octet-stream");
        return part;
    }

    Page Send(HttpRequestMessage request)
    {
        using var response = http.Send(request);
        var headers = response.Headers.Concat(response.Content.Headers)
            .ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
        return Page = new Page(response.StatusCode, response.RequestMessage.RequestUri, headers,
            response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
    }

    public void Dispose() => http.Dispose();
}

/// <summary>A response: status, final address (after redirects), headers and body, the body also as a document.</summary>
public sealed record Page(HttpStatusCode Status, Uri Url, Dictionary<string, string> Headers, byte[] Bytes)
{
    public string Body => Encoding.UTF8.GetString(Bytes);
    IHtmlDocument document;
    public IHtmlDocument Document => document ??= new HtmlParser().ParseDocument(Body);

    /// <summary>The element whose id is <paramref name="id"/> or ends with "_" + <paramref name="id"/>.</summary>
    public IElement Find(string id) =>
        Document.GetElementById(id) ?? Document.All.FirstOrDefault(e => e.Id != null && e.Id.EndsWith("_" + id));
}
