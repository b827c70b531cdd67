/*
 * Serves an admin grid of working-hours ranges. Index returns the page, GetData returns one page
 * of filtered and sorted rows as JSON, and Edit adds or updates a row from the grid's posted form.
 * Start and end times are written out with TimeSpan.ToString and read back with TimeSpan.Parse.
 * All database work goes through the shared HelpdeskDBContext.Context.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Helpdesk.WebUI.Models;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 600, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class HoursController : AdminController
    {
        public ActionResult Index()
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
            IQueryable<WorkingHours> hours = db.workingHours.AsQueryable();
            // The filter and order are applied before Count, so the paging figures reflect only
            // the filtered rows.
            hours = hours.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalRecords = hours.Count();
            // For example, 11 records at 10 rows gives ceiling(1.1) = 2 pages.
            int totalpages = (int)Math.Ceiling((float)totalRecords / (float)rows);
            // With page 2 and 10 rows, this skips 10 records and returns records 11 to 20 of the
            // ordered set.
            hours = hours.Skip(pageIndex * rows).Take(rows);

            var JsonData = new
            {
                total = totalpages,
                page = page,
                records = totalRecords,
                rows = hours.ToList().Select(h =>
                    new
                    {
                        id = h.ID,
                        cell = new string[] { 
                            h.ID.ToString(),
                            h.startTime.ToString(),
                            h.endTime.ToString()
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

            // The time fields are not checked first. Empty or malformed text makes TimeSpan.Parse
            // throw a FormatException before anything is saved.
            if (oper == "add")
            {
                WorkingHours newHours = new WorkingHours
                {
                    startTime = TimeSpan.Parse( collection["startTime"]),
                    endTime = TimeSpan.Parse(collection["endTime"]),
                    ID = 0
                };
                db.workingHours.Add(newHours);
            }
            else if (oper == "edit")
            {
                // Find looks up the row by primary key and returns a tracked entity, so setting
                // its fields is enough for SaveChanges to write them.
                var hoursToUpdate = db.workingHours.Find(id);
                hoursToUpdate.startTime = TimeSpan.Parse(collection["startTime"]);
                hoursToUpdate.endTime = TimeSpan.Parse(collection["endTime"]);
            }
            db.SaveChanges();

            return RedirectToAction("Index");
        }

    }
}
