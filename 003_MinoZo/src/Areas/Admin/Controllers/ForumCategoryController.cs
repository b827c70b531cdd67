/*
 * Serves the forum category grid in the same way as the other admin grids. GetData filters, sorts
 * and pages forum categories into ID, name and description cells, and Edit applies the grid's add
 * or edit operation using the forumName and forumDesc fields. State lives only in the shared
 * HelpdeskDBContext.Context, the Admin role is required, and output caching is set to 600 seconds
 * per parameter set and cookie.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.WebUI.Models;
using Helpdesk.WebUI.Models.SearchGrid;
using System.Data.Entity;
using System.Linq;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [OutputCache(Duration = 600, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = DefaultRole.Admin)]
    public class ForumCategoryController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }


        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {

            var context = HelpdeskDBContext.Context;
            var forumCategory = from c in context.forumCategory
                                select c;

            IQueryable<ForumCategory> request = forumCategory;
            request = request.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalCount = request.Count();
            int totalPages = (int)Math.Ceiling((float)totalCount / (float)rows);
            // Page is 1-based, so page 1 skips 0 rows. A page past the end returns an empty rows
            // list while records still reports the real count.
            request = request.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total = totalPages,
                page,
                records = totalCount,
                rows = (from m in request.ToList<ForumCategory>()
                        select new
                        {
                            // The cell order ID, forumName, forumDesc must match the grid's column
                            // definition.
                            ID = m.ID,
                            cell = new string[] {
                                    m.ID.ToString(),                                       
                                    m.forumName,
                                    m.forumDesc
                                   }
                        }).ToArray()
            };

            return Json(jsonData);



        }


        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var context = HelpdeskDBContext.Context;

            // oper selects the action; any other value falls through to SaveChanges with nothing
            // pending.
            string operation = collection["oper"];
            if (operation == "add")
            {

                var category = new ForumCategory
                {
                    forumDesc = collection["forumDesc"],
                    forumName = collection["forumName"],  
                    ID = 0
                };

                context.forumCategory.Add(category);
            }
            else if (operation == "edit")
            {
                // Unknown ids give null from Find, so the following assignment throws.
                var category = context.forumCategory.Find(id);
                category.forumDesc = collection["forumDesc"];
                category.forumName = collection["forumName"];  
            }
            context.SaveChanges();
            return RedirectToAction("Index");


        }
    }
}
