/*
 * Serves an admin grid of holiday dates. Index returns the page, GetData answers the grid's paged,
 * filtered and sorted JSON requests, and Edit applies the add or edit operations the grid posts.
 * Both actions use the shared context from HelpdeskDBContext.Context and write changes with one
 * SaveChanges call. Dates go out as day/month/year text and are parsed back with the en-GB
 * culture, which reads the day first.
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
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 600, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class HolidayController : AdminController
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
            IQueryable<Holiday> Holidays = db.holiday.AsQueryable();

            // Filtering and sorting come from the grid's own parameters through the
            // SetWhereAndOrder extension. They must be applied before counting and paging so that
            // the totals match the filtered set.
            Holidays = Holidays.SetWhereAndOrder(filters, _search, sidx, sord);

            int pageIndex = page - 1;
            int totalRecords = Holidays.Count();
            // Rounds up so a partial last page still counts: 23 records at 10 rows gives
            // ceiling(2.3) = 3 pages, and 0 records gives 0 pages.
            int totalpages = (int)Math.Ceiling((float)totalRecords / (float)rows);
            // The grid's page number starts at 1, so page 3 with 10 rows skips 20 records and
            // takes up to 10.
            Holidays = Holidays.Skip(pageIndex * rows).Take(rows);

            var JsonData = new
            {
                total = totalpages,
                page = page,
                records = totalRecords,
                rows = Holidays.ToList().Select(p =>
                    new
                    {
                        id = p.ID,
                        cell = new string[] { 
                            p.ID.ToString(),
                            p.date.ToString("dd/MM/yyyy")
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
            
            var culture = new System.Globalization.CultureInfo("en-GB");
            
            DateTime? date;

            // An empty or missing field becomes null instead of a parse error, so the check below
            // can reject it with a 400.
            if (string.IsNullOrEmpty(collection["date"]))
                date = null;
            else
                date = DateTime.Parse(collection["date"], culture.DateTimeFormat);

            // a holiday is a date
            if ((oper == "add" || oper == "edit") && !date.HasValue)
                return new HttpStatusCodeResult(400, "Please enter the date");

            // Any other oper value adds and edits nothing, but SaveChanges still runs and the
            // client is still redirected.
            if (oper == "add")
            {
                Holiday newHoliday = new Holiday
                {
                    date = date.Value,
                    ID = 0
                };
                // The new row is only stored when SaveChanges runs below.
                db.holiday.Add(newHoliday);
            }
            else if (oper == "edit")
            {
                var holidayToUpdate = db.holiday.Find(id);
                holidayToUpdate.date = date.Value;
            }
            db.SaveChanges();

            return RedirectToAction("Index");
        }

    }
}
