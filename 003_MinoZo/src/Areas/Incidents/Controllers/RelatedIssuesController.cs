/*
 * Controller actions for viewing, searching, linking and unlinking issues related to a parent
 * issue. Index renders the full page, while SearchIssues and SearchIssueCategory return the
 * RelatedIssuesGrid partial built by RelatedIssuesViewModel for a text or a category search.
 * ViewBag.relArr carries the model's relatedIssues list to that grid. LinkIssuesById and
 * UnLinkIssues change the links of a given parent through the shared HelpdeskDBContext.Context and
 * then re-render the same grid. LinkIssues instead takes its parent from the first submitted id
 * and redirects to the caller's controller and area.
 */
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Issues;
using Helpdesk.WebUI.Controllers;
using Helpdesk.WebUI.ViewModels;
using System;
using System.Web;
using System.Web.Mvc;
using MySql.Data.MySqlClient;

namespace Helpdesk.WebUI.Areas.Incidents.Controllers
{
    /// <summary>
    /// Only technicians and managers reach these actions, and each response is cached for ten
    /// seconds per distinct parameter set and Cookie header, so a grid may not reflect a link
    /// change until that time has passed.
    /// </summary>
    [Authorize(Roles = "technician, manager")]
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class RelatedIssuesController : CalvivelBaseController
    {
        /// <summary>
        /// controllerName and areaName are only stored in ViewBag for the view and are not used to
        /// build the model.
        /// </summary>
        public ActionResult Index(int parentId, string controllerName, string areaName){
            ViewBag.controllerName = controllerName;
            ViewBag.areaName = areaName;

            RelatedIssuesViewModel relvm = new RelatedIssuesViewModel(parentId, 0);
            return View(relvm);
        }

        public PartialViewResult SearchIssues(string str, int parentId, int page = 0){
            // A null search string becomes empty before it reaches the view model.
            RelatedIssuesViewModel relvm = new RelatedIssuesViewModel(parentId, str ?? "", page);
            ViewBag.relArr = relvm.relatedIssues;
            // searchBy records which search produced the grid: "str" here, "cat" in
            // SearchIssueCategory.
            ViewBag.searchBy = "str";
            return PartialView("RelatedIssuesGrid", relvm);
        }

        public PartialViewResult SearchIssueCategory(int categoryId, int parentId, int subCategoryId = 0, int page = 0){
            RelatedIssuesViewModel relvm = new RelatedIssuesViewModel(parentId, categoryId, subCategoryId, page);
            ViewBag.relArr = relvm.relatedIssues;
            ViewBag.searchBy = "cat";
            return PartialView("RelatedIssuesGrid", relvm);
        }

        [HttpPost]
        public PartialViewResult LinkIssuesById(int parentId, string[] issueIds)
        {
            try
            {
                MinoZoDB context = HelpdeskDBContext.Context;
                // Each id becomes one row linking it to parentId. A non-numeric id makes int.Parse
                // throw before SaveChanges is reached, so nothing from the batch is saved.
                foreach (var id in issueIds)
                {
                    RelatedIssues relatedIssue = new RelatedIssues { 
                        parentIssueId = parentId, 
                        relatedIssueId = int.Parse(id)
                    };
                    context.relatedIssues.Add(relatedIssue);
                }
                context.SaveChanges();
            }
            catch {
                throw;
            }

            // After saving, the grid is rebuilt for the parent with a null search string and page
            // 0.
            RelatedIssuesViewModel relvm = new RelatedIssuesViewModel(parentId, null, 0);
            ViewBag.relArr = relvm.relatedIssues;
            return PartialView("RelatedIssuesGrid", relvm);
        }

        [HttpPost]
        public ActionResult LinkIssues(string[] issueIds, string controllerName, string areaName)
        {
            // A null or empty selection saves nothing and only redirects.
            if (issueIds == null || issueIds.Length == 0)
                return RedirectToAction("Index", controllerName, new {area = areaName });
            try
            {
                MinoZoDB context = HelpdeskDBContext.Context;
                // The first selected id acts as the parent. For example, ids ["5","7","5","9"] add
                // the rows (5,7) and (5,9), because any id equal to the parent is skipped.
                int parentId = int.Parse(issueIds[0]);
                int relatedId;

                foreach (var id in issueIds)
                {
                    relatedId = int.Parse(id);
                    if (relatedId != parentId)
                    {
                        RelatedIssues relatedIssue = new RelatedIssues
                        {
                            parentIssueId = parentId,
                            relatedIssueId = relatedId
                        };
                        context.relatedIssues.Add(relatedIssue);
                    }
                }
                context.SaveChanges();
            }
            catch
            {
                throw;
            }
            return RedirectToAction("Index", controllerName, new {area = areaName });
        }

        [HttpPost]
        public PartialViewResult UnLinkIssues(int parentId, string issueIds)
        {
            try
            {
                var context = HelpdeskDBContext.Context;
                // The procedure gets the comma-separated issueIds string as it is, with a comma
                // passed as its delimiter, and it runs as soon as ExecuteSqlCommand is called.
                context.Database.ExecuteSqlCommand("CALL Delete_Related_issues(@parent_id, @relList, @delimiter)", new MySqlParameter("parent_id", parentId), new MySqlParameter("relList", issueIds), new MySqlParameter("delimiter", ","));

                context.SaveChanges();
            }
            catch {
                throw;
            }

            RelatedIssuesViewModel relvm = new RelatedIssuesViewModel(parentId, null, 0);
            ViewBag.relArr = relvm.relatedIssues;
            return PartialView("RelatedIssuesGrid", relvm);
        }
	}
}
