/*
 * Serves the incidents search page and the JSON lookups behind it: the subcategories of a
 * category, the projects of a client, a full-text ticket search limited to one ticket type, and a
 * user lookup by name. Each lookup projects to value/label pairs or to IssueResults, so only flat
 * fields are serialized.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Controllers;
using Helpdesk.WebUI.Helpers;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Helpdesk.WebUI.Areas.Incidents.Controllers
{
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class SearchController : CalvivelBaseController
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetSubCategory(int category)
        {
            var context = HelpdeskDBContext.Context;
            var query = context.categories.Where(c => c.parentID == category)
                .Select(c => new {value = c.ID, label = c.codeDesc}); // this query required to remove reference loop
            return Json(query);
        }

        [HttpPost]
        public JsonResult GetClientProjects(int client)
        {
            var context = HelpdeskDBContext.Context;
            var query = context.projects.Where(p => p.clientID == client)
                .Select(p => new { value = p.ID, label = p.projectName });
            return Json(query);
        }

        [HttpPost]
        public JsonResult SearchIssues(string str, string tktType)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            var maxResults = CustomizationLoader.Customization.maxSearchResults;
            // A configured limit of zero or less falls back to 10 results.
            if (maxResults <= 0) maxResults = 10;

            object[] objArr = {str, tktType};
            // SqlQuery turns the {0} and {1} placeholders into query parameters, filled from
            // objArr in order. The issueSummary alias must match the IssueResults property so the
            // rows can be mapped.
            String query = "SELECT tkt.ID, issue_summary as issueSummary FROM t_issues tkt, lt_ticket_type tt WHERE MATCH (issue_summary, issue_desc) AGAINST ({0}) AND tkt.ticket_type = tt.ID AND tt.code_desc = {1}";
            var issues = context.Database.SqlQuery<IssueResults>(query, objArr).Take(maxResults);

            return Json(issues);
        }

        [HttpPost]
        public JsonResult GetUsersList(string queryStr = "")
        {
            var context = HelpdeskDBContext.Context;
            // Contains becomes a substring match on each name field. ToList runs the query before
            // the result is serialized.
            var users = context.user.Where(u =>  u.firstName.Contains(queryStr) || u.lastName.Contains(queryStr) || u.userName.Contains(queryStr))
                                 .Select(u => new { value = u.userId, label = u.userName });
            return Json(users.ToList(), JsonRequestBehavior.AllowGet);
        }
    }

    /// <summary>
    /// Row shape for the raw SQL search, where the columns ID and issueSummary map to these
    /// properties by name.
    /// </summary>
    class IssueResults
    {
        public virtual int ID { get; set; }
        public virtual string issueSummary { get; set; }
    }
}
