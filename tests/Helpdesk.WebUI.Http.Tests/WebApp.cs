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
        private static readonly object gate = new object();
        private static bool started;

        public static void EnsureStarted()
        {
            lock (gate)
            {
                if (started || Answers()) { started = true; return; }
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "start.sh")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                if (dir == null) throw new InvalidOperationException("start.sh not found above " + AppDomain.CurrentDomain.BaseDirectory);
                var info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = dir, UseShellExecute = false };
                info.EnvironmentVariables["PORT"] = Root.Port.ToString();
                using (Process p = Process.Start(info))
                {
                    p.WaitForExit();
                    if (p.ExitCode != 0) throw new InvalidOperationException("start.sh failed with exit code " + p.ExitCode);
                }
                started = true;
            }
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

    public sealed class Browser : IDisposable
    {
        private readonly HttpClient client;

        public Browser()
        {
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
            { BaseAddress = WebApp.Root, Timeout = TimeSpan.FromMinutes(3) };
        }

        public HttpResponseMessage Get(string path)
        {
            return client.GetAsync(path).Result;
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
