/*
 * Backs the admin grid for priority codes, whose only editable field is codeDesc. GetData filters,
 * sorts and pages priorities into JSON rows of id and codeDesc. Edit adds or updates one priority,
 * depending on the "oper" form value, and saves through HelpdeskDBContext.Context.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;
using Helpdesk.WebUI.Models.SearchGrid;


namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Caching varies by every parameter and by Cookie, so requests with different paging or
    /// sorting get separate 60-second entries.
    /// </summary>
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class PriorityController : AdminController
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            IQueryable<Priority> priorities = context.priorities.AsQueryable<Priority>();
            priorities = LinqExtensions.SetWhereAndOrder(priorities, filters, _search, sidx, sord);
            // Converts the grid's 1-based page to a 0-based index, so page 1 skips nothing.
            int pageIndex = page - 1;
            int totalRecord = priorities.Count();
            // For example, 7 priorities at 5 rows gives ceil(1.4) = 2 pages.
            var total = (int)Math.Ceiling((float)totalRecord / (float)rows);

            priorities = priorities.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total, page, records = totalRecord,
                rows = (
                    from p in priorities.ToList()
                    select new
                    {
                        id = p.ID,
                        cell = new[] { p.ID.ToString(),
                            p.codeDesc}
                    }).ToArray()
            };
            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var _dbContext = HelpdeskDBContext.Context;
            string operation = collection["oper"];

            // The oper value decides the action; any other value falls through to a save with no
            // pending changes.
            if (operation == "add")
            {
                Priority priority = new Priority
                {
                    codeDesc = collection["codeDesc"],                    
                    ID = 0
                };
                _dbContext.priorities.Add(priority);
            }
            else if (operation == "edit")
            {
                // id is nullable; Find with null or an unknown id gives null, and the next line
                // then throws.
                Priority priority = _dbContext.priorities.Find(id);
                priority.codeDesc = collection["codeDesc"];                
            }

            _dbContext.SaveChanges();
            return RedirectToAction("Index");            
        }
    }
}
