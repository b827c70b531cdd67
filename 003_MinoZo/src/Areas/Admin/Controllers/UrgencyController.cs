/*
 * Lets administrators list and maintain urgency levels through a jqGrid: GetData answers the
 * grid's paging, sorting and search requests with JSON, and Edit applies the grid's add and edit
 * operations. GetData hands filtering and ordering to SetWhereAndOrder, counts the matching rows,
 * then pages them; Edit saves through the same context and redirects to Index.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Helpdesk.Domain.Concrete;
using Helpdesk.Domain.Abstract;
using Helpdesk.WebUI.Models.SearchGrid;
using Helpdesk.WebUI.Models;
using Helpdesk.Domain.Entities;
using Helpdesk.Domain.Entities.Admin;

namespace Helpdesk.WebUI.Areas.Admin.Controllers
{
        /// <summary>
        /// Output is cached for 60 seconds, kept separately for each set of parameter values and
        /// each Cookie header value.
        /// </summary>
        [Authorize(Roles = "admin")]
        [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
        public class UrgencyController : AdminController
        {

            /// <summary>
            /// Returns the Index page
            /// </summary>
            /// <returns></returns>
            public ViewResult Index()
            {
                return View();
            }

            /// <summary>
            /// Gets grid data to dispay on index page
            /// </summary>
            /// <param name="sidx"></param>
            /// <param name="sord"></param>
            /// <param name="page"></param>
            /// <param name="rows"></param>
            /// <param name="_search"></param>
            /// <param name="filters"></param>
            /// <returns></returns>
            [HttpPost]
            public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
            {
                var context = HelpdeskDBContext.Context;
                IQueryable<Urgency> urgencies = context.urgency.AsQueryable();

                // Applying search filter
                urgencies = urgencies.SetWhereAndOrder(filters, _search, sidx, sord);

                // Apply pagination
                int pageIndex = page - 1;
                // The count is taken after filtering but before paging, so records and total
                // reflect every match, not just this page.
                var dataCount = urgencies.Count();
                // Total pages is rounded up: 23 matches at 10 rows gives 2.3, so 3 pages.
                var total = (int)Math.Ceiling((float)dataCount / (float)rows);
                // Page is 1-based from the grid; page 3 with 10 rows skips 20 and takes up to 10,
                // which here is the last 3.
                urgencies = urgencies.Skip(pageIndex * rows).Take(rows);

                // Create an anonymous object for each urgency and project
                // as an array of strings, along with the item ID
                // See http://www.trirand.com/jqgridwiki/doku.php?id=
                // wiki:retrieving_data#grid.reader.cell
                var jsonData = new
                {
                    total = total,
                    page = page,
                    records = dataCount,
                    rows = (from u in urgencies.ToList()
                            select new
                            {
                                // The id lets the grid send this row's key back to Edit; cell
                                // holds the visible columns in grid order.
                                id = u.ID,
                                cell = new string[] {
                                u.ID.ToString(),
                                u.codeDesc
                            }
                            }).ToArray()
                };

                return Json(jsonData);
            }


            // Edit post
            [HttpPost]
            public ActionResult Edit(int? id, FormCollection collection)
            {
                var context = HelpdeskDBContext.Context;
                // The grid puts its operation name in the oper field; any value other than add or
                // edit changes nothing before the save.
                string oper = collection["oper"];
                if (oper == "add")
                {
                    Urgency urgency = new Urgency()
                    {
                        codeDesc = collection["codeDesc"],
                        ID = 0
                    };
                    context.urgency.Add(urgency);
                }
                else if (oper == "edit")
                {
                    Urgency urgencyToUpdate = context.urgency.Find(id);
                    urgencyToUpdate.codeDesc = collection["codeDesc"];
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
