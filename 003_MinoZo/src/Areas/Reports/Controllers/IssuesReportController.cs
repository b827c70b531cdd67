/*
 * Produces downloadable manager reports for the helpdesk. Index loads the report groups and keeps
 * each group that holds at least one report the signed-in user owns or that is public. The
 * partial-view actions return parameter forms. Each POST report action calls one MySQL stored
 * procedure through the context from HelpdeskDBContext.Context, maps the rows onto a view model,
 * and hands them with column labels and a logo path to PrintHelper. The resulting stream goes to
 * GetReportFile, so every report action shares one reportType contract: a value containing PDF
 * yields a PDF, and anything else yields a CSV.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Security.Principal;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.Domain.Entities.Reports;
using Helpdesk.WebUI.Areas.Incidents.ControllerHelper;
using Helpdesk.WebUI.Areas.Reports.Models;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.WebUI.Controllers;
using Helpdesk.WebUI.Models;


namespace Helpdesk.WebUI.Areas.Reports.Controllers
{
    /// <summary>
    /// A response is cached for 20 seconds, with a separate entry for each distinct set of
    /// parameter values and each distinct Cookie header, so users with different cookies do not
    /// share a cached result. The Authorize attribute below limits every action, partial views
    /// included, to the manager role.
    /// </summary>
    [OutputCache(Duration = 20, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "manager")]
    public class IssuesReportController : CalvivelBaseController
    {
        /// <summary>
        /// Builds the report menu: returns the ordered report groups the signed-in user may see,
        /// with that user's id placed in ViewBag.
        /// </summary>
        public ActionResult Index()
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            // Matches the user row by userName against the authenticated identity name.
            // FirstOrDefault returns null when no row matches, and the userId reads below depend
            // on a row being found.
            CalvivelUser user = _db.user.FirstOrDefault(u => u.userName == User.Identity.Name);

            // Include loads each group's reports in the same query, so the in-memory filter below
            // can read report properties without a separate load per group. ToList materialises
            // the groups sorted by orderBy, and the later Where keeps that order.
            var reportGroups = _db.reportGroups
                .Include(g => g.reports)
                .OrderBy(r => r.orderBy)
                .ToList();

            // Filtering runs in memory after loading. Take user 5: a group holding a private
            // report of user 5 stays, and a group holding only a public report stays. A group
            // holding only private reports of user 7 is dropped. The reports collection inside a
            // kept group is not trimmed, so it still carries every report of that group.
            reportGroups = reportGroups.Where(rg =>
                rg.reports.Any(rep => 
                    (rep.userId == user.userId && rep.userId != null)
                    || (rep.isPublicReport == true))).ToList();

            // The view gets the user id beside the groups, and FreeEdition is set to false on
            // every call of this action.
            ViewBag.userId = user.userId;
            ViewBag.FreeEdition = false;

            return View(reportGroups);
        }

        /*////////////////////////////////////////////////////
         * Supporting Methods
         */

        private FileContentResult GetReportFile(string reportType, MemoryStream output, string filename)
        {
            // Format choice is an ordinal, case-sensitive substring test: PDF or any value
            // containing PDF gives a PDF, while pdf, CSV or an empty string take the CSV branch. A
            // null reportType throws, because Contains is called on it.
            if(reportType.Contains("PDF"))
            {
                // The content type is written to Response first and then read back as the type
                // handed to File, so both branches must set it before the return.
                Response.ContentType = "application/pdf";

                // The extension is appended to the caller's base name, so Open Issues By Priority
                // becomes Open Issues By Priority.pdf.
                filename += ".pdf";
            }
            else
            {
                // Non-PDF output is labelled with the Excel MIME type while its name ends in .csv,
                // for example Tickets Due Today.csv.
                Response.ContentType = "application/vnd.ms-excel";
                filename += ".csv";
            }

            // ToArray copies the whole buffer whatever the stream's Position is, so the stream
            // does not need rewinding. Passing a download name makes the result send a
            // Content-Disposition attachment header, so browsers save the file under that name.
            return File(output.ToArray(), Response.ContentType, filename);

        }

        /// <summary>
        /// Resolves the application-relative logo path to a physical path on the server; every
        /// report action passes this path to its print call.
        /// </summary>
        private string getLogoFile()
        {
            return Server.MapPath("~/Content/Logos/MinoZoLogo.jpg");
        }

        /*.///////////////////////////
         * Reports
         */

        [HttpPost]
        public FileContentResult OpenIssuesByPriority(string reportType, string ticketType, int priorityId = 0)
        {
            // Each report action repeats the same steps: query, labels, render, return the file.
            // The context comes from the static HelpdeskDBContext.Context property, and this
            // action does not dispose it.
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            // SqlQuery runs the CALL with ticketType and priorityId sent as bound MySQL parameters
            // and maps result columns onto IssueReportViewModel properties by name. ToList
            // executes the query at once. priorityId falls back to 0 when the posted form omits
            // it; how 0 is treated is decided inside the procedure.
            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                "CALL GetOpenIssuesByPriority(@ticketType, @priorityId)",
                 new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("priorityId", priorityId)
                ).ToList();

            // Column labels passed alongside the rows. The Project variants of the open and
            // overdue reports use these same eight labels plus a ninth, Project.
            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority" };
            string imgPath = getLogoFile();
            string filename = "Open Issues By Priority";
            // The filename string goes to PrintHelper as well as to GetReportFile. The two true
            // flags and HelpdeskConstants.PRIORITY are arguments whose effect is defined inside
            // printReports. reportType is passed here too, so the stream's format and the
            // extension GetReportFile picks are driven by the same value.
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
            );

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Same as OpenIssuesByPriority, but filtered by projectId, labelled with the extra Project
        /// column, and using HelpdeskConstants.PROJECT as the grouping argument.
        /// </summary>
        [HttpPost]
        public FileContentResult OpenIssuesByProject(string reportType, string ticketType, int projectId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                "CALL GetOpenIssuesByProject(@ticketType, @projectId)",
                new MySqlParameter("ticketType", ticketType),
                new MySqlParameter("projectId", projectId)
            ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority", "Project" };
            string imgPath = getLogoFile();
            string filename = "Open Issues By Project";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PROJECT
            );

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Open issues filtered by clientId, which defaults to 0 when omitted, with the eight
        /// standard labels and HelpdeskConstants.CLIENT as the grouping argument.
        /// </summary>
        [HttpPost]
        public FileContentResult OpenIssuesByClient(string reportType, string ticketType, int clientId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                    "CALL GetOpenIssuesByClient(@ticketType, @clientId)",
                 new MySqlParameter("ticketType", ticketType), 
                 new MySqlParameter("clientId", clientId)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority" };
            string imgPath = getLogoFile();
            string filename = "Open Issues By Client";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.CLIENT
			);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Open issues for one assignee. The form field must be named assignedTo for model binding
        /// to fill it; otherwise 0 is sent to the procedure.
        /// </summary>
        [HttpPost]
        public FileContentResult OpenIssuesByAssignee(string reportType, string ticketType, int assignedTo = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                    "CALL GetOpenIssuesByAssignee(@ticketType, @assignedTo)",
                 new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("assignedTo", assignedTo)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority" };
            string imgPath = getLogoFile();
            string filename = "Open Issues By Assignee";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>(
                 rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.ASSIGNEE
            );

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Overdue counterpart of OpenIssuesByPriority: same parameters, labels and PrintHelper
        /// arguments, but a different stored procedure and file name.
        /// </summary>
        [HttpPost]
        public FileContentResult OverdueIssuesByPriority(string reportType, string ticketType, int priorityId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                    "CALL GetOverdueIssuesByPriority(@ticketType, @priorityId)",
                             new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("priorityId", priorityId)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority" };
            string imgPath = getLogoFile();
            string filename = "Overdue Issues By Priority";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>(
				 rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
			);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Overdue issues by project. Like its open-issues twin, it carries nine labels ending in
        /// Project and passes HelpdeskConstants.PROJECT.
        /// </summary>
        [HttpPost]
        public FileContentResult OverdueIssuesByProject(string reportType, string ticketType, int projectId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                    "CALL GetOverdueIssuesByProject(@ticketType, @projectId)",
                             new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("projectId", projectId)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority", "Project" };
            string imgPath = getLogoFile();
            string filename = "Overdue Issues By Project";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>(
				 rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PROJECT
			);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Overdue issues by client, with clientId defaulting to 0 and HelpdeskConstants.CLIENT as
        /// the grouping argument.
        /// </summary>
        [HttpPost]
        public FileContentResult OverdueIssuesByClient(string reportType, string ticketType, int clientId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                    "CALL GetOverdueIssuesByClient(@ticketType, @clientId)",
                             new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("clientId", clientId)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority" };
            string imgPath = getLogoFile();
            string filename = "Overdue Issues By Client";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>( 
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.CLIENT
			);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Overdue issues for one assignee, bound from the assignedTo form field and grouped with
        /// HelpdeskConstants.ASSIGNEE.
        /// </summary>
        [HttpPost]
        public FileContentResult OverdueIssuesByAssignee(string reportType, string ticketType, int assignedTo = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueReportViewModel> rptModel = _db.Database.SqlQuery<IssueReportViewModel>(
                    "CALL GetOverdueIssuesByAssignee(@ticketType, @assignedTo)",
                             new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("assignedTo", assignedTo)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Client", "Assigned To", "Assigned Date", "Target Resolution Date", "Status", "Priority" };
            string imgPath = getLogoFile();
            string filename = "Overdue Issues By Assignee";
            MemoryStream output = new PrintHelper().printReports<IssueReportViewModel>( 
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.ASSIGNEE
			);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Per-project counts of issues in each state, mapped onto IssueSummaryRptViewModel instead
        /// of the per-ticket model.
        /// </summary>
        [HttpPost]
        public FileContentResult IssueSummaryByProject(string reportType, string ticketType, int projectId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueSummaryRptViewModel> rptModel = _db.Database.SqlQuery<IssueSummaryRptViewModel>(
                    "CALL GetIssueSummaryByProject(@ticketType, @projectId)",
                             new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("projectId", projectId)
                ).ToList();

            // Seven labels: one name column followed by six totals.
            string[] rptHeaders = { "Project", "Total Issues", "Total Open", "Total Closed", "Total Overdue", "Total Held", "Total Unassigned" };
            string imgPath = getLogoFile();
            // The title starts with ticketType, so a ticketType of Incident yields Incident
            // Summary By Project and a download named Incident Summary By Project.pdf or .csv. A
            // null ticketType concatenates as empty, which leaves a leading space.
            string filename = ticketType + " Summary By Project";
            // Unlike the per-ticket reports, the second flag is false and the grouping argument is
            // HelpdeskConstants.PRIORITY; IssueSummaryByClient uses the same pair.
            MemoryStream output = new PrintHelper().printReports<IssueSummaryRptViewModel>( 
				rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY
			);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Client version of the summary report. It differs from IssueSummaryByProject only in the
        /// procedure, the first label and the title.
        /// </summary>
        [HttpPost]
        public FileContentResult IssueSummaryByClient(string reportType, string ticketType, int clientId = 0)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<IssueSummaryRptViewModel> rptModel = _db.Database.SqlQuery<IssueSummaryRptViewModel>(
                    "CALL GetIssueSummaryByClient(@ticketType, @clientId)",
                             new MySqlParameter("ticketType", ticketType),
                 new MySqlParameter("clientId", clientId)
                ).ToList();

            string[] rptHeaders = { "Client", "Total Issues", "Total Open", "Total Closed", "Total Overdue", "Total Held", "Total Unassigned" };
            string imgPath = getLogoFile();
            string filename = ticketType + " Summary By Client";
            MemoryStream output = new PrintHelper().printReports<IssueSummaryRptViewModel>( 
				rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY
			);
 
            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Average days to resolve, computed by the procedure from ticketType alone; this action
        /// accepts no entity id.
        /// </summary>
        [HttpPost]
        public FileContentResult AverageDaysByPriority(string reportType, string ticketType)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            // Rows map onto AverageDaysReportViewModel, which all four average-days reports share.
            List<AverageDaysReportViewModel> rptModel = _db.Database.SqlQuery<AverageDaysReportViewModel>(
                    "CALL GetAverageDaysToResolveByPriority(@ticketType)",
                             new MySqlParameter("ticketType", ticketType)
                ).ToList();

            // Three labels here. The other average-days reports label the first column Priority
            // Group instead of Project Group.
            string[] rptHeaders = { "Project Group", "Priority", "Average Days" };
            string imgPath = getLogoFile();
            string filename = "Average Days to Resolve - By Priority";
            MemoryStream output = new PrintHelper().printReports<AverageDaysReportViewModel>(
                 rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY
               );
            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Average days to resolve per project, using the same model, flags and grouping argument
        /// as AverageDaysByPriority.
        /// </summary>
        [HttpPost]
        public FileContentResult AverageDaysByProject(string reportType, string ticketType)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<AverageDaysReportViewModel> rptModel = _db.Database.SqlQuery<AverageDaysReportViewModel>(
                    "CALL GetAverageDaysToResolveByProject(@ticketType)",
                             new MySqlParameter("ticketType", ticketType)
                ).ToList();

            string[] rptHeaders = { "Priority Group", "Project", "Average Days"};
            string imgPath = getLogoFile();
            string filename = "Average Days to Resolve - By Project";
            MemoryStream output = new PrintHelper().printReports<AverageDaysReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Average days to resolve per client, with the same model, flags and grouping argument as
        /// the other average-days reports.
        /// </summary>
        [HttpPost]
        public FileContentResult AverageDaysByClient(string reportType, string ticketType)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<AverageDaysReportViewModel> rptModel = _db.Database.SqlQuery<AverageDaysReportViewModel>(
                    "CALL GetAverageDaysToResolveByClient(@ticketType)",
                             new MySqlParameter("ticketType", ticketType)
                ).ToList();

            string[] rptHeaders = { "Priority Group", "Client", "Average Days" };
            string imgPath = getLogoFile();
            string filename = "Average Days to Resolve - By Client";
            MemoryStream output = new PrintHelper().printReports<AverageDaysReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Average days to resolve per assignee, with the same model, flags and grouping argument
        /// as the other average-days reports.
        /// </summary>
        [HttpPost]
        public FileContentResult AverageDaysByAssignee(string reportType, string ticketType)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<AverageDaysReportViewModel> rptModel = _db.Database.SqlQuery<AverageDaysReportViewModel>(
                    "CALL GetAverageDaysToResolveByAssignee(@ticketType)",
                             new MySqlParameter("ticketType", ticketType)
                ).ToList();

            string[] rptHeaders = { "Priority Group", "Assignee", "Average Days" };
            string imgPath = getLogoFile();
            string filename = "Average Days to Resolve - By Assignee";
            MemoryStream output = new PrintHelper().printReports<AverageDaysReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY);

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Tickets created during the current week, mapped onto GenericReportViewModel and rendered
        /// with the per-ticket flags set to true.
        /// </summary>
        [HttpPost]
        public FileContentResult TicketsCreatedThisWeek(string reportType, string ticketType)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
                    "CALL GetTicketsCreatedThisWeek(@ticketType)",
                             new MySqlParameter("ticketType", ticketType)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Identified By", "Identified On", "Client", "Status", "Priority" };
            string imgPath = getLogoFile();
            // DayOfWeek counts from Sunday as 0, so subtracting its value steps back to the most
            // recent Sunday. On a Wednesday (3) the date moves back three days; on a Sunday (0) it
            // stays today. DateTime.Today is the server's local date.
            DateTime weekStarting = DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
            // ToShortDateString formats with the current culture, so the date layout in the file
            // name follows the server's culture settings.
            string filename = "Tickets Created Week Starting " + weekStarting.ToShortDateString();
            MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
                 rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
               );
            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// Tickets resolved during the current week. The layout matches TicketsCreatedThisWeek
        /// except that the fourth label is Actual Resolution Date.
        /// </summary>
        [HttpPost]
        public FileContentResult TicketsResolvedThisWeek(string reportType, string ticketType)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
                    "CALL GetTicketsResolvedThisWeek(@ticketType)",
                             new MySqlParameter("ticketType", ticketType)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Identified By", "Actual Resolution Date", "Client", "Status", "Priority" };
            string imgPath = getLogoFile();
            // Same Sunday-based week start as TicketsCreatedThisWeek. It is computed only for the
            // file name and is not sent to the procedure.
            DateTime weekStarting = DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
            string filename = "Tickets Resolved Week Starting " + weekStarting.ToShortDateString();
            MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
                );
            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// SLA compliance for tickets between two dates. start_date and end_date are non-nullable
        /// DateTime parameters, so MVC does not invoke the action unless both are posted in a
        /// parsable form.
        /// </summary>
        [HttpPost]
        public FileContentResult SLAComplianceByCategory(string reportType, string ticketType, DateTime start_date, DateTime end_date)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            // The dates are bound positionally to @d1 and @d2 of the procedure; whether the ends
            // of the range are inclusive is decided by the procedure.
            List<SLAComplianceReportViewModel> rptModel = _db.Database.SqlQuery<SLAComplianceReportViewModel>(
                    "CALL GetSLAComplianceByCategory(@d1, @d2)",
                             new MySqlParameter("d1", start_date),
                 new MySqlParameter("d2", end_date)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Category", "Target Resolution Date", "Actual Resolution Date", "Status", "Priority", "Ticket Type" };
            string imgPath = getLogoFile();
            string filename = "Get SLA Compliance by Category";
            // The grouping argument is HelpdeskConstants.CATEGORY, which the category escalation
            // and KB rating reports also use.
            MemoryStream output = new PrintHelper().printReports<SLAComplianceReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.CATEGORY
            );

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// SLA compliance by assignee over the same date range. Its labels add Assigned To after
        /// Summary, nine in all, and it passes HelpdeskConstants.ASSIGNEE.
        /// </summary>
        [HttpPost]
        public FileContentResult SLAComplianceByAssignee(string reportType, string ticketType, DateTime start_date, DateTime end_date)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<SLAComplianceReportViewModel> rptModel = _db.Database.SqlQuery<SLAComplianceReportViewModel>(
                    "CALL GetSLAComplianceByAssignee(@d1, @d2)",
                             new MySqlParameter("d1", start_date),
                 new MySqlParameter("d2", end_date)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Assigned To", "Category", "Target Resolution Date", "Actual Resolution Date", "Status", "Priority", "Ticket Type" };
            string imgPath = getLogoFile();
            string filename = "Get SLA Compliance by Assignee";
            MemoryStream output = new PrintHelper().printReports<SLAComplianceReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.ASSIGNEE
            );

            return GetReportFile(reportType, output, filename);
        }

        /// <summary>
        /// SLA compliance by priority, with the same procedure shape and eight labels as the
        /// category version and HelpdeskConstants.PRIORITY as the grouping argument.
        /// </summary>
        [HttpPost]
        public FileContentResult SLAComplianceByPriority(string reportType, string ticketType, DateTime start_date, DateTime end_date)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<SLAComplianceReportViewModel> rptModel = _db.Database.SqlQuery<SLAComplianceReportViewModel>(
                    "CALL GetSLAComplianceByPriority(@d1, @d2)",
                             new MySqlParameter("d1", start_date),
                 new MySqlParameter("d2", end_date)
                ).ToList();

            string[] rptHeaders = { "ID", "Summary", "Category", "Target Resolution Date", "Actual Resolution Date", "Status", "Priority", "Ticket Type" };
            string imgPath = getLogoFile();
            string filename = "Get SLA Compliance by Priority";
            MemoryStream output = new PrintHelper().printReports<SLAComplianceReportViewModel>(
                rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
            );

            return GetReportFile(reportType, output, filename);
        }

        [HttpPost]
        public FileContentResult SurveyReport(string reportType, string ticketType, DateTime start_date, DateTime end_date)
        {
            MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

            List<SurveyReportViewModel> rptModel = _db.Database.SqlQuery<SurveyReportViewModel>(
                    "CALL GetSurveyReport(@start_date, @end_date)",
                new MySqlParameter("start_date", start_date),
                new MySqlParameter("end_date", end_date)
                ).ToList();

            string imgPath = getLogoFile();
            string filename = "Feedback Survey - Statistical Analysis";
            // printSurveyReport receives no label array and no flags, so that method alone decides
            // the layout. The result still passes through GetReportFile for its content type and
            // extension.
            MemoryStream output = new PrintHelper().printSurveyReport(rptModel, filename, imgPath, reportType);
            return GetReportFile(reportType, output, filename);
        }

		/// <summary>
		/// Average feedback rating per assignee: two columns, grouped with
		/// HelpdeskConstants.ASSIGNEE.
		/// </summary>
		[HttpPost]
		public FileContentResult AverageRatingsByAssignee(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<AverageRatingsViewModel> rptModel = _db.Database.SqlQuery<AverageRatingsViewModel>(
					"CALL GetAverageRatingsByAssignee(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string imgPath = getLogoFile();
			string[] rptHeaders = { "Assignee", "Average Rating" };
			string filename = "Average Ratings by Assignee";
			MemoryStream output = new PrintHelper().printReports<AverageRatingsViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.ASSIGNEE);
			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Average rating per requestor. This is the only report here that passes
		/// HelpdeskConstants.REQUESTOR.
		/// </summary>
		[HttpPost]
		public FileContentResult AverageRatingsByRequestor(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<AverageRatingsViewModel> rptModel = _db.Database.SqlQuery<AverageRatingsViewModel>(
					"CALL GetAverageRatingsByRequestor(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string imgPath = getLogoFile();
			string[] rptHeaders = { "Requestor", "Average Rating" };
			string filename = "Average Ratings by Requestor";
			MemoryStream output = new PrintHelper().printReports<AverageRatingsViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.REQUESTOR);
			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Average knowledge-base rating per category, reusing AverageRatingsViewModel.
		/// </summary>
		[HttpPost]
		public FileContentResult AverageKBRatingsByCategory(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			// The procedure takes no arguments, so the CALL is issued with an empty parameter
			// list.
			List<AverageRatingsViewModel> rptModel = _db.Database.SqlQuery<AverageRatingsViewModel>(
					"CALL GetAverageKBRatingsByCategory()"
				).ToList();

			string imgPath = getLogoFile();
			string[] rptHeaders = { "Category", "Average Rating" };
			string filename = "Average KB Ratings by Category";
			MemoryStream output = new PrintHelper().printReports<AverageRatingsViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.CATEGORY);
			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Lower-rated tickets, listed with their rating as the seventh column.
		/// </summary>
		[HttpPost]
		public FileContentResult LowerTicketRatings(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
					"CALL GetLowerTicketRatings(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string imgPath = getLogoFile();
			string[] rptHeaders = { "ID", "Summary", "Status", "Priority", "Identified By", "Assigned To", "Rating" };
			string filename = "Lower Ticket Ratings";
			// Like the summary reports, this per-ticket list passes false as the second flag.
			MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, false, HelpdeskConstants.PRIORITY);
			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Average response time per assignee, in two columns, with HelpdeskConstants.PRIORITY as
		/// the grouping argument.
		/// </summary>
		[HttpPost]
		public FileContentResult AverageResponseTimeByAssignee(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<AverageResponseTimeViewModel> rptModel = _db.Database.SqlQuery<AverageResponseTimeViewModel>(
					"CALL GetAverageResponseTimeByAssignee(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string imgPath = getLogoFile();
			string[] rptHeaders = { "Assignee", "Average Response Time" };
			string filename = "Average Response Time by Assignee";
			MemoryStream output = new PrintHelper().printReports<AverageResponseTimeViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY);
			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Average response time per requestor, with the same model, flags and grouping argument as
		/// the assignee version.
		/// </summary>
		[HttpPost]
		public FileContentResult AverageResponseTimeByRequestor(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<AverageResponseTimeViewModel> rptModel = _db.Database.SqlQuery<AverageResponseTimeViewModel>(
					"CALL GetAverageResponseTimeByRequestor(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string imgPath = getLogoFile();
			string[] rptHeaders = { "Requestor", "Average Response Time" };
			string filename = "Average Response Time by Requestor";
			MemoryStream output = new PrintHelper().printReports<AverageResponseTimeViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY);
			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Escalated tickets listed with escalation details. The procedure receives only
		/// ticketType, so the period covered is fixed inside it.
		/// </summary>
		[HttpPost]
		public FileContentResult TicketsEscalatedThisMonthByCategory(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
					"CALL GetTicketsEscalatedByCategory(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			// Nine labels, the last two being Escalation Date and Escalated To.
			string[] rptHeaders = { "ID", "Summary", "Priority", "Status", "Identified On", "Target Resolution Date", "Assigned To", "Escalation Date", "Escalated To" };
			string imgPath = getLogoFile();
			string filename = "Tickets Escalated this month by Category";
			MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.CATEGORY
			);

			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Same query shape and labels as the category escalation report, grouped with
		/// HelpdeskConstants.PRIORITY.
		/// </summary>
		[HttpPost]
		public FileContentResult TicketsEscalatedThisMonthByPriority(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
					"CALL GetTicketsEscalatedByPriority(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string[] rptHeaders = { "ID", "Summary", "Priority", "Status", "Identified On", "Target Resolution Date", "Assigned To", "Escalation Date", "Escalated To" };
			string imgPath = getLogoFile();
			string filename = "Tickets Escalated this month by Priority";
			MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
			);

			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Tickets due on the current day, as the procedure determines from ticketType alone.
		/// </summary>
		[HttpPost]
		public FileContentResult TicketsDueToday(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
					"CALL GetTicketsDueToday(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string[] rptHeaders = { "ID", "Summary", "Identified By", "Identified On", "Status", "Priority", "Assigned To" };
			string imgPath = getLogoFile();
			string filename = "Tickets Due Today";
			MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
			);

			return GetReportFile(reportType, output, filename);
		}

		/// <summary>
		/// Tickets resolved within their SLA. The nine labels end with the target and actual
		/// resolution dates, placing the two side by side.
		/// </summary>
		[HttpPost]
		public FileContentResult TicketsResolvedWithinSLA(string reportType, string ticketType)
		{
			MinoZoDB _db = Helpdesk.Domain.Entities.HelpdeskDBContext.Context;

			List<GenericReportViewModel> rptModel = _db.Database.SqlQuery<GenericReportViewModel>(
					"CALL GetTicketsResolvedWithinSLA(@ticketType)",
					new MySqlParameter("ticketType", ticketType)
				).ToList();

			string[] rptHeaders = { "ID", "Summary", "Identified By", "Identified On", "Status", "Priority", "Assigned To", "Target Resolution Date", "Actual Resolution Date" };
			string imgPath = getLogoFile();
			string filename = "Tickets Resolved Within SLAs";
			MemoryStream output = new PrintHelper().printReports<GenericReportViewModel>(
				rptModel, filename, rptHeaders, imgPath, reportType, true, true, HelpdeskConstants.PRIORITY
			);

			return GetReportFile(reportType, output, filename);
		}

        #region Report Partial Views

        /// <summary>
        /// The partial views below render report parameter forms without touching the database.
        /// Each returns the view named after its action, with a view model built from the report
        /// name and ticket type.
        /// </summary>
        [HttpPost]
        public PartialViewResult IssuesByAssignee(string reportName, string ticketType)
        {
            return PartialView(new AssigneeViewModel(reportName, ticketType));
        }

        [HttpPost]
        public PartialViewResult IssuesByClient(string reportName, string ticketType)
        {
            return PartialView(new ClientViewModel(reportName, ticketType));
        }

        [HttpPost]
        public PartialViewResult IssuesByPriority(string reportName, string ticketType)
        {
            return PartialView(new PriorityViewModel(reportName, ticketType));
        }

        [HttpPost]
        public PartialViewResult IssuesByProject(string reportName, string ticketType)
        {
            return PartialView(new ProjectViewModel(reportName, ticketType));
        }

        /// <summary>
        /// Format-selection view, built from reportName and ticketType like the others.
        /// </summary>
        [HttpPost]
        public PartialViewResult ReportTypeView(string reportName, string ticketType)
        {
            return PartialView(new ReportTypeViewModel(reportName, ticketType));
        }

        /// <summary>
        /// SLA compliance form; the SLA report actions need both start_date and end_date to be
        /// posted.
        /// </summary>
        [HttpPost]
        public PartialViewResult SLAComplianceView(string reportName, string ticketType)
        {
            return PartialView(new SLAComplianceViewModel(reportName, ticketType));
        }

        /// <summary>
        /// The ad hoc report form is the only one that also takes reportSource, passed as the third
        /// constructor argument.
        /// </summary>
        [HttpPost]
        public PartialViewResult AdhocReport(string reportName, string ticketType, string reportSource)
        {
            return PartialView(new AdhocReportViewModel(reportName, ticketType, reportSource));
        }
        #endregion
    }
}
