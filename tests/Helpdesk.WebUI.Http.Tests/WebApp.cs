using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;

namespace Helpdesk.WebUI.Http.Tests
{
    /// <summary>
    /// The web app as the README starts it: when nothing answers at MINOZO_URL (default http://127.0.0.1:8080/),
    /// runs start.sh from the repository root once. Each Browser has its own cookies and follows no redirect by itself.
    /// </summary>
    public static class WebApp
    {
        public static readonly Uri Root = new Uri(Environment.GetEnvironmentVariable("MINOZO_URL") ?? "http://127.0.0.1:8080/");
        private static readonly string repository = FindRepository();

        /// <summary>The web app's folder in the repository (003_MinoZo/src), which start.sh serves.</summary>
        public static readonly string WebRoot = Path.Combine(repository ?? ".", "003_MinoZo", "src");
        private static readonly object gate = new object();
        private static bool started;

        public static void EnsureStarted()
        {
            lock (gate)
            {
                if (started || Answers()) { started = true; return; }
                if (repository == null) throw new InvalidOperationException("start.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
                var info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = repository, UseShellExecute = false };
                info.EnvironmentVariables["PORT"] = Root.Port.ToString();
                using (Process p = Process.Start(info))
                {
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException("start.sh failed with exit code " + p.ExitCode);
                }
                started = true;
            }
        }

        /// <summary>The mails (.eml files) the web app has written to its pickup directory, App_Data/Mail.</summary>
        public static string[] MailFiles()
        {
            return Directory.GetFiles(Path.Combine(WebRoot, "App_Data", "Mail"), "*.eml");
        }

        /// <summary>The folder above the tests' binaries that holds start.sh, or null.</summary>
        private static string FindRepository()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private static bool Answers()
        {
            try
            {
                using (var b = new Browser())
                    return b.Get("Account/Login").StatusCode == HttpStatusCode.OK;
            }
            catch (AggregateException) { return false; }
        }
    }

    public class Browser : IDisposable
    {
        protected readonly HttpClient client;
        private readonly bool freshGets;

        public Browser() : this(false) { }

        /// <param name="freshGets">whether each GET carries a fresh "nd" value, as jqGrid's and jQuery's cache busters do,
        /// so that no page cached for another request is served</param>
        protected Browser(bool freshGets)
        {
            this.freshGets = freshGets;
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
            { BaseAddress = WebApp.Root, Timeout = TimeSpan.FromMinutes(3) };
        }

        public HttpResponseMessage Get(string path)
        {
            return Get(path, freshGets);
        }

        public HttpResponseMessage Get(string path, bool fresh)
        {
            return client.GetAsync(path + (fresh ? (path.Contains("?") ? "&" : "?") + "nd=" + DateTime.Now.Ticks : "")).Result;
        }

        public HttpResponseMessage Post(string path, params string[] nameValues)
        {
            var form = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1]));
            return client.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        }

        /// <summary>Follows redirects from the response to the first page that is not one; returns that page.</summary>
        public HttpResponseMessage Follow(HttpResponseMessage response)
        {
            for (int hops = 0; hops < 10 && IsRedirect(response); hops++)
                response = Get(Location(response));
            return response;
        }

        /// <summary>Where a redirect points, as a path and query.</summary>
        public static string Location(HttpResponseMessage response)
        {
            return new Uri(WebApp.Root, response.Headers.Location).PathAndQuery;
        }

        public HttpResponseMessage LogIn(string userName, string password)
        {
            return Post("Account/Login", "userName", userName, "password", password);
        }

        public static string Text(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public static bool IsRedirect(HttpResponseMessage response)
        {
            int code = (int)response.StatusCode;
            return code >= 300 && code < 400;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
