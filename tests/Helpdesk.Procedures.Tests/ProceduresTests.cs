// The procedures of 003_MinoZo/src/App_Data/Procedures.sql, called as the controllers call them ("CALL Name(@a)",
// MySqlParameter) into the app's result classes, on rows each test adds under its own ticket type, client and users.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Areas.Admin.Models;
using Helpdesk.WebUI.Areas.Dashboard.Models;
using Helpdesk.WebUI.Areas.Incidents.Models;
using Helpdesk.WebUI.Areas.Reports.Models;
using Helpdesk.WebUI.ViewModels;
using MySql.Data.MySqlClient;
using Xunit;

namespace Helpdesk.Procedures.Tests
{
    public class ProceduresTests : IDisposable
    {
        readonly string tag = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly DateTime now = DateTime.Now;
        readonly MinoZoDB db;
        readonly int type, client, category, t1, t2, t3, requester, open, held, closed, high, low, medium;

        public ProceduresTests()
        {
            Database.SetInitializer<MinoZoDB>(null);
            db = new MinoZoDB();
            type = Insert("INSERT INTO lt_ticket_type (code_desc) VALUES ({0})", tag);
            client = Insert("INSERT INTO lt_client (client_name) VALUES ({0})", tag);
            category = Insert("INSERT INTO lt_category (code_desc) VALUES ({0})", tag);
            t1 = User("t1", 1); t2 = User("t2", 1); t3 = User("t3", 0); requester = User("req", 1);
            open = Id("lt_status", "In Progress"); held = Id("lt_status", "On Hold"); closed = Id("lt_status", "Closed");
            high = Id("lt_priority", "High"); low = Id("lt_priority", "Low"); medium = Id("lt_priority", "Medium");
        }

        public void Dispose()
        {
            Exec(@"DELETE FROM t_issue_progress WHERE issue_id IN (SELECT ID FROM t_issues WHERE client_id = {0});
                DELETE FROM t_related_issues WHERE parent_issue_id IN (SELECT ID FROM t_issues WHERE client_id = {0});
                DELETE FROM t_custom_field_data WHERE table_name = {1};
                DELETE FROM t_custom_fields WHERE table_name = {1};
                DELETE FROM t_issues WHERE client_id = {0};
                DELETE FROM t_assign_details WHERE parent_assign_id IN (SELECT ID FROM t_auto_assign WHERE category_id = {2});
                DELETE FROM t_auto_assign WHERE category_id = {2};
                DELETE FROM t_escalation WHERE client_id = {0};
                DELETE FROM t_sla WHERE client_id = {0};
                DELETE FROM lt_client_settings WHERE client_id = {0};
                DELETE FROM t_user_feedback_answers WHERE feedback_id IN (SELECT ID FROM t_user_feedback WHERE client_id = {0});
                DELETE FROM t_user_feedback WHERE client_id = {0};
                DELETE FROM lt_survey WHERE survey_name = {1};
                DELETE FROM lt_survey_questions WHERE question_text = {1};
                DELETE FROM t_user_dashboard_reports WHERE report_id IN (SELECT ID FROM lt_dashbrd_rpts WHERE report_name LIKE {4});
                DELETE FROM lt_dashbrd_rpts WHERE report_name LIKE {4};
                DELETE FROM webpages_UsersInRoles WHERE userId IN (SELECT userId FROM t_user WHERE userName LIKE {4});
                DELETE FROM t_user WHERE userName LIKE {4};
                DELETE FROM lt_category WHERE ID = {2};
                DELETE FROM lt_client WHERE ID = {0};
                DELETE FROM lt_ticket_type WHERE ID = {3};", client, tag, category, type, tag + "%");
            db.Dispose();
        }

        [Fact]
        public void DashboardGridsCountsAndSummary()
        {
            int overdue = Ticket("overdue", open, high, t1, now.AddDays(-3), now.AddDays(-1));
            int dueToday = Ticket("due today", open, high, null, now.AddDays(-1), now.Date.AddHours(23).AddMinutes(59));
            int onHold = Ticket("on hold", held, low, null, now.AddDays(-2), now.AddDays(3));
            Ticket("closed", closed, low, t1, now.AddDays(-5), now.AddDays(-4), now.AddDays(-4));

            Assert.Equal(new[] { overdue, dueToday, onHold }, Grid("CALL GetOpenIssues(@ticketType, @username)", Type(), P("username", DBNull.Value)));
            Assert.Equal(new[] { overdue }, Grid("CALL GetOpenIssues(@ticketType, @username)", Type(), P("username", tag + "t1")));
            Assert.Equal(new[] { overdue }, Grid("CALL GetOverdueIssues(@ticketType, @username)", Type(), P("username", DBNull.Value)));
            Assert.Equal(new[] { dueToday, onHold }, Grid("CALL GetUnassignedIssues(@ticketType)", Type()));
            Assert.Equal(new[] { dueToday }, Grid("CALL GetUnAssignedTasksDueToday(@ticketType)", Type()));
            var mine = Call<DashboardGridViewModel>("CALL GetListOfAssignedTasksOverdue(@username, @ticketType)", P("username", tag + "t1"), Type()).Single();
            Assert.Equal(overdue + tag + "t1 In Progress " + now.AddDays(-1).ToString("g"), mine.ID + mine.assignedTo + " " + mine.status + " " + mine.targetResolutionDate.ToString("g"));

            var sum = Call<IssueSummaryRptViewModel>("CALL GetIssueSummary(@ticketType)", Type()).Single();
            Assert.Equal(new int?[] { 4, 3, 1, 2, 1, 1 }, new[] { sum.total_issues, sum.total_open, sum.total_overdue, sum.total_unassigned, sum.total_held, sum.total_closed });
            Assert.Equal(0, Call<IssueSummaryRptViewModel>("CALL GetIssueSummaryForUser(@userId, @ticketType)", P("userId", t1), Type()).Single().total_issues);
            Assert.Equal(4, Call<IssueSummaryRptViewModel>("CALL GetIssueSummaryForUser(@userId, @ticketType)", P("userId", requester), Type()).Single().total_issues);

            var byStatus = Call<ChartData>("CALL GetStatuswiseCount(@ticketType)", Type()).Select(c => c.x_axis + ":" + c.y_axis).OrderBy(c => c);
            Assert.Equal(new[] { "Closed:1", "In Progress:2", "On Hold:1" }, byStatus);
            var openByCategory = Call<ChartData>("CALL GetOpenIssueCountsByCategory(@ticketType)", Type()).Single();
            Assert.Equal(tag + ":3", openByCategory.x_axis + ":" + openByCategory.y_axis);
        }

        [Fact]
        public void IssueReportsSummariesAndAverages()
        {
            int missed = Ticket("missed", closed, high, t1, now.AddDays(-10), now.AddDays(-8), now.AddDays(-6));
            int kept = Ticket("kept", closed, low, t2, now.AddDays(-5), now.AddDays(-1), now.AddDays(-2));
            int late = Ticket("late", open, low, t1, now.AddDays(-1), now.AddHours(-2));
            Exec("UPDATE t_issues SET first_response_date = identified_on + INTERVAL 2 HOUR, total_raters = 2, average_rating = 2.5 WHERE ID = {0}", missed);
            Exec("UPDATE t_issues SET first_response_date = identified_on + INTERVAL 4 HOUR, total_raters = 1, average_rating = 4 WHERE ID = {0}", kept);

            Assert.Equal(new[] { late }, Ids(Call<IssueReportViewModel>("CALL GetOpenIssuesByPriority(@ticketType, @priorityId)", Type(), P("priorityId", 0))));
            var overdue = Call<IssueReportViewModel>("CALL GetOverdueIssuesByAssignee(@ticketType, @assignedTo)", Type(), P("assignedTo", t1)).Single();
            Assert.Equal(new object[] { late, tag + "t1", "Low", tag }, new object[] { overdue.ID, overdue.assignedTo, overdue.priority, overdue.client_name });

            var byClient = Call<IssueSummaryRptViewModel>("CALL GetIssueSummaryByClient(@ticketType, @clientId)", Type(), P("clientId", client)).Single();
            Assert.Equal(new object[] { tag, 3, 1, 2, 1 }, new object[] { byClient.grp_name, byClient.total_issues, byClient.total_open, byClient.total_closed, byClient.total_overdue });

            var days = Call<AverageDaysReportViewModel>("CALL GetAverageDaysToResolveByAssignee(@ticketType)", Type());
            Assert.Equal(new[] { tag + "t1/High/4", tag + "t2/Low/3" }, days.Select(d => d.average_type + "/" + d.breakdown_type + "/" + d.average_days));

            Assert.Equal(new[] { kept }, Ids(Call<GenericReportViewModel>("CALL GetTicketsResolvedWithinSLA(@ticketType)", Type())));
            var rated = Call<GenericReportViewModel>("CALL GetLowerTicketRatings(@ticketType)", Type()).Single();
            Assert.Equal(missed + "/2.50/" + tag + "req", rated.ID + "/" + rated.average_rating + "/" + rated.identified_by);

            var sla = Call<SLAComplianceReportViewModel>("CALL GetSLAComplianceByCategory(@d1, @d2)", P("d1", now.AddDays(-11)), P("d2", now))
                .Where(s => s.category == tag).ToList();
            Assert.Equal(new[] { missed, kept, late }, sla.Select(s => s.ID).OrderBy(i => i));
            Assert.Equal(tag + "t2", sla.Single(s => s.ID == kept).user_name);

            var ratings = Call<AverageRatingsViewModel>("CALL GetAverageRatingsByAssignee(@ticketType)", Type());
            Assert.Equal(new[] { tag + "t1:2.50", tag + "t2:4.00" }, ratings.Select(r => r.user_name + ":" + r.avg_rating));
            var response = Call<AverageResponseTimeViewModel>("CALL GetAverageResponseTimeByRequestor(@ticketType)", Type()).Single();
            Assert.Equal(3.00m, response.avg_first_response);

        }

        [Fact]
        public void SurveyReportSharesAnswersPerQuestion()
        {
            int survey = Insert("INSERT INTO lt_survey (survey_name, survey_text, enabled) VALUES ({0}, 'text', 1)", tag);
            int question = Insert("INSERT INTO lt_survey_questions (question_text) VALUES ({0})", tag);
            foreach (var answer in new[] { "Yes", "No", "Yes" })
            {
                int feedback = Insert("INSERT INTO t_user_feedback (client_id, feedback_date, submitted_by_user_id, survey_id) VALUES ({0}, '1990-01-02 10:00', {1}, {2})", client, requester, survey);
                Insert("INSERT INTO t_user_feedback_answers (feedback_id, question_id, answer) VALUES ({0}, {1}, {2})", feedback, question, answer);
            }
            var rows = Call<SurveyReportViewModel>("CALL GetSurveyReport(@start_date, @end_date)", P("start_date", new DateTime(1990, 1, 1)), P("end_date", new DateTime(1990, 1, 2)))
                .Where(r => r.survey_id == survey).ToList();
            Assert.Equal(new[] { "No 1/3 33.33", "Yes 2/3 66.67" }, rows.Select(r => string.Format("{0} {1}/{2} {3:F2}", r.answer, r.number_ans, r.total_count, r.percentage)));
            Assert.Empty(Call<SurveyReportViewModel>("CALL GetSurveyReport(@start_date, @end_date)", P("start_date", new DateTime(1990, 1, 3)), P("end_date", new DateTime(1990, 1, 4))).Where(r => r.survey_id == survey));
        }

        [Fact]
        public void SlaTargetDateForEachPeriodType()
        {
            Exec(@"INSERT INTO t_sla (sla_name, Subcategory_id, category_id, urgency_id, priority_id, client_id, project_id, sla_period_type, sla_period) VALUES
                ({0}, NULL, {1}, NULL, {2}, {3}, NULL, 0, 30), ({0}, NULL, NULL, NULL, {2}, {3}, NULL, 1, 8),
                ({0}, NULL, NULL, NULL, {4}, {3}, NULL, 2, 5), ({0}, NULL, NULL, NULL, {5}, {3}, NULL, 3, 1)", tag, category, high, client, low, medium);
            // Working time is the seed's: 09:00 to 17:00, Saturday and Sunday off. 2 January 2031 is a Thursday.
            Assert.Equal(new DateTime(2031, 1, 3, 15, 0, 0), Target(client, high, 0, new DateTime(2031, 1, 2, 15, 0, 0)));
            Assert.Equal(new DateTime(2031, 1, 6, 9, 15, 0), Target(client, high, category, new DateTime(2031, 1, 3, 16, 45, 0)));
            Assert.Equal(new DateTime(2031, 1, 9, 10, 0, 0), Target(client, low, 0, new DateTime(2031, 1, 2, 10, 0, 0)));
            Assert.Equal(new DateTime(2031, 2, 10, 10, 0, 0), Target(client, medium, 0, new DateTime(2031, 1, 8, 10, 0, 0)));
            Assert.Equal(default(DateTime), Target(0, high, 0, new DateTime(2031, 1, 2, 15, 0, 0)));
        }

        [Fact]
        public void AutoAssignmentGoesRoundRobinWithinMaxTickets()
        {
            Exec("CALL CreateUpdateAssignment(@id, @categoryId, @assignmentTypeId, @maxTickets, @enabled, @techIdList)", P("id", 0), P("categoryId", category),
                P("assignmentTypeId", Id("lt_assignment_type", "Round Robin")), P("maxTickets", 2), P("enabled", true), P("techIdList", t1 + ", " + t2 + ", " + t3));
            int assign = Int("SELECT ID FROM t_auto_assign WHERE category_id = {0}", category).Single();
            var techs = Call<AssignedTech>("CALL GetTechniciansManagersAndRoles(@assign_id)", P("assign_id", assign));
            Assert.Contains(techs, t => t.username == "tech" && t.isTech && !t.isManager && !t.selected);

            var emails = Enumerable.Range(0, 5).Select(i => AutoAssign(Ticket("auto " + i, open, high, null, now, null, null, category))).ToList();
            Assert.Equal(new[] { tag + "t1@test.local", tag + "t2@test.local", tag + "t1@test.local", tag + "t2@test.local", null }, emails.Select(a => a.techEmail));
            Assert.NotNull(emails[0].subject);
            Assert.Equal(2, Int("SELECT COUNT(*) FROM t_issues WHERE assigned_to = {0} AND assigned_date IS NOT NULL", t1).Single());

            Exec("CALL UpdateTicketsAssigned(@currTechID, @numberToAdd, @oldTechId)", P("currTechID", t1), P("numberToAdd", -1), P("oldTechId", -1));
            Assert.Equal(tag + "t1@test.local", AutoAssign(Ticket("auto 5", open, high, null, now, null, null, category)).techEmail);
            Assert.Null(AutoAssign(Ticket("assigned", open, high, t2, now, null, null, category)).techEmail);

            Exec("CALL CreateUpdateAssignment(@id, @categoryId, @assignmentTypeId, @maxTickets, @enabled, @techIdList)", P("id", assign), P("categoryId", category),
                P("assignmentTypeId", Id("lt_assignment_type", "Round Robin")), P("maxTickets", 0), P("enabled", false), P("techIdList", t2.ToString()));
            Assert.Equal(t2 + ":0", db.Database.SqlQuery<string>("SELECT CONCAT(d.technician_id, ':', a.max_tickets) FROM t_assign_details d JOIN t_auto_assign a ON a.ID = d.parent_assign_id WHERE a.ID = {0}", assign).Single());
            Assert.Null(AutoAssign(Ticket("disabled", open, high, null, now, null, null, category)).techEmail);
        }

        [Fact]
        public void EscalationConversionAndUnlinking()
        {
            Exec(@"INSERT INTO t_escalation (escalation_name, enabled, client_id, project_id, priority_id, status, escalate_to_ID, is_escalate_before, escalation_hrs, esc_duration_date, notif_id, esc_level)
                SELECT {0}, 1, {1}, NULL, {2}, NULL, {3}, 0, 4, 0, MIN(ID), 1 FROM t_notification", tag, client, high, t2);
            int a = Ticket("a", open, high, t1, now, now.AddDays(1)), b = Ticket("b", open, low, t1, now, null), c = Ticket("c", open, low, null, now, null), d = Ticket("d", open, low, null, now, null);

            Exec("CALL EscalateIssueById(@issueId, @currUser)", P("issueId", a), P("currUser", "manager"));
            Exec("CALL EscalateIssueById(@issueId, @currUser)", P("issueId", b), P("currUser", "manager"));
            Assert.Equal(t2, Int("SELECT assigned_to FROM t_issues WHERE ID = {0} AND escalation_level = 1", a).Single());
            Assert.Equal(t1, Int("SELECT assigned_to FROM t_issues WHERE ID = {0} AND escalation_level IS NULL", b).Single());
            var escalated = Call<GenericReportViewModel>("CALL GetTicketsEscalatedByPriority(@ticketType)", Type()).Single();
            Assert.Equal(a + " 1 " + now.Date, escalated.ID + " " + escalated.escalation_level + " " + escalated.escalation_date.Value.Date);

            Exec("CALL ConvertIncidentToSR(@issueId, @username)", P("issueId", b), P("username", "manager"));
            Assert.Equal("Service Request", db.Database.SqlQuery<string>("SELECT tt.code_desc FROM t_issues i JOIN lt_ticket_type tt ON tt.ID = i.ticket_type WHERE i.ID = {0}", b).Single());

            Exec("INSERT INTO t_related_issues (parent_issue_id, related_issue_id) VALUES ({0}, {1}), ({2}, {0}), ({0}, {3})", a, b, c, d);
            Exec("CALL Delete_Related_issues(@parent_id, @relList, @delimiter)", P("parent_id", a), P("relList", b + "," + c), P("delimiter", ","));
            Assert.Equal(d, Int("SELECT related_issue_id FROM t_related_issues WHERE {0} IN (parent_issue_id, related_issue_id)", a).Single());
        }

        [Fact]
        public void CustomFieldsNotifyEmailsAndSearch()
        {
            int ticket = Ticket("printer " + tag + " smells of toner", open, low, null, now, null);
            int field = Insert(@"INSERT INTO t_custom_fields (table_name, column_name, column_display_name, data_type, scale_length, `precision`, column_editor_type, required, default_value, list_values, active)
                VALUES ({0}, 'asset', 'Asset tag', 'varchar', '20', 0, 'TextBox', 1, NULL, NULL, 1), ({0}, 'floor', 'Floor', 'int', NULL, 0, 'DropDownList', 0, '1', '1,2', 1), ({0}, 'old', 'Old', 'int', NULL, 0, 'TextBox', 0, NULL, NULL, 0)", tag);
            Exec("INSERT INTO t_custom_field_data (ref_table_id, column_id, table_name, data_value) VALUES ({0}, {1}, {2}, 'A-100')", ticket, field, tag);
            var fields = Call<CustomFieldsAndData>("CALL GetCustomFieldsAndData(@tableName, @columnId)", P("tableName", tag), P("columnId", ticket));
            Assert.Equal(new[] { "asset=A-100 True", "floor= False" }, fields.Select(f => f.field + "=" + f.data + " " + f.required));

            Assert.Equal(tag + "t1@test.local;" + tag + "t2@test.local", db.Database.SqlQuery<string>("CALL GetNotifyEmailIds(@techList)", P("techList", t1 + ", " + t2)).FirstOrDefault());

            string search = "SELECT tkt.ID, issue_summary as issueSummary FROM t_issues tkt, lt_ticket_type tt WHERE MATCH (issue_summary, issue_desc) AGAINST ({0}) AND tkt.ticket_type = tt.ID AND tt.code_desc = {1}";
            Assert.Equal(new[] { ticket }, db.Database.SqlQuery<SearchHit>(search, "toner", tag).Select(h => h.ID));
        }

        [Fact]
        public void ClientSettingsTechniciansAndDashboards()
        {
            var settings = Call<SettingsModel>("CALL GetClientSettings(@clientId)", P("clientId", client));
            Assert.Equal(Int("SELECT COUNT(*) FROM lt_settings").Single(), settings.Count);
            Assert.All(settings, s => Assert.Equal(client, Int("SELECT client_id FROM lt_client_settings WHERE ID = {0}", s.clientSettingsId).Single()));
            Assert.All(settings.Where(s => s.settingType == "bool"), s => Assert.Equal(bool.Parse(s.settingValue), s.boolValue));

            int techs = Call<int>("CALL GetTechnicianCount()").Single();
            Exec("INSERT INTO webpages_UsersInRoles (userId, roleId) SELECT {0}, roleid FROM webpages_roles WHERE rolename IN ('technician', 'client')", requester);
            Assert.Equal(techs + 1, Call<int>("CALL GetTechnicianCount()").Single());
            Assert.Contains(Call<UserViewModel>("CALL GetAllTechnicians()"), u => u.userId == requester && u.userName == tag + "req");

            Exec(@"INSERT INTO lt_dashbrd_rpts (report_name, report_desc, report_type_id, tabular_report, default_report, role_name, ticket_type, method_name)
                SELECT CONCAT({0}, 'A'), 'a', MIN(ID), 1, 1, 'client, manager', 'Incident', 'OpenIssues' FROM lt_report_type UNION ALL
                SELECT CONCAT({0}, 'B'), 'b', MIN(ID), 0, 0, 'client', 'Incident', 'StatusCount' FROM lt_report_type UNION ALL
                SELECT CONCAT({0}, 'C'), 'c', MIN(ID), 0, 1, 'admin', 'Incident', 'StatusCount' FROM lt_report_type", tag);
            Assert.Equal(new[] { "A 0 True" }, Dashboard("GetDashboardReportDetails"));
            Assert.Equal(new[] { "A 0 True", "B 0 False" }, Dashboard("GetUserDashboardOptions"));
            Exec("CALL SetUserDashboardReportDisplay(@username, @reportName)", P("username", tag + "req"), P("reportName", tag + "A"));
            Assert.Empty(Dashboard("GetDashboardReportDetails"));
            Assert.Equal(new[] { "A 1 False", "B 0 False" }, Dashboard("GetUserDashboardOptions"));
        }

        IEnumerable<string> Dashboard(string procedure)
        {
            return Call<CustomizeDashboard>("CALL " + procedure + "(@username)", P("username", tag + "req"))
                .Where(d => d.reportName.StartsWith(tag))
                .Select(d => d.reportName.Substring(tag.Length) + " " + Math.Sign(d.ID) + " " + d.displayed).ToList();
        }

        DateTime Target(int clientId, int priority, int categoryId, DateTime identified)
        {
            return db.Database.SqlQuery<DateTime>("CALL GetSLATargetDate(@clientId, @priorityId, @projectId, @urgencyId, @categoryId, @subCategoryId, @identifiedDate)",
                P("clientId", clientId), P("priorityId", priority), P("projectId", 0), P("urgencyId", 0), P("categoryId", categoryId), P("subCategoryId", 0),
                P("identifiedDate", identified)).FirstOrDefault();
        }

        AutoAssignmentNotification AutoAssign(int ticket) => Call<AutoAssignmentNotification>("CALL AutoAssignTicket(@ticketID, @categoryID)", P("ticketID", ticket), P("categoryID", category)).Single();

        int Ticket(string summary, int status, int priority, int? tech, DateTime identified, DateTime? target, DateTime? resolved = null, int? categoryId = null)
        {
            return Insert(@"INSERT INTO t_issues (issue_summary, issue_desc, identified_by, identified_on, target_resolution_date, assigned_to, assigned_date, category_id,
                client_id, status_id, priority_id, urgency_id, impact_id, ticket_type, service_type_id, created_on, created_by, actual_resolution_date)
                VALUES ({0}, {0}, {1}, {2}, {3}, {4}, IF({4} IS NULL, NULL, {2}), {5}, {6}, {7}, {8}, 1, 1, {9}, 1, {2}, {1}, {10})",
                summary, requester, identified, target, tech, categoryId ?? category, client, status, priority, type, resolved);
        }

        int User(string name, int available) => Insert("INSERT INTO t_user (userName, email, activeUser, available, isRequestApprover, clientId) VALUES ({0}, {1}, 1, {2}, 0, 1)", tag + name, tag + name + "@test.local", available);

        int Id(string table, string codeDesc) => Int("SELECT ID FROM " + table + " WHERE code_desc = {0} ORDER BY ID", codeDesc).First();

        int Insert(string sql, params object[] args) => Int(sql + "; SELECT LAST_INSERT_ID()", args).Single();

        IEnumerable<int> Int(string sql, params object[] args) => db.Database.SqlQuery<int>(sql, args);

        void Exec(string sql, params object[] args) => db.Database.ExecuteSqlCommand(sql, args);

        List<T> Call<T>(string sql, params object[] parameters) => db.Database.SqlQuery<T>(sql, parameters).ToList();

        MySqlParameter Type() => P("ticketType", tag);

        static MySqlParameter P(string name, object value) => new MySqlParameter(name, value);

        int[] Grid(string sql, params object[] parameters) => Ids(Call<DashboardGridViewModel>(sql, parameters));

        static int[] Ids<T>(IEnumerable<T> rows) => rows.Select(r => (int)typeof(T).GetProperty("ID").GetValue(r)).ToArray();
    }

    // Internal, as SearchController's IssueResults is.
    class SearchHit
    {
        public virtual int ID { get; set; }
        public virtual string issueSummary { get; set; }
    }
}
