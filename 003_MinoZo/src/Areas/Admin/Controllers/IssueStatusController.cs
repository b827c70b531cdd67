/*
 * Serves an admin grid of issue status descriptions in the same shape as the other lookup grids.
 * Index returns the page, GetData returns a filtered, sorted page of rows as JSON, and Edit adds
 * or renames a status from the grid's form. Unlike the other lookup controllers, this class has no
 * OutputCache attribute.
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
    public class IssueStatusController : AdminController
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
            IQueryable<IssueStatus> statuses = db.issueStatus.AsQueryable();

            // SetWhereAndOrder turns the grid's filters, search flag, sort column and direction
            // into query clauses. It runs before counting so that paging matches the filtered set.
            statuses = statuses.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalRecords = statuses.Count();
            // For example, 7 records at 5 rows gives ceiling(1.4) = 2 pages.
            int totalpages = (int)Math.Ceiling((float)totalRecords / (float)rows);
            // With page 1, pageIndex is 0, so nothing is skipped and the first rows records are
            // taken.
            statuses = statuses.Skip(pageIndex * rows).Take(rows);

            var JsonData = new
            {
                total = totalpages,
                page = page,
                records = totalRecords,
                rows = statuses.ToList().Select(s =>
                    new
                    {
                        id = s.ID,
                        cell = new string[] { 
                            s.ID.ToString(),
                            s.codeDesc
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

            // Only "add" and "edit" change data. Any other oper still reaches SaveChanges with
            // nothing pending and is then redirected.
            if (oper == "add")
            {
                IssueStatus newStatus = new IssueStatus
                {
                    codeDesc = collection["codeDesc"],
                    ID = 0
                };
                db.issueStatus.Add(newStatus);
            }
            else if (oper == "edit")
            {
                // Find looks up the row by primary key. The rename is written by the SaveChanges
                // below.
                var statusToUpdate = db.issueStatus.Find(id);
                statusToUpdate.codeDesc = collection["codeDesc"];
            }
            db.SaveChanges();

            return RedirectToAction("Index");
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
