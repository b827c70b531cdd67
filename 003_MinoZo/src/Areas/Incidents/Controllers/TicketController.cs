/*
 * Serves the incident-ticket pages of the helpdesk: listing through a grid, creating, editing,
 * closing, assigning, escalating, rating, printing and exporting tickets, and handling their
 * attachments. Every action takes the shared context from HelpdeskDBContext.Context and, where it
 * needs the current user id, looks the user up by login name when the UseActiveDirectory setting
 * is true or else asks WebSecurity. Reads of single tickets and exports apply the same role rule:
 * clients see only tickets they identified, and non-manager technicians see only their own,
 * unassigned or assigned-to-them tickets unless the customization lets them see all. Most writes
 * are delegated to IssueService, while conversion, escalation and rating run SQL directly.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.WebUI.Models;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.ViewModels;
using Helpdesk.WebUI.Areas.Incidents.ControllerHelper;
using Helpdesk.WebUI.Controllers;
using Helpdesk.Domain.Entities.Template;
using Helpdesk.WebUI.Areas.Incidents.Models;

namespace Helpdesk.WebUI.Areas.Incidents.Controllers
{
    /// <summary>
    /// Varying the cache by every parameter and by the Cookie header gives each signed-in user
    /// their own cached copy, held for at most five seconds.
    /// </summary>
    [Authorize(Roles="manager, client, technician")]
    [OutputCache(Duration = 5, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class TicketController : CalvivelBaseController
    {
        /// <summary>
        /// Fills the resolution-code drop-down, with ID as the value and codeDesc as the text,
        /// which the Index view reads from ViewBag.
        /// </summary>
        public ActionResult Index()
        {

            MinoZoDB context;
            context = HelpdeskDBContext.Context;
            ViewBag.resolutionCodes = new SelectList(context.resolutionCodes, "ID", "codeDesc");
            return View();
        }

        /// <summary>
        /// Same page as Index, but hands the given filter string to the view so the list opens
        /// already filtered.
        /// </summary>
        public ActionResult IndexView(string filters)
        {
            ViewBag.filters = filters;
            MinoZoDB context;
            context = HelpdeskDBContext.Context;
            ViewBag.resolutionCodes = new SelectList(context.resolutionCodes, "ID", "codeDesc");
            return View("Index");
        }

        [HttpPost]
        public JsonResult IssueGrid(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            // An empty or missing setting turns into "false"; any other value goes to bool.Parse,
            // which accepts "true" or "false" in any case and throws on anything else, such as
            // "yes".
            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            int userId = 0;
            // With directory login the id comes from the user row whose userName equals the
            // identity name; otherwise it is the membership id.
            if (useAD)
                userId = HelpdeskDBContext.Context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            else
                userId = WebMatrix.WebData.WebSecurity.CurrentUserId;

            IssueService iservice = new IssueService();
            // The three role flags and the user id go to the service, so filtering by role for the
            // grid happens there, limited to the incident ticket type.
            return Json(iservice.GetData(sidx, sord, page, rows, _search, filters, HelpdeskConstants.INCIDENT, User.IsInRole("client"), User.IsInRole("technician"), User.IsInRole("manager"), userId));
        }

        public ActionResult Create()
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;

            // Both dates start at the current time, so the new-ticket form opens with them filled
            // in.
            Issue issue = new Issue();
            issue.identifiedDate = DateTime.Now;
            issue.targetResolutionDate = DateTime.Now;

            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            if (useAD)
                ViewBag.currentUser = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            else
                ViewBag.currentUser = WebMatrix.WebData.WebSecurity.CurrentUserId;

            // Only templates whose ticket type is the incident type are offered; the query is run
            // with ToList before the SelectList is built.
            ViewBag.templates = new SelectList(context.templates.Where(t => t.ticketType.codeDesc == HelpdeskConstants.INCIDENT).ToList(), "ID", "templateName");
            return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.INCIDENT));
        }

        [HttpPost]
        public ActionResult Create(Issue issue, FormCollection coll)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;

            int userId = 0;
            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            if (useAD)
                userId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            else
                userId = WebMatrix.WebData.WebSecurity.CurrentUserId;  

            // When binding fails, nothing is saved and the form is shown again with the errors.
            if (ModelState.IsValid)
            {
                try{
                    string url = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                    IssueService iservice = new IssueService();
                    iservice.CreateIssue(issue, coll, url, HelpdeskConstants.INCIDENT, Request, userId);
                    // Redirecting after a successful create means a browser refresh does not post
                    // the ticket again.
                    return RedirectToAction("Index");    
                }
                catch (Exception e){
                    log.Error("Error encountered in TicketController.Create method.", e);
                    // The whole exception text, stack trace included, is stored under the key
                    // "Error" so the redisplayed form can show it.
                    ModelState.AddModelError("Error", e.ToString()); 
                }           
            }
            // ViewBag does not outlive a request, so the template list and current user must be
            // set again before the form is redisplayed.
            ViewBag.templates = new SelectList(context.templates.Where(t => t.ticketType.codeDesc == HelpdeskConstants.INCIDENT).ToList(), "ID", "templateName");
            ViewBag.currentUser = userId;
            return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.INCIDENT)); 
        }

        public ActionResult Edit(int id)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;

            // Related entities are loaded eagerly for the view model; the type test uses Contains,
            // so any ticket type whose description contains the incident constant matches.
            IQueryable<Issue> issuesQuery = from i in context.issues.Include("priority").Include("impact")
                                            .Include("serviceType").Include("urgency").Include("status").Include("category")
                                            .Include("subCategory").Include("client").Include("project")
                                            where i.ID == id &&
                                            i.ticketType.codeDesc.Contains(HelpdeskConstants.INCIDENT)
                                            select i;

            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            int currentUserId = 0;
            if(useAD)
                currentUserId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            else
                currentUserId = WebMatrix.WebData.WebSecurity.CurrentUserId;  

            // Clients are checked first, so a user who is both client and technician gets the
            // narrower client filter; managers, and technicians when displayAllTicketsToTech is
            // set, are not filtered at all.
            if (User.IsInRole("client"))
            {
                issuesQuery = issuesQuery.Where(i => i.identifiedBy == currentUserId);
            }
            else if(User.IsInRole("technician") && !User.IsInRole("manager") && !Helpers.CustomizationLoader.Customization.displayAllTicketsToTech){
                issuesQuery = issuesQuery.Where(i => i.identifiedBy == currentUserId || i.assignedTo == null || i.assignedTo == currentUserId);
            }

            // A wrong id or a ticket hidden by the filters yields null, and the view then gets an
            // empty model instead of an error.
            Issue issue = issuesQuery.FirstOrDefault();
            ViewBag.currentUser = currentUserId;
            if (issue != null)
            {
                return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.INCIDENT));
            }

            return View(new EditIssuesViewModel()); 

        }

        [HttpPost]
        public ActionResult Edit(int id, FormCollection collection)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;

            // Find can return null for an unknown id; what happens then is left to MaySee, which
            // also decides whether this user may change the ticket.
            Issue issue = context.issues.Find(id);
            if (!new IssueService().MaySee(issue, User))
                return View(new EditIssuesViewModel());
            // The snapshot is taken before any field changes so UpdateIssue can compare the old
            // and new versions.
            Issue oIssue = issue.DeepCopy();
            try
            {
                bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
                if (useAD)
                    issue.modifiedBy = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                else
                    issue.modifiedBy = WebMatrix.WebData.WebSecurity.CurrentUserId;
                issue.modifiedOn = DateTime.Now;
                // Only the fields FormFields lists for this user's roles are bound, read from form
                // keys prefixed "issue".
                UpdateModel(issue, "issue", IssueService.FormFields(User));
                string comment = collection["comments"];
                // A non-empty comment is added as a progress entry written by the modifier, under
                // the current login name.
                if (!string.IsNullOrEmpty(comment) && comment.Length > 0)
                {
                    IssueProgress iprogress = new IssueProgress
                    {
                        issueId = issue.ID,
                        commentBy = issue.modifiedBy.Value,
                        commentByUsername = User.Identity.Name,
                        commentedOn = DateTime.Now,
                        progressComments = comment
                    };
                    issue.progress.Add(iprogress);
                    // The first response date is set only once, the first time a comment comes
                    // from the assignee or from a technician or manager; later comments leave it
                    // unchanged.
                    if (issue.modifiedBy == issue.assignedTo || User.IsInRole("technician") || User.IsInRole("manager"))
                    {
                        if (!issue.firstResponseDate.HasValue)
                        {
                            issue.firstResponseDate = DateTime.Now;
                        }
                    }
                }

                string url = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                IssueService iservice = new IssueService();
                // The service sees both versions and the posted form; the single SaveChanges that
                // follows commits its work together with the new progress entry and modifier.
                iservice.UpdateIssue(issue, oIssue, context, collection, url, HelpdeskConstants.INCIDENT, Request, User.Identity.Name, issue.modifiedBy.Value);
                context.SaveChanges();
                // Redirects to the GET Edit of the same ticket, so the page reloads with saved
                // data.
                return RedirectToAction("Edit", "Ticket", new { id = id });
            }
            catch (Exception e)
            {
                log.Error("Error encountered in TicketController.Edit method.", e);
                ModelState.AddModelError("Error", e.ToString()); 
            }

            // On error the posted collection is given to the view model along with the partly
            // updated issue.
            return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.INCIDENT, collection));
        }
        
        [HttpPost]
        public ActionResult DeleteAttachment(int id)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;
            
            // A missing attachment and one on a ticket the user may not see both answer 404, so
            // the two cases look the same to the caller.
            Attachment attachment = context.attachments.Find(id);
            if (attachment == null || !new IssueService().MaySee(attachment.issue, User))
                return HttpNotFound();
            context.attachments.Remove(attachment);
            context.SaveChanges();
            // The deleted id is echoed back so the page can remove the matching entry.
            return Json(new { id = id, message = string.Format("Attachment deleted") });
        }

        [HttpPost]
        public JsonResult GetCurrentDate()
        {
            // Server time as day/month/year with a 24-hour clock, zero-padded, for example
            // "05/03/2024 14:07:09" for five past two in the afternoon plus seven seconds.
            return Json(new{date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")});
        }

        [HttpPost]
        public ActionResult GetRequestorDetails(int id)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;
            CalvivelUser user = context.user.Find(id);
            // a client asks only for their own details
            if (user == null || (User.IsInRole("client") && user.userName != User.Identity.Name))
                return HttpNotFound();
            // Loads every setting of the requester's client, then picks each default by its
            // setting code; a missing setting gives null, and if a code appears twice the first
            // match is used.
            List<ClientSettings> clientSettings = context.clientSettings.Where(cs => cs.clientId == user.clientId).ToList();
            string priorityDefault = clientSettings.FirstOrDefault(cs => cs.setting.codeName == "DEFAULT_PRIORITY")?.settingValue;
            string impactDefault = clientSettings.FirstOrDefault(cs => cs.setting.codeName == "DEFAULT_IMPACT")?.settingValue;
            string urgencyDefault = clientSettings.FirstOrDefault(cs => cs.setting.codeName == "DEFAULT_URGENCY")?.settingValue;

            return Json(new {phoneNumber = user.phoneNumber, email = user.email, clientId = user.clientId, projectId = user.projectId, priorityDefault = priorityDefault, impactDefault = impactDefault, urgencyDefault = urgencyDefault});
        }

        public ActionResult CancelAction()
        {
            // Simply returns to the list without saving anything.
            return RedirectToAction("Index");
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [Authorize(Roles = "manager, technician")]
        public ActionResult CloseIssues(string[] issueIds, string actualResDate, string resSummary, string addToKB, int resolutionCode, string controllerName, string areaName)
        {
            try
            {
                string url = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
                int userId = 0;
                if (useAD)
                {
                    // The context is needed only for the directory lookup, so it is fetched only
                    // in that branch.
                    MinoZoDB context = HelpdeskDBContext.Context;
                    userId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                }
                else
                    userId = WebMatrix.WebData.WebSecurity.CurrentUserId;  
                
                IssueService iservice = new IssueService();
                iservice.CloseIssue(issueIds, actualResDate, resSummary, addToKB, resolutionCode, url, userId, User.Identity.Name);
                return RedirectToAction("Index", controllerName, new { area = areaName });
            }
            catch { throw; }
        }
        
        [HttpPost]
        public FileContentResult DownloadReport(string colNames, string filters, bool _search, string printType, string ticketType)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;

            // Unlike the other actions, the ticket type comes from the request, matched with
            // Contains.
            IQueryable<Issue> issuesQuery = from i in context.issues
                                            where i.ticketType.codeDesc.Contains(ticketType)
                                            select i;

            // Applies the grid filters with no sort column or order; when no search is active,
            // closed tickets (status containing "Closed") are left out.
            issuesQuery = issuesQuery.AsQueryable().SetWhereAndOrder(filters, _search, null, null);
            if (!_search)
            {
                issuesQuery = from i in issuesQuery where !i.status.codeDesc.Contains("Closed") select i;
            }

            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            int currentUserId = 0;
            if (useAD)
                currentUserId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            else
                currentUserId = WebMatrix.WebData.WebSecurity.CurrentUserId;  

            // Same role rule as Edit, so an export never holds tickets the user could not open.
            if (User.IsInRole("client"))
            {
                issuesQuery = from i in issuesQuery
                              where i.identifiedBy == currentUserId
                              select i;
            }
            else if (User.IsInRole("technician") && !User.IsInRole("manager") && !Helpers.CustomizationLoader.Customization.displayAllTicketsToTech)
            {
                issuesQuery = issuesQuery.Where(i => i.identifiedBy == currentUserId || i.assignedTo == null || i.assignedTo == currentUserId);
            }

            MemoryStream ms;
            string outputFileName;
            // Only the exact, case-sensitive "PDF" gives a PDF; any other value produces the
            // spreadsheet output named RequestsList.csv.
            if (printType == "PDF")
            {
                string logoURL = Server.MapPath("~/Content/Logos/MinoZoLogo.jpg");
                // Column names arrive as one comma-separated string, so a name that itself holds a
                // comma would become two columns.
                ms = new PrintHelper().printPDF(issuesQuery.ToList<Issue>(),"Requests List", colNames.Split(','), logoURL);
                Response.ContentType = "application/pdf";
                outputFileName = "RequestsList.pdf";
            }
            else
            {
                ms = new PrintHelper().printExcelReport<Issue>(issuesQuery.ToList<Issue>(),"Requests List", colNames.Split(','), true);
                Response.ContentType = "application/vnd.ms-excel";
                outputFileName = "RequestsList.csv";
            }

            // The content type set on the response in the chosen branch is reused for the file
            // result.
            return File(ms.ToArray(), Response.ContentType, outputFileName);
        }

        public ActionResult GetAttachment(int id)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;

            // Same visibility check as for deleting; the stored bytes are returned with the stored
            // MIME type and file name.
            Attachment attachment = context.attachments.Find(id);
            if (attachment == null || !new IssueService().MaySee(attachment.issue, User))
                return HttpNotFound();
                        
            return File(attachment.attachment, attachment.attachMimetype, attachment.attachFilename);
        }

        public ActionResult PrintIssue(int id)
        {
            MinoZoDB context;
            context = HelpdeskDBContext.Context;
            Issue issue = context.issues.Find(id);
            // Printing refuses with 404 when MaySee says no, just as attachments do.
            if (!new IssueService().MaySee(issue, User))
                return HttpNotFound();
            MemoryStream ms;
            string outputFileName;

            // Template and logo are mapped from application-relative paths to physical files
            // before the PDF is rendered.
            string templatePath = Server.MapPath("~/HTMLTemplate/PrintIssue.htm");
            string logoPath = Server.MapPath("~/Content/Logos/MinoZoLogo.jpg");
            ms = new PrintHelper().printIssue(issue, templatePath, logoPath);
            Response.ContentType = "application/pdf";
            outputFileName = "TicketDetails.pdf";            

            return File(ms.ToArray(), Response.ContentType, outputFileName);
        }

        [HttpPost]
        [Authorize(Roles = "manager, technician")]
        public ActionResult AssignIssues(string[] issueIds, string assignTo, string controllerName, string areaName)
        {
            try
            {
                string url = string.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
                int userId = 0;
                if (useAD)
                {
                    MinoZoDB context = HelpdeskDBContext.Context;
                    userId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                }
                else
                    userId = WebMatrix.WebData.WebSecurity.CurrentUserId; 

                IssueService iservice = new IssueService();
                // The assignee arrives as a string and goes unchanged to the service, which
                // handles every selected ticket.
                iservice.AssignIssues(issueIds, assignTo, url, userId);
                return RedirectToAction("Index", controllerName, new { area = areaName });
            }
            catch { throw; }
        }

        [HttpPost]
        [Authorize(Roles = "manager, technician")]
        public JsonResult ChangeToSR(int id)
        {
            try
            {
                MinoZoDB context;
                context = HelpdeskDBContext.Context;

                // Conversion runs in a stored procedure with bound parameters; true is returned
                // once the call ends, and any database error propagates.
                context.Database.ExecuteSqlCommand("CALL ConvertIncidentToSR(@issueId, @username)",
                    new MySqlParameter("issueId", id),
                    new MySqlParameter("username", User.Identity.Name));
                return Json(new {result = true});
            }
            catch { throw; }
        }

        [Authorize(Roles = "manager, technician")]
        public ActionResult Escalate(int id)
        {
            try
            {
                MinoZoDB context;
                context = HelpdeskDBContext.Context;

                // Escalation is also a stored procedure, given the ticket id and the current login
                // name.
                MySqlParameter issueId = new MySqlParameter("issueId", id);
                MySqlParameter currUser = new MySqlParameter("currUser", User.Identity.Name);
                context.Database.ExecuteSqlCommand("CALL EscalateIssueById(@issueId, @currUser)", issueId, currUser);
                return RedirectToAction("Index");
            }
            catch { throw; }
        }

        [HttpPost]
        public JsonResult Rate(int id, int score) 
        {
            // A cookie named "TktRating" plus the ticket id marks that this browser has already
            // rated the ticket, so only its first rating is counted.
            if (Request.Cookies["TktRating" + id] == null)
            {
                Response.Cookies["TktRating" + id].Value = DateTime.Now.ToString();
                // The marker lasts a year; clearing cookies allows another vote.
                Response.Cookies["TktRating" + id].Expires = DateTime.Now.AddYears(1);

                MinoZoDB context;
                context = HelpdeskDBContext.Context;
                // one statement, so that no rating given at the same time is lost (MariaDB assigns from left to right)
                context.Database.ExecuteSqlCommand("UPDATE t_issues SET rating = rating + @score, total_raters = total_raters + 1, average_rating = rating / total_raters WHERE ID = @id",
                    new MySqlParameter("score", score), new MySqlParameter("id", id));
                // The issue is read through the context to return its average and rater count.
                Issue issue = context.issues.Find(id);

                return Json(new { averageRating = issue.averageRating, totalRaters = issue.totalRaters, newRating = true }); 
            }

            // A repeat rating changes nothing and only reports that no new rating was taken.
            return Json(new { newRating = false }); 
        }

        /// <summary>
        /// Nothing extra is released here; the shared context from HelpdeskDBContext is not
        /// disposed by this controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
