/*
 * Serves an admin grid of impact code descriptions. Index returns the page, and GetData pages,
 * filters and sorts the rows into the JSON shape the grid reads: total pages, current page, record
 * count, and an id plus cells for each row. Edit adds a new description or changes an existing one
 * from the grid's form. Responses are output-cached for 60 seconds, varied by every parameter and
 * by the Cookie header.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class ImpactController : AdminController
    {
        public ViewResult Index()
        {
            return View();
        }
        
        [HttpPost]
        public JsonResult GetData
            (
               string sidx,
               string sord,
               int page,
               int rows,
               bool _search,
               string filters
             )
        {
            var db = HelpdeskDBContext.Context;
            IQueryable<Impact> impacts = db.impact.AsQueryable();

            // Filtering and ordering must come before Count and Skip/Take, or the totals and pages
            // would cover unfiltered rows.
            impacts = impacts.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalRecords = impacts.Count();
            // For example, 25 records at 10 rows gives ceiling(2.5) = 3 pages.
            int totalpages = (int)Math.Ceiling((float)totalRecords / (float)rows);
            impacts = impacts.Skip(pageIndex * rows).Take(rows);

            var JsonData = new
            {
                total = totalpages,
                page = page,
                records = totalRecords,
                rows = impacts.ToList().Select(i =>
                    new
                    {
                        id = i.ID,
                        cell = new string[] { 
                            i.ID.ToString(),
                            i.codeDesc
                        }
                    })
                    .ToArray()
            };
            return Json(JsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {            
            var db = HelpdeskDBContext.Context;
            string oper = collection["oper"];

            // codeDesc is copied exactly as posted, with no check. A missing field sets it to
            // null.
            if (oper == "add")
            {
                Impact newImpact = new Impact
                {
                    codeDesc = collection["codeDesc"],
                    ID = 0
                };
                db.impact.Add(newImpact);
            }
            else if (oper == "edit")
            {
                var impactToUpdate = db.impact.Find(id);
                impactToUpdate.codeDesc = collection["codeDesc"];
            }
            db.SaveChanges();

            return RedirectToAction("Index");
        }
        /// <summary>
        /// Only forwards to the base class. The context from HelpdeskDBContext.Context is not
        /// disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
