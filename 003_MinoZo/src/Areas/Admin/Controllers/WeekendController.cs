/*
 * Lets administrators keep the list of days treated as weekend days, shown and changed through a
 * jqGrid. Days are stored as numbers, which GetData turns into names through the WeekDay enum only
 * when it builds its JSON rows; Edit receives the number straight from the grid form and adds,
 * changes or removes a row accordingly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Abstract;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Models;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
    /// <summary>
    /// Cached output lasts 600 seconds, kept separately for each set of parameter values and each
    /// Cookie header value.
    /// </summary>
    [Authorize(Roles = "admin")]
    [OutputCache(Duration = 600, VaryByParam = "*", VaryByHeader = "Cookie")]
    public class WeekendController : AdminController
    {
        /// <summary>
        /// Numbering runs from Monday = 1 to Sunday = 7, which differs from System.DayOfWeek where
        /// Sunday is 0; stored values must follow this numbering to get a name.
        /// </summary>
        public enum WeekDay
        {
            Monday = 1, Tuesday = 2, Wednesday = 3,
            Thursday = 4, Friday = 5, Saturday = 6, Sunday = 7
        }

        // Jq grid
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            var context = HelpdeskDBContext.Context;
            IQueryable<Weekend> weekends = context.weekend.AsQueryable();

            // Applying search filter
            weekends = weekends.SetWhereAndOrder(filters, _search, sidx, sord);


            // Apply pagination
            int pageIndex = page - 1;
            var dataCount = weekends.Count();
            var total = (int)Math.Ceiling((float)dataCount / (float)rows);
            weekends = weekends.Skip(pageIndex * rows).Take(rows);

            // Create an anonymous object for each item and project
            // as an array of strings, along with the item ID
            // See http://www.trirand.com/jqgridwiki/doku.php?id=
            // wiki:retrieving_data#grid.reader.cell
            var jsonData = new
            {
                total = total,
                page = page,
                records = dataCount,
                rows = (from p in weekends.ToList()
                        select new
                        {
                            // Enum.GetName maps the stored number to a name, e.g. 6 gives
                            // Saturday; a number with no WeekDay member gives a null cell.
                            id = p.ID,
                            cell = new string[] {
                                p.ID.ToString(),
                                Enum.GetName(typeof(WeekDay), p.weekendDay)
                            }
                        }).ToArray()
            };

            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var context = HelpdeskDBContext.Context;
            // Besides add and edit, del is handled here too, removing the row found by id.
            string oper = collection["oper"];
            if (oper == "add")
            {
                // weekendDay is parsed from the submitted form text with Int32.Parse, so a
                // non-numeric value throws before anything is saved.
                Weekend weekend = new Weekend
                {
                    weekendDay = Int32.Parse(collection["weekendDay"]),
                    ID = 0
                };
                context.weekend.Add(weekend);
            }
            else if (oper == "edit")
            {
                Weekend weekend = context.weekend.Find(id);
                weekend.weekendDay = Int32.Parse(collection["weekendDay"]);
            }
            else if (oper == "del")
            {
                Weekend weekend = context.weekend.Find(id);
                context.weekend.Remove(weekend);
            }
            context.SaveChanges();
            return RedirectToAction("Index");
        }
    }
}
