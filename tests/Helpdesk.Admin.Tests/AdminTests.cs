using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using Helpdesk.WebUI.Http.Tests;
using static Helpdesk.WebUI.Http.Tests.Browser;
using Xunit;

namespace Helpdesk.Admin.Tests
{
    /// <summary>
    /// The Admin area's jobs over HTTP against the running app, the seeded admin logged in (App_Data/Seed.sql).
    /// Rows are added under unique names, so the tests can run again on the same database.
    /// </summary>
    public class AdminTests : IDisposable
    {
        private static int calls;
        private readonly Browser admin = new Browser();
        private readonly string u = Guid.NewGuid().ToString("N").Substring(0, 8);

        public AdminTests()
        {
            WebApp.EnsureStarted();
            admin.LogIn("admin", "admin123");
        }

        public void Dispose()
        {
            admin.Dispose();
        }

        [Fact]
        public void MenuLinksEveryAdminScreenWithItsIconAndEachScreenOpens()
        {
            string menu = Text(admin.Get("Admin"));
            foreach (string screen in new[] { "IssueStatus", "Priority", "Impact", "Urgency", "ServiceType", "Category", "ResolutionCode",
                "CustomField", "SLA", "Escalation", "Assignment", "Client", "Project", "Department", "PersonnelGroup", "ActiveDirectory",
                "Hours", "Holiday", "Weekend", "Notification", "NotifPreferences", "SurveyOptions", "SurveyQuestions", "Survey",
                "FAQCategory", "ForumCategory", "Customize", "ArchivePreferences" })
            {
                Assert.Contains("href=\"/Admin/" + screen + "\"", menu);
                Assert.Equal(HttpStatusCode.OK, admin.Get("Admin/" + screen + "?_=" + Nd()).StatusCode);
            }
            HttpResponseMessage icon = admin.Get(Regex.Match(menu, "Admin/Main/GetLookupIcon/\\d+").Value);
            Assert.Equal("image/png", icon.Content.Headers.ContentType.MediaType);
        }

        [Theory]
        [InlineData("Priority", "codeDesc", "")]
        [InlineData("Impact", "codeDesc", "")]
        [InlineData("IssueStatus", "codeDesc", "")]
        [InlineData("Urgency", "codeDesc", "")]
        [InlineData("ServiceType", "codeDesc", "")]
        [InlineData("ResolutionCode", "codeDesc", "")]
        [InlineData("FAQCategory", "categoryDesc", "")]
        [InlineData("ForumCategory", "forumName", "forumDesc=About anything")]
        [InlineData("Department", "deptName", "location=Floor 2")]
        [InlineData("Client", "clientName", "clientLocation=Leeds|clientContactPers=Ann|clientEmail=ann@acme.test|clientPhoneNum=555")]
        [InlineData("PersonnelGroup", "groupName", "groupEmail=field@acme.test|costPerDay=120.50")]
        [InlineData("SurveyOptions", "optionText", "optionTypeId=2")]
        public void LookupGridAddsARowThatIsEditedAndReadBack(string grid, string nameField, string others)
        {
            string[] more = others.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).SelectMany(f => f.Split(new[] { '=' }, 2)).ToArray();
            GridEdit(grid, "add", "_empty", new[] { nameField, "A " + u }.Concat(more).ToArray());
            string id = Row(grid, nameField, "A " + u)[0];

            GridEdit(grid, "edit", id, new[] { nameField, "B " + u }.Concat(more).ToArray());

            string[] row = Row(grid, nameField, "B " + u);
            Assert.Equal(id, row[0]);
            for (int i = 1; i < more.Length; i += 2)
                Assert.Contains(more[i], row);
        }

        [Fact]
        public void CategoryGridSearchesByParentAndSortsDescending()
        {
            GridEdit("Category", "add", "_empty", "codeDesc", "Alpha " + u, "parentId", "1");
            GridEdit("Category", "add", "_empty", "codeDesc", "Beta " + u, "parentId", "1");
            GridEdit("Category", "add", "_empty", "codeDesc", "Gamma " + u, "parentId", "");

            List<string[]> rows = Grid("Category", "codeDesc desc", "parentCategory", "cn", "Hardware", "codeDesc", "cn", u);

            Assert.Equal(new[] { "Beta " + u, "Alpha " + u }, rows.Select(r => r[1]));
            Assert.All(rows, r => Assert.Equal(new[] { "1", "Hardware" }, r.Skip(2)));
            string parents = Text(admin.Get("Admin/Category/GetCategories?_=" + Nd()));
            Assert.Contains("Gamma " + u, parents);
            Assert.DoesNotContain("Alpha " + u, parents);
        }

        [Fact]
        public void ProjectDatesComeBackAsTheFormShowsThem()
        {
            GridEdit("Project", "add", "_empty", "projectCode", u, "projectName", "P " + u, "projectDesc", "", "clientID", "1",
                "startDate", "14/03/2026", "endDate", "");
            string[] p = Row("Project", "projectName", "P " + u);
            Assert.Equal(new[] { "1", "MinoZo", "14/03/2026", null }, p.Skip(4));

            // the edit form posts back the dates as the grid shows them
            GridEdit("Project", "edit", p[0], "projectCode", u, "projectName", "P " + u, "projectDesc", "", "clientID", "1",
                "startDate", p[6], "endDate", "30/06/2026");

            Assert.Equal(new[] { "14/03/2026", "30/06/2026" }, Row("Project", "projectName", "P " + u).Skip(6));
        }

        [Fact]
        public void WorkingHoursHolidaysAndWeekendDaysKeepWhatIsEntered()
        {
            GridEdit("Hours", "add", "_empty", "startTime", "10:00:00", "endTime", "11:00:00");
            string[] h = Grid("Hours", "ID desc")[0];
            Assert.Equal(new[] { "10:00:00", "11:00:00" }, h.Skip(1));
            GridEdit("Hours", "edit", h[0], "startTime", "10:00:00", "endTime", "12:30:00");
            Assert.Equal("12:30:00", Grid("Hours", "ID desc")[0][2]);

            // a holiday long past, so no SLA moves
            GridEdit("Holiday", "add", "_empty", "date", "13/02/2001");
            string[] d = Grid("Holiday", "ID desc")[0];
            Assert.Equal("13/02/2001", d[1]);
            GridEdit("Holiday", "edit", d[0], "date", d[1].Replace("13/", "14/"));
            Assert.Equal("14/02/2001", Grid("Holiday", "ID desc")[0][1]);
            // a holiday without its date is refused with a message; a request with no date field at all does no harm
            HttpResponseMessage undated = admin.Post("Admin/Holiday/Edit", "oper", "add", "id", "_empty", "date", "");
            Assert.Equal(HttpStatusCode.BadRequest, undated.StatusCode);
            Assert.Equal(400, (int)admin.Post("Admin/Holiday/Edit", "oper", "edit", "id", d[0]).StatusCode);
            GridEdit("Holiday", "del", d[0]);
            Assert.Equal(d[0], Grid("Holiday", "ID desc")[0][0]);

            GridEdit("Weekend", "add", "_empty", "weekendDay", "3");
            string[] w = Grid("Weekend", "ID desc")[0];
            Assert.Equal("Wednesday", w[1]);
            GridEdit("Weekend", "edit", w[0], "weekendDay", "4");
            Assert.Equal("Thursday", Grid("Weekend", "ID desc")[0][1]);
            GridEdit("Weekend", "del", w[0]);
            Assert.DoesNotContain(Grid("Weekend", "ID desc"), r => r[0] == w[0]);
        }

        [Fact]
        public void SlaForANewClientGivesItsTargetDate()
        {
            string client = NewClient();
            GridEdit("Project", "add", "_empty", "projectCode", u, "projectName", "P " + u, "projectDesc", "", "clientID", client,
                "startDate", "", "endDate", "");
            string projects = Text(admin.Get("Admin/SLA/GetProjects?clientId=" + client + "&_=" + Nd()));
            Assert.Contains("P " + u, projects);
            Assert.DoesNotContain("Helpdesk rollout", projects);
            string project = Regex.Match(projects, "value=(\\d+) > P " + u).Groups[1].Value;

            GridEdit("SLA", "add", "_empty", "name", "S " + u, "clientId", client, "projectId", "", "categoryId", "", "subCategoryId", "",
                "priorityId", "1", "urgencyId", "", "slaPeriodType", "2", "period", "3");
            string[] s = Row("SLA", "name", "S " + u);
            Assert.Equal(new[] { client, "C " + u, "", "" }, s.Skip(2).Take(4));
            Assert.Equal(new[] { "2", "Day", "3" }, s.Skip(14));

            var json = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(
                Text(admin.Post("Admin/SLA/GetSLA", "clientId", client, "priorityId", "1", "nd", Nd())));
            DateTime target = DateTime.ParseExact((string)json["targetDate"], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(target, DateTime.Now.AddDays(3).AddMinutes(-5), DateTime.Now.AddDays(8));

            GridEdit("SLA", "edit", s[0], "name", "S " + u, "clientId", client, "projectId", project, "categoryId", "1", "subCategoryId", "2",
                "priorityId", "1", "urgencyId", "3", "slaPeriodType", "1", "period", "8");
            Assert.Equal(new[] { project, "P " + u, "1", "Hardware", "2", "Printers", "1", "High", "3", "Medium", "1", "Hour", "8" },
                Row("SLA", "name", "S " + u).Skip(4));
        }

        [Fact]
        public void SelectListsShowNamesAsText()
        {
            // a notification's name may hold markup
            Assert.Equal("/Admin/Notification", Where(admin.Post("Admin/Notification/Create/0", "notif.ID", "0", "notif.name", "<b>N</b> " + u,
                "notif.summary", "S", "notif.detail", "D", "notif.notifType", "email", "notif.publishOnClientSite", "false", "notif.startDate", "2026-12-20")));
            string notifications = Text(admin.Get("Admin/Escalation/GetNotifications?_=" + Nd()));
            Assert.Contains("&lt;b&gt;N&lt;/b&gt; " + u, notifications);
            Assert.DoesNotContain("<b>N</b>", notifications);
        }

        [Fact]
        public void EscalationRuleKeepsTheChosenUserAndDurationBase()
        {
            string users = Text(admin.Get("Admin/Escalation/GetTechniciansAndManagers?_=" + Nd()));
            Assert.Contains("value=2 > tech", users);
            Assert.Contains("value=3 > manager", users);
            string client = NewClient();
            string[] rule = { "name", "E " + u, "clientId", client, "projectId", "1", "priorityId", "1", "statusId", "1", "notificationId", "4",
                "enabled", "False", "escLevel", "2", "escalateTo", "3", "escDurationDate", "IdentifiedDate", "isEscalateBefore", "True", "escHours", "6" };
            GridEdit("Escalation", "add", "_empty", rule);
            string[] e = Row("Escalation", "name", "E " + u);
            Assert.Equal(new[] { "False", "2", "3", "manager", "IdentifiedDate", "1", "True", "6" }, e.Skip(12));

            rule[17] = "2";
            rule[19] = "TargetResolutionDate";
            GridEdit("Escalation", "edit", e[0], rule);

            Assert.Equal(new[] { "2", "tech", "TargetResolutionDate", "0" }, Row("Escalation", "name", "E " + u).Skip(14).Take(4));
        }

        [Fact]
        public void AssignmentGoesToTheChosenStaffAndItsCategoryCountsAsTaken()
        {
            GridEdit("Category", "add", "_empty", "codeDesc", "Assign " + u, "parentId", "");
            string category = Row("Category", "codeDesc", "Assign " + u)[0];
            var form = With(With(With(Form(Text(admin.Get("Admin/Assignment/Create?_=" + Nd()))),
                "autoAssign.categoryId", category), "autoAssign.maxTickets", "5"), "autoAssign.assignmentTypeId", "1");

            Assert.Equal("/Admin/Assignment", Where(Send("Admin/Assignment/Create/0", Tick(form, "2", "3"))));

            string[] a = Grid("Assignment", "ID desc", "category", "eq", "Assign " + u).Single();
            Assert.Equal(new[] { category, "Assign " + u, "1", "Round Robin", "5" }, a.Skip(1));
            Assert.Equal(new[] { "2", "3" }, Ticked(Form(Text(admin.Get("Admin/Assignment/Edit/" + a[0] + "?_=" + Nd())))).OrderBy(i => i));
            Assert.Contains("true", Text(admin.Post("Admin/Assignment/CheckDuplicateCategory", "id", "0", "categoryId", category, "rand", "0.5")));
            Assert.Contains("false", Text(admin.Post("Admin/Assignment/CheckDuplicateCategory", "id", a[0], "categoryId", category, "rand", "0.5")));

            form = Form(Text(admin.Get("Admin/Assignment/Edit/" + a[0] + "?_=" + Nd())));
            Assert.Equal("/Admin/Assignment", Where(Send("Admin/Assignment/Edit/" + a[0], Tick(form, "2"))));
            Assert.Equal(new[] { "2" }, Ticked(Form(Text(admin.Get("Admin/Assignment/Edit/" + a[0] + "?_=" + Nd())))));
        }

        [Fact]
        public void NotificationIsCreatedAndEditedWithHtmlDetail()
        {
            string[] notif = { "notif.ID", "0", "notif.name", "N " + u, "notif.summary", "Planned", "notif.detail", "<p>See <A href=\"http://x.test\">this</A></p>",
                "notif.notifType", "web", "notif.publishOnClientSite", "true", "notif.publishOnClientSite", "false", "notif.startDate", "2026-12-20", "notif.expiryDate", "" };
            Assert.Equal("/Admin/Notification", Where(admin.Post("Admin/Notification/Create/0", notif)));
            string[] n = Row("Notification", "name", "N " + u);
            Assert.Equal(new[] { "Planned", "web", "26-12-20", null, "True" }, n.Skip(2));
            var shown = Form(Text(admin.Get("Admin/Notification/Edit/" + n[0] + "?_=" + Nd())));
            Assert.Contains("<A target='_blank' href=\"http://x.test\">", Values(shown, "notif.detail").Single());

            shown = With(With(With(shown, "notif.summary", "Changed"), "notif.notifType", "email"), "notif.publishOnClientSite", "false");
            Assert.Equal("/Admin/Notification", Where(Send("Admin/Notification/Edit/" + n[0], shown)));
            Assert.Equal(new[] { "Changed", "email" }, Row("Notification", "name", "N " + u).Skip(2).Take(2));

            // an invalid edit comes back as the dialog's form with its message
            string invalid = Text(Send("Admin/Notification/Edit/" + n[0], With(shown, "notif.name", "")));
            Assert.Contains("The Name field is required.", invalid);
            Assert.DoesNotContain("<html", invalid);
        }

        [Fact]
        public void ClientNotificationPreferencesAreSavedAndReadBack()
        {
            string client = NewClient();
            Assert.Contains("name=\"clients\"", Text(admin.Get("Admin/NotifPreferences?_=" + Nd())));
            var form = Form(Settings(client));
            var types = form.Where(f => f.Key.EndsWith(".settingType")).ToList();
            Assert.Equal(new[] { "bool", "lookup", "multi" }, types.Select(t => t.Value).Distinct().OrderBy(t => t));
            form.Insert(0, Pair("clients", client));
            foreach (var t in types)
            {
                string p = t.Key.Replace("settingType", "");
                form = t.Value == "lookup" ? With(form, p + "lookupList", "1") : t.Value == "bool" ? With(form, p + "boolValue", "false") : With(form, p + "multiList", "2", "3");
            }

            Assert.Equal("/Admin/NotifPreferences", Where(Send("Admin/NotifPreferences/Edit", form)));

            var saved = Form(Settings(client));
            foreach (var t in types)
            {
                string p = t.Key.Replace("settingType", "");
                Assert.Equal(t.Value == "lookup" ? new[] { "1" } : t.Value == "bool" ? new[] { "false" } : new[] { "2", "3" },
                    Values(saved, p + (t.Value == "lookup" ? "lookupList" : t.Value == "bool" ? "boolValue" : "multiList")));
            }
        }

        [Fact]
        public void ArchivePreferencesAreSaved()
        {
            var before = Form(Text(admin.Get("Admin/ArchivePreferences?_=" + Nd())));
            try
            {
                var changed = With(With(before, "archPref[1].isArchive", "true", "false"), "archPref[1].archiveDays", "400");
                using (var anonymous = new Browser())
                    Assert.StartsWith("/Account/Login", Where(anonymous.Post("Admin/ArchivePreferences/Edit", changed.SelectMany(f => new[] { f.Key, f.Value }).ToArray())));
                Assert.Equal(Values(before, "archPref[1].archiveDays"), Values(Form(Text(admin.Get("Admin/ArchivePreferences?_=" + Nd()))), "archPref[1].archiveDays"));
                Assert.Equal("/Admin/ArchivePreferences", Where(Send("Admin/ArchivePreferences/Edit", changed)));
                var after = Form(Text(admin.Get("Admin/ArchivePreferences?_=" + Nd())));
                Assert.Equal(new[] { "true", "false" }, Values(after, "archPref[1].isArchive"));
                Assert.Equal(new[] { "400" }, Values(after, "archPref[1].archiveDays"));
            }
            finally
            {
                Send("Admin/ArchivePreferences/Edit", before);
            }
        }

        [Fact]
        public void SurveyQuestionsTakeOptionsAndSurveysTakeQuestions()
        {
            Assert.Equal(HttpStatusCode.OK, admin.Post("Admin/SurveyQuestions/Create/0", "questionText", "Q " + u, "selectedOptions", "1,2").StatusCode);
            string q = Row("SurveyQuestions", "questionText", "Q " + u)[0];
            Assert.Equal(new[] { "Very satisfied", "Satisfied" }, Sub("SurveyQuestions/GetOptions", q));
            admin.Post("Admin/SurveyQuestions/Edit/" + q, "questionText", "Q " + u, "selectedOptions", "2");
            Assert.Equal(new[] { "Satisfied" }, Sub("SurveyQuestions/GetOptions", q));
            admin.Post("Admin/SurveyQuestions/Edit/" + q, "questionText", "Q " + u, "selectedOptions", "");
            Assert.Empty(Sub("SurveyQuestions/GetOptions", q));
            // a form with no option chosen posts no selectedOptions at all
            admin.Post("Admin/SurveyQuestions/Edit/" + q, "questionText", "Q " + u, "selectedOptions", "1");
            Assert.Equal(HttpStatusCode.OK, admin.Post("Admin/SurveyQuestions/Edit/" + q, "questionText", "Q " + u).StatusCode);
            Assert.Empty(Sub("SurveyQuestions/GetOptions", q));
            Assert.Equal(HttpStatusCode.OK, admin.Post("Admin/SurveyQuestions/Create/0", "questionText", "Q2 " + u).StatusCode);
            Assert.Empty(Sub("SurveyQuestions/GetOptions", Row("SurveyQuestions", "questionText", "Q2 " + u)[0]));

            // the enabled checkbox posts "true,false"
            admin.Post("Admin/Survey/Create/0", "surveyName", "S " + u, "surveyText", "How did we do?", "selectedQuestions", q, "enabled", "true", "enabled", "false");
            string[] s = Row("Survey", "surveyName", "S " + u);
            Assert.Equal("True", s[3]);
            Assert.Equal(new[] { "Q " + u }, Sub("Survey/GetQuestions", s[0]));
            admin.Post("Admin/Survey/Edit/" + s[0], "surveyName", "S " + u, "surveyText", "How did we do?", "selectedQuestions", "", "enabled", "false");
            Assert.Equal("False", Row("Survey", "surveyName", "S " + u)[3]);
            Assert.Empty(Sub("Survey/GetQuestions", s[0]));
        }

        [Fact]
        public void CustomFieldIsCreatedEditedAndItsNameCheckedForDuplicates()
        {
            string[] field = { "customFields.tableName", "Incident", "customFields.columnDisplayName", "Cf " + u, "customFields.dataType", "nvarchar",
                "customFields.columnEditorType", "TextBox", "customFields.defaultValue", "", "customFields.scaleLength", "20", "customFields.precision", "0",
                "customFields.listValues", "", "customFields.required", "false", "customFields.active", "false" };
            Func<string, string, string, string> duplicate = (table, name, id) =>
                Text(admin.Post("Admin/CustomField/CheckDuplicateColumnName", "tableName", table, "columnName", name, "ID", id, "rand", Nd()));
            Assert.Contains("false", duplicate("Incident", "Cf " + u, "0"));
            Assert.Equal("/Admin/CustomField", Where(admin.Post("Admin/CustomField/Create/0", field)));
            string[] row = Row("CustomField", "columnDisplayName", "Cf " + u);
            Assert.Equal(new[] { "Incident", "Cf " + u, "nvarchar", "TextBox" }, row.Skip(1).Take(4));
            Assert.Contains("true", duplicate("Incident", "Cf " + u, "0"));
            Assert.Contains("false", duplicate("Service Request", "Cf " + u, "0"));
            Assert.Contains("false", duplicate("Incident", "Cf " + u, row[0]));

            field[3] = "Cg " + u;
            field[5] = "int";
            Assert.Equal("/Admin/CustomField", Where(admin.Post("Admin/CustomField/Edit/" + row[0], field)));
            Assert.Equal(new[] { row[0], "Incident", "Cg " + u, "int" }, Row("CustomField", "columnDisplayName", "Cg " + u).Take(4));
        }

        [Fact]
        public void CustomizationSaveChangesTheThemeTheLayoutLoads()
        {
            var before = Form(Text(admin.Get("Admin/Customize?_=" + Nd())));
            string key = before.Last(f => f.Key.EndsWith(".attributeValue")).Key, colour = "#" + u.Substring(0, 6);
            try
            {
                Assert.Equal("/Admin", Where(Send("Admin/Customize/Update", With(before, key, colour))));
                Assert.Contains(":" + colour + ";", Text(admin.Get("Admin/Customize/CustomTheme?_=" + Nd())));
                Assert.Contains("/Admin/Customize/CustomTheme", Text(admin.Get("Admin")));
            }
            finally
            {
                Send("Admin/Customize/Update", before);
            }
        }

        [Fact]
        public void TicketFormSavedAsTemplateFillsTheFormAgain()
        {
            using (var tech = new Browser())
            {
                tech.LogIn("tech", "tech123");
                Assert.Contains("T " + u, Text(tech.Post("Admin/Template/AddToTemplate", "name", "T " + u, "summary", "Printer jammed",
                    "description", "Paper jam", "status", "1", "priority", "2", "urgency", "3", "impact", "1", "category", "1", "subCategory", "2",
                    "serviceType", "1", "assignedTo", "2", "ticketType", "Incident")));
                string id = Regex.Match(Text(tech.Get("Incidents/Ticket/Create")), "<option value=\"(\\d+)\">T " + u + "</option>").Groups[1].Value;

                var t = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(Text(tech.Post("Admin/Template/CreateFromTemplate/" + id)));

                Assert.Equal(new object[] { "Printer jammed", "Paper jam", 1, 2, 3, 1, 1, 2, 1, 2 }, new[] { "templateSummary", "templateDesc",
                    "statusId", "priorityId", "urgencyId", "impactId", "categoryId", "subCategoryId", "serviceTypeId", "assignedTo" }.Select(k => t[k]));
            }
        }

        [Fact]
        public void ActiveDirectoryImportSaysItIsNotConfigured()
        {
            Assert.Contains("Admin/ActiveDirectory/UploadActiveDirectoryUsers", Text(admin.Get("Admin/ActiveDirectory")));
            Assert.Contains("Active Directory is not configured", Text(admin.Get("Admin/ActiveDirectory/UploadActiveDirectoryUsers?_=" + Nd())));
        }

        [Fact]
        public void NonAdminIsSentToLogin()
        {
            using (var tech = new Browser())
            {
                tech.LogIn("tech", "tech123");
                Assert.StartsWith("/Account/Login", Where(tech.Get("Admin")));
                Assert.StartsWith("/Account/Login", Where(tech.Post("Admin/Priority/Edit", "oper", "add", "codeDesc", "X " + u)));
            }
            Assert.Empty(Grid("Priority", "ID desc", "codeDesc", "eq", "X " + u));
        }

        // ---- the browser's side: jqGrid's requests, forms as a browser posts them

        // where a redirect goes; otherwise the status and the error page's message
        private static string Where(HttpResponseMessage response)
        {
            return Browser.IsRedirect(response) ? Browser.Location(response)
                : (int)response.StatusCode + " " + Regex.Match(Text(response), "Sorry.*?<p>(.*?)</p>", RegexOptions.Singleline).Groups[1].Value;
        }

        // jqGrid's cache breaker: the actions are output-cached by their parameters
        private static string Nd()
        {
            return DateTime.UtcNow.Ticks + "-" + Interlocked.Increment(ref calls);
        }

        // GetData as the grid asks for it: a sort ("field asc|desc") and a search of (field, op, data) rules; the rows' cells
        private List<string[]> Grid(string grid, string sort, params string[] rules)
        {
            var json = new JavaScriptSerializer();
            var list = new List<string>();
            for (int i = 0; i + 2 < rules.Length; i += 3)
                list.Add(json.Serialize(new { field = rules[i], op = rules[i + 1], data = rules[i + 2] }));
            string[] s = sort.Split(' ');
            HttpResponseMessage response = admin.Post("Admin/" + grid + "/GetData", "sidx", s[0], "sord", s[1], "page", "1", "rows", "100",
                "_search", rules.Length > 0 ? "true" : "false", "filters", "{\"groupOp\":\"AND\",\"rules\":[" + string.Join(",", list) + "]}", "nd", Nd());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return Cells(Text(response));
        }

        private string[] Row(string grid, string field, string value)
        {
            return Grid(grid, "ID desc", field, "eq", value).Single();
        }

        private static List<string[]> Cells(string json)
        {
            var data = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
            return ((object[])data["rows"]).Select(r => ((object[])((Dictionary<string, object>)r)["cell"]).Select(c => (string)c).ToArray()).ToList();
        }

        // a sub-grid's rows (POST id), their text column
        private string[] Sub(string action, string id)
        {
            return Cells(Text(admin.Post("Admin/" + action, "id", id, "nd_", Nd()))).Select(c => c[1]).ToArray();
        }

        // the grid's add, edit or delete form; the action redirects back to the grid
        private void GridEdit(string grid, string oper, string id, params string[] fields)
        {
            HttpResponseMessage response = admin.Post("Admin/" + grid + "/Edit", new[] { "oper", oper, "id", id }.Concat(fields).ToArray());
            Assert.Equal("/Admin/" + grid, Where(response));
        }

        private string NewClient()
        {
            GridEdit("Client", "add", "_empty", "clientName", "C " + u, "clientLocation", "", "clientContactPers", "", "clientEmail", "", "clientPhoneNum", "");
            return Row("Client", "clientName", "C " + u)[0];
        }

        private string Settings(string client)
        {
            return Text(admin.Post("Admin/NotifPreferences/GetClientSettings", "clientId", client, "nd", Nd()));
        }

        private HttpResponseMessage Send(string path, IEnumerable<KeyValuePair<string, string>> form)
        {
            return admin.Post(path, form.SelectMany(f => new[] { f.Key, f.Value }).ToArray());
        }

        private static KeyValuePair<string, string> Pair(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }

        private static string[] Values(List<KeyValuePair<string, string>> form, string key)
        {
            return form.Where(f => f.Key == key).Select(f => f.Value).ToArray();
        }

        // the form with key's values replaced (in place, or added at the end)
        private static List<KeyValuePair<string, string>> With(List<KeyValuePair<string, string>> form, string key, params string[] values)
        {
            int at = form.FindIndex(f => f.Key == key);
            var result = form.Where(f => f.Key != key).ToList();
            result.InsertRange(at < 0 ? result.Count : at, values.Select(v => Pair(key, v)));
            return result;
        }

        // the assignment form with the given users' boxes ticked and every other box clear
        private static List<KeyValuePair<string, string>> Tick(List<KeyValuePair<string, string>> form, params string[] userIds)
        {
            foreach (var user in form.Where(f => f.Key.EndsWith(".userid")).ToList())
            {
                string box = user.Key.Replace(".userid", ".selected");
                form = userIds.Contains(user.Value) ? With(form, box, "true", "false") : With(form, box, "false");
            }
            return form;
        }

        private static string[] Ticked(List<KeyValuePair<string, string>> form)
        {
            return form.Where(f => f.Key.EndsWith(".userid") && Values(form, f.Key.Replace(".userid", ".selected")).Contains("true"))
                .Select(f => f.Value).ToArray();
        }

        // the fields a browser posts from the page's (or partial's) form, log-off form aside, in order
        private static List<KeyValuePair<string, string>> Form(string html)
        {
            var fields = new List<KeyValuePair<string, string>>();
            int header = html.IndexOf("</header>");
            foreach (Match m in Regex.Matches(html.Substring(Math.Max(header, 0)),
                "<input [^>]*>|<select [^>]*>.*?</select>|<textarea [^>]*>.*?</textarea>", RegexOptions.Singleline))
            {
                string tag = m.Value, name = Attr(tag, "name");
                if (name == null)
                    continue;
                if (tag.StartsWith("<input"))
                {
                    string type = Attr(tag, "type");
                    if ((type == "checkbox" || type == "radio") && !tag.Contains(" checked"))
                        continue;
                    fields.Add(Pair(name, Attr(tag, "value") ?? ""));
                }
                else if (tag.StartsWith("<select"))
                {
                    var options = Regex.Matches(tag, "<option [^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                    var chosen = options.Where(o => o.Contains(" selected")).ToList();
                    if (chosen.Count == 0 && !tag.Contains(" multiple") && options.Count > 0)
                        chosen.Add(options[0]);
                    fields.AddRange(chosen.Select(o => Pair(name, Attr(o, "value"))));
                }
                else
                {
                    string text = Regex.Match(tag, ">(.*)</textarea>", RegexOptions.Singleline).Groups[1].Value;
                    fields.Add(Pair(name, HttpUtility.HtmlDecode(Regex.Replace(text, "^\r?\n", ""))));
                }
            }
            return fields;
        }

        private static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }
}
