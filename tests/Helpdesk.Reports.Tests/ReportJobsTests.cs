using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Helpdesk.WebUI.Http.Tests;
using Xunit;

namespace Helpdesk.Reports.Tests
{
    /// <summary>
    /// Rows the dashboard and report tests read, all named with one token: a client, its project, an assignee without a
    /// login, three incidents of that client (open and rated, closed, unassigned), a survey answer dated 2001-01-01, a
    /// web notification and a knowledge-base article. Removed when the tests end.
    /// </summary>
    public sealed class ReportData : IDisposable
    {
        public readonly string Tok = Guid.NewGuid().ToString("N").Substring(0, 7);
        public readonly int Client, Project, User, Open, Closed, Unassigned, Feedback, Notification, Article;

        public ReportData()
        {
            DateTime now = DateTime.Now;
            Client = AppDatabase.Insert("INSERT INTO lt_client (client_name) VALUES (@p0)", "C" + Tok);
            Project = AppDatabase.Insert("INSERT INTO lt_project (project_name, project_code, client_id) VALUES (@p0, @p0, @p1)", "P" + Tok, Client);
            User = AppDatabase.Insert("INSERT INTO t_user (userName, clientId) VALUES (@p0, @p1)", "U" + Tok, Client);
            Open = Ticket("A" + Tok, User, User, 1, now, now.AddDays(1), now.AddHours(2), null, 4m);
            Closed = Ticket("B" + Tok, User, User, 2, now.AddDays(-3), now.AddDays(1), null, now, null);
            Unassigned = Ticket("D" + Tok, User, null, 1, now, null, null, null, null);
            Feedback = AppDatabase.Insert("INSERT INTO t_user_feedback (client_id, feedback_date, submitted_by_user_id, survey_id) VALUES (@p0, '2001-01-01', @p1, 1)", Client, User);
            AppDatabase.Insert("INSERT INTO t_user_feedback_answers (feedback_id, question_id, answer) VALUES (@p0, 2, 'Speed'), (@p0, 3, @p1)", Feedback, "F" + Tok);
            Notification = AppDatabase.Insert("INSERT INTO t_notification (name, summary, detail, notif_type, publish_on_client_site, start_date) VALUES (@p0, 'Read me', @p1, 'web', 1, '2001-01-01')", "N" + Tok, "<p>Detail " + Tok + "</p>");
            Article = AppDatabase.Insert("INSERT INTO t_knowledgebase (title, details, category_id, subCategory_id, end_user_kb, created_on, created_by_ID, number_of_views) VALUES (@p0, @p1, 1, 1, 1, @p2, @p3, 0)", "K" + Tok, "Steps " + Tok, now.AddMinutes(1), User);
        }

        public int Ticket(string summary, int identifiedBy, int? assignedTo, int status, DateTime identified, DateTime? target, DateTime? firstResponse, DateTime? resolved, decimal? rating)
        {
            return AppDatabase.Insert("INSERT INTO t_issues (issue_summary, identified_by, identified_on, target_resolution_date, assigned_to, category_id, client_id, project_id, status_id, " +
                "priority_id, urgency_id, impact_id, ticket_type, service_type_id, created_on, created_by, first_response_date, actual_resolution_date, total_raters, average_rating) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, 1, @p5, @p6, @p7, 1, 1, 1, 1, 1, @p2, @p1, @p8, @p9, @p10, @p11)",
                summary, identifiedBy, identified, target, assignedTo, Client, Project, status, firstResponse, resolved, rating == null ? (int?)null : 1, rating);
        }

        public void Dispose()
        {
            AppDatabase.Insert("DELETE FROM t_issues WHERE client_id = @p0", Client);
            AppDatabase.Insert("DELETE FROM t_user_feedback_answers WHERE feedback_id = @p0", Feedback);
            AppDatabase.Insert("DELETE FROM t_user_feedback WHERE ID = @p0", Feedback);
            AppDatabase.Insert("DELETE FROM t_notification WHERE ID = @p0", Notification);
            AppDatabase.Insert("DELETE FROM t_knowledgebase WHERE ID = @p0", Article);
            AppDatabase.Insert("DELETE FROM t_user WHERE clientId = @p0", Client);
            AppDatabase.Insert("DELETE FROM lt_project WHERE ID = @p0", Project);
            AppDatabase.Insert("DELETE FROM lt_client WHERE ID = @p0", Client);
        }
    }

    /// <summary>
    /// The dashboards (technician, manager, admin, client) and the manager's reports over HTTP against the running app,
    /// as the seeded users (passwords name + "123").
    /// </summary>
    public class ReportJobsTests : IClassFixture<ReportData>
    {
        private readonly ReportData data;

        public ReportJobsTests(ReportData data)
        {
            WebApp.EnsureStarted();
            this.data = data;
        }

        [Fact]
        public void TechnicianWidgetsShowTheirGridChartAndNotificationsAndNoOtherUsersRows()
        {
            int status = AppDatabase.Insert("INSERT INTO lt_status (code_desc) VALUES (@p0)", "S" + data.Tok);
            string summary = "E" + data.Tok + " " + new string('x', 60);
            int ticket = data.Ticket(summary, 4, 2, status, DateTime.Now, DateTime.Today.AddDays(2), null, null, null);
            try
            {
                using (Browser tech = As("tech"))
                using (Browser manager = As("manager"))
                {
                    string page = Text(tech.Get("Dashboard/TechHome"));
                    string grid = Text(tech.Post("Dashboard/TechHome/AssignedTasks", "ticketType", "Incident"));
                    string managersGrid = Text(manager.Post("Dashboard/TechHome/AssignedTasks", "ticketType", "Incident"));
                    string chart = Text(tech.Post("Dashboard/TechHome/StatusCount", "ticketType", "Incident", "chartType", "Pie"));

                    Assert.Contains("data-method=\"AssignedTasks\"", page);
                    Assert.StartsWith("{\"data\":[[\"ID\",\"Summary\",\"Target Date\",\"Identified Date\",\"Assigned To\"],", grid);
                    Assert.Contains("[" + ticket + ",\"" + summary.Substring(0, 50) + "...\",", grid);
                    Assert.Contains("[" + data.Unassigned + ",\"D" + data.Tok + "\",", Text(tech.Post("Dashboard/TechHome/UnassignedIssues", "ticketType", "Incident")));
                    Assert.DoesNotContain("[" + ticket + ",", managersGrid);
                    Assert.Contains("[\"S" + data.Tok + "\",1]", chart);
                    Assert.Contains("\"legendName\":\"Status Chart\"", chart);
                    Assert.Contains("N" + data.Tok, Text(tech.Get("Dashboard/TechHome/ShowNotifications")));
                }
            }
            finally
            {
                AppDatabase.Insert("DELETE FROM t_issues WHERE ID = @p0", ticket);
                AppDatabase.Insert("DELETE FROM lt_status WHERE ID = @p0", status);
            }
        }

        [Fact]
        public void CustomizeAndRemoveChangeTheWidgetsOnTheDashboard()
        {
            try
            {
                using (Browser admin = As("admin"))
                {
                    string form = Text(admin.Get("Dashboard/TechHome/Customize"));
                    var post = new List<string>();
                    foreach (Match m in Regex.Matches(form, "name=\"dashboard\\[(\\d+)\\]\\.reportId\" type=\"hidden\" value=\"(\\d+)\"[\\s\\S]*?<td>([^<]*)</td>" +
                        "[\\s\\S]*?name=\"dashboard\\[\\d+\\]\\.reportTypeId\"(?:[^>]*?value=\"(\\d+)\"|>[\\s\\S]*?selected=\"selected\" value=\"(\\d+)\")"))
                    {
                        string p = "dashboard[" + m.Groups[1].Value + "].";
                        post.AddRange(new[] { p + "ID", "0", p + "reportId", m.Groups[2].Value, p + "reportTypeId", m.Groups[4].Value + m.Groups[5].Value,
                            p + "displayed", m.Groups[3].Value == "Tickets by status" ? "false" : "true" });
                    }
                    Assert.Equal(Regex.Matches(form, "\\.reportId\"").Count, post.Count / 8);
                    Assert.Equal(HttpStatusCode.Redirect, admin.Post("Dashboard/TechHome/Customize", post.ToArray()).StatusCode);
                    string shown = Text(admin.Get("Dashboard/TechHome"));

                    Assert.DoesNotContain("data-method=\"StatusCount\"", shown);
                    Assert.Contains("data-method=\"OpenIssuesByUrgency\"", shown);
                    Assert.Equal(1L, Convert.ToInt64(AppDatabase.Scalar("SELECT COUNT(*) FROM t_user_dashboard_reports WHERE userid = 1 AND NOT displayed")));

                    Assert.Equal("", Text(admin.Post("Dashboard/TechHome/RemoveReport", "reportName", "Open tickets by urgency")));
                }
                using (Browser again = As("admin"))
                    Assert.DoesNotContain("data-method=\"OpenIssuesByUrgency\"", Text(again.Get("Dashboard/TechHome")));
            }
            finally { AppDatabase.Insert("DELETE FROM t_user_dashboard_reports WHERE userid = 1"); }
        }

        [Fact]
        public void ClientHomeCountsOwnTicketsAndShowsNotificationAndArticleDetails()
        {
            string name = "trpt" + data.Tok;
            using (Browser admin = As("admin"))
                Assert.True(Browser.IsRedirect(admin.Post("UserMgt/User/Create", "user.userName", name, "password", "Pw-" + name, "user.firstName", "R",
                    "user.lastName", "T", "user.email", name + "@minozo.local", "user.clientId", data.Client.ToString(), "user.projectId", "",
                    "user.isRequestApprover", "false", "roles", "client")));
            int me = Convert.ToInt32(AppDatabase.Scalar("SELECT userId FROM t_user WHERE userName = @p0", name));
            try
            {
                data.Ticket("G" + data.Tok, me, data.User, 1, DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1), null, null, null);
                data.Ticket("H" + data.Tok, me, null, 1, DateTime.Now, null, null, null, null);
                data.Ticket("I" + data.Tok, me, data.User, 2, DateTime.Now, null, null, DateTime.Now, null);
                using (Browser client = As("client"))
                    Text(client.Get("Dashboard/ClientHome/SummaryReport?ticketType=Incident"));
                using (var mine = new Browser())
                {
                    Assert.True(Browser.IsRedirect(mine.LogIn(name, "Pw-" + name)));
                    Assert.Contains("ClientHome/LatestKB", Text(mine.Get("Dashboard/ClientHome")));
                    string summary = Text(mine.Get("Dashboard/ClientHome/SummaryReport?ticketType=Incident"));
                    string latest = Text(mine.Get("Dashboard/ClientHome/LatestKB"));

                    Assert.Contains("<td>3</td><td>2</td><td>1</td><td>0</td><td>1</td><td>1</td>", summary);
                    Assert.Contains("<td>0</td><td>0</td><td>0</td><td>0</td><td>0</td><td>0</td>", Text(mine.Get("Dashboard/ClientHome/SummaryReport?ticketType=Service%20Request")));
                    Assert.Contains("data-id=\"" + data.Notification + "\">N" + data.Tok + "</a>", Text(mine.Get("Dashboard/ClientHome/ShowNotifications")));
                    Assert.Contains("<p>Detail " + data.Tok + "</p>", Text(mine.Post("Dashboard/ClientHome/NotifDetails", "id", data.Notification.ToString())));
                    Assert.Contains("data-id=\"" + data.Article + "\">K" + data.Tok + "</a>", latest);
                    Assert.Contains("Steps " + data.Tok, Text(mine.Post("Dashboard/ClientHome/KBDetails", "id", data.Article.ToString())));
                }
            }
            finally
            {
                AppDatabase.Insert("DELETE FROM t_issues WHERE identified_by = @p0", me);
                AppDatabase.Insert("DELETE FROM webpages_UsersInRoles WHERE userId = @p0", me);
                AppDatabase.Insert("DELETE FROM webpages_Membership WHERE UserId = @p0", me);
                AppDatabase.Insert("DELETE FROM t_user WHERE userId = @p0", me);
            }
        }

        [Fact]
        public void CatalogueListsTheReportsAndServesEachParameterFormToManagersOnly()
        {
            using (Browser manager = As("manager"))
            using (Browser tech = As("tech"))
            {
                string catalogue = Text(manager.Get("Reports/IssuesReport"));

                Assert.Equal(Convert.ToInt32(AppDatabase.Scalar("SELECT COUNT(*) FROM t_report_list WHERE is_public")), Regex.Matches(catalogue, "class=\"report\"").Count);
                foreach (Match m in Regex.Matches(catalogue, "data-url=\"/Reports/IssuesReport/(\\w+)\" data-name=\"(\\w+)\"").Cast<Match>().GroupBy(x => x.Groups[1].Value).Select(g => g.First()))
                {
                    string form = Text(manager.Post("Reports/IssuesReport/" + m.Groups[1].Value, "reportName", m.Groups[2].Value, "ticketType", "Incident", "reportSource", "IssuesReport"));
                    Assert.Contains("action=\"/Reports/IssuesReport/" + m.Groups[2].Value + "\"", form);
                    Assert.Contains("name=\"reportType\" value=\"PDF\"", form);
                }
                Assert.Contains("<option value=\"" + data.Client + "\">C" + data.Tok + "</option>", Text(manager.Post("Reports/IssuesReport/IssuesByClient", "reportName", "OpenIssuesByClient", "ticketType", "Incident")));
                Assert.StartsWith("/Account/Login", Browser.Location(tech.Get("Reports/IssuesReport")));
            }
        }

        [Theory]
        [InlineData("OpenIssuesByClient", "clientId={client}", "PDF", "A{tok}|D{tok}|C{tok}|/Subtype/Image")]
        [InlineData("IssueSummaryByClient", "clientId={client}", "CSV", "\"Client\",\"Total Issues\",|\n\"C{tok}\",\"3\",\"2\",\"1\",\"0\",\"0\",\"1\",")]
        [InlineData("AverageDaysByProject", "", "CSV", "\"Priority Group\",\"Project\",\"Average Days\",|\n\"High\",\"P{tok}\",\"3\",")]
        [InlineData("TicketsCreatedThisWeek", "", "CSV", "\n\"{open}\",\"A{tok}\",\"U{tok}\",\"{today}")]
        [InlineData("SLAComplianceByAssignee", "start_date={date}&end_date={date}", "CSV", "\n\"{open}\",\"A{tok}\",\"U{tok}\",\"Hardware\",\"")]
        [InlineData("AverageRatingsByAssignee", "", "CSV", "\n\"U{tok}\",\"4.00\",")]
        [InlineData("AverageResponseTimeByAssignee", "", "PDF", "U{tok}|2.00")]
        [InlineData("SurveyReport", "start_date=2001-01-01&end_date=2001-01-01", "PDF", "Question : What went well?|Speed|F{tok}|/Subtype/Image")]
        public void DownloadHoldsTheCreatedRows(string report, string parameters, string format, string expected)
        {
            Func<string, string> fill = s => s.Replace("{client}", data.Client.ToString()).Replace("{tok}", data.Tok).Replace("{open}", data.Open.ToString())
                .Replace("{date}", DateTime.Today.ToString("yyyy-MM-dd")).Replace("{today}", DateTime.Today.ToString("MM/dd/yyyy"));
            var form = new List<string> { "reportType", format, "ticketType", "Incident" };
            foreach (string pair in fill(parameters).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                form.AddRange(pair.Split('='));
            using (Browser manager = As("manager"))
            {
                HttpResponseMessage file = manager.Post("Reports/IssuesReport/" + report, form.ToArray());
                byte[] bytes = file.Content.ReadAsByteArrayAsync().Result;
                string text = format == "PDF" ? PdfText(bytes) : Encoding.ASCII.GetString(bytes);

                Assert.Equal(HttpStatusCode.OK, file.StatusCode);
                Assert.Equal(format == "PDF" ? "application/pdf" : "application/vnd.ms-excel", file.Content.Headers.ContentType.MediaType);
                Assert.StartsWith(format == "PDF" ? "%PDF" : ",,,", Encoding.ASCII.GetString(bytes, 0, 4));
                foreach (string part in fill(expected).Split('|'))
                    Assert.Contains(part, text);
            }
        }

        /// <summary>The PDF with its compressed streams inflated, so the text drawn with Tj can be searched.</summary>
        private static string PdfText(byte[] pdf)
        {
            string raw = Encoding.GetEncoding("ISO-8859-1").GetString(pdf);
            var text = new StringBuilder(raw);
            foreach (Match m in Regex.Matches(raw, "stream\r?\n"))
            {
                int end = raw.IndexOf("endstream", m.Index + m.Length, StringComparison.Ordinal);
                if (end < 0) continue;
                try
                {
                    using (var z = new DeflateStream(new MemoryStream(pdf, m.Index + m.Length + 2, end - m.Index - m.Length - 2), CompressionMode.Decompress))
                    using (var reader = new StreamReader(z, Encoding.GetEncoding("ISO-8859-1")))
                        text.Append(reader.ReadToEnd());
                }
                catch (IOException) { }
            }
            return text.ToString();
        }

        private static Browser As(string userName)
        {
            var browser = new Browser();
            Assert.True(Browser.IsRedirect(browser.LogIn(userName, userName + "123")));
            return browser;
        }

        private static string Text(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Browser.Text(response);
        }
    }
}
