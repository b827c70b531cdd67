/*
 * Lets admins list, create and edit auto-assignment rules, each tying a category and an assignment
 * type to a ticket limit and a set of technicians. GetData filters, sorts and pages the rules for
 * a JSON grid. The Create and Edit posts both pass the rule and a comma-joined list of ticked
 * technician ids to one stored procedure. CheckDuplicateCategory tells the form whether another
 * rule already uses a category. Every action takes its database context from
 * HelpdeskDBContext.Context rather than creating one.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using Helpdesk.Domain;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Areas.Admin.Models;
using MySql.Data.MySqlClient;
using Helpdesk.WebUI.Controllers;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Only users in the admin role reach these actions. Responses are cached for 60 seconds, keyed
    /// on every parameter and on the Cookie header, so a cached page is not served to a request
    /// carrying a different cookie.
    /// </summary>
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class AssignmentController : AdminController
    {
        //
        // GET: /Admin/Assignment/

        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(
              string sidx
            , string sord
            , int page
            , int rows
            , bool _search
            , string filters)
        {
            //Get data
            MinoZoDB context = HelpdeskDBContext.Context;
            // Include loads each rule's category and assignment type in the same query, so reading
            // their codeDesc when building rows needs no further lookups.
            var aaQuery = context.autoAssign.Include("category").Include("assignmentType").AsQueryable();

            //Set filter and order
            aaQuery = aaQuery.SetWhereAndOrder(filters, _search, sidx, sord);

            //If filters does not match any record, do no destroy the query
            int pageIndex = page - 1;
            // Counting after the filter but before paging gives the grid the total of matching
            // records, not the size of one page.
            var count = aaQuery.Count();
            // Pages round up: 23 records at 10 rows give 2.3, so 3 pages, and no matches give 0.
            var totalPages = (int)Math.Ceiling(((float)count / (float)rows));
            // The grid's page is 1-based, so page 2 with 10 rows skips 10 records and takes the
            // next 10.
            aaQuery = aaQuery.Skip(pageIndex * rows).Take(rows);

            //Get page
            var gridData = new
            {
                total = totalPages,
                page = page,
                records = count,
                rows = (from aa in aaQuery.ToList()
                        select new { id = aa.ID, cell = new string[] {
                            aa.ID.ToString(), aa.categoryId.ToString(), aa.category.codeDesc, aa.assignmentTypeId.ToString(), aa.assignmentType.codeDesc, aa.maxTickets.ToString()
                        } }).ToArray()
            };

            // Each row's cell array is ordered ID, category id, category text, assignment type id,
            // type text, max tickets, matching the grid's columns. Json with the default deny-GET
            // behaviour works here because the action accepts only POST.
            return Json(gridData);
        }

        [HttpGet]
        public ActionResult Create()
        {
            //Set page title
            ViewBag.action = "Create";

            // Create shares the Edit view, filled from an empty view model, and ViewBag.action
            // supplies the page title.
            return View("Edit", new EditAssignmentViewModel());
        }
        
        [HttpPost]
        public ActionResult Create(AutoAssign autoAssign, List<AssignedTech> assignTech)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            // The same stored procedure serves create and edit, taking the posted rule's ID as it
            // is. The technician list holds only ticked rows that are not the all-technicians or
            // all-managers entries, joined with ", ", so users 4 and 9 give "4, 9" and no ticked
            // rows give an empty string.
            context.Database.ExecuteSqlCommand("CALL CreateUpdateAssignment(@id, @categoryId, @assignmentTypeId, @maxTickets, @enabled, @techIdList)",
                new MySqlParameter("id", autoAssign.ID),
                new MySqlParameter("categoryId", autoAssign.categoryId),
                new MySqlParameter("assignmentTypeId", autoAssign.assignmentTypeId),
                new MySqlParameter("maxTickets", autoAssign.maxTickets),
                new MySqlParameter("enabled", autoAssign.isEnabled),
                new MySqlParameter("techIdList", String.Join(", ", assignTech.Where(at => at.isAllManager == false && at.isAllTech == false && at.selected == true).Select(at => at.userid)))
                );
            return RedirectToAction("Index");
        }

        [HttpGet]
        public ActionResult Edit(int id)
        {
            //Set page title
            ViewBag.action = "Edit";

            return View(new EditAssignmentViewModel(id));
        }

        [HttpPost]
        public ActionResult Edit(int id, AutoAssign autoAssign, FormCollection coll, List<AssignedTech> assignTech) 
        {
            MinoZoDB context = HelpdeskDBContext.Context;

            //select tech depending if the user chose to assign to all techs in grid or not
            var techIds = String.Join(", ", assignTech.Where(at => at.isAllManager == false && at.isAllTech == false && at.selected == true).Select(at => at.userid ));

            // The log line is written before validation, so rejected posts are recorded too.
            log.Debug("Going to edit assignment with id " + autoAssign.ID + " with categoryId " + autoAssign.categoryId +
                " , assignment type " + autoAssign.assignmentTypeId + " ,enabled flag " + autoAssign.isEnabled + " and tech list " + techIds);

            // On invalid input the form is rebuilt from the stored rule by id, not from the posted
            // values.
            if (ModelState.IsValid)
            {
                context.Database.ExecuteSqlCommand("CALL CreateUpdateAssignment(@id, @categoryId, @assignmentTypeId, @maxTickets, @enabled, @techIdList)",
                new MySqlParameter("id", autoAssign.ID),
                new MySqlParameter("categoryId", autoAssign.categoryId),
                new MySqlParameter("assignmentTypeId", autoAssign.assignmentTypeId),
                new MySqlParameter("maxTickets", autoAssign.maxTickets),
                new MySqlParameter("enabled", autoAssign.isEnabled),
                new MySqlParameter("techIdList", techIds));
                return RedirectToAction("Index");
            }
            else
                return View(new EditAssignmentViewModel(id));
        }
        
        [HttpPost]
        public JsonResult CheckDuplicateCategory(int id, int categoryId, double rand)
        {
            bool isDuplicate = true;
            var context = HelpdeskDBContext.Context;
            //Check for duplicates if new assignment or edit with different category
            var queryResult = context.autoAssign.FirstOrDefault(a => a.ID != id && a.categoryId == categoryId);
            if (queryResult != null)
                isDuplicate = true;
            else
                isDuplicate = false;

            return Json(new { isDuplicate = isDuplicate });
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
