/*
 * Lets admins browse, add and edit ticket categories, each optionally placed under a parent
 * category, through a grid. GetData applies the grid's filter and sort, counts the matches, cuts
 * out the requested 1-based page and returns it as JSON rows. Edit takes the grid's form post and,
 * by its "oper" field, inserts a new category or updates an existing one, then saves once.
 * Responses are cached for 10 seconds per parameter set and Cookie header.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using Helpdesk.Domain;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 10, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class CategoryController : AdminController
    {
        //
        // GET: /Admin/Category/

        public ViewResult Index()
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
            //Get data from context
            MinoZoDB context = HelpdeskDBContext.Context;
            var catQuery = context.categories.AsQueryable();

            //Set filter and order
            catQuery = catQuery.SetWhereAndOrder(filters, _search, sidx, sord);

            //If filters does not match any record, do no destroy the query
            int pageIndex = page - 1;
            var count = catQuery.Count();
            // Total pages round up, so 41 categories at 20 rows give 3.
            var totalPages = (int)Math.Ceiling(((float)count / (float)rows));
            catQuery = catQuery.Skip(pageIndex * rows).Take(rows);

            //Get page
            var gridData = new
            {
                total = totalPages,
                page = page,
                records = count,
                rows = (from c in catQuery.ToList()
                        select new
                        {
                            // For a top-level category parentID is null, so its ToString gives an
                            // empty string and the parent-name cell is null.
                            id = c.ID,
                            cell = new string[] { 
                            c.ID.ToString(), c.codeDesc, c.parentID.ToString(), (c.parentCategory == null ? null : c.parentCategory.codeDesc)
                        }
                        })
                        .ToArray()
            };

            return Json(gridData);
        }
        
        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            string op = collection["oper"];
            int? parentId;
            parentId = null;
            
            int parsedParentId;
            // An empty or non-numeric parentId leaves parentId null, which makes the category
            // top-level, while "7" makes category 7 its parent.
            if (int.TryParse(collection["parentId"], out parsedParentId))            
                {
                    parentId = parsedParentId;
                }
            // Any oper value other than add or edit changes nothing, and SaveChanges then has
            // nothing to write.
            if (op == "add")
                {
                    Category category = new Category()
                    {
                        codeDesc = collection["codeDesc"],
                        parentID = parentId,
                        ID = 0

                    };
                    context.categories.Add(category);
                }
            else if (op == "edit")
                {
                    // Find returns a tracked entity, so the assignments below are written by the
                    // SaveChanges that follows.
                    Category category = context.categories.Find(id);
                    category.codeDesc = collection["codeDesc"];
                    category.parentID = parentId;
                }
            context.SaveChanges();
            return RedirectToAction("Index");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
