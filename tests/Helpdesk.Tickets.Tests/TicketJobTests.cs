using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Helpdesk.WebUI.Http.Tests;
using Xunit;

namespace Helpdesk.Tickets.Tests
{
    /// <summary>
    /// The ticket jobs of the Incidents and ServiceRequests areas over HTTP, as the seeded manager, technician (tech)
    /// and client, each on tickets the test creates; results checked in the response, the database and the mail pickup directory.
    /// </summary>
    public class TicketJobTests
    {
        public static IEnumerable<object[]> Types
        {
            get { return new[] { new object[] { "Incidents", "Ticket", "Incident" }, new object[] { "ServiceRequests", "Request", "Service Request" } }; }
        }

        private static string Db(string sql, params object[] args) { return Convert.ToString(AppDatabase.Scalar(sql, args)); }

        private static int Assigned(int userId)
        {
            return Convert.ToInt32(AppDatabase.Scalar("SELECT no_of_tickets FROM t_assign_details WHERE technician_id = @p0 ORDER BY ID LIMIT 1", userId));
        }

        [Theory, MemberData(nameof(Types))]
        public void GridFiltersSortsAndPagesAndAClientSeesOnlyOwnTickets(string area, string ctl, string type)
        {
            string tag = Site.Unique("grid");
            using (var client = new Session("client"))
            using (var manager = new Session("manager"))
            using (var tech = new Session("tech"))
            {
                Site.Create(client, area, ctl, tag + " b");
                int adminTicket = Site.Create(manager, area, ctl, tag + " a", f => { Site.Set(f, "issue.identifiedBy", "1"); Site.Set(f, "issue.assignedTo", "3"); });

                var page1 = Site.Grid(manager, area, ctl, tag, "issueSummary", "asc", 1, 1);
                var page2 = Site.Grid(manager, area, ctl, tag, "issueSummary", "asc", 2, 1);
                Assert.Equal(2, page1["records"]);
                Assert.Equal(2, page1["total"]);
                Assert.Equal(new[] { tag + " a" }, Site.Cells(page1, 1));
                Assert.Equal(new[] { tag + " b" }, Site.Cells(page2, 1));
                Assert.Equal(type, Site.Cells(page1, 16).Single());

                // the same request as the manager's, at once: the client still gets only their own ticket
                Assert.Equal(2, Site.Cells(Site.Grid(manager, area, ctl, tag), 1).Count);
                Assert.Equal(new[] { tag + " b" }, Site.Cells(Site.Grid(client, area, ctl, tag), 1));
                Assert.Contains("not found or you may not see it", client.Text(area + "/" + ctl + "/Edit/" + adminTicket));

                // the seed shows all tickets to technicians: the manager's ticket is listed, opens and exports for the technician
                Assert.Equal(2, Site.Cells(Site.Grid(tech, area, ctl, tag), 1).Count);
                Assert.DoesNotContain("not found or you may not see it", tech.Text(area + "/" + ctl + "/Edit/" + adminTicket));
                Assert.Contains("\"" + adminTicket + "\",\"" + tag + " a\"", Browser.Text(Site.Export(tech, type, tag, "ID,Summary", "CSV")));
            }
        }

        [Theory, MemberData(nameof(Types))]
        public void CreateFromATemplateWithRequestorDefaultsSlaCustomFieldAndFileMailsAndAutoAssigns(string area, string ctl, string type)
        {
            string summary = Site.Unique("create");
            using (var manager = new Session("manager"))
            {
                string page = manager.Text(area + "/" + ctl + "/Create");
                string template = Regex.Match(page, "id=\"templateId\"[^>]*>\\s*<option value=\"\"></option>\\s*<option value=\"(\\d+)\"").Groups[1].Value;
                var fromTemplate = manager.Json("Admin/Template/CreateFromTemplate/" + template);
                var requestor = manager.Json("Incidents/Ticket/GetRequestorDetails", "id", "4");
                var sla = manager.Json("Admin/SLA/GetSLA", "clientId", "1", "priorityId", "1", "categoryId", "6");
                string target = DateTime.ParseExact((string)sla["targetDate"], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
                string custom = null, customValue = null;

                int id = Site.Create(manager, area, ctl, summary, f =>
                {
                    Site.Set(f, "issue.issueDesc", (string)fromTemplate["templateDesc"]);
                    Site.Set(f, "issue.identifiedBy", "4");
                    Site.Set(f, "issue.clientId", requestor["clientId"].ToString());
                    Site.Set(f, "issue.relatedProject", requestor["projectId"].ToString());
                    Site.Set(f, "issue.urgencyId", (string)requestor["urgencyDefault"]);
                    Site.Set(f, "issue.priorityId", "1");
                    Site.Set(f, "issue.targetResolutionDate", target);
                    Site.Set(f, "issue.categoryId", "6");
                    Site.Set(f, "issue.subCategoryId", "7");
                    var field = f.First(x => x.Key.StartsWith("custom_field."));
                    custom = field.Key;
                    customValue = field.Value == "" ? summary : field.Value;
                    Site.Set(f, custom, customValue);
                }, summary + ".txt", Encoding.ASCII.GetBytes("note"));

                Assert.Equal("4|1|1|" + requestor["urgencyDefault"] + "|" + fromTemplate["templateDesc"] + "|" + target + "|3|2",
                    Db("SELECT CONCAT_WS('|', identified_by, client_id, project_id, urgency_id, issue_desc, DATE_FORMAT(target_resolution_date, '%Y-%m-%d %H:%i:%s'), created_by, assigned_to) FROM t_issues WHERE ID = @p0", id));
                Assert.Equal(type, Db("SELECT code_desc FROM lt_ticket_type t JOIN t_issues i ON i.ticket_type = t.ID WHERE i.ID = @p0", id));
                Assert.Equal("note", Db("SELECT CAST(attachment AS CHAR) FROM t_attachments WHERE issue_id = @p0 AND attach_filename = @p1", id, summary + ".txt"));
                Assert.Equal(customValue, Db("SELECT data_value FROM t_custom_field_data d JOIN t_custom_fields f ON f.ID = d.column_id WHERE d.ref_table_id = @p0 AND f.column_name = @p1", id, custom.Substring(13)));
                var mails = Site.Mails(summary);
                Assert.Contains(mails, m => m.Contains("To: client@minozo.local") && m.Contains("Subject: [Ticket:" + id + "]"));
                Assert.Contains(mails, m => m.Contains("To: tech@minozo.local") && m.Contains("assigned to you") && m.Contains("Dear tech,"));
            }
        }

        [Theory, MemberData(nameof(Types))]
        public void EditCommentReassignAndCloseToTheKnowledgeBaseKeepHistoryMailsAndCounts(string area, string ctl, string type)
        {
            string summary = Site.Unique("edit"), path = area + "/" + ctl + "/Edit/";
            using (var manager = new Session("manager"))
            using (var tech = new Session("tech"))
            {
                int id = Site.Create(manager, area, ctl, summary, f => { Site.Set(f, "issue.identifiedBy", "4"); Site.Set(f, "issue.subCategoryId", "2"); });
                int before = Assigned(3);

                var form = Site.Form(tech.Text(path + id), "/" + path + id);
                Site.Set(form, "comments", "Looked at it");
                Site.Set(form, "issue.statusId", "3");
                Site.Set(form, "issue.assignedTo", "3");
                Assert.Equal("/" + path + id, Site.Location(tech.PostMultipart(path + id, form)));

                Assert.Equal("3|1", Db("SELECT CONCAT_WS('|', assigned_to, first_response_date IS NOT NULL) FROM t_issues WHERE ID = @p0", id));
                Assert.Equal("tech: Looked at it", Db("SELECT CONCAT(comment_by_username, ': ', comments) FROM t_issue_progress WHERE issue_id = @p0", id));
                Assert.Contains("Ticket has been assigned to manager", Db("SELECT history_info FROM t_issues WHERE ID = @p0", id));
                Assert.Equal(before + 1, Assigned(3));
                Assert.Contains(Site.Mails(summary), m => m.Contains("To: manager@minozo.local") && m.Contains("assigned to you"));
                Assert.Contains(Site.Mails(summary), m => m.Contains("To: client@minozo.local") && m.Contains("[Ticket:" + id + "]"));

                form = Site.Form(manager.Text(path + id), "/" + path + id);
                Site.Set(form, "issue.statusId", Db("SELECT ID FROM lt_status WHERE code_desc = 'Closed'"));
                Site.Set(form, "issue.resolutionCodeId", "1");
                Site.Set(form, "issue.resolutionSummary", "Fixed it");
                Site.Set(form, "issue.actualResolutionDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                Site.Set(form, "SaveToKB", "true");
                Assert.Equal("/" + path + id, Site.Location(manager.PostMultipart(path + id, form)));

                Assert.Contains("Ticket has been closed", Db("SELECT history_info FROM t_issues WHERE ID = @p0", id));
                Assert.Contains("Fixed it", Db("SELECT details FROM t_knowledgebase WHERE title = @p0", summary));
                Assert.Equal(before, Assigned(3));
                Assert.Contains(Site.Mails(summary), m => m.Contains("To: client@minozo.local") && m.Contains("[Ticket:" + id + "]") && m.Contains("closed"));
                Assert.Contains("Looked at it", manager.Text(path + id));
            }
        }

        [Theory, MemberData(nameof(Types))]
        public void AClientEditsOnlyOwnTicketsAndOnlyTheFieldsTheFormOffers(string area, string ctl, string type)
        {
            string tag = Site.Unique("own"), path = area + "/" + ctl + "/Edit/";
            using (var client = new Session("client"))
            using (var manager = new Session("manager"))
            {
                int other = Site.Create(manager, area, ctl, tag + " other", f => Site.Set(f, "issue.identifiedBy", "1"));
                int own = Site.Create(client, area, ctl, tag + " own");
                string kept = "SELECT CONCAT_WS('|', IFNULL(assigned_to, '-'), rating, created_by) FROM t_issues WHERE ID = @p0", before = Db(kept, own);

                // the form of the client's own ticket posted for another's ticket changes nothing
                var form = Site.Form(client.Text(path + own), "/" + path + own);
                Site.Set(form, "issue.issueSummary", tag + " changed");
                Assert.Contains("not found or you may not see it", Browser.Text(client.PostMultipart(path + other, form)));
                Assert.Equal(tag + " other", Db("SELECT issue_summary FROM t_issues WHERE ID = @p0", other));

                // fields the form does not offer the client are not taken
                Site.Set(form, "issue.assignedTo", "3");
                Site.Set(form, "issue.rating", "99");
                Site.Set(form, "issue.createdBy", "1");
                Assert.Equal("/" + path + own, Site.Location(client.PostMultipart(path + own, form)));
                Assert.Equal(tag + " changed", Db("SELECT issue_summary FROM t_issues WHERE ID = @p0", own));
                Assert.Equal(before, Db(kept, own));
            }
        }

        [Fact]
        public void AClientGetsNoAttachmentPrintOrRequestorDetailsOfAnothersTicket()
        {
            string summary = Site.Unique("others");
            using (var client = new Session("client"))
            using (var manager = new Session("manager"))
            {
                int id = Site.Create(manager, "Incidents", "Ticket", summary, f => Site.Set(f, "issue.identifiedBy", "1"), "a.txt", Encoding.ASCII.GetBytes(summary));
                string attachment = Db("SELECT ID FROM t_attachments WHERE issue_id = @p0", id);

                Assert.Equal(HttpStatusCode.NotFound, client.Get("Incidents/Ticket/GetAttachment/" + attachment).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.Get("Incidents/Ticket/PrintIssue/" + id).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, client.Post("Incidents/Ticket/DeleteAttachment", "id", attachment).StatusCode);
                Assert.Equal("1", Db("SELECT COUNT(*) FROM t_attachments WHERE issue_id = @p0", id));
                Assert.Equal(HttpStatusCode.NotFound, client.Post("Incidents/Ticket/GetRequestorDetails", "id", "1").StatusCode);

                // nor is what is not there
                Assert.Equal(HttpStatusCode.NotFound, manager.Post("Incidents/Ticket/DeleteAttachment", "id", "0").StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, manager.Get("Incidents/Ticket/PrintIssue/0").StatusCode);
            }
        }

        [Fact]
        public void RequestorDetailsOfAClientWithoutDefaultSettingsComeWithoutDefaults()
        {
            int client = AppDatabase.Insert("INSERT INTO lt_client (client_name) VALUES (@p0)", Site.Unique("client"));
            int user = AppDatabase.Insert("INSERT INTO t_user (userName, email, clientId, activeUser) VALUES (@p0, 'new@minozo.local', @p1, 1)", Site.Unique("user"), client);
            using (var manager = new Session("manager"))
            {
                var details = manager.Json("Incidents/Ticket/GetRequestorDetails", "id", user.ToString());
                Assert.Equal(client, details["clientId"]);
                Assert.Null(details["priorityDefault"]);
            }
        }

        [Fact]
        public void ADropDownFieldShowsItsStoredChoiceSelected()
        {
            string summary = Site.Unique("choice"), lists = "UPDATE t_custom_fields SET list_values = @p0 WHERE column_name = 'cost_centre'";
            AppDatabase.Insert(lists, "CC100,CC200,CC1000");
            try
            {
                using (var manager = new Session("manager"))
                {
                    int id = Site.Create(manager, "ServiceRequests", "Request", summary, f => Site.Set(f, "custom_field.cost_centre", "CC100"));
                    string page = manager.Text("ServiceRequests/Request/Edit/" + id);
                    Assert.Equal(new[] { "CC100" }, Regex.Matches(page, "<option selected=\"selected\" value=\"(CC\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                }
            }
            finally { AppDatabase.Insert(lists, "CC100,CC200"); }
        }

        [Fact]
        public void AnUpdateIsCopiedToTheCcListWhenOnlyTheCopyIsSetForAnSmsNotification()
        {
            string summary = Site.Unique("sms"), setting = "UPDATE lt_client_settings SET setting_value = @p0 WHERE client_id = 1 AND setting_id = @p1";
            using (var manager = new Session("manager"))
            {
                int id = Site.Create(manager, "Incidents", "Ticket", summary, f => { Site.Set(f, "issue.identifiedBy", "4"); Site.Set(f, "issue.ccEmailList", "cc@minozo.local"); });
                var form = Site.Form(manager.Text("Incidents/Ticket/Edit/" + id), "/Incidents/Ticket/Edit/" + id);
                Site.Set(form, "comments", "Parts ordered");
                AppDatabase.Insert(setting, "false", 16);
                AppDatabase.Insert(setting, "true", 17);
                AppDatabase.Insert("UPDATE t_notification SET notif_type = 'SMS' WHERE ID = 3");
                try
                {
                    Assert.Equal("/Incidents/Ticket/Edit/" + id, Site.Location(manager.PostMultipart("Incidents/Ticket/Edit/" + id, form)));
                }
                finally
                {
                    AppDatabase.Insert(setting, "true", 16);
                    AppDatabase.Insert(setting, "false", 17);
                    AppDatabase.Insert("UPDATE t_notification SET notif_type = 'email' WHERE ID = 3");
                }
                Assert.Contains(WebApp.MailFiles().Select(System.IO.File.ReadAllText), m => m.Contains("Incident updated: -" + summary + "-") && m.Contains("Cc: cc@minozo.local"));
            }
        }

        [Fact]
        public void SeveralServiceRequestsAreAssignedAndClosedFromTheGrid()
        {
            string tag = Site.Unique("bulk");
            using (var manager = new Session("manager"))
            {
                string[] ids = new[] { "1", "2" }.Select(n => Site.Create(manager, "ServiceRequests", "Request", tag + n, f => { Site.Set(f, "issue.identifiedBy", "4");
                    Site.Set(f, "issue.subCategoryId", n == "1" ? "2" : ""); }).ToString()).ToArray();
                string where = "FROM t_issues WHERE ID IN (@p0, @p1)";

                using (var client = new Session("client"))
                    client.Post("Incidents/Ticket/AssignIssues", "issueIds", ids[0], "assignTo", "tech", "controllerName", "Request", "areaName", "ServiceRequests");
                Assert.Equal("0", Db("SELECT COUNT(*) " + where + " AND history_info LIKE '%by client%'", ids[0], ids[1]));
                Assert.Equal("/ServiceRequests/Request", Site.Location(manager.Post("Incidents/Ticket/AssignIssues",
                    "issueIds", ids[0], "issueIds", ids[1], "assignTo", "tech", "controllerName", "Request", "areaName", "ServiceRequests")));
                Assert.Equal("2", Db("SELECT COUNT(*) " + where + " AND assigned_to = 2 AND history_info LIKE '%assigned to tech by manager%'", ids[0], ids[1]));
                Assert.Equal(2, Site.Mails(tag).Count(m => m.Contains("To: tech@minozo.local") && m.Contains("assigned to you")));

                var close = Site.Form(manager.Text("ServiceRequests/Request"), "/Incidents/Ticket/CloseIssues");
                Site.Set(close, "resSummary", "Done");
                close.AddRange(ids.Select(i => new KeyValuePair<string, string>("issueIds", i)));
                string closed = "SELECT COUNT(*) " + where + " AND status_id = (SELECT ID FROM lt_status WHERE code_desc = 'Closed')";
                using (var client = new Session("client"))
                    client.PostMultipart("Incidents/Ticket/CloseIssues", close);
                manager.Get("Incidents/Ticket/CloseIssues?" + string.Join("&", close.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value))));
                Assert.Equal("0", Db(closed, ids[0], ids[1]));

                Site.Set(close, "addToKB", "true");
                Assert.Equal("/ServiceRequests/Request", Site.Location(manager.PostMultipart("Incidents/Ticket/CloseIssues", close)));
                Assert.Equal("2", Db(closed + " AND resolution_summary = 'Done' AND history_info LIKE '%Ticket has been closed%'", ids[0], ids[1]));
                Assert.Equal("1", Db("SELECT COUNT(*) FROM t_knowledgebase WHERE title LIKE @p0", tag + "%"));
                Assert.Equal(2, Site.Mails(tag).Count(m => m.Contains("[Ticket:") && m.Contains("closed")));
            }
        }

        [Theory, MemberData(nameof(Types))]
        public void TheFilteredListExportsToPdfAndCsv(string area, string ctl, string type)
        {
            string summary = Site.Unique("export");
            using (var manager = new Session("manager"))
            {
                int id = Site.Create(manager, area, ctl, summary + " 19\" screen", f => Site.Set(f, "issue.requestCost", "850.50"));
                Func<string, System.Net.Http.HttpResponseMessage> export = kind => Site.Export(manager, type, summary,
                    "ID,Summary,Description,Identified By,Identified Date,Target Resolution Date,Project,Status,Request Cost,Authorized By,Authorized Date", kind);

                var pdf = export("PDF");
                Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Content.ReadAsByteArrayAsync().Result, 0, 4));
                string[] csv = Browser.Text(export("CSV")).Split('\n');
                Assert.Contains(csv, l => l.StartsWith("\"ID\",\"Summary\",\"Description\""));
                Assert.Equal(1, csv.Count(l => l.StartsWith("\"" + id + "\",\"" + summary + " 19\"\" screen\"") && l.Contains("\"850.50\",\"\",\"\",")));
            }
        }

        [Fact]
        public void ATicketPrintsToPdfWithItsAttachmentEmbedded()
        {
            string summary = Site.Unique("print");
            using (var manager = new Session("manager"))
            {
                int id = Site.Create(manager, "Incidents", "Ticket", summary, null, summary + ".txt", Encoding.ASCII.GetBytes("attached"));
                var pdf = manager.Get("Incidents/Ticket/PrintIssue/" + id);
                string bytes = Encoding.ASCII.GetString(pdf.Content.ReadAsByteArrayAsync().Result);

                Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
                Assert.StartsWith("%PDF", bytes);
                Assert.Contains(summary + ".txt", bytes);
            }
        }

        [Fact]
        public void AnAttachmentDownloadsAndDeletes()
        {
            string summary = Site.Unique("attach");
            using (var tech = new Session("tech"))
            {
                int id = Site.Create(tech, "Incidents", "Ticket", summary, null, "a.txt", Encoding.ASCII.GetBytes(summary));
                string attachment = Db("SELECT ID FROM t_attachments WHERE issue_id = @p0", id);
                Assert.Contains("Incidents/Ticket/GetAttachment/" + attachment, tech.Text("Incidents/Ticket/Edit/" + id));

                var file = tech.Get("Incidents/Ticket/GetAttachment/" + attachment);
                Assert.Equal(summary, Browser.Text(file));
                Assert.Equal("text/plain", file.Content.Headers.ContentType.MediaType);
                Assert.Equal("Attachment deleted", tech.Json("Incidents/Ticket/DeleteAttachment", "id", attachment)["message"]);
                Assert.Equal("0", Db("SELECT COUNT(*) FROM t_attachments WHERE issue_id = @p0", id));
            }
        }

        [Fact]
        public void AnIncidentConvertsToAServiceRequestEscalatesAndIsRatedOnce()
        {
            string summary = Site.Unique("convert");
            using (var manager = new Session("manager"))
            {
                int id = Site.Create(manager, "Incidents", "Ticket", summary, f => { Site.Set(f, "issue.identifiedBy", "4"); Site.Set(f, "issue.priorityId", "1"); });

                // the requestor, a client, neither converts nor escalates the ticket
                using (var client = new Session("client"))
                {
                    client.Post("Incidents/Ticket/ChangeToSR", "id", id.ToString());
                    client.Get("Incidents/Ticket/Escalate/" + id);
                }
                Assert.Equal("Incident|0", Db("SELECT CONCAT_WS('|', t.code_desc, IFNULL(i.escalation_level, 0)) FROM lt_ticket_type t JOIN t_issues i ON i.ticket_type = t.ID WHERE i.ID = @p0", id));

                Assert.Equal(true, manager.Json("Incidents/Ticket/ChangeToSR", "id", id.ToString())["result"]);
                Assert.Equal("Service Request", Db("SELECT code_desc FROM lt_ticket_type t JOIN t_issues i ON i.ticket_type = t.ID WHERE i.ID = @p0", id));
                Assert.Contains(summary, manager.Text("ServiceRequests/Request/Edit/" + id));

                Assert.Equal("/Incidents/Ticket", Site.Location(manager.Get("Incidents/Ticket/Escalate/" + id)));
                Assert.Equal("1|3", Db("SELECT CONCAT_WS('|', escalation_level, assigned_to) FROM t_issues WHERE ID = @p0", id));

                var first = manager.Json("Incidents/Ticket/Rate", "id", id.ToString(), "score", "4");
                Assert.Equal(true, first["newRating"]);
                Assert.Equal(4m, Convert.ToDecimal(first["averageRating"]));
                Assert.Equal(false, manager.Json("Incidents/Ticket/Rate", "id", id.ToString(), "score", "2")["newRating"]);
                Assert.Equal("4|1", Db("SELECT CONCAT_WS('|', rating, total_raters) FROM t_issues WHERE ID = @p0", id));
            }
        }

        [Fact]
        public void RelatedTicketsAreFoundByTextAndCategoryLinkedAndUnlinked()
        {
            string tag = Site.Unique("related");
            using (var tech = new Session("tech"))
            {
                int parent = Site.Create(tech, "Incidents", "Ticket", tag + " parent");
                int other = Site.Create(tech, "Incidents", "Ticket", tag + " other", f => { Site.Set(f, "issue.categoryId", "3"); Site.Set(f, "issue.subCategoryId", "5"); });
                string box = "class=\"pick\" value=\"" + other + "\"";

                Assert.Contains(box, tech.Text("Incidents/RelatedIssues/SearchIssues?parentId=" + parent + "&str=" + tag));
                Assert.Contains(box, tech.Text("Incidents/RelatedIssues/SearchIssueCategory?parentId=" + parent + "&categoryId=3&subCategoryId=5"));

                Assert.Contains(box, Browser.Text(tech.Post("Incidents/RelatedIssues/LinkIssuesById", "parentId", parent.ToString(), "issueIds", other.ToString())));
                Assert.Equal("1", Db("SELECT COUNT(*) FROM t_related_issues WHERE parent_issue_id = @p0 AND related_issue_id = @p1", parent, other));
                Assert.Contains("data-id=\"" + other + "\"", tech.Text("Incidents/Ticket/Edit/" + parent));

                Assert.DoesNotContain(box, Browser.Text(tech.Post("Incidents/RelatedIssues/UnLinkIssues", "parentId", parent.ToString(), "issueIds", other.ToString())));
                Assert.Equal("0", Db("SELECT COUNT(*) FROM t_related_issues WHERE parent_issue_id = @p0", parent));
            }
        }

        [Fact]
        public void QuickSearchAndTheLookUpsAnswer()
        {
            string word = Site.Unique("zq");
            using (var client = new Session("client"))
            {
                int id = Site.Create(client, "ServiceRequests", "Request", "Need " + word + " please");
                var json = new JavaScriptSerializer();
                Func<string, string[], string> post = (path, args) => Browser.Text(client.Post(path, args));

                var found = json.Deserialize<List<Dictionary<string, object>>>(post("Incidents/Search/SearchIssues", new[] { "str", word, "tktType", "Service Request" }));
                Assert.Equal(id, found.Single()["ID"]);
                Assert.Contains("\"label\":\"tech\"", post("Incidents/Search/GetUsersList", new[] { "queryStr", "tec" }));
                Assert.Contains("{\"value\":2,\"label\":\"Printers\"}", post("Incidents/Search/GetSubCategory", new[] { "category", "1" }));
                Assert.Contains("{\"value\":1,\"label\":\"Helpdesk rollout\"}", post("Incidents/Search/GetClientProjects", new[] { "client", "1" }));
                Assert.Equal("client@minozo.local", client.Json("Incidents/Ticket/GetRequestorDetails", "id", "4")["email"]);
            }
        }
    }
}
