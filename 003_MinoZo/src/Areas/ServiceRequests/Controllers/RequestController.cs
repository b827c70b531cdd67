/*
 * MVC controller for service-request tickets: it serves the list page, a JSON grid feed, creation
 * and editing, all scoped to the REQUEST ticket type constant. Each action needing the current
 * user resolves the id the same way: from the user table by identity name when the
 * UseActiveDirectory app setting is true, otherwise from WebSecurity. Data comes from the context
 * returned by HelpdeskDBContext.Context, while grid data, creation and update work are delegated
 * to IssueService. Edit narrows what a user may open by role, and the POST Edit snapshots the
 * issue before binding so IssueService can compare old and new values.
 */
#region Using Directives

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.WebPages;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.Domain.Entities.Security;
using Helpdesk.Domain.Entities.Template;
using Helpdesk.WebUI.Areas.Incidents.Models;
using Helpdesk.WebUI.Controllers;
using Helpdesk.WebUI.Models;
using Helpdesk.WebUI.ViewModels;
using WebMatrix.WebData;
using Helpdesk.Domain.Entities.Admin;
using System.Configuration;

#endregion Using Directives

namespace Helpdesk.WebUI.Areas.ServiceRequests.Controllers
{
    /// <summary>
    /// Only users in one of these three roles reach any action; responses are cached for 5 seconds,
    /// separately for each parameter set and each Cookie header value.
    /// </summary>
    [Authorize(Roles="manager, client, technician")]
    [OutputCache(Duration=5, VaryByParam="*", VaryByHeader="Cookie")]
    public class RequestController : CalvivelBaseController
    {
        public ActionResult Index()
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            // Dropdown source for resolution codes, using ID as the value and codeDesc as the
            // text.
            ViewBag.resolutionCodes = new SelectList(context.resolutionCodes, "ID", "codeDesc");
            return View();
        }

        /// <summary>
        /// Renders the same Index view as Index, but passes the raw filters string through ViewBag.
        /// </summary>
        public ActionResult IndexView(string filters)
        {
            ViewBag.filters = filters;
            MinoZoDB context = HelpdeskDBContext.Context;
            ViewBag.resolutionCodes = new SelectList(context.resolutionCodes, "ID", "codeDesc");
            return View("Index");
        }

        /// <summary>
        /// Grid paging, sort column, sort order and search filters are forwarded unchanged to
        /// IssueService.GetData, together with the three role flags and the resolved user id, and
        /// the result is returned as JSON.
        /// </summary>
        [HttpPost]
        public JsonResult IssueGrid(string sidx, string sord, int page, int rows, bool _search,
                                    string filters)
        {
            // A null or empty setting counts as false; otherwise bool.Parse accepts only "true" or
            // "false" (case-insensitive), so a value such as "yes" throws FormatException.
            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            int currentUserId = 0;
            if (useAD)
            {
                var context = HelpdeskDBContext.Context;
                // Needs a user row whose userName equals the identity name; if there is none,
                // FirstOrDefault yields null and reading userId throws.
                currentUserId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            }
            else {
              currentUserId = WebSecurity.CurrentUserId;
            }
            var issueService = new IssueService();
            return
                Json(issueService.GetData(sidx, sord, page, rows, _search, filters, HelpdeskConstants.REQUEST, User.IsInRole("client"), User.IsInRole("technician"), User.IsInRole("manager"), currentUserId));
        }

        public ActionResult CancelAction()
        {
            return RedirectToAction("Index");
        }

        public ActionResult Create()
        {
            var context = HelpdeskDBContext.Context;
            Issue issue = new Issue();
            // Both dates default to now so the new form opens with filled-in values.
            issue.identifiedDate = DateTime.Now;
            issue.targetResolutionDate = DateTime.Now;
            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            if (useAD)
            {
                ViewBag.currentUser = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            }
            else {
              ViewBag.currentUser = WebSecurity.CurrentUserId;
            }

            // Only templates whose ticket type description equals REQUEST are offered.
            ViewBag.templates = new SelectList(context.templates.Where(t => t.ticketType.codeDesc == HelpdeskConstants.REQUEST).ToList(), "ID", "templateName");
            return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.REQUEST));
        }

        [HttpPost]
        public ActionResult Create(Issue issue, FormCollection coll)
        {
            var context = HelpdeskDBContext.Context;
            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            int currentUserId = 0;
            if (useAD)
            {
                currentUserId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            }
            else {
                currentUserId = WebSecurity.CurrentUserId;
            }
            // An invalid model skips creation and falls through to redisplay the form.
            if (ModelState.IsValid)
            {
                try
                {
                    var rootUrl = String.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                    var issueService = new IssueService();
                    issueService.CreateIssue(issue, coll, rootUrl, HelpdeskConstants.REQUEST, Request, currentUserId);
                    return RedirectToAction("Index");
                }
                catch (Exception ex)
                {
                    log.Error("Error encountered in RequestController.Create method.", ex);
                    // The full exception text, including the stack trace, is shown on the form
                    // under the key "Error".
                    ModelState.AddModelError("Error", ex.ToString());
                }
            }
            // ViewBag values are not kept between requests, so the current user and template list
            // are set again for the redisplayed form.
            ViewBag.currentUser = currentUserId;
            ViewBag.templates = new SelectList(context.templates.Where(t => t.ticketType.codeDesc == HelpdeskConstants.REQUEST).ToList(), "ID", "templateName");
            return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.REQUEST));
        }

        public ActionResult Edit(int id)
        {
            var context = HelpdeskDBContext.Context;
            // Eager-loads the navigation properties the edit view reads; the type match uses
            // Contains, so any type whose description contains the REQUEST text qualifies.
            var issuesQuery = context.issues.Include("priority").Include("impact").Include("serviceType").Include("urgency").Include("status").Include("category").Include("subCategory").Include("client").Include("project").Where(i => i.ID == id && i.ticketType.codeDesc.Contains(HelpdeskConstants.REQUEST));
            bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
            int currentUserId = 0;
            if (useAD)
            {
                currentUserId = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
            }
            else {
                currentUserId = WebSecurity.CurrentUserId;
            }
            // The client check comes first, so a user who is both client and manager still sees
            // only tickets they identified.
            if (User.IsInRole("client"))
            {
              issuesQuery = issuesQuery.Where(i => i.identifiedBy == currentUserId);
            }
            else if (User.IsInRole("technician") && !User.IsInRole("manager") && !Helpers.CustomizationLoader.Customization.displayAllTicketsToTech)
            {
                // A technician who is not a manager, with the customization flag off, sees tickets
                // they identified, unassigned tickets, and tickets assigned to them.
                issuesQuery = issuesQuery.Where(i => i.identifiedBy == currentUserId || i.assignedTo == null || i.assignedTo == currentUserId);
            }
            var viewIssue = issuesQuery.FirstOrDefault();
            ViewBag.currentUser = currentUserId;
            if (viewIssue != null)
            {
                return View(new EditIssuesViewModel(viewIssue, context, HelpdeskConstants.REQUEST));
            }
            else
            {
                // A missing ticket and one hidden by the role filter both yield an empty view
                // model rather than an error.
                return View(new EditIssuesViewModel());
            }
        }

        [HttpPost]
        public ActionResult Edit(int id, FormCollection collection)
        {
            var context = HelpdeskDBContext.Context;
            // Find returns null for an unknown id; MaySee decides whether the user may proceed.
            var issue = context.issues.Find(id);
            if (!new IssueService().MaySee(issue, User))
                return View(new EditIssuesViewModel());
            // Snapshot taken before UpdateModel overwrites fields, so UpdateIssue receives both
            // the old and the new state.
            var preIssue = issue.DeepCopy();
            try
            {
                bool useAD = bool.Parse(ConfigurationManager.AppSettings["UseActiveDirectory"] == "" || ConfigurationManager.AppSettings["UseActiveDirectory"] == null ? "false" : ConfigurationManager.AppSettings["UseActiveDirectory"]);
                if (useAD)
                {
                    issue.modifiedBy = context.user.FirstOrDefault(u => u.userName == User.Identity.Name).userId;
                }
                else {
                    issue.modifiedBy = WebSecurity.CurrentUserId;
                }
                issue.modifiedOn = DateTime.Now;
                // Binds only the "issue"-prefixed form values whose properties appear in the list
                // IssueService.FormFields returns for this user.
                UpdateModel(issue, "issue", IssueService.FormFields(User));
                string comments = collection["comments"];
                // A non-empty comment becomes a progress entry stamped with the modifier's id and
                // name.
                if (!comments.IsEmpty() && comments.Length > 0)
                {
                    IssueProgress progress = new IssueProgress()
                                                 {
                                                     issueId = issue.ID,
                                                     commentBy = issue.modifiedBy.Value,
                                                     commentByUsername = User.Identity.Name,
                                                     commentedOn = DateTime.Now,
                                                     progressComments = comments
                                                 };
                    issue.progress.Add(progress);
                    // check if you are the assignedTo person
                    // or if you are a technician or manager
                    // if so, then update the firstResponseDate
                    if (issue.modifiedBy == issue.assignedTo || User.IsInRole("technician") || User.IsInRole("manager"))
                    {
                        // The first response date is set once and never overwritten by later
                        // comments.
                        if (!issue.firstResponseDate.HasValue)
                        {
                            issue.firstResponseDate = DateTime.Now;
                        }
                    }
                }
                var rootUrl = String.Format("{0}://{1}{2}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"));
                var issueService = new IssueService();
                issueService.UpdateIssue(issue, preIssue, context, collection,
                                              rootUrl, HelpdeskConstants.REQUEST, Request, User.Identity.Name, issue.modifiedBy.Value);
                // One save commits the bound fields, the progress entry and any changes
                // UpdateIssue made through the same context.
                context.SaveChanges();
                // Redirects to the GET Edit for the same id after a successful save.
                return RedirectToAction("Edit", "Request", new { id = id });
            }
            catch (Exception ex)
            {
                log.Error("Error encountered in RequestController.Edit method.", ex);
                ModelState.AddModelError("Error", ex.ToString());
            }
            // On an exception the form is rebuilt from the issue and the posted collection.
            return View(new EditIssuesViewModel(issue, context, HelpdeskConstants.REQUEST, collection));
        }

        /// <summary>
        /// Only delegates to the base class; the shared context is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
