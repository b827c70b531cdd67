using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Helpdesk.WebUI.Http.Tests;
using Xunit;

namespace Helpdesk.Tickets.Tests
{
    /// <summary>
    /// A signed-in user of the app started as start.sh starts it (WebApp): posts the forms as the pages render them,
    /// with the cookies of one browser and no automatic redirects.
    /// </summary>
    public sealed class Session : Browser
    {
        // each GET with a fresh query string, so no page another user fetched is served
        public Session(string user) : base(true)
        {
            WebApp.EnsureStarted();
            Post("Account/Login", "userName", user, "password", user + "123");
        }

        public HttpResponseMessage PostMultipart(string path, IEnumerable<KeyValuePair<string, string>> form, string fileName = null, byte[] file = null)
        {
            var content = new MultipartFormDataContent();
            foreach (var f in form) content.Add(new StringContent(f.Value), f.Key);
            if (fileName != null)
            {
                var part = new ByteArrayContent(file);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
                content.Add(part, "file1", fileName);
            }
            return client.PostAsync(path, content).Result;
        }

        public string Text(string path) { return Text(Get(path)); }

        public Dictionary<string, object> Json(string path, params string[] nameValues)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Text(Post(path, nameValues)));
        }
    }

    public static class Site
    {
        public static string Unique(string word) { return word + Guid.NewGuid().ToString("N").Substring(0, 10); }

        public static string Location(HttpResponseMessage r)
        {
            Assert.True((int)r.StatusCode >= 300 && (int)r.StatusCode < 400, "expected a redirect, got " + r.StatusCode + ": " + Browser.Text(r));
            return new Uri(WebApp.Root, r.Headers.Location).AbsolutePath;
        }

        /// <summary>What the browser posts for the form with this action: inputs, checked boxes, textareas, selected options.</summary>
        public static List<KeyValuePair<string, string>> Form(string html, string action)
        {
            Match form = Regex.Match(html, "<form action=\"" + Regex.Escape(action) + "\"[^>]*>(.*?)</form>", RegexOptions.Singleline);
            Assert.True(form.Success, "no form posting to " + action);
            string body = form.Groups[1].Value;
            var fields = new List<KeyValuePair<string, string>>();
            string pattern = "<(input)\\b([^>]*)>()|<(textarea|select)\\b([^>]*)>(.*?)</\\4>";
            foreach (Match m in Regex.Matches(body, pattern, RegexOptions.Singleline))
            {
                string tag = m.Groups[1].Value + m.Groups[4].Value, attrs = m.Groups[2].Value + m.Groups[5].Value, inner = m.Groups[6].Value;
                var a = Regex.Matches(attrs, "([\\w.-]+)=\"([^\"]*)\"").Cast<Match>().ToDictionary(x => x.Groups[1].Value, x => WebUtility.HtmlDecode(x.Groups[2].Value));
                string name, type, value;
                if (!a.TryGetValue("name", out name)) continue;
                a.TryGetValue("type", out type);
                if (type == "file" || (type == "checkbox" && !attrs.Contains("checked"))) continue;
                if (tag == "textarea") value = WebUtility.HtmlDecode(inner).TrimStart('\r', '\n');
                else if (tag == "select")
                {
                    var options = Regex.Matches(inner, "<option( selected=\"selected\")? value=\"([^\"]*)\"").Cast<Match>().ToList();
                    var chosen = options.FirstOrDefault(o => o.Groups[1].Success) ?? options.FirstOrDefault();
                    value = chosen == null ? "" : WebUtility.HtmlDecode(chosen.Groups[2].Value);
                }
                else a.TryGetValue("value", out value);
                fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
            }
            return fields;
        }

        public static void Set(List<KeyValuePair<string, string>> form, string name, string value)
        {
            form.RemoveAll(f => f.Key == name);
            form.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Fills the Create form of the area as rendered and posts it; returns the new ticket's id.</summary>
        public static int Create(Session s, string area, string ctl, string summary, Action<List<KeyValuePair<string, string>>> fill = null, string fileName = null, byte[] file = null)
        {
            var form = Form(s.Text(area + "/" + ctl + "/Create"), "/" + area + "/" + ctl + "/Create");
            Set(form, "issue.issueSummary", summary);
            if (fill != null) fill(form);
            Assert.Equal("/" + area + "/" + ctl, Location(s.PostMultipart(area + "/" + ctl + "/Create", form, fileName, file)));
            return Convert.ToInt32(AppDatabase.Scalar("SELECT ID FROM t_issues WHERE issue_summary = @p0", summary));
        }

        /// <summary>The grid's rows as jqGrid asks for them, searching issueSummary for the text.</summary>
        public static Dictionary<string, object> Grid(Session s, string area, string ctl, string contains, string sidx = "ID", string sord = "desc", int page = 1, int rows = 10)
        {
            return s.Json(area + "/" + ctl + "/IssueGrid", "_search", "true", "rows", rows.ToString(),
                "page", page.ToString(), "sidx", sidx, "sord", sord, "filters", Filters(contains));
        }

        /// <summary>The list as the grid's export posts it: the tickets of the type whose summary contains the text, as "PDF" or "CSV".</summary>
        public static HttpResponseMessage Export(Session s, string type, string contains, string colNames, string kind)
        {
            return s.Post("Incidents/Ticket/DownloadReport", "colNames", colNames, "filters", Filters(contains), "_search", "true", "printType", kind, "ticketType", type);
        }

        private static string Filters(string contains)
        {
            return "{\"groupOp\":\"AND\",\"rules\":[{\"field\":\"issueSummary\",\"op\":\"cn\",\"data\":\"" + contains + "\"}]}";
        }

        public static List<string> Cells(Dictionary<string, object> grid, int cell)
        {
            return ((System.Collections.ArrayList)grid["rows"]).Cast<Dictionary<string, object>>().Select(r => (string)((System.Collections.ArrayList)r["cell"])[cell]).ToList();
        }

        /// <summary>The mails in the pickup directory that mention the text: "To: ...\nSubject: ..." and the greeting each.</summary>
        public static List<string> Mails(string text)
        {
            return WebApp.MailFiles().Select(File.ReadAllText).Where(m => m.Contains(text))
                .Select(m => string.Join("\n", m.Split('\n').Where(l => l.StartsWith("To:") || l.StartsWith("Subject:") || l.StartsWith("<p>Dear")).Select(l => l.Trim()))).ToList();
        }
    }
}
