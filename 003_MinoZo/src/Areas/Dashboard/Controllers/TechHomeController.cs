/*
 * Serves a technician dashboard. The page actions and the GET Customize load per-user dashboard
 * entries through MySQL stored procedures. The POST actions call procedures for overdue, open,
 * unassigned and assigned tickets and for status, priority, category and urgency counts. Each grid
 * or chart result is reshaped into a JSON array whose first element holds the column titles and
 * whose later elements hold one value array per row. Every grid and chart procedure takes a ticket
 * type that defaults to HelpdeskConstants.INCIDENT, and some also take the signed-in user's login
 * name. The POST Customize writes dashboard rows through the entity sets and then redirects to
 * Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using MySql.Data.MySqlClient;
using Helpdesk.WebUI.Areas.Dashboard.Models;
using Helpdesk.WebUI.ViewModels;
using System.Data.Entity;
using Helpdesk.WebUI.Areas.Reports.Models;
using System.Data;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.Domain.Entities.Dashboard;
using Helpdesk.WebUI.Controllers;
using System.Web.Security;
using Helpdesk.WebUI.Models;

namespace Helpdesk.WebUI.Areas.Dashboard.Controllers
{
    /// <summary>
    /// Responses are cached for 10 seconds, keyed on every request parameter and on the Cookie
    /// header, so requests with different cookies get separate cached copies; only the three listed
    /// roles can reach any action.
    /// </summary>
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "technician, manager, admin")]
    public class TechHomeController : CalvivelBaseController
    {
        /// <summary>
        /// Reads the signed-in user's dashboard entries by login name through a stored procedure
        /// and passes the list to the default view.
        /// </summary>
        public ActionResult Index()
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            // The parameter name "username" binds to @username in the CALL text, so the two must
            // match.
            var username = new MySqlParameter("username", User.Identity.Name);
            List<CustomizeDashboard> dashboard = db.Database.SqlQuery<CustomizeDashboard>("CALL GetDashboardReportDetails(@username)", username).ToList();
            return View(dashboard);
        }

        #region Searching For Ticket
        /// <summary>
        /// Json() without JsonRequestBehavior.AllowGet refuses GET requests, which fits the
        /// HttpPost marking on each grid and chart action here.
        /// </summary>
        [HttpPost]
        public JsonResult OverdueIssues(string ticketType=HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            // Managers send DBNull as the user name, and every other role sends its own login
            // name; the procedure receives @username in both cases.
            var username = User.IsInRole("manager") ? new MySqlParameter("username", DBNull.Value) : new MySqlParameter("username", User.Identity.Name);
            var ticketTypeParam=new MySqlParameter("ticketType", ticketType);
            
            // ToList runs the procedure at once, and SqlQuery maps the result columns onto
            // DashboardGridViewModel properties by name.
            var issues = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetOverdueIssues(@ticketType, @username)", ticketTypeParam, username).ToList();

            //Setting Data As Json Format
            var jsonData = new List<object>();
            // The header row goes in first, so the client reads index 0 as the column titles and
            // each later element as one data row in the same column order.
            string[] headers = new string[] { "ID", "Summary", "Assigned To", "Identified Date" };
            jsonData.Add(headers);
            foreach (var inc in issues)
            {
                // Summaries over 50 characters are cut to their first 50 plus "..." (a
                // 60-character summary becomes 53 characters), and shorter ones pass unchanged;
                // ToShortDateString formats dates in the server's current culture.
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.assignedTo, 
                                                inc.identifiedDate.ToShortDateString()
                                           });
            }

            // The rows are wrapped under a "data" property, which is the shape every grid action
            // here returns.
            return Json(new { data = jsonData });
        }

        [HttpPost]
        public JsonResult OpenIssues(string ticketType=HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            // Same role switch as OverdueIssues: managers pass NULL, and others pass their own
            // name.
            var username = User.IsInRole("manager") ? new MySqlParameter("username", DBNull.Value) : new MySqlParameter("username", User.Identity.Name);
            
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);

            // The column layout and row building match OverdueIssues; only the procedure differs.
            var issues = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetOpenIssues(@ticketType, @username)", ticketTypeParam, username).ToList();
            //Setting Data As Json Format
            var jsonData = new List<object>();
            string[] headers = new string[] { "ID", "Summary", "Assigned To", "Identified Date" };
            jsonData.Add(headers);
            foreach (var inc in issues)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.assignedTo, 
                                                inc.identifiedDate.ToShortDateString()
                                           });
            }

            return Json(new { data = jsonData });
        }

        [HttpPost]
        public JsonResult UnassignedIssues(string ticketType=HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            // No user parameter is sent, so every caller gets the same unassigned list for the
            // ticket type, whatever their role.
            var issues = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetUnassignedIssues(@ticketType)",ticketTypeParam).ToList();
            //Setting Data As Json Format
            var jsonData = new List<object>();
            // Status takes the place of Assigned To in this grid, and the row array below must
            // keep this column order.
            string[] headers = new string[] { "ID", "Summary", "Identified Date", "Status" };
            jsonData.Add(headers);
            foreach (var inc in issues)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.identifiedDate.ToShortDateString(),
                                                inc.status
                                           });
            }

            return Json(new { data = jsonData });
        }

        [HttpPost]
        public JsonResult StatusCount(string chartType = "Pie", string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();

            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            
	        ChartViewModel chartvm = new ChartViewModel
	        {
                data = db.Database.SqlQuery<ChartData>("CALL GetStatuswiseCount(@ticketType)", ticketTypeParam).ToList(), 
		        legendName = "Status Chart"
	        };
	        var jsonData = new List<object>();
	        var headers = new[] {"Status", "Count"};
	        jsonData.Add(headers);
	        foreach (var inc in chartvm.data)
	        {
                jsonData.Add(new object[] { inc.x_axis, 
                                    inc.y_axis
                                });
	        }
	        // A fixed id ("status") and the legend title are sent alongside the rows; the other
	        // chart actions differ only in the procedure, the labels and this id.
	        return Json(new { data = jsonData, legendName = chartvm.legendName, id="status" });
        }

        [HttpPost]
        public JsonResult PriorityCount(string chartType = "Pie", string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();

            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            
	        ChartViewModel chartvm = new ChartViewModel
	        {
                data = db.Database.SqlQuery<ChartData>("CALL GetPrioritywiseCount(@ticketType)", ticketTypeParam).ToList(), 
		        legendName = "Priority Chart"
	        };
	        var jsonData = new List<object>();
	        var headers = new[] {"Priority", "Count"};
	        jsonData.Add(headers);
	        foreach (var inc in chartvm.data)
	        {
                jsonData.Add(new object[] { inc.x_axis, 
                                    inc.y_axis
                                });
	        }
	        return Json(new { data = jsonData, legendName = chartvm.legendName, id="priority" });
        }

        [HttpPost]
        public JsonResult OpenIssuesByCategory(string chartType = "Pie", string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();

            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            
	        ChartViewModel chartvm = new ChartViewModel
	        {
                data = db.Database.SqlQuery<ChartData>("CALL GetOpenIssueCountsByCategory(@ticketType)",ticketTypeParam).ToList(), 
		        legendName = "Open "+ticketType+"s By Category"
	        };
	        var jsonData = new List<object>();
	        // The first column title also carries the ticket type, so "Change" gives "Open
	        // Change".
	        var headers = new[] {"Open "+ticketType, "Count"};
	        jsonData.Add(headers);
	        foreach (var inc in chartvm.data)
	        {
                jsonData.Add(new object[] { inc.x_axis, 
                                    inc.y_axis
                                });
	        }
	        return Json(new { data = jsonData, legendName = chartvm.legendName , id="category"});
        }

        [HttpPost]
        public JsonResult OpenIssuesByUrgency(string chartType = "Pie", string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();

            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            
	        ChartViewModel chartvm = new ChartViewModel
	        {
                data = db.Database.SqlQuery<ChartData>("CALL GetOpenIssueCountsByUrgency(@ticketType)",ticketTypeParam).ToList(), 
		        legendName = "Open "+ticketType+"s By Urgency"
	        };
	        var jsonData = new List<object>();
	        var headers = new[] { "Open " + ticketType, "Count" };
	        jsonData.Add(headers);
	        foreach (var inc in chartvm.data)
	        {
                jsonData.Add(new object[] { inc.x_axis, 
                                    inc.y_axis
                                });
	        }
	        return Json(new { data = jsonData, legendName = chartvm.legendName , id="urgency"});
        }

        [HttpPost]
        public JsonResult SummaryReport(string chartType = "Pie", string ticketType = HelpdeskConstants.INCIDENT)
        {

            MinoZoDB db = HelpdeskDBContext.Context;
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            // FirstOrDefault takes the single summary row that the procedure returns for the
            // ticket type.
            IssueSummaryRptViewModel rpt = db.Database.SqlQuery<IssueSummaryRptViewModel>("CALL GetIssueSummary(@ticketType)", ticketTypeParam).FirstOrDefault();

            var jsonData = new List<object>();
            // For a ticket type of "Change" the header is "Change Overview", then "Count".
            string[] headers = new string[] { ticketType+" Overview", "Count" };
            jsonData.Add(headers);
            // The six totals are emitted as fixed label/count pairs in this order, rather than one
            // row per result row as in the chart actions.
            jsonData.Add(new object[] { "Total", rpt.total_issues });
            jsonData.Add(new object[] { "Total Open", rpt.total_open });
            jsonData.Add(new object[] { "Total Overdue", rpt.total_overdue });
            jsonData.Add(new object[] { "Total Held", rpt.total_held });
            jsonData.Add(new object[] { "Total Unassigned", rpt.total_unassigned });
            jsonData.Add(new object[] { "Total Closed", rpt.total_closed });

            return Json(new { data = jsonData, legendName = "Tickets Overview" });
        }
        
        #endregion

        /// <summary>
        /// Loads the user's dashboard options into a CustomizeDashboardViewModel for the edit form,
        /// which posts back to the POST Customize below.
        /// </summary>
        [HttpGet]
        public ActionResult Customize()
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            CustomizeDashboardViewModel cdvm = new CustomizeDashboardViewModel();
            var username = new MySqlParameter("username", User.Identity.Name);
            cdvm.dashboard = db.Database.SqlQuery<CustomizeDashboard>("CALL GetUserDashboardOptions(@username)",username).ToList();
            return View(cdvm);
        }

        [HttpPost]
        public JsonResult AssignedTasks(string ticketType=HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            var username = new MySqlParameter("username", User.Identity.Name);
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);

            // The user name comes before the ticket type in this CALL, the reverse of
            // GetOverdueIssues, and the arguments in the text must match the procedure's parameter
            // order.
            var tasks = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetListOfAssignedTasks(@username, @ticketType)", username, ticketTypeParam).ToList();

            //Setting Data As Json Format
            var jsonData = new List<object>();
            // This grid has five columns, with Target Date drawn from targetResolutionDate; the
            // row array below follows this order.
            string[] headers = new string[] { "ID", "Summary", "Target Date", "Identified Date", "Assigned To" };
            jsonData.Add(headers);
            foreach (var inc in tasks)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.targetResolutionDate.ToShortDateString(), 
                                                inc.identifiedDate.ToShortDateString(), 
                                                inc.assignedTo
                                           });
            }

            return Json(new { data = jsonData });
        }

        #region ITSM Tasks
        [HttpPost]
        public JsonResult AssignedTasksDueToday(string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            // Unlike OverdueIssues, managers are not switched to NULL here, so the caller's login
            // name is always sent.
            var username = new MySqlParameter("username", User.Identity.Name);
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);

            var tasks = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetListOfAssignedTasksDueToday(@username, @ticketType)", username, ticketTypeParam).ToList();

            //Setting Data As Json Format
            var jsonData = new List<object>();
            string[] headers = new string[] { "ID", "Summary", "Assigned To", "Identified Date" };
            jsonData.Add(headers);
            foreach (var inc in tasks)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.assignedTo, 
                                                inc.identifiedDate.ToShortDateString()
                                           });
            }

            return Json(new { data = jsonData });
        }

        [HttpPost]
        public JsonResult AssignedTasksOverdue(string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            var username = new MySqlParameter("username", User.Identity.Name);
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);

            var tasks = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetListOfAssignedTasksOverdue(@username, @ticketType)", username, ticketTypeParam).ToList();

            //Setting Data As Json Format
            var jsonData = new List<object>();
            // Target Date comes second in this grid and Identified Date last, an order different
            // from AssignedTasks.
            string[] headers = new string[] { "ID", "Summary", "Target Date", "Assigned To", "Identified Date" };
            jsonData.Add(headers);
            foreach (var inc in tasks)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.targetResolutionDate.ToShortDateString(), 
                                                inc.assignedTo,
                                                inc.identifiedDate.ToShortDateString()
                                           });
            }

            return Json(new { data = jsonData });
        }

        [HttpPost]
        public JsonResult UnassignedDueToday(string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            // Only the ticket type is passed, so the result does not depend on who is calling.
            var tasks = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetUnAssignedTasksDueToday(@ticketType)", ticketTypeParam).ToList();
            //Setting Data As Json Format
            var jsonData = new List<object>();
            string[] headers = new string[] { "ID", "Summary", "Assigned To", "Identified Date" };
            jsonData.Add(headers);
            foreach (var inc in tasks)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.assignedTo, 
                                                inc.identifiedDate.ToShortDateString()
                                           });
            }

            return Json(new { data = jsonData });
        }

        [HttpPost]
        public JsonResult UnassignedDueOverdue(string ticketType = HelpdeskConstants.INCIDENT)
        {
            MinoZoDB db = new MinoZoDB();
            var ticketTypeParam = new MySqlParameter("ticketType", ticketType);
            var tasks = db.Database.SqlQuery<DashboardGridViewModel>("CALL GetUnAssignedTasksOverdue(@ticketType)", ticketTypeParam).ToList();
            //Setting Data As Json Format
            var jsonData = new List<object>();
            // The column order matches AssignedTasksOverdue.
            string[] headers = new string[] { "ID", "Summary", "Target Date", "Assigned To", "Identified Date" };
            jsonData.Add(headers);
            foreach (var inc in tasks)
            {
                jsonData.Add(new object[] { inc.ID, 
												(inc.issueSummary.Length>50 ? inc.issueSummary.Substring(0,50)+"...":inc.issueSummary), 
                                                inc.targetResolutionDate.ToShortDateString(), 
                                                inc.assignedTo,
                                                inc.identifiedDate.ToShortDateString()
                                           });
            }

            return Json(new { data = jsonData });
        }
        #endregion

        /// <summary>
        /// Saves the posted dashboard entries for the signed-in user. Entries without a stored row
        /// are inserted, and existing rows are updated only when they belong to this user.
        /// </summary>
        [HttpPost]
        public ActionResult Customize(CustomizeDashboardViewModel dvm)
        {
            // When validation fails, nothing is saved, but the user is still redirected to Index.
            if (ModelState.IsValid)
            {
                MinoZoDB db = HelpdeskDBContext.Context;
                // The user id is resolved once from the login name, and every row inserted or
                // matched below is tied to it.
                int userId = db.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                for (int i = 0; i < dvm.dashboard.Count(); i++)
                {
                    CustomizeDashboard currDashboard = dvm.dashboard[i];
                    // ID 0 marks an entry that has no stored row yet, so a new
                    // UserDashboardReports row is created for this user.
                    if (currDashboard.ID == 0)
                    {
                        UserDashboardReports udr = new UserDashboardReports
                        {
                            reportTypeId = currDashboard.reportTypeId,
                            reportId = currDashboard.reportId,
                            UserId = userId,
                            displayed = currDashboard.displayed
                        };
                        db.userDashboardReports.Add(udr);
                    }
                    else
                    {
                        // The lookup matches on both the posted ID and the current user id, so an
                        // ID that belongs to another user finds nothing and that entry is skipped.
                        UserDashboardReports udr = db.userDashboardReports.FirstOrDefault(d => d.ID == currDashboard.ID && d.UserId == userId);
                        if (udr != null)
                        {
                            // Only reportTypeId and displayed are copied onto an existing row; its
                            // stored reportId is kept.
                            udr.reportTypeId = currDashboard.reportTypeId;
                            udr.displayed = currDashboard.displayed;
                        }
                    }
                    // SaveChanges runs once per entry, so each entry is committed on its own, and
                    // entries saved before an exception stay saved.
                    db.SaveChanges();
                }
            }

            return RedirectToAction("Index");
        }

        /// <summary>
        /// Lists the notifications that are currently active for the web channel as a partial view.
        /// </summary>
        public PartialViewResult ShowNotifications()
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            // A notification qualifies when notifType contains "web" anywhere (for example
            // "web,email"), it has started, and its expiry date is either null (no expiry) or not
            // yet past; the query is deferred until the view enumerates it.
            IEnumerable<Notification> notif = db.notification.Where(n => n.notifType.Contains("web") && n.startDate <= DateTime.Now
                  && (n.expiryDate == null || n.expiryDate >= DateTime.Now));

            return PartialView("ShowNotifications", notif);
        }


        /// <summary>
        /// Passes the user's login name and the report name to a procedure that changes that
        /// report's display setting, then returns an empty response body.
        /// </summary>
        [HttpPost]
        public ActionResult RemoveReport(string reportName)
        {
            MinoZoDB db = HelpdeskDBContext.Context;
            var username = new MySqlParameter("username", User.Identity.Name);

            db.Database.ExecuteSqlCommand("CALL SetUserDashboardReportDisplay(@username, @reportName)",
                                    username, new MySqlParameter("reportName", reportName));

            return new EmptyResult();
        }

        /// <summary>
        /// Because the method is private, MVC does not expose it as an action, and it can only be
        /// called from inside this class.
        /// </summary>
        private ActionResult NewDashboardReport()
        {
            return View();
        }
    }
}
