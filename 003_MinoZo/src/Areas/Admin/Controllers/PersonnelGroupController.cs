/*
 * Backs the admin grid for personnel groups. GetData returns a filtered, sorted page of groups as
 * JSON. Edit handles the grid's add and edit posts, chosen by the "oper" form field, and saves
 * through HelpdeskDBContext.Context. Unlike the controllers that derive from AdminController, it
 * derives from Controller directly.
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
    [OutputCache(Duration = 60, VaryByParam = "*", VaryByHeader = "Cookie")]
    [Authorize(Roles = "admin")]
    public class PersonnelGroupController : Controller
    {
        public ViewResult Index()
        {
            return View();
        }

        [HttpPost]
        public JsonResult GetData(string sidx, string sord, int page, int rows, bool _search, string filters)
        {
            MinoZoDB context = HelpdeskDBContext.Context;
            IQueryable<PersonnelGroup> personnelGroups = context.personnelGroup.AsQueryable<PersonnelGroup>();
            personnelGroups = LinqExtensions.SetWhereAndOrder(personnelGroups, filters, _search, sidx, sord);
            int pageIndex = page - 1;
            int totalRecord = personnelGroups.Count();
            // The page count rounds up; for example 21 groups at 10 rows gives 3 pages.
            var total = (int)Math.Ceiling((float)totalRecord / (float)rows);

            personnelGroups = personnelGroups.Skip(pageIndex * rows).Take(rows);

            var jsonData = new
            {
                total, page, records = totalRecord,
                rows = (
                    from g in personnelGroups.ToList()
                    select new
                    {
                        // A null costPerDay is sent as "0.0", so the cost column is never blank.
                        id = g.ID,
                        cell = new[] { g.ID.ToString(),
                            g.groupName,
                            g.groupEmail,
                            g.costPerDay == null? "0.0" : g.costPerDay.ToString()}
                    }).ToArray()
            };
            return Json(jsonData);
        }

        [HttpPost]
        public ActionResult Edit(int? id, FormCollection collection)
        {
            var _dbContext = HelpdeskDBContext.Context;
            string operation = collection["oper"];
            // An empty field is stored as 0, while a missing or non-numeric one makes
            // decimal.Parse throw; this runs before the operation check, so it affects every oper
            // value.
            decimal costPerDay = collection["costPerDay"] == ""? 0.0M : decimal.Parse(collection["costPerDay"]);
            
            if (operation == "add")
            {
                PersonnelGroup personnelGroup = new PersonnelGroup
                        {
                            groupName = collection["groupName"],
                            groupEmail = collection["groupEmail"],
                            costPerDay = costPerDay,
                            ID = 0
                        };
                _dbContext.personnelGroup.Add(personnelGroup);
            }
            else if (operation == "edit")
            {
                // Find returns null for an unknown id, and the assignments below then throw.
                PersonnelGroup personnelGroup = _dbContext.personnelGroup.Find(id);
                personnelGroup.groupName = collection["groupName"];
                personnelGroup.groupEmail = collection["groupEmail"];
                personnelGroup.costPerDay = costPerDay;
            }

            // An oper other than "add" or "edit" leaves nothing pending, so the save changes
            // nothing and the redirect still happens.
            _dbContext.SaveChanges();
            return RedirectToAction("Index");            
        }

        /// <summary>
        /// Only forwards to the base Dispose; the shared context is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
